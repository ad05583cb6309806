/*
 * Ribbon panel with Apply, Apply All, Revert and Revert All buttons that forward to repository
 * commands of the same types. Each command runs with the tool model, bracketed by setting
 * AllFocused to true and then to false. Enabled state lives in four flags. The single Apply and
 * Revert flags copy the tool model's CanApply and CanRevert when those events fire. The All pair
 * is recomputed whenever the changed-parameter set is updated, loses an entry or is cleared.
 */
using System.Windows;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Target.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using GalaSoft.MvvmLight.Command;
using System;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class DeploymentPanel : TunerPanelBase
    {
        #region Members

        /// <summary>
        /// Availability flags read by the can-execute functions. They start false, so each button
        /// is disabled until an event handler sets its flag.
        /// </summary>
        public bool _canExecApplyCommand;
        public bool _canExecApplyAllCommand;
        public bool _canExecRevertCommand;
        public bool _canExecRevertAllCommand;
      
        #endregion Members

        #region Properties

        /// <summary>
        /// Always reports the panel as visible.
        /// </summary>
        public override bool IsVisibility
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get { return "DeploymentPanel"; }
        }
        #endregion Properties

        #region Commands

        public ICommand ApplyCommand { get; set; }
        public ICommand ApplyAllCommand { get; set; }
        public ICommand RevertCommand { get; set; }
        public ICommand RevertAllCommand { get; set; }
        #endregion Commands

        #region Constructor

        public DeploymentPanel()
        {
            ApplyCommand = new RelayCommand(ApplyCommandExec, ApplyCommandCanExec);
            ApplyAllCommand = new RelayCommand(ApplyAllCommandExec, ApplyAllCommandCanExec);
            RevertCommand = new RelayCommand(RevertCommandExec, RevertCommandCanExec);
            RevertAllCommand = new RelayCommand(RevertAllCommandExec, RevertAllCommandCanExec);
        }

        #endregion Constructor

        #region RelayCommands

        #region ApplyCommand
        /// <summary>
        /// AllFocused is set before the command runs and cleared after it. If the repository
        /// returns no ApplyCommand, only the flag toggle happens.
        /// </summary>
        private void ApplyCommandExec()
        {
            ToolModel.AllFocused = true;

            ApplyCommand applyCommand = CommandRepository.Instance.GetCommand(typeof(ApplyCommand)) as ApplyCommand;

            if (applyCommand != null)
            {
                applyCommand.Execute(ToolModel);
            }

            ToolModel.AllFocused = false;
        }

        #endregion ApplyCommand

        #region ApplyAllCommand

        /// <summary>
        /// Same bracket as ApplyCommandExec, here with ApplyAllCommand.
        /// </summary>
        private void ApplyAllCommandExec()
        {
            ToolModel.AllFocused = true;

            ApplyAllCommand applyAllCommand = CommandRepository.Instance.GetCommand(typeof(ApplyAllCommand)) as ApplyAllCommand;

            if (applyAllCommand != null)
            {
                applyAllCommand.Execute(ToolModel);
            }

            ToolModel.AllFocused = false;
        }

        #endregion ApplyAllCommand

        #region RevertCommand

        /// <summary>
        /// Same bracket; if the repository returns no RevertCommand, nothing runs between the two
        /// flag changes.
        /// </summary>
        private void RevertCommandExec()
        {
            ToolModel.AllFocused = true;

            RevertCommand revertCommand = CommandRepository.Instance.GetCommand(typeof(RevertCommand)) as RevertCommand;

            if (revertCommand != null)
            {
                revertCommand.Execute(ToolModel);
            }

            ToolModel.AllFocused = false;
        }

        #endregion RevertCommand

        #region RevertAllCommand

        private void RevertAllCommandExec()
        {
            ToolModel.AllFocused = true;

            RevertAllCommand revertAllCommand = CommandRepository.Instance.GetCommand(typeof(RevertAllCommand)) as RevertAllCommand;

            if (revertAllCommand != null)
            {
                revertAllCommand.Execute(ToolModel);
            }

            ToolModel.AllFocused = false;
        }

        #endregion RevertAllCommand

        #region Can exec functions
        private bool ApplyCommandCanExec()
        {
            return _canExecApplyCommand;
        }

        private bool ApplyAllCommandCanExec()
        {
            return _canExecApplyAllCommand;
        }

        private bool RevertCommandCanExec()
        {
            return _canExecRevertCommand;
        }

        private bool RevertAllCommandCanExec()
        {
            return _canExecRevertAllCommand;
        }

        #endregion Can exec functions

        #endregion RelayCommands

        /// <summary>
        /// Copies CanRevert at the moment the event fires; the flag is not re-read later.
        /// </summary>
        private void CanRevertChanged(object sender, EventArgs args)
        {
            _canExecRevertCommand = ToolModel.CanRevert;
        }

        /// <summary>
        /// Runs through the application dispatcher, so the flags are updated on the UI thread even
        /// when a parameter event arrives from another thread. With at least one changed parameter
        /// Revert All is enabled, and Apply All additionally needs a selected target that is
        /// connected. With zero changes, or no tool model, both are disabled. Example: two changed
        /// parameters and a disconnected target give Revert All on and Apply All off.
        /// </summary>
        private void EnableApplyRevertAllButtons()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ToolModel != null && ToolModel.ChangedParams.Size > 0)
                {
                    _canExecApplyAllCommand = ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected;
                    _canExecRevertAllCommand = true;
                }

                else
                {
                    _canExecApplyAllCommand = false;
                    _canExecRevertAllCommand = false;
                }
            });
        }

        private void CanApplyChanged(object sender, EventArgs args)
        {
            _canExecApplyCommand = ToolModel.CanApply;
        }

        /// <summary>
        /// Removed-parameter events reuse the updated handler, because both only trigger a
        /// recompute of the All buttons.
        /// </summary>
        protected override void SubscribeToolModelEvents()
        {
            base.SubscribeToolModelEvents();

            ToolModel.CanApplyChangedEvent += CanApplyChanged;
            ToolModel.CanRevertChangedEvent += CanRevertChanged;

            ToolModel.ChangedParamsClearEvent += ChangedParams_ClearEvent;
            ToolModel.ChangedParamUpdatedEvent += ChangedParams_ParameterUpdatedEvent;
            ToolModel.ChangedParamRemovedEvent += ChangedParams_ParameterUpdatedEvent;
        }

        /// <summary>
        /// Mirrors the subscriptions above one for one; any handler added there must be removed
        /// here.
        /// </summary>
        protected override void UnsubscribeToolModelEvents()
        {
            base.UnsubscribeToolModelEvents();
            ToolModel.CanApplyChangedEvent -= CanApplyChanged;
            ToolModel.CanRevertChangedEvent -= CanRevertChanged;

            ToolModel.ChangedParamsClearEvent -= ChangedParams_ClearEvent;
            ToolModel.ChangedParamUpdatedEvent -= ChangedParams_ParameterUpdatedEvent;
            ToolModel.ChangedParamRemovedEvent -= ChangedParams_ParameterUpdatedEvent;
        }

        private void ChangedParams_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
        {
            EnableApplyRevertAllButtons();
        }

        private void ChangedParams_ClearEvent(object sender, EventArgs e)
        {
            EnableApplyRevertAllButtons();
        }

        /// <summary>
        /// Recomputes the All buttons only on a Connect event, since Apply All depends on the
        /// target being connected. Other communication event types are ignored.
        /// </summary>
        private void CommunicationEventHandler(CommunicationEventData data)
        {
            if (data.CommunicationEventType == CommunicationEventType.Connect)
            {
                EnableApplyRevertAllButtons();
            }
        }
    }
}
