/*
 * Handles the "new settings" action by replacing the tool view model's experiment settings with a
 * fresh default settings object. When the selected target has unsaved changes, the user must first
 * confirm through a warning panel, and cancelling leaves everything untouched. Any exception is
 * logged rather than passed to the caller.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Model;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationNewCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Always enabled; the CanExecuteChanged event is never raised in this class.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                AutomatedIdentificationToolViewModel viewModel = parameter as AutomatedIdentificationToolViewModel;
                if ((viewModel.Model == null) || (null == viewModel.Model))
                {
                    return;
                }
                // The prompt appears only when a target is selected and its view model reports
                // changes; with no selected target the new settings are applied without asking.
                if (viewModel.SelectedTargetVM != null && viewModel.SelectedTargetVM.HasChanges)
                {
                    if (MessagePanel.ShowWarningMessagePanel(Properties.Resources.NewFileTitle, Properties.Resources.LoseUnsavedChangesMessge, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                }
                viewModel.SetNewExperimentSettingsModel(new AutomatedIdentificationExperimentSettingsModel());
            }
            catch (Exception e)
            {
                log.Error("Automated Identification: Failed during create new settings file", e);
            }
        }
    }
}
