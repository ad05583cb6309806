/*
 * Drives the ribbon tab for an application-tools tool: it exposes commands and bindable flags that
 * show or hide the output-compare and charts groups and enable the device and apply/revert-all
 * buttons. Assigning ToolModel is the entry point: the setter detaches handlers from the previous
 * model, keeps the new value only if it is an ApplicationToolsToolModel, and attaches handlers
 * that recompute the flags when the selected target, the changed-parameter set or the current page
 * changes. A messenger subscription made in the constructor adds a second refresh path for
 * communication events of the selected target. Most command bodies forward to the tool model, or
 * to its current page when that page has the expected type.
 */
using System;
using SyreLio.Recorder.ViewModel;
using SyreLio.Workspace.ViewModel;
using GalaSoft.MvvmLight.Command;
using SyreLio.ApplicationTools.Model;
using System.ComponentModel;
using SyreLio.Tuner.Command;
using SyreLio.ApplicationTools.ViewModel.Commands;
using SyreLio.Controller.Action;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.Tuner.Model;
using SyreLio.Controller.Command;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.TreeWithPages;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class ApplicationToolsRibbonViewModel : RibbonViewModelBase, IToolRibbonTab, INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Receives each new tool model from the ToolModel setter; assigning TargetSelection itself
        /// does not hand it the current model.
        /// </summary>
        private TargetSelectionVM _targetSelection;
        /// <summary>
        /// Null when no model was assigned or the assigned one is not an ApplicationToolsToolModel.
        /// The Exec methods expect it to be set; the CanExecute predicates and visibility code
        /// treat null as false.
        /// </summary>
        private ApplicationToolsToolModel _toolModel;
        /// <summary>
        /// Backing fields for the bindable flags; each setter raises PropertyChanged on every
        /// assignment, even when the value does not change.
        /// </summary>
        private bool _outputCompareGroupIsVisible;
        private bool _chartsGroupIsVisible;
        private bool _deviceButtonsIsEnabled;
        private bool _applyAllButtonIsEnabled;
        private bool _revertAllButtonIsEnabled;

        #endregion

        #region Properties

        public TargetSelectionVM TargetSelection
        {
            get { return _targetSelection; }
            set
            {
                _targetSelection = value;
                OnPropertyChanged("TargetSelection");
            }
        }

        public bool OutputCompareGroupIsVisible
        {
            get { return _outputCompareGroupIsVisible; }
            set
            {
                _outputCompareGroupIsVisible = value;
                OnPropertyChanged("OutputCompareGroupIsVisible");
            }
        }

        public bool ChartsGroupIsVisible
        {
            get { return _chartsGroupIsVisible; }
            set
            {
                _chartsGroupIsVisible = value;
                OnPropertyChanged("ChartsGroupIsVisible");
            }
        }

        public bool DeviceButtonsIsEnabled
        {
            get { return _deviceButtonsIsEnabled; }
            set
            {
                _deviceButtonsIsEnabled = value;
                OnPropertyChanged("DeviceButtonsIsEnabled");
            }
        }

        public bool ApplyAllButtonIsEnabled
        {
            get { return _applyAllButtonIsEnabled; }
            set
            {
                _applyAllButtonIsEnabled = value;
                OnPropertyChanged("ApplyAllButtonIsEnabled");
            }
        }

        public bool RevertAllButtonIsEnabled
        {
            get { return _revertAllButtonIsEnabled; }
            set
            {
                _revertAllButtonIsEnabled = value;
                OnPropertyChanged("RevertAllButtonIsEnabled");
            }
        }

        #endregion

        #region Command Properties

        /// <summary>
        /// These nine have no CanExecute predicate, so RelayCommand reports them as always
        /// executable; enablement for device and apply/revert-all buttons is exposed through the
        /// IsEnabled flags instead.
        /// </summary>
        public RelayCommand SaveFileCommand { get; set; }
        public RelayCommand LoadFileCommand { get; set; }
        public RelayCommand ResetCommand { get; set; }
        public RelayCommand ForceUploadCommand { get; set; }
        public RelayCommand ForceDownloadCommand { get; set; }
        public RelayCommand ApplyAllCommand { get; set; }
        public RelayCommand RevertAllCommand { get; set; }
        public RelayCommand ApplyCommand { get; set; }
        public RelayCommand RevertCommand { get; set; }

        public CommandWithToolModel StartOutputCompareCommand { get; set; }
        public CommandWithToolModel StopOutputCompareCommand { get; set; }
        public RelayCommand SaveOutputCompareCommand { get; set; }
        public RelayCommand LoadOutputCompareCommand { get; set; }
        
        public RelayCommand ClearChartsCommand { get; set; }

        #endregion

        #region Constructors

        public ApplicationToolsRibbonViewModel()
            :base()
        {
            // ThreadOption.UIThread makes Prism deliver the event on the UI thread. The handler
            // ignores events until a tool model is assigned.
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<Target.Model.CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, ThreadOption.UIThread);
            InitCommands();
        }

        #endregion

        #region Private Methods

        private void InitCommands()
        {
            // Both are typed as CommandWithToolModel, which derives from CommandImpl, so
            // OnUpdateUI can call RaiseCanExecute on them.
            StartOutputCompareCommand = new StartOutputCompareCommand();
            StopOutputCompareCommand = new StopOutputCompareCommand();

            SaveFileCommand = new RelayCommand(SaveFileExec);
            LoadFileCommand = new RelayCommand(LoadFileExec);
            ResetCommand = new RelayCommand(ResetExec);
            ForceUploadCommand = new RelayCommand(ForceUploadExec);
            ForceDownloadCommand = new RelayCommand(ForceDownloadExec);
            ApplyAllCommand = new RelayCommand(ApplyAllExec);
            RevertAllCommand = new RelayCommand(RevertAllExec);
            ApplyCommand = new RelayCommand(ApplyExec);
            RevertCommand = new RelayCommand(RevertExec);

            // Only these three carry CanExecute predicates, and each depends on the type and state
            // of the tool model's current page.
            SaveOutputCompareCommand = new RelayCommand(SaveOutputCompareExec, CanSaveOutputCompareExec);
            LoadOutputCompareCommand = new RelayCommand(LoadOutputCompareExec, CanLoadOutputCompareExec);
            ClearChartsCommand = new RelayCommand(ClearChartsExec, CanClearChartsExec);
        }

        private void ForceUploadExec()
        {
            // Fully qualified because this class's ForceUploadCommand and ResetCommand properties
            // hide the type names; a new command object is built on every click.
            SyreLio.Tuner.Command.ForceUploadCommand cmd = new SyreLio.Tuner.Command.ForceUploadCommand();
            cmd.Execute(_toolModel);
        }

        private void ForceDownloadExec()
        {
            DownloadAllApplicationToolsPagesCommand cmd = new DownloadAllApplicationToolsPagesCommand();
            cmd.Execute(_toolModel);
        }

        private void SaveFileExec()
        {
            // Fetches the shared SaveDriveAction from the repository by type and runs it against
            // the current tool model.
            SaveDriveAction action = ActionsRepository.Instance.GetIAction(typeof(SaveDriveAction)) as SaveDriveAction;
            action.Execute(_toolModel);
        }

        private void LoadFileExec()
        {
            CommandRepository cmdRepository = CommandRepository.Instance;
            // ToolModel returns the same object as _toolModel.
            cmdRepository.GetCommand(typeof(LoadCommand)).Execute(ToolModel);
        }

        private void ResetExec()
        {
            SyreLio.Tuner.Command.ResetCommand cmd = new SyreLio.Tuner.Command.ResetCommand();
            cmd.Execute(_toolModel);
        }

        private void ApplyAllExec()
        {
            // The ApplyAll, RevertAll, Apply and Revert handlers do not set the apply/revert-all
            // flags themselves. Those flags change only when the model raises its
            // changed-parameter events.
            _toolModel.ApplyAll();
        }

        private void RevertAllExec()
        {
            _toolModel.RevertAllChangedParams();
        }

        private void ApplyExec()
        {
            _toolModel.Apply();
        }

        private void RevertExec()
        {
            _toolModel.Revert();
        }

        private void SaveOutputCompareExec()
        {
            // Acts only when the current page is an output-compare page; on any other page the
            // click does nothing.
            OutputCompareVM vm = _toolModel.CurrentPage as OutputCompareVM;
            if (vm != null)
            {
                OutputCompareSerializer.SaveExcel(vm);
            }
        }

        private void LoadOutputCompareExec()
        {
            OutputCompareVM vm = _toolModel.CurrentPage as OutputCompareVM;
            if (vm != null)
            {
                OutputCompareSerializer.LoadExcel(vm);
            }
        }

        private void ClearChartsExec()
        {
            // Same pattern as the output-compare handlers, for the cogging page.
            CoggingPageVM page = _toolModel.CurrentPage as CoggingPageVM;
            if (page != null)
            {
                page.ClearCharts();
            }
        }

        private bool CanSaveOutputCompareExec()
        {
            bool result = false;

            // Save is allowed whenever an output-compare page is shown, even while it is running.
            // Load adds the not-running condition below.
            if (_toolModel != null && _toolModel.CurrentPage is OutputCompareVM)
            {
                result = true;
            }

            return result;
        }

        private bool CanLoadOutputCompareExec()
        {
            bool result = false;

            if (_toolModel != null && _toolModel.CurrentPage is OutputCompareVM)
            {
                OutputCompareVM vm = _toolModel.CurrentPage as OutputCompareVM;
                // Loading is refused while vm.IsRunning is true.
                if (vm != null && !vm.IsRunning)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// True only for a cogging page that currently reports HasCharts; a null model or any other
        /// page type gives false.
        /// </summary>
        private bool CanClearChartsExec()
        {
            if (_toolModel != null)
            {
                CoggingPageVM page = _toolModel.CurrentPage as CoggingPageVM;
                if (page != null)
                {
                    return page.HasCharts;
                }
            }

            return false;
        }

        private void SubscribeToolModelEvents()
        {
            // SelectedTargetChanged is reached through the IToolModel-typed property and the other
            // four through the concrete field. Updated and removed parameter notifications share
            // one handler.
            ToolModel.SelectedTargetChanged += new Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
            _toolModel.ChangedParamsClearEvent += new EventHandler(ChangedParams_ClearEvent);
            _toolModel.ChangedParamUpdatedEvent += new Target.Model.ParameterUpdated(ChangedParams_ParameterUpdatedEvent);
            _toolModel.ChangedParamRemovedEvent += new Target.Model.ParameterUpdated(ChangedParams_ParameterUpdatedEvent);
            _toolModel.CurrentPageChangeEvent += new EventHandler(ToolModel_CurrentPageChangeEvent);

            // One immediate refresh so the device flag matches the new model without waiting for
            // its first event.
            OnUpdateUI(_toolModel);
        }

        private void UnsubscribeToolModelEvents()
        {
            // Removing with fresh delegate instances works because delegates compare equal when
            // they wrap the same method on the same target. This list must mirror
            // SubscribeToolModelEvents, or the old model keeps calling into this view model.
            ToolModel.SelectedTargetChanged -= new Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
            _toolModel.ChangedParamsClearEvent -= new EventHandler(ChangedParams_ClearEvent);
            _toolModel.ChangedParamUpdatedEvent -= new Target.Model.ParameterUpdated(ChangedParams_ParameterUpdatedEvent);
            _toolModel.ChangedParamRemovedEvent -= new Target.Model.ParameterUpdated(ChangedParams_ParameterUpdatedEvent);
            _toolModel.CurrentPageChangeEvent -= new EventHandler(ToolModel_CurrentPageChangeEvent);

        }

        /// <summary>
        /// Set tool strip visibility according to the current tool being selected.
        /// </summary>
        private void SetToolStripVisibility()
        {
            // Precedence reads this as (model present && page type matches) ? true : false, so a
            // null model hides both groups.
            OutputCompareGroupIsVisible = _toolModel != null && _toolModel.CurrentPage is OutputCompareVM ? true : false;

            ChartsGroupIsVisible = _toolModel != null && _toolModel.CurrentPage is CoggingPageVM ? true : false;
        }

        /// <summary>
        /// Refresh used after subscription and by every handler in this class. It re-raises
        /// CanExecute for start and stop compare, then recomputes the device flag.
        /// </summary>
        protected override void OnUpdateUI(IToolModel toolmodel)
        {
            StartOutputCompareCommand.RaiseCanExecute();
            StopOutputCompareCommand.RaiseCanExecute();

            // Invoke is synchronous: the calling thread waits until the UI thread has set the
            // flag. It needs System.Windows.Application.Current to be non-null.
            System.Windows.Application.Current.Dispatcher.Invoke(new VoidDelegate(delegate()
            {
                // Device buttons need a selected drive that reports Connected. With no model or no
                // drive they are disabled.
                DeviceButtonsIsEnabled = _toolModel != null &&
                _toolModel.SelectedDrive != null &&
                _toolModel.SelectedDrive.Connected ? true : false;
            }));
        }

        /// <summary>
        /// The args are not read, because the flags depend only on the current size of
        /// ChangedParams, which EnableApplyRevertAllButtons re-reads.
        /// </summary>
        private void ChangedParams_ParameterUpdatedEvent(object sender, Target.Model.ParameterChangedEventArgs args)
        {
            EnableApplyRevertAllButtons();
        }

        private void ChangedParams_ClearEvent(object sender, EventArgs e)
        {
            EnableApplyRevertAllButtons();
        }

        /// <summary>
        /// Example: three pending changes with a disconnected target give ApplyAll false and
        /// RevertAll true. Zero changes disable both, whatever the connection. Runs on the UI
        /// thread through a blocking Invoke.
        /// </summary>
        private void EnableApplyRevertAllButtons()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new VoidDelegate(delegate()
            {
                // changedParams->Size==0 - RevertAll/Apply all buttons are disabled
                // changedParams->Size>0 - RevertAll/Apply all buttons are enabled
                if (ToolModel != null && _toolModel.ChangedParams.Size > 0)
                {
                    ApplyAllButtonIsEnabled = ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected ? true : false;
                    RevertAllButtonIsEnabled = true; // Enabled regardless of connection status
                }
                else
                {
                    ApplyAllButtonIsEnabled = false;
                    RevertAllButtonIsEnabled = false;
                }
            }));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The messenger event is global, so it arrives for every target. It is acted on only when
        /// it concerns the selected target of this model, and then refreshes both the device flag
        /// and the apply/revert-all flags.
        /// </summary>
        private void SelectedTarget_CommunicationEvent(Target.Model.CommunicationEventData data)
        {
            if (ToolModel != null && data.TargetModel != null && data.TargetModel == ToolModel.SelectedTarget)
            {
                OnUpdateUI(_toolModel);
                EnableApplyRevertAllButtons();
            }
        }

        private void ToolModel_SelectedTargetChanged(object sender, Target.Model.TargetSelectionEventArgs eventArgs)
        {
            OnUpdateUI(_toolModel);
        }

        /// <summary>
        /// Remembers the page from the previous page change so its HasChartsChangedEvent handler
        /// can be detached. Without this, each visit to a cogging page would add another handler.
        /// </summary>
        private IPageModel lastPage;
        private void ToolModel_CurrentPageChangeEvent(object sender, EventArgs e)
        {
            CoggingPageVM lastCoggingVM = lastPage as CoggingPageVM;
            if (lastCoggingVM != null)
            {
                lastCoggingVM.HasChartsChangedEvent -= new EventHandler(ApplicationToolsRibbon_HasChartsChangedEvent);
            }

            // Attaches only to a cogging page, so a change in that page's charts state triggers
            // OnUpdateUI.
            CoggingPageVM coggingVM = _toolModel.CurrentPage as CoggingPageVM;
            if (coggingVM != null)
            {
                coggingVM.HasChartsChangedEvent += new EventHandler(ApplicationToolsRibbon_HasChartsChangedEvent);
            }

            SetToolStripVisibility();
            OnUpdateUI(_toolModel);

            // Stored after the handlers are swapped, so the next change detaches from this page.
            lastPage = _toolModel != null ? _toolModel.CurrentPage : null;
            
        }

        /// <summary>
        /// Raised by the cogging page currently shown.
        /// </summary>
        private void ApplicationToolsRibbon_HasChartsChangedEvent(object sender, EventArgs e)
        {
            OnUpdateUI(_toolModel);
        }        

        #endregion
        
        #region delegate
        
        /// <summary>
        /// Gives the anonymous methods passed to Dispatcher.Invoke a concrete delegate type.
        /// </summary>
        private delegate void VoidDelegate();

        #endregion

        #region IToolRibbonTab


        /// <summary>
        /// Setting this rewires every event subscription. A value that is not an
        /// ApplicationToolsToolModel is stored as null, which hides both groups and subscribes to
        /// nothing.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set 
            {
                // Detach from the old model first so it stops driving this view model.
                if (_toolModel != null)
                {
                    UnsubscribeToolModelEvents();
                }

                // The as-cast turns any other IToolModel implementation into null.
                _toolModel = value as ApplicationToolsToolModel;
                // The group visibility follows the new model's current page.
                SetToolStripVisibility();
                
                // Keeps the target selector on the same model, including null.
                if (_targetSelection != null)
                {
                    _targetSelection.ToolModel = _toolModel;
                }
                
                if (_toolModel != null)
                {
                    SubscribeToolModelEvents();
                }


                // Raised last, after subscriptions and the initial refresh have run.
                OnPropertyChanged("ToolModel");
            }
        }

        #endregion

        #region RibbonViewModelBase Implementation

        /// <summary>
        /// Return the help key.
        /// </summary>
        public override string HelpKey
        {
            // Fixed string, independent of the model or current page.
            get { return "EASII_Infrastructure_Ribbon_ApplicationToolsTab"; }
        }

        #endregion
    }
}
