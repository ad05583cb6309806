using System;
using SyreLio.Core.UI.WPF;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Tool command base class, manages tool model  
    /// </summary>
    public class CommandWithToolModel : CommandImpl, ICommandWithToolModel
    {
        private IToolModel _toolModel;

        /// <summary>
        /// Tool model of this command.
        /// </summary>
        public IToolModel ToolModel
        {
            set
            {
                // Detach from the previous tool model before replacing it, or its events would
                // keep this command alive and raise CanExecute for a tool it no longer follows.
                if (_toolModel != null)
                {
                    UnregisterToolModelEvents();
                }

                _toolModel = value;
                if (_toolModel != null)
                {
                    RegisterToolModelEvents();
                }
            }

            get { return _toolModel; }
        }

        /// <summary>
        /// Register and subscribe to tool model events.
        /// </summary>
        private void RegisterToolModelEvents()
        {
            if (_toolModel != null)
            {
                TargetModel targetModel = _toolModel.SelectedTarget;
                if (targetModel != null)
                {
                    targetModel.PropertyChanged += TargetModelPropertyChanged;
                }
                _toolModel.SelectedTargetChanged += ToolModelSelectedTargetChanged;
            }
        }

        /// <summary>
        /// Target model property has been changed handler method
        /// </summary>       
        private void TargetModelPropertyChanged(object sender, EventArgs e)
        {
            // Any property change on the selected target may alter whether the command can run.
            RaiseCanExecute();
        }

        /// <summary>
        /// Unregister and unsubscribe to tool model events.
        /// </summary>
        private void UnregisterToolModelEvents()
        {
            if (_toolModel != null)
            {
                // Unsubscribes from whatever target is selected now, which must be the same one
                // subscribed when the model was attached or by the last selection change.
                UnregisterTargetModelEvents(_toolModel.SelectedTarget);
                _toolModel.SelectedTargetChanged -= ToolModelSelectedTargetChanged;
            }
        }
        /// <summary>
        /// Tool model Selected target has changed handler method 
        /// </summary>
        protected virtual void ToolModelSelectedTargetChanged(
                                    object sender, TargetSelectionEventArgs eventArgs)
        {
            // When the same target is reselected, resubscribing would add a second PropertyChanged
            // handler and raise CanExecute twice per change.
            if (!object.ReferenceEquals(eventArgs.NewTarget, eventArgs.OldTarget))
            {
                UnregisterTargetModelEvents(eventArgs.OldTarget);
                // Subscribes to the current SelectedTarget rather than NewTarget; the two are
                // taken to be the same reference when this event fires.
                RegisterTargetModelEvents(_toolModel.SelectedTarget);
            }
            // Raised even when the target is unchanged, so a reselection still re-checks whether
            // the command may run.
            RaiseCanExecute();
        }

        /// <summary>
        /// Register and subscribe to target model events
        /// </summary>
        private void RegisterTargetModelEvents(TargetModel targetModel)
        {
            if (targetModel != null)
            {
                targetModel.PropertyChanged += TargetModelPropertyChanged;
            }
        }
        /// <summary>
        /// Unregister and unsubscribe to target model events
        /// </summary>
        private void UnregisterTargetModelEvents(TargetModel targetModel)
        {
            if (targetModel != null)
            {
                targetModel.PropertyChanged -= TargetModelPropertyChanged;
            }
        }
    }
}
