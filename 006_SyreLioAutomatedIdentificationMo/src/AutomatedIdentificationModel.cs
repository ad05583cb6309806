/*
 * Top-level model that pairs the base experiment model with this tool's settings and process
 * models, creating a fresh instance of each when constructed.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Core.Base;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Tuner.Model;
using Common.Logging;

namespace SyreLio.AutomatedIdentification.Model
{
    public class AutomatedIdentificationModel : ExperimentBaseModel
    {
        #region ctor

        public AutomatedIdentificationModel()
        {
            ExperimentSettings = new AutomatedIdentificationExperimentSettingsModel();
            ExperimentProcess = new AutomatedIdentificationExperimentProcessModel();
        }
        #endregion
    }
}
