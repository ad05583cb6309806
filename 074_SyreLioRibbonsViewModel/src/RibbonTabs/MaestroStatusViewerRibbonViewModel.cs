/*
 * Links the Maestro status viewer ribbon to the current tool model. It runs three Maestro actions
 * (reset errors, restart, reset error counters) and copies that model's enabled flags and floating
 * state into bindable properties. When the tool model changes, it subscribes to the model's
 * visibility, selected-target and property-change events, and to the selected Maestro target's
 * communication events. Most of these handlers refresh through UpdateUIEx, which calls UpdateUI
 * only while the tool is visible. When the selection changes, the communication subscription moves
 * from the old target to the new one.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.MaestroStatusViewer.ViewModel;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Target.Model.TargetDevices;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Maestro Status Viewer Ribbon ViewModel
    /// </summary>
    public class MaestroStatusViewerRibbonViewModel : DynamicToolVM, IMaestroCommander
    {
        #region Ctor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MaestroStatusViewerRibbonViewModel()
        {
            // Commands are built before the first refresh; if no Maestro tool model is set yet,
            // UpdateUI turns every flag to false.
            InitCommands();
            UpdateUI();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Initialize commands
        /// </summary>
        private void InitCommands()
        {
            // Each command looks up ToolModel again when it runs, so it always acts on the current
            // model. If that model is null or is not an IMaestroCommander, the click does nothing.
            ResetErrorsCommand = new RelayCommand(() =>
            {
                IMaestroCommander maestroToolModel = ToolModel as IMaestroCommander;
                if (maestroToolModel == null)
                    return;
                // The model's own command receives the currently selected target as its parameter,
                // which may be null; that command decides what to do with it.
                maestroToolModel.ResetErrorsCommand.Execute(ToolModel.SelectedTarget);
            });

            RestartMaestroCommand = new RelayCommand(() =>
            {
                IMaestroCommander maestroToolModel = ToolModel as IMaestroCommander;
                if (maestroToolModel == null)
                    return;
                maestroToolModel.RestartMaestroCommand.Execute(ToolModel.SelectedTarget);
            });

            ResetErrorCountersCommand = new RelayCommand(() =>
            {
                IMaestroCommander maestroToolModel = ToolModel as IMaestroCommander;
                if (maestroToolModel == null)
                    return;
                maestroToolModel.ResetErrorCountersCommand.Execute(ToolModel.SelectedTarget);
            });
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Get the Maestro Status Viewer Tool model
        /// </summary>
        public MaestroStatusViewerToolModel MaestroStatusViewerToolModel
        {
            // Returns null when there is no tool model or it is of another type, which is why
            // UpdateUI and OnToolModelChanged check for null first.
            get { return ToolModel as MaestroStatusViewerToolModel; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Update the UI according to the Tool model
        /// </summary>
        protected void UpdateUI()
        {
            if (MaestroStatusViewerToolModel != null)
            {
                 // Runs before the flags are read, so anything it updates is picked up by the four
                 // reads below.
                 MaestroStatusViewerToolModel.CheckMaestroCommandsAccessibility();
                // The target panel shows only while the tool is floating.
                ShowTargetPanel = MaestroStatusViewerToolModel.IsFloating;
                ResetErrorsCommandEnabled = MaestroStatusViewerToolModel.ResetErrorsCommandEnabled;
                RestartMaestroCommandEnabled = MaestroStatusViewerToolModel.RestartMaestroCommandEnabled;
                ResetErrorCountersCommandEnabled = MaestroStatusViewerToolModel.ResetErrorCountersCommandEnabled;
               

            }
            else
            {
                // Without a Maestro tool model, the panel is hidden and all three buttons are
                // disabled.
                ShowTargetPanel = false;
                ResetErrorsCommandEnabled = false;               
                ResetErrorCountersCommandEnabled = false;
                RestartMaestroCommandEnabled = false;
            }
        }
        #endregion

        #region Event Handlers
       
        /// <summary>
        /// Update after the Tool model has changed
        /// </summary>
        protected override void OnToolModelChanged()
        {
            // The base update runs first, so ToolModel below already refers to the new model.
            base.OnToolModelChanged();
            if (MaestroStatusViewerToolModel != null)
            {
                // These subscriptions are added each time the tool model changes, and all of them
                // lead to a UI refresh.
                MaestroStatusViewerToolModel.VisibleChanged += OnVisibilityChanged;
                MaestroStatusViewerToolModel.SelectedTargetChanged += OnSelectedTargetChanged;
                MaestroStatusViewerToolModel.PropertyChanged += OnToolModelPropertyChanged;

                // Only the target selected at this moment is subscribed here; later selection
                // changes are handled by OnSelectedTargetChanged.
                MaestroTargetModel target = ToolModel.SelectedTarget as MaestroTargetModel;
                if (target != null)
                {
                    target.CommunicationEvent += OnCommEvent;
                }
            }

            // Runs even when there is no Maestro tool model, so the flags are reset to false.
            UpdateUI();
        }

        /// <summary>
        /// Update after one of the Tool model's properties has changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Arguments</param>
        private void OnToolModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the listed names trigger a refresh; any other property name is ignored. Some
            // names, such as NumberOfDevices, are not copied by UpdateUI but still cause a full
            // refresh.
            switch (e.PropertyName)
            {
                case "NumberOfDevices":
                case "MaxNumberOfDevices":
                case "StartingDeviceNumber":
                case "MaxStartingDeviceNumber":
                case "ResetOrderCommandEnabled":
                case "ResetErrorsCommandEnabled":
                case "RestartMaestroCommandEnabled":
                case "ResetErrorCountersCommandEnabled":
                case "SetDisplayedDevicesCommandEnabled":
                    UpdateUIEx();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Update after communicaiton event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Event Arguments</param>
        private void OnCommEvent(object sender, Communication.Base.CommunicationEventArgs args)
        {
            // Every communication event from the subscribed target refreshes the flags, subject to
            // the visibility check in UpdateUIEx.
            UpdateUIEx();
        }

        /// <summary>
        /// Update after the Tool model visibility has changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Arguments</param>
        private void OnVisibilityChanged(object sender, EventArgs e)
        {
            UpdateUIEx();
        }

        /// <summary>
        /// Update during view exposure
        /// </summary>
        private void UpdateUIEx()
        {
            // Refreshes are skipped while the tool is hidden. When it becomes visible again,
            // VisibleChanged leads back here with Visible true, so the stale flags are updated.
            if (ToolModel != null && ToolModel.Visible)
                UpdateUI();
        }

        /// <summary>
        /// Update after the selected target has changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Event Arguments</param>
        private void OnSelectedTargetChanged(object sender, Target.Model.TargetSelectionEventArgs args)
        {
            // With no event arguments there is no target to move the subscription to, so nothing
            // is refreshed.
            if (args == null)
                return;
            
            MaestroTargetModel oldTarget = args.OldTarget as MaestroTargetModel;
            MaestroTargetModel newTarget = args.NewTarget as MaestroTargetModel;

            // The old target is unsubscribed before the new one is subscribed, so only the
            // selected target's events trigger refreshes. A target that is not a
            // MaestroTargetModel gets no subscription.
            if (oldTarget != null)
                oldTarget.CommunicationEvent -= OnCommEvent;

            if (newTarget != null)
                newTarget.CommunicationEvent += OnCommEvent;

            // Calls UpdateUI directly rather than UpdateUIEx, so a selection change refreshes the
            // flags even while the tool is hidden.
            UpdateUI();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Reset errors command
        /// </summary>
        public ICommand ResetErrorsCommand
        { 
            get { return _resetErrorsCommand; } 
            // The setter is protected so only this class and subclasses can replace the command;
            // raising PropertyChanged lets bound buttons pick up the new instance.
            protected set
            {
                _resetErrorsCommand = value;
                OnPropertyChanged("ResetErrorsCommand");
            }
        }
        private ICommand _resetErrorsCommand = null;
        
        /// <summary>
        /// Reset errors command enabled
        /// </summary>
        public bool ResetErrorsCommandEnabled
        {
            get { return _resetErrorsCommandEnabled; }
            // PropertyChanged is raised on every set, even when the value does not change. Because
            // UpdateUI writes all three enabled flags on each refresh, every refresh notifies all
            // of those bindings.
            set
            {
                _resetErrorsCommandEnabled = value;
                OnPropertyChanged("ResetErrorsCommandEnabled");
            }
        }
        private bool _resetErrorsCommandEnabled = false;

        /// <summary>
        /// Reset error counters command
        /// </summary>
        public ICommand ResetErrorCountersCommand
        {
            get { return _resetErrorCountersCommand; }
            protected set
            {
                _resetErrorCountersCommand = value;
                OnPropertyChanged("ResetErrorCountersCommand");
            }
        }
        private ICommand _resetErrorCountersCommand = null;

        /// <summary>
        /// Reset error counters command enabled
        /// </summary>
        public bool ResetErrorCountersCommandEnabled
        {
            get { return _resetErrorCountersCommandEnabled; }
            set
            {
                _resetErrorCountersCommandEnabled = value;
                OnPropertyChanged("ResetErrorCountersCommandEnabled");
            }
        }
        private bool _resetErrorCountersCommandEnabled = false;

        /// <summary>
        /// Restart maestro command
        /// </summary>
        public ICommand RestartMaestroCommand
        {
            get { return _restartMaestroCommand; }
            protected set
            {
                _restartMaestroCommand = value;
                OnPropertyChanged("RestartMaestroCommand");
            }
        }
        private ICommand _restartMaestroCommand = null;

        /// <summary>
        /// Restart maestro command enabled
        /// </summary>
        public bool RestartMaestroCommandEnabled
        {
            get { return _restartMaestroCommandEnabled; }
            set
            {
                _restartMaestroCommandEnabled = value;
                OnPropertyChanged("RestartMaestroCommandEnabled");
            }
        }
        private bool _restartMaestroCommandEnabled = false;
        #endregion

        /// <summary>
        /// Ribbon help key
        /// </summary>
        public override string HelpKey => "EASII_Infrastructure_Ribbon_MaestroStatusViewerTab";
    }
}
