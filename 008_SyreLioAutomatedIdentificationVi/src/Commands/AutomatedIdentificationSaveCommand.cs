/*
 * Saves the experiment settings to the selected target's current file, or falls back to the Save
 * As flow when no saved file exists yet. Only a direct save clears the view model's changed flag
 * here, because Save As handles its own file path update. Exceptions are logged and shown through
 * the error dispatching service.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Core.Base;
using SyreLio.ErrorProcessing;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationSaveCommand : ICommand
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
                if (viewModel != null)
                {
                    FilePathModel settingsFilePathModel = null;

                    if (viewModel.SelectedTarget != null && viewModel.SelectedTargetVM != null)
                    {
                        settingsFilePathModel = viewModel.SelectedTargetVM.SettingsFilePathModel;
                    }

                    // A null path model covers both "no selected target" and "target without a
                    // path model". IsSaved being false means the file has not been written yet, so
                    // the user must first choose a name.
                    if ((settingsFilePathModel == null) || (!settingsFilePathModel.IsSaved))
                    {
                        AutomatedIdentificationSaveAsCommand saveAsCommand = new AutomatedIdentificationSaveAsCommand();
                        // The same parameter is passed on, so Save As works on the same view
                        // model.
                        saveAsCommand.Execute(parameter);
                    }
                    else
                    {
                        // If the write reports failure, this branch neither logs it nor clears the
                        // changed flag.
                        if (AutomatedIdentificationCommandUtils.SaveSettingsFile(viewModel, settingsFilePathModel.FullPath))
                        {
                            log.Info(String.Format("File {0} Saved successfully", settingsFilePathModel.FullPath));
                            viewModel.UpdateHasChanges(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Save File failed", e);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FailToSaveSettingsFile,
                        true, "SaveFile");
            }
        }
    }
}
