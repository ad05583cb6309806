/*
 * Saves the Move-and-Settle experiment settings of the tool view model passed as the command
 * parameter. If the selected target has no settings path model, or its file was never saved, the
 * same parameter goes to the save-as command. Otherwise the settings are written over the existing
 * file through MoveAndSettleSaveUtils.SaveMapFile, which happens only for an existing ".msx" file.
 * The tool's change flag is cleared when that write succeeds. A missing file, or any exception, is
 * logged and shown to the user as a failed save through the error dispatching service.
 */
using System;
using System.IO;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.UI;
using SyreLio.Controller.Action;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.Model;
using SyreLio.ErrorProcessing;

namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    ///###########################################################################################
    /// <summary>
    /// Save When ExperimentBase tool is shown
    /// </summary>
    public class MoveAndSettleExperimentSettingsSaveCommand : ICommand
    {
        /// <summary>
        /// Shared logger for every instance; it records each attempted save path and each failure.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleExperimentSettingsSaveCommand));

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // The command is always enabled; the parameter is checked only inside Execute.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter must be the tool view model; for any other object the cast yields
            // null.
            MoveAndSettleToolViewModel toolVM = parameter as MoveAndSettleToolViewModel;
            ExperimentBaseModel experimentSettingsVM = toolVM.Model;
            try
            {
                if (experimentSettingsVM != null)
                {
                    //判断是否已经保存，没有先保存
                    FilePathModel filePathModel = null;
                    // The path model is read only when both the selected target and its view model
                    // are set; otherwise filePathModel stays null and the save-as route is taken.
                    if (toolVM.SelectedTarget != null && toolVM.SelectedTargetVM != null)
                    {
                        filePathModel = toolVM.SelectedTargetVM.SettingsFilePathModel;
                    }
                    // A file that was never saved has no location to write to, so the user is sent
                    // through save-as instead.
                    if (filePathModel == null || !filePathModel.IsSaved)
                    {
                        MoveAndSettleExperimentSettingsSaveAsCommand saveAsCommand = new MoveAndSettleExperimentSettingsSaveAsCommand();
                        saveAsCommand.Execute(parameter);
                    }
                    else
                    {
                        String path = filePathModel.FullPath;
                        String extension = Path.GetExtension(filePathModel.FileName);
                        // The extension picks the format and the file must already exist; a file
                        // deleted from disk ends in the error branch rather than being recreated.
                        if (!string.IsNullOrEmpty(extension) && File.Exists(path))
                        {
                            log.Info(string.Format("Save File {0}", path));
                            MoveAndSettleSaveUtils utils = new MoveAndSettleSaveUtils();
                            // Case is ignored, so "run.MSX" saves like "run.msx"; any other
                            // extension writes nothing and leaves the change flag set.
                            switch (extension.ToLower())
                            {
                                case ".msx":
                                    if (utils.SaveMapFile(experimentSettingsVM, path, toolVM.SelectedTarget))
                                    {
                                        // The change flag is cleared only when SaveMapFile reports
                                        // success, so a failed write keeps the unsaved state
                                        // visible.
                                        toolVM.UpdateHasChanges(false);
                                    }
                                    break;

                            }
                        }
                        else
                        {
                            log.Error(string.Format("Save File {0} failed\nthe file not exist", filePathModel.FileName));
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FailedSaveFile, false, "SaveFile", new string[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch covers the whole save path, including exceptions thrown by the
                // save-as command.
                log.Error("Save File failed", ex);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FailedSaveFile, false, "SaveFile", new string[0]);
            }
        }

        #endregion
    }
}
