namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model;
    using System;
    using System.IO;
    using SyreLio.Core.UI.WPF.LoadScriptDialog;
    using SyreLio.ErrorProcessing;
    using SyreLio.Core.Model;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Loads a status-monitor list from a file, either appending to the grid or using the mode
    /// picked in the load dialog.
    /// </summary>
    [ActionModel(typeof(LoadStatusMonitorFileActionModel))]
    public class LoadStatusMonitorFileAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private OpenFileDialog openFileDialog;
        private StatusMonitorToolModel _toolModel;

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the load status monitor file action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                _toolModel = param as StatusMonitorToolModel;
                // With an empty grid there is nothing to replace, so the dialog is skipped and the
                // file is appended.
                LoadScriptDialogAction mode = LoadScriptDialogAction.Append;
                if (_toolModel != null && _toolModel.StatusMonitorGrid.Count > 0)
                {
                    mode = LoadScriptPanel.ShowDialog();
                }
                // Cancel and None both end the action before any file dialog opens; the row
                // selection below is still refreshed.
                if (mode != LoadScriptDialogAction.Cancel && mode != LoadScriptDialogAction.None)
                {
                    openFileDialog = new OpenFileDialog();
                    openFileDialog.AddExtension = true;
                    string startPosition = param.SettingsModel.LoadSavePath;
                    openFileDialog.InitialDirectory = startPosition;
                    openFileDialog.Filter = Resource.ScriptMonitorFilter;
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            // The folder is stored before loading, so it is kept even if the file
                            // turns out to be unreadable.
                            param.SettingsModel.LoadSavePath = Path.GetDirectoryName(openFileDialog.FileName);
                            CustomCommandsUtils.LoadStatusMonitorFile(openFileDialog.FileName, _toolModel, mode);

                        }
                        catch (Exception)
                        {
                            // Any failure while loading is reported as a file-format error that
                            // names the chosen file.
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "IncorrectFileFormat", new[] { openFileDialog.FileName });
                        }

                    }
                }
            }
            // Runs for every call with a status-monitor model, including a cancelled one.
            if (_toolModel != null)
            {
                _toolModel.SetRowSelectedIndexes();
                _toolModel.IsEnabledSelectAllRows = true;
            }
        }

        public void Execute()
        {

        }

        #endregion
    }
}
