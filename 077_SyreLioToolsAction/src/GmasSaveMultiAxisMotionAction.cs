using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Saves a GMAS layout through the model's SaveFile, then remembers the folder.
    /// </summary>
    public class GmasSaveMultiAxisMotionAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// The file dialog
        /// </summary>
        private SaveFileDialog fileDialog = new SaveFileDialog();

        /// <summary>
        /// The GMAS multi axis tool model.
        /// </summary>
        private GmasMultiAxesMotionToolModel _toolModel;

        #endregion

        public void Execute(IToolModel param)
        {
            fileDialog.Filter = Resource.MultipleGmasAxesFilterSave;
            _toolModel = param as GmasMultiAxesMotionToolModel;
            if (_toolModel != null)
            {
                string path = _toolModel.SettingsModel.LoadSavePath;
                // The path is used only if that folder still exists; otherwise the dialog opens in
                // its default location.
                if (Directory.Exists(path))
                {
                    fileDialog.InitialDirectory = path;
                }
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    _toolModel.SaveFile(fileDialog.FileName);
                    _toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                }
            }
        }

        public void Execute()
        {
        }
    }
}
