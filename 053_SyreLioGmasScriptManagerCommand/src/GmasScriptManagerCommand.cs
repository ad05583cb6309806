/*
 * Base command for the script manager that keeps its CanExecute state in step with a
 * GmasScriptManagerToolModel. Setting ToolModel detaches the handlers from the previous model and
 * attaches them to the new model's selected target, script model and runtime model. A later change
 * of script model or target moves those subscriptions along. Each handler recalculates the state
 * through UpdateCanExecute, and a Messenger communication event for the selected target does the
 * same. The register and update methods are virtual, so derived commands can add their own
 * conditions.
 */
using System;
using SyreLio.Core.UI.WPF;
using SyreLio.GmasScriptManager.Command;
using SyreLio.GmasScriptManager.Model;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;
using System.ComponentModel;
using SyreLio.Core.Base.Prism;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.GmasScriptManager.Command
{
    public class GmasScriptManagerCommand : CommandImpl, ICommandWithToolModel
    {
        public GmasScriptManagerCommand()
        {
            // Subscribing with ThreadOption.UIThread runs the handler, and any CanExecuteChanged
            // it raises, on the UI thread.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEventHandler, ThreadOption.UIThread);
        }

        #region ICommandWithToolModel implementation
        /// <summary>
        /// Get or set the scriptManager tool model
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Unregistering must happen before the field is replaced, because the unregister
                // methods read _toolModel and would otherwise detach from the new model.
                if (_toolModel != null)
                {
                    UnregisterToolModelEvents();
                }

                // Any value that is not a GmasScriptManagerToolModel leaves the field null, so no
                // events are registered and no update runs here.
                _toolModel = value as GmasScriptManagerToolModel;

                if (_toolModel != null)
                {
                    RegisterToolModelEvents();

                    // A hidden tool skips the update; ToolModel_VisibleChanged recalculates the
                    // state once the tool becomes visible.
                    if (_toolModel.Visible)
                    {
                        this.UpdateCanExecute();
                    }
                }
            }
        }
        /// <summary>
        /// Every handler below reads this field rather than the event sender.
        /// </summary>
        protected GmasScriptManagerToolModel _toolModel;
        #endregion


        protected virtual void RegisterToolModelEvents()
        {
            // The selected target's PropertyChanged is watched so that a change of
            // IsOperationalMode refreshes the state.
            RegisterTargetModelEvents(_toolModel.SelectedTarget);

            _toolModel.SelectedTargetChanged += ToolModelSelectedTargetChanged;
            _toolModel.VisibleChanged += ToolModel_VisibleChanged;

            _toolModel.ScriptModelChangedEvent += ToolModel_ScriptModelChangedEvent;
            if (_toolModel.ScriptModel != null)
            {
                // Both events share one handler, which also reattaches the current command's
                // IsCommentedChangedEvent.
                _toolModel.ScriptModel.CommandListCollectionChangedEvent += ScriptModel_ScriptCommandsChanged;
                _toolModel.ScriptModel.SelectedCommandsChangedEvent += ScriptModel_ScriptCommandsChanged;
            }

            if (_toolModel.RuntimeModel != null)
            {
                _toolModel.RuntimeModel.RunningStateChangedEvent += new GmasScriptRuntimeModel.RunningStateChangedHandler(RuntimeModel_RunningStateChangedEvent);
                _toolModel.RuntimeModel.IsVaildRunningEvent += RuntimeModel_IsVaildRunningEvent;
            }
        }

        private void RuntimeModel_IsVaildRunningEvent(object sender, EventArgs e)
        {
            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }

        protected virtual void RegisterTargetModelEvents(TargetModel targetModel)
        {
            if (targetModel != null)
            {
                targetModel.PropertyChanged += SelectedTarget_IsOperationalModePropertyChanged;
            }
        }
        protected virtual void ToolModel_VisibleChanged(object source, EventArgs args)
        {
            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }
        private void CommunicationEventHandler(CommunicationEventData data)
        {
            // The target is compared by reference with the selected target, so events for other
            // targets are ignored.
            if (data.TargetModel != null && this.ToolModel != null && this.ToolModel.Visible && data.TargetModel == this.ToolModel.SelectedTarget)
            {
                this.UpdateCanExecute();
            }
        }


        protected virtual void UnregisterToolModelEvents()
        {
            // This must mirror RegisterToolModelEvents with the same handlers, so that nothing
            // stays attached to the old model.
            UnregisterTargetModelEvents(_toolModel.SelectedTarget);

            _toolModel.SelectedTargetChanged -= ToolModelSelectedTargetChanged;
            _toolModel.VisibleChanged -= ToolModel_VisibleChanged;

            _toolModel.ScriptModelChangedEvent -= ToolModel_ScriptModelChangedEvent;
            if (_toolModel.ScriptModel != null)
            {
                _toolModel.ScriptModel.CommandListCollectionChangedEvent -= ScriptModel_ScriptCommandsChanged;
                _toolModel.ScriptModel.SelectedCommandsChangedEvent -= ScriptModel_ScriptCommandsChanged;
            }

            if (_toolModel.RuntimeModel != null)
            {
                _toolModel.RuntimeModel.RunningStateChangedEvent -= RuntimeModel_RunningStateChangedEvent;
                _toolModel.RuntimeModel.IsVaildRunningEvent -= RuntimeModel_IsVaildRunningEvent;
            }
        }

        protected virtual void UnregisterTargetModelEvents(TargetModel targetModel)
        {
            if (targetModel != null)
            {
                targetModel.PropertyChanged -= SelectedTarget_IsOperationalModePropertyChanged;
            }
        }


        #region Update can execute state

        void SelectedTarget_IsOperationalModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property name triggers a refresh. Unlike the other handlers, this one does
            // not check visibility.
            if (e.PropertyName == "IsOperationalMode")
            {
                UpdateCanExecute();
            }
        }
        protected virtual void ToolModelSelectedTargetChanged(Object sender, TargetSelectionEventArgs eventArgs)
        {
            // The old target comes from the event args, because _toolModel.SelectedTarget already
            // holds the new one.
            UnregisterTargetModelEvents(eventArgs.OldTarget);
            RegisterTargetModelEvents(_toolModel.SelectedTarget);

            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }
        void RuntimeModel_RunningStateChangedEvent(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }
        /// <summary>
        /// The script handlers move from the old script model to the new one, so changes in a
        /// replaced script no longer refresh this command.
        /// </summary>
        void ToolModel_ScriptModelChangedEvent(object source, ScriptModelChangedEventArgs args)
        {
            if (args.OldGmasScriptModel != null)
            {
                args.OldGmasScriptModel.CommandListCollectionChangedEvent -= ScriptModel_ScriptCommandsChanged;
                args.OldGmasScriptModel.SelectedCommandsChangedEvent -= ScriptModel_ScriptCommandsChanged;
            }

            if (args.GmasScriptModel != null)
            {
                args.GmasScriptModel.CommandListCollectionChangedEvent += ScriptModel_ScriptCommandsChanged;
                args.GmasScriptModel.SelectedCommandsChangedEvent += ScriptModel_ScriptCommandsChanged;
            }

            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }

        void _toolModel_IsCommentedChangedEvent(object sender, EventArgs e)
        {
            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }

        void ScriptModel_ScriptCommandsChanged(object source, EventArgs args)
        {
            if (_toolModel.ScriptModel.CurrentCommand != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, even when
                // this runs many times for the same current command.
                _toolModel.ScriptModel.CurrentCommand.IsCommentedChangedEvent -= _toolModel_IsCommentedChangedEvent;
                _toolModel.ScriptModel.CurrentCommand.IsCommentedChangedEvent += _toolModel_IsCommentedChangedEvent;
            }

            if (_toolModel != null && _toolModel.Visible)
            {
                this.UpdateCanExecute();
            }
        }
        #endregion

        #region Update command's CanExecute property and raise the event when changed

        private bool _canExecute;
        protected bool CanExecuteProp
        {
            get
            {
                return _canExecute;
            }

            set
            {
                // The setter raises only on a real change; UpdateCanExecute raises again
                // afterwards in any case.
                if (_canExecute != value)
                {
                    _canExecute = value;
                    RaiseCanExecute();
                }
            }
        }

        /// <summary>
        /// The base rule makes the command executable whenever a tool model is set. RaiseCanExecute
        /// is called explicitly because the setter stays silent when the value is unchanged, so
        /// listeners are notified on every update.
        /// </summary>
        protected virtual void UpdateCanExecute()
        {
            CanExecuteProp = (_toolModel != null);
            RaiseCanExecute();
        }

        /// <summary>
        /// Returns the value cached by the last UpdateCanExecute and ignores the parameter.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return _canExecute;
        }
        #endregion
    }
}
