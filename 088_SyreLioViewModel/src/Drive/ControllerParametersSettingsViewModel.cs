/*
 * Holds a controller parameters settings model exposed through the general IToolModel interface.
 */
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Regions;
namespace SyreLio.View.Model.Drive
{
    public class ControllerParametersSettingsViewModel
    {
        #region Properties

        ControllerParametersSettingsModel _toolModel;
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Assigning the instance already held returns early.
                if (_toolModel == value)
                {
                    return;
                }

                // The as cast stores null when the value is not a
                // ControllerParametersSettingsModel.
                _toolModel = value as ControllerParametersSettingsModel;
            }
        }
        #endregion
    }
}
