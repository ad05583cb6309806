/*
 * Saves the current Move And Settle experiment under a file name the user picks. Execute takes the
 * tool view model as its parameter and opens a save dialog seeded from the view model's load/save
 * path, its filter index and the selected target's settings file name. It then uses the chosen
 * filter to pick a save routine in MoveAndSettleSaveUtils. On success the view model's filter
 * index and file path are updated. A false result or any exception is logged and reported through
 * ErrorDispatchingService with the "SaveFile" warning.
 */
namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Input;

    using SyreLio.ErrorProcessing;
    using SyreLio.MoveAndSettle.ViewModel.Properties;

    using Common.Logging;
    using System.IO;
    using SyreLio.ExperimentBaseTool.Model;

    public class MoveAndSettleExperimentSettingsSaveAsCommand : ICommand
    {
        /// <summary>
        /// The log object
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleExperimentSettingsSaveAsCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            MoveAndSettleToolViewModel viewModel = parameter as MoveAndSettleToolViewModel;

            ExperimentBaseModel experimentModel = viewModel.Model;
            try
            {
                if (experimentModel != null)
                {
                    SaveFileDialog fileDialog = new SaveFileDialog();

                    // If the stored path no longer exists, InitialDirectory is left unset and the
                    // dialog opens in its default location.
                    if (Directory.Exists(viewModel.SettingsModel.LoadSavePath))
                    {
                        fileDialog.InitialDirectory = viewModel.SettingsModel.LoadSavePath;
                    }

                    fileDialog.Filter = Resources.ExperimentSettingsDialogFilter;

                    fileDialog.FilterIndex = viewModel.ExperimentFilterIndex;
                    if (viewModel.SelectedTarget != null && viewModel.SelectedTargetVM != null)
                    {
                        // The file name is prefilled only when both a target and its view model
                        // are selected.
                        fileDialog.FileName = viewModel.SelectedTargetVM.SettingsFilePathModel.FileName;
                    }

                    fileDialog.FilterIndex = viewModel.ExperimentFilterIndex;
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string filePath = fileDialog.FileName;
                        log.Info(string.Format("Save File {0} As...", filePath));

                        bool saveResult = false;
                        MoveAndSettleSaveUtils moveAndSettleSaveUtils = new MoveAndSettleSaveUtils();
                        // FilterIndex is 1-based and, after ShowDialog, holds the filter the user
                        // chose, so it decides the file format.
                        switch (fileDialog.FilterIndex)
                        {
                            case 1: // Map file name
                                saveResult = moveAndSettleSaveUtils.SaveMapFile(viewModel.Model, filePath, viewModel.SelectedTarget);
                                break;

                            // With this filter saveResult stays false, so the user gets the
                            // failure warning and the stored path is not changed.
                            case 2: // Rec file name
                                //(Experiment Save As dosn't support rec files.)
                                break;
                        }

                        if (saveResult)
                        {
                            // Storing the index makes the next Save As open on the same filter;
                            // the full path is split into name and directory for ResetFilePath.
                            viewModel.ExperimentFilterIndex = fileDialog.FilterIndex;
                            viewModel.ResetFilePath(Path.GetFileName(fileDialog.FileName), Path.GetDirectoryName(fileDialog.FileName), true);
                        }
                        else
                        {
                            log.Error("Save File As... failed");

                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, false, "SaveFile");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Save File As... failed",e);

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, false, "SaveFile");
            }
        }
    }
}
