/*
 * Lets the user choose a file name through a save dialog and writes the current experiment
 * settings there. The dialog opens in the settings model's load/save folder when that folder
 * exists, offers an ".aix" filter, and is pre-filled with the selected target's current file name.
 * A successful save points the view model at the new file. A failed save is only logged, while an
 * exception is logged and also reported through the error dispatching service.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationSaveAsCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            AutomatedIdentificationToolViewModel viewModel = parameter as AutomatedIdentificationToolViewModel;

            try
            {
                if (viewModel == null)
                {
                    return;
                }

                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

                // Directory.Exists returns false for a null or missing path, so in that case the
                // dialog keeps its default starting folder.
                if (Directory.Exists(viewModel.SettingsModel.LoadSavePath))
                {
                    sfd.InitialDirectory = viewModel.SettingsModel.LoadSavePath;
                }

                sfd.Filter =
                    string.Format(SyreLio.AutomatedIdentification.ViewModel.Properties.Resources.ExperimentSettingsDialogFilter,
                    ".aix");

                sfd.FilterIndex = viewModel.ExperimentFilterIndex;

                if (viewModel.SelectedTarget != null && viewModel.SelectedTargetVM != null)
                {
                    sfd.FileName = viewModel.SelectedTargetVM.SettingsFilePathModel.FileName;
                }
                sfd.FilterIndex = viewModel.ExperimentFilterIndex;

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = sfd.FileName;
                    log.Info(String.Format("Save File {0} As...", fileName));
                    // SaveSettingsFile reports success as a bool. Only on success does the view
                    // model take the new name and folder, both split from the chosen full path:
                    // for example, "C:\exp\a.aix" gives "a.aix" and "C:\exp".
                    if (AutomatedIdentificationCommandUtils.SaveSettingsFile(viewModel, fileName))
                    {
                        viewModel.ResetFilePath(Path.GetFileName(sfd.FileName), Path.GetDirectoryName(sfd.FileName), true);
                    }
                    else
                    {
                        log.Error("Save File As... failed");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Save File As... failed", e);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FailToSaveSettingsFile,
                    true, "SaveFile");
            }
        }
    }
}
