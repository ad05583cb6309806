/*
 * Replaces the Move & Settle tool's experiment with a new, empty one. If a target is selected and
 * has unsaved changes, the user must confirm with OK; Cancel keeps the current experiment. The new
 * model is wrapped in an ExperimentTarget, its flat base targets are added, it is set on the view
 * model, and the change flag is cleared. Exceptions are logged only.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel.Properties;


namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    public class MoveAndSettleExperimentNewCommand : ICommand
    {
        #region Implementation of ICommand

        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleExperimentNewCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                MoveAndSettleToolViewModel viewModel = parameter as MoveAndSettleToolViewModel;

                if (viewModel != null && viewModel.Model != null)
                {
                    // The conditions short-circuit: with no selected target or no changes the
                    // prompt is skipped, and otherwise only OK continues.
                    if (viewModel.SelectedTarget == null || viewModel.SelectedTargetVM.HasChanges == false ||
                        MessagePanel.ShowWarningMessagePanel(Resources.SettingsNewTitle,
                            Resources.SettingsNewMessage, System.Windows.Forms.MessageBoxButtons.OKCancel) ==
                        System.Windows.Forms.DialogResult.OK)
                    {
                        if (viewModel.Model != null && viewModel.Model != null)
                        {
                            ExperimentBaseModel ExperimentModel = new MoveAndSettleModel();

                            ExperimentTarget tempExperimentTargetVM = new ExperimentTarget(ExperimentModel);
                            // Flat base targets are added before SetModel, the same order the load
                            // command uses.
                            viewModel.AddFlatBaseTargets(ExperimentModel.ExperimentSettings.BaseTargets, ExperimentModel);

                            viewModel.SetModel(tempExperimentTargetVM);
                        
                            // The flag is cleared after SetModel, so the new experiment does not
                            // count as unsaved.
                            viewModel.UpdateHasChanges(false);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Move & Settle: Failed during executing New Experiment Settings", exc);
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion

    }
}
