/*
 * Keeps a toolbar button's tooltip key in step with the experiment state. When the command is
 * assigned, the button finds the ExperimentBaseToolViewModel through the command's ToolModel and
 * subscribes to its process's StateChanged event. If the view model has no Model yet, the button
 * waits for ModelChangedEvent and rewires the subscription on each model swap.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Commands;
using SyreLio.View.Model.Toolbar;
using System;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
    public class StartExperimentVmCommand : ToolbarButtonVM
    {
        #region fields

        private ExperimentBaseToolViewModel _viewModel;
        #endregion

        protected override void OnCommandChanged()
        {
            // Only an ExperimentRunCommand whose ToolModel is an ExperimentBaseToolViewModel gets
            // wired. Any other command leaves _viewModel unset.
            ExperimentRunCommand command = Command as ExperimentRunCommand;
            if (command != null && command.ToolModel != null)
            {
                _viewModel = command.ToolModel as ExperimentBaseToolViewModel;
                if (_viewModel != null)
                {
                    if (_viewModel.Model != null)
                    {
                        _viewModel.Model.ExperimentProcess.StateChanged += ExperimentProcess_StateChanged;
                    }
                    else
                    {
                        // The subscription is deferred until a model exists. Later swaps are
                        // handled in Vm_ModelChangedEvent.
                        _viewModel.ModelChangedEvent += Vm_ModelChangedEvent;
                    }
                }
            }
        }

        void Vm_ModelChangedEvent(object sender, Core.Base.EventsArgs.ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            // The handler is detached from the old model first, so the button stops reacting to
            // its state and receives no duplicate notifications.
            if (e.OldValue != null)
            {
                e.OldValue.ExperimentProcess.StateChanged -= ExperimentProcess_StateChanged;
            }
            if (_viewModel.Model != null)
            {
                _viewModel.Model.ExperimentProcess.StateChanged += ExperimentProcess_StateChanged;
            }
        }

        protected virtual void ExperimentProcess_StateChanged(object sender, EventArgs e)
        {
            OnExperimentStateChanged(_viewModel.Model.ExperimentProcess.ExperimentState);
        }

        protected virtual void OnExperimentStateChanged(ExperimentState experimentState)
        {
            // Paused and Executing both show the Continue key, and every other state shows Start.
            if (experimentState == ExperimentState.Paused || experimentState == ExperimentState.Executing)
            {
                ToolTip = "ExperimentTool_Continue";
            }
            else
            {
                ToolTip = "ExperimentTool_Start";
            }
        }
    }
}
