namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.ErrorProcessing;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model;
    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Action to save status monitor files
    /// </summary>
    [ActionModel(typeof(SaveStatusMonitorFileActionModel))]
    public class SaveStatusMonitorFileAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private SaveFileDialog saveFileDialog;
        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the save status monitor file action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            // Saves the status-monitor rows, but only if at least one row has both a signal and a
            // target set.
            if (param != null)
            {
                saveFileDialog = new SaveFileDialog();
                saveFileDialog.AddExtension = true;
                string startPosition = param.SettingsModel.LoadSavePath;
                saveFileDialog.InitialDirectory = startPosition;
                saveFileDialog.Filter = Resource.ScriptMonitorFilesFilter;

                // The type check comes after the dialog is set up; other model types just return.
                if (param == null || !(param is StatusMonitorToolModel))
                    return;

                bool anyMonitorRecord = false;

                foreach (StatusMonitorGridRow row in ((StatusMonitorToolModel)param).StatusMonitorGrid)
                {
                    // A row counts only when its Signal is not None and its TargetName is not the
                    // NoneAstr marker.
                    if (row.Signal != NotationConventions.None && row.TargetName != NotationConventions.NoneAstr)
                    {
                        anyMonitorRecord = true;
                        break;
                    }
                }

                // If no row has both values set, a warning is shown and the save dialog never
                // opens.
                if (!anyMonitorRecord)
                {
                    MessagePanel.ShowWarningMessagePanel(Resource.NoFileToSaveHeader,
                                                    Resource.NoFileToSaveMessage,
                                                    MessageBoxButtons.OK);
                    return;
                }

                if(saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    param.SettingsModel.LoadSavePath = Path.GetDirectoryName(saveFileDialog.FileName);
                    try
                    {
                        CustomCommandsUtils.SaveStatusMonitorToFile(saveFileDialog.FileName, param as StatusMonitorToolModel);
                    }
                    catch (Exception ex)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileError, true, "SaveFile", ex.Message);
                    }
                }
            }
        }

        public void Execute()
        {

        }
        #endregion
    }
}
