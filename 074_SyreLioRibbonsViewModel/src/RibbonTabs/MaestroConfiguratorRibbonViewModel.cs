/*
 * Backs a ribbon tab for a configurator tool. It turns the state of the tool model and of device
 * connections into bindable enable and visibility flags, and passes each button press to a command
 * looked up in the shared command repository. Assigning ToolModel hooks handlers for target
 * selection, page changes, user-units selection and parameter changes. Those handlers, and a
 * communication event subscribed on the UI thread in the constructor, recompute the flags through
 * SetButton, InitComboBox and EnableApplyRevertAllButtons. _maestroTarget is re-read from the tool
 * model's GmasTarget on selection and page changes, and it gates the source-drive list used by
 * import from drive.
 */
#region Using Directives

using System;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.GmasConfigurator.Commands;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Tools.Model;
using SyreLio.Ribbons.Core.ViewModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Windows;
using log4net;
using Microsoft.Practices.Prism.Events;


#endregion

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Ribbon tab view model whose buttons act on the tool model held in ToolModel; it needs a tool
    /// model before any button or event handler can do useful work.
    /// </summary>
    public class MaestroConfiguratorRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        /// <summary>
        /// Shared logger, used for target names while the drive list is built and for exceptions
        /// swallowed in EnableApplyRevertAllButtons.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MaestroConfiguratorRibbonViewModel));
        private delegate void VoidDelegate();

        #region Fields

        /// <summary>
        /// Cached from _toolModel.GmasTarget in the selection and page handlers; while it is null,
        /// InitComboBox offers no real drives.
        /// </summary>
        private MaestroTargetModel _maestroTarget;
        /// <summary>
        /// Typed copy of ToolModel; it stays null when the assigned model is not a
        /// GmasConfiguratorToolModel, and every handler checks or reads it.
        /// </summary>
        private GmasConfiguratorToolModel _toolModel;
        /// <summary>
        /// Connected single-axis targets offered as the import source; after InitComboBox it holds
        /// at least one item, because a placeholder is added when none qualify.
        /// </summary>
        private BetterObservableCollection<SingleAxisTargetModel> _comboBoxItems;
        private SingleAxisTargetModel _sourceDrive;

        /// <summary>
        /// Enable and visibility flags bound by the ribbon; each setter raises a change
        /// notification so the bound control updates.
        /// </summary>
        private bool _userUnitsIsVisible;
        private bool _revertAllButtonIsEnabled;
        private bool _applyAllButtonIsEnabled;
        private bool _revertButtonIsEnabled;
        private bool _applyButtonIsEnabled;
        private bool _deviceSaveAndLoadIsEnabled;
        private bool _importFromDriveIsEnabled;
        private bool _resetGMASIsEnabled;
        private bool _resetAxisIsEnabled;
        private bool _applyToAxisIsEnabled;
        private bool _applyAllToAxisIsEnabled;
        #endregion

        #region Properties

        /// <summary>
        /// Swapping the tool model moves every event subscription from the old model to the new
        /// one, so only one model drives this tab at a time.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    // Must run before the field is overwritten, since the unsubscribe code reads
                    // the old model through _toolModel and ToolModel.
                    UnsubscribeToolModelEvents();
                }
                // The as cast leaves _toolModel null for a model of another type, so no handlers
                // are hooked and the getter then returns null.
                _toolModel = value as GmasConfiguratorToolModel;
                if (_toolModel != null)
                {
                    SubscribeToolModelEvents();
                }
            }
        }

        public BetterObservableCollection<SingleAxisTargetModel> ComboBoxItems
        {
            get { return _comboBoxItems; }
            set
            {
                _comboBoxItems = value;
            }
        }

        /// <summary>
        /// Raises a change so the combo box shows the item InitComboBox selects after a rebuild.
        /// </summary>
        public SingleAxisTargetModel SourceDrive
        {
            get { return _sourceDrive; }
            set
            {
                _sourceDrive = value;
                OnPropertyChanged("SourceDrive");
            }
        }
        public bool UserUnitsIsVisible
        {
            get { return _userUnitsIsVisible; }
            set
            {
                _userUnitsIsVisible = value;
                OnPropertyChanged("UserUnitsIsVisible");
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

        public bool ApplyAllButtonIsEnabled
        {
            get { return _applyAllButtonIsEnabled; }
            set
            {
                _applyAllButtonIsEnabled = value;
                OnPropertyChanged("ApplyAllButtonIsEnabled");
            }
        }

        public bool RevertButtonIsEnabled
        {
            get { return _revertButtonIsEnabled; }
            set
            {
                _revertButtonIsEnabled = value;
                OnPropertyChanged("RevertButtonIsEnabled");
            }
        }

        public bool ApplyButtonIsEnabled
        {
            get { return _applyButtonIsEnabled; }
            set
            {
                _applyButtonIsEnabled = value;
                OnPropertyChanged("ApplyButtonIsEnabled");
            }
        }

        public bool DeviceSaveAndLoadIsEnabled
        {
            get { return _deviceSaveAndLoadIsEnabled; }
            set
            {
                _deviceSaveAndLoadIsEnabled = value;
                OnPropertyChanged("DeviceSaveAndLoadIsEnabled");
            }
        }

        public bool ImportFromDriveIsEnabled
        {
            get { return _importFromDriveIsEnabled; }
            set
            {
                _importFromDriveIsEnabled = value;
                OnPropertyChanged("ImportFromDriveIsEnabled");
            }
        }

        public bool ResetGMASIsEnabled
        {
            get { return _resetGMASIsEnabled; }
            set
            {
                _resetGMASIsEnabled = value;
                OnPropertyChanged("ResetGMASIsEnabled");
            }
        }

        public bool ResetAxisIsEnabled
        {
            get { return _resetAxisIsEnabled; }
            set
            {
                _resetAxisIsEnabled = value;
                OnPropertyChanged("ResetAxisIsEnabled");
            }
        }

        public bool ApplyToAxisIsEnabled
        {
            get { return _applyToAxisIsEnabled; }
            set
            {
                _applyToAxisIsEnabled = value;
                OnPropertyChanged("ApplyToAxisIsEnabled");
            }
        }

        public bool ApplyAllToAxisIsEnabled
        {
            get { return _applyAllToAxisIsEnabled; }
            set
            {
                _applyAllToAxisIsEnabled = value;
                OnPropertyChanged("ApplyAllToAxisIsEnabled");
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command is built in InitializeButtons without a can-execute check, so the ribbon
        /// enables buttons through the IsEnabled flags above.
        /// </summary>
        public RelayCommand DeviceLoadCommand { get; set; }
        public RelayCommand DeviceSaveCommand { get; set; }
        public RelayCommand AxisResetCommand { get; set; }
        public RelayCommand GmasResetCommand { get; set; }
        public RelayCommand ImportFromDriveCommand { get; set; }
        public RelayCommand ApplyAllCommand { get; set; }
        public RelayCommand RevertAllCommand { get; set; }
        public RelayCommand ApplyCommand { get; set; }
        public RelayCommand RevertCommand { get; set; }
        public RelayCommand ApplyToAxesCommand { get; set; }
        public RelayCommand ApplyAllToAxesCommand { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates the drive list and commands, listens for connection events, and starts with the
        /// device buttons off.
        /// </summary>
        public MaestroConfiguratorRibbonViewModel()
        {
            ComboBoxItems = new BetterObservableCollection<SingleAxisTargetModel>();
            
            InitializeButtons();
            // ThreadOption.UIThread makes the handler run on the UI thread, so the property
            // notifications it raises reach bound controls on the dispatcher.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEvent, ThreadOption.UIThread);
            // With false, SetButton does not read ToolModel, so this works before a tool model is
            // assigned.
            SetButton(false);
        }

        #endregion

        private void InitializeButtons()
        {
            DeviceLoadCommand = new RelayCommand(DeviceLoadExec);
            DeviceSaveCommand = new RelayCommand(DeviceSaveExec);
            AxisResetCommand = new RelayCommand(AxisResetExec);
            GmasResetCommand = new RelayCommand(MaestroResetExec);
            ImportFromDriveCommand = new RelayCommand(ImportFromDriveExec);
            ApplyAllCommand = new RelayCommand(ApplyAllExec);
            RevertAllCommand = new RelayCommand(RevertAllExec);
            ApplyCommand = new RelayCommand(ApplyExec);
            RevertCommand = new RelayCommand(RevertExec);
            ApplyToAxesCommand = new RelayCommand(ApplyToAxesExec);
            ApplyAllToAxesCommand = new RelayCommand(ApplyAllToAxesExec);
        }

        /// <summary>
        /// Events count only while the tool is active and a target is selected. An event for the
        /// tool's own GmasTarget turns the device buttons on or off, and any other event type for
        /// it is ignored. An event for another GMAS or DriveNG target rebuilds the source-drive
        /// list, because the set of connected drives may have changed.
        /// </summary>
        private void CommunicationEvent(CommunicationEventData data)
        {
            // The SelectedTarget check matters because SetButton(true) reads
            // ToolModel.SelectedTarget.TargetType.
            if (_toolModel != null && (_toolModel.Active && (data.TargetModel != null && (ToolModel.SelectedTarget != null))))
            {
                if (data.TargetModel.Equals(_toolModel.GmasTarget))
                {
                    // TargetInitializationCompleted enables the buttons as Connect does, so they also come
                    // on once the records are loaded.
                    if (data.CommunicationEventType == CommunicationEventType.Connect || data.CommunicationEventType == CommunicationEventType.TargetInitializationCompleted)
                    {
                        SetButton(true);
                    }
                    else if (data.CommunicationEventType == CommunicationEventType.Disconnect)
                    {
                        SetButton(false);
                    }
                }
                else if (data.TargetModel.TargetType == TargetType.GMAS || data.TargetModel.TargetType == TargetType.DriveNG)
                {
                    InitComboBox();
                }
            }
        }

        /// <summary>
        /// Sets device-level buttons from connection state and selected target type. Examples:
        /// enabled with a Group selected gives save/load and GMAS reset on, both apply-to-axis
        /// buttons off and axis reset on. Enabled with a DriveNGGMASNetwork axis on the
        /// BiQuadSetback page gives apply-to-axis off, apply-all-to-axis on and axis reset on.
        /// Disabled turns every device button off.
        /// </summary>
        private void SetButton(bool enable)
        {
            DeviceSaveAndLoadIsEnabled = enable;
            ResetGMASIsEnabled = enable;
            // This value is final only when disabling; the enable branch below replaces it
            // according to target type.
            ResetAxisIsEnabled = enable;
            if (enable)
            {
                // Apply to axis, apply all to axis and per-axis reset only make sense on a
                // controller axis target (a Gold or SimplIQ drive of its network).
                if (ToolModel.SelectedTarget.TargetType == TargetType.DriveNGGMASNetwork || ToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                {
                    // A direct cast, so a non-null CurrentPage of another type throws
                    // InvalidCastException; a null page leaves ApplyToAxisIsEnabled off.
                    var page = (GmasConfiguratorPageVM)_toolModel.CurrentPage;
                    if (page != null && page.ID != GmasConfiguratorPageModelID.BiQuadSetback)
                    {
                        ApplyToAxisIsEnabled = true;
                    }
                    else
                    {
                        ApplyToAxisIsEnabled = false;
                    }
                    ApplyAllToAxisIsEnabled = true;
                    ResetAxisIsEnabled = true; 
                }
                else
                {
                    ApplyToAxisIsEnabled = false;
                    ApplyAllToAxisIsEnabled = false;
                    // For non-axis targets, only a Group keeps axis reset; any other type, such as
                    // the GMAS itself, turns it off.
                    ResetAxisIsEnabled = ToolModel.SelectedTarget.TargetType == TargetType.Group; 
                }
            }
            else
            {
                ApplyToAxisIsEnabled = false;
                ApplyAllToAxisIsEnabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the import-source list from the workspace. Example: two single-axis targets,
        /// one connected, gives a list with that one drive, import enabled and that drive selected.
        /// With no connected drive, or with _maestroTarget null, the list holds only a placeholder
        /// named None and import is disabled.
        /// </summary>
        private void InitComboBox()
        {
            // Cleared first so that repeated connection events do not duplicate entries.
            ComboBoxItems.Clear();
            if (_maestroTarget != null )
            {
                var wsModel = MainModel.Instance.Workspace;
                foreach (TargetModel targetModel in wsModel.Targets)
                {
                    if (targetModel is SingleAxisTargetModel)
                    {
                        var model = (targetModel as SingleAxisTargetModel);
                        Log.Debug("targetModel Name-" + targetModel.Name);

                        // Only connected drives are offered as a source.
                        if (model.Connected)
                        {
                            ComboBoxItems.Add(model);
                        }
                    }
                }
            }
            if (ComboBoxItems.Count == 0)
            {
                // The placeholder is a new model that is not in the workspace; it keeps index 0
                // valid for the assignment below.
                SingleAxisTargetModel noneModel = new SingleAxisTargetModel { Name = NotationConventions.None };
                ComboBoxItems.Add(noneModel);
                ImportFromDriveIsEnabled = false;
            }
            else
            {
                ImportFromDriveIsEnabled = true;
            }

            // Always selects the first entry, so any earlier user choice is dropped on each
            // rebuild.
            SourceDrive = ComboBoxItems[0];
        }

        /// <summary>
        /// The user-units controls show only on the AxisFeedBack and GroupUnits pages, the two
        /// pages ImportFromDriveExec writes to. On BiQuadSetback the method returns after setting
        /// visibility and leaves ApplyToAxisIsEnabled as it was. Unlike SetButton, this handler
        /// also requires the selected target to be connected before it enables apply to axis.
        /// </summary>
        private void UUCommandSelectionChangedEvent(object sender, EventArgs e)
        {
            if (_toolModel != null)
            {
                if (_toolModel.CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.AxisFeedBack || _toolModel.CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.GroupUnits)
                {
                    UserUnitsIsVisible = true;
                }
                else
                {
                    UserUnitsIsVisible = false;
                }
                if(_toolModel.CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.BiQuadSetback)
                {                     
                    return;
                }
                if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
                {
                    if (ToolModel.SelectedTarget.TargetType == TargetType.DriveNGGMASNetwork || ToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                    {
                        ApplyToAxisIsEnabled = true;
                    }
                    else
                    {
                        ApplyToAxisIsEnabled = false;
                    }
                }
                else
                {
                    ApplyToAxisIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Re-reads the GMAS target, then sets the buttons from its connection state and rebuilds
        /// the drive list. With no tool model or no GMAS target, the buttons and list keep their
        /// previous state.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (_toolModel == null) return;
            _maestroTarget = _toolModel.GmasTarget;
            if (_maestroTarget == null) return;
            SetButton(_maestroTarget.Connected);
            InitComboBox();
        }

        /// <summary>
        /// Page changes can alter only ApplyToAxisIsEnabled, which depends on the current page, so
        /// only SetButton is rerun here and the drive list is left alone.
        /// </summary>
        protected virtual void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            _maestroTarget = _toolModel.GmasTarget;
			if (_maestroTarget == null) return;
            SetButton(_maestroTarget.Connected);
        }

        /// <summary>
        /// Each button handler follows the same pattern. It looks up a command by type in the
        /// shared repository and runs it with _toolModel as the parameter; if the type is not
        /// registered, the press does nothing.
        /// </summary>
        private void ApplyAllExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorApplyAllCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void RevertAllExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorRevertAllCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void ApplyExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorApplyCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void RevertExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorRevertCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void ApplyAllToAxesExec()
        {
            // Runs ApplyToAllAxesCommand, the repository command for the apply-all-to-axes button.
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ApplyToAllAxesCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void ApplyToAxesExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ApplyToAxesCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void DeviceLoadExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorLoadGmasCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void DeviceSaveExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorSaveGmasCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        /// <summary>
        /// Resets the axis through the axis-level reset-to-default command; MaestroResetExec below
        /// resets the whole GMAS.
        /// </summary>
        private void AxisResetExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorResetToDefaultAxisGmasCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        private void MaestroResetExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(GmasConfiguratorResetToDefaultGmasCommand));
            if (command != null)
            {
                command.Execute(_toolModel);
            }
        }

        /// <summary>
        /// Copies display-unit settings from the selected source drive into the current page; pages
        /// other than AxisFeedBack and GroupUnits are left unchanged. Unit kinds are cast between
        /// enum types by numeric value. Factors below 1 are raised to 1: a PositionUnitsFactor of
        /// 0.5 gives a ratio of 1, and 1000 stays 1000.
        /// </summary>
        private void ImportFromDriveExec()
        {
            if (SourceDrive != null && _toolModel != null)
            {
                // With the None placeholder selected, DisplayUnitsModel comes from a freshly built
                // model, but the import button is disabled in that case.
                if (_toolModel.CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.AxisFeedBack)
                {
                    var page = _toolModel.CurrentGmasConfiguratorPage as AxisFeedbackPageModel;
                    if (page != null)
                    {
                        page.PositionUnitsIndex = (GmasConfigurator.Model.PositionDisplayUnits)SourceDrive.DisplayUnitsModel.PositionUnits;
                        page.PositionUnitsRatio = SourceDrive.DisplayUnitsModel.PositionUnitsFactor < 1 ? 1 : SourceDrive.DisplayUnitsModel.PositionUnitsFactor;
                        page.VelocityUnitsIndex = (GmasConfigurator.Model.VelocityDisplayUnits)SourceDrive.DisplayUnitsModel.VelocityUnits;
                        page.VelocityUnitsRatio = SourceDrive.DisplayUnitsModel.VelocityUnitsFactor < 1 ? 1 : SourceDrive.DisplayUnitsModel.VelocityUnitsFactor;
                    }
                }
                // Same four assignments as for AxisFeedBack, here aimed at the group units page
                // model.
                if (_toolModel.CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.GroupUnits)
                {
                    var page = _toolModel.CurrentGmasConfiguratorPage as GroupUnitsPageModel;
                    if (page != null)
                    {
                        page.PositionUnitsIndex = (GmasConfigurator.Model.PositionDisplayUnits)SourceDrive.DisplayUnitsModel.PositionUnits;
                        page.PositionUnitsRatio = SourceDrive.DisplayUnitsModel.PositionUnitsFactor < 1 ? 1 : SourceDrive.DisplayUnitsModel.PositionUnitsFactor;
                        page.VelocityUnitsIndex = (GmasConfigurator.Model.VelocityDisplayUnits)SourceDrive.DisplayUnitsModel.VelocityUnits;
                        page.VelocityUnitsRatio = SourceDrive.DisplayUnitsModel.VelocityUnitsFactor < 1 ? 1 : SourceDrive.DisplayUnitsModel.VelocityUnitsFactor;
                    }
                }

            }
        }

        #region Events

        /// <summary>
        /// Both the parameter-updated and parameter-removed events go to one handler, because
        /// either one can change whether there are pending changes to apply or revert.
        /// </summary>
        private void SubscribeToolModelEvents()
        {
            ToolModel.SelectedTargetChanged += (ToolModel_SelectedTargetChanged);
            _toolModel.UUCommandSelectionChangedEvent += (UUCommandSelectionChangedEvent);
            _toolModel.CurrentPageChangeEvent += toolModel_CurrentPageChanged;
            _toolModel.ParamsModel.CanApplyChangedEvent += CanApplyChanged;
            _toolModel.ParamsModel.CanRevertChangedEvent += CanRevertChanged;

            _toolModel.ChangedParams.ParameterUpdatedEvent += ChangedParams_ParameterUpdatedEvent;
            _toolModel.ChangedParams.ParameterRemovedEvent += ChangedParams_ParameterUpdatedEvent;
        }

        /// <summary>
        /// Must remove exactly the handlers added in SubscribeToolModelEvents; ToolModel still
        /// returns the old model here because the field is replaced afterwards.
        /// </summary>
        private void UnsubscribeToolModelEvents()
        {
            ToolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
            _toolModel.UUCommandSelectionChangedEvent -= UUCommandSelectionChangedEvent;
            _toolModel.CurrentPageChangeEvent -= toolModel_CurrentPageChanged;
            _toolModel.ParamsModel.CanApplyChangedEvent -= CanApplyChanged;
            _toolModel.ParamsModel.CanRevertChangedEvent -= CanRevertChanged;

            _toolModel.ChangedParams.ParameterUpdatedEvent -= ChangedParams_ParameterUpdatedEvent;
            _toolModel.ChangedParams.ParameterRemovedEvent -= ChangedParams_ParameterUpdatedEvent;
        }

        private void ChangedParams_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
        {
            EnableApplyRevertAllButtons();
        }
        
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, which blocks the caller until it
        /// finishes. Apply-all and revert-all turn on when ChangedParams holds at least one entry
        /// under the selected target's name; apply-all also needs a connection, while revert-all
        /// does not. For a Group with no entries of its own, any axis in the group with a changed
        /// parameter belonging to an AxisFeedBack page turns them on.
        /// </summary>
        void EnableApplyRevertAllButtons()
        {
            Application.Current.Dispatcher.Invoke(new Action(
                () =>
                    {
                        try
                        {
                            // Changed parameters are keyed by target name, so lookups use
                            // SelectedTarget.Name.
                            if (_toolModel != null && _toolModel.SelectedTarget != null && _toolModel.ChangedParams.Parameters.ContainsKey(_toolModel.SelectedTarget.Name) &&
                                 _toolModel.ChangedParams.Parameters[_toolModel.SelectedTarget.Name].Parameters.Count > 0)
                            {
                                ApplyAllButtonIsEnabled = _toolModel.SelectedTarget.Connected;
                                RevertAllButtonIsEnabled = true;
                            }
                            else
                            {
                                ApplyAllButtonIsEnabled = false;
                                RevertAllButtonIsEnabled = false;
                                if (_toolModel != null && _toolModel.SelectedTarget != null && _toolModel.SelectedTarget.TargetType == TargetType.Group)
                                {
                                    // Example: a group with axes A and B, where only B has a
                                    // changed AxisFeedBack parameter, still enables revert-all,
                                    // and enables apply-all if the group is connected.
                                    var names = _toolModel.GetAxisInGroup();
                                    foreach (var name in names)
                                    {
                                        foreach (var page in _toolModel.PageDictionary.Values)
                                        {
                                            var model = (GmasConfiguratorPageVM)page;
                                            if ((model != null) && (model.ParamNames != null) && (model.ID == GmasConfiguratorPageModelID.AxisFeedBack) && _toolModel.ChangedParams.ContainsAtLeastOne(name, model.ParamNames))
                                            {
                                                ApplyAllButtonIsEnabled = _toolModel.SelectedTarget != null && _toolModel.SelectedTarget.Connected;
                                                RevertAllButtonIsEnabled = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged at debug level and swallowed; any flags set
                            // before the throw keep their new values.
                            Log.Debug("Exception -", ex);
                        }
                    }));
           
        }

        /// <summary>
        /// The single apply button follows ParamsModel.CanApply, and then the apply-all and
        /// revert-all flags are recomputed.
        /// </summary>
        private void CanApplyChanged(object sender, EventArgs args)
        {
            ApplyButtonIsEnabled = _toolModel.ParamsModel.CanApply;
            {
                EnableApplyRevertAllButtons();
            }
        }

        private void CanRevertChanged(object sender, EventArgs args)
        {
            // The single revert button follows ParamsModel.CanRevert, and then the apply-all and
            // revert-all flags are recomputed.
            RevertButtonIsEnabled = _toolModel.ParamsModel.CanRevert;
            {
                EnableApplyRevertAllButtons();
            }
        }


        #endregion Events

        /// <summary>
        /// Returns a fixed key that identifies this tab's help topic.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "EASII_Infrastructure_Ribbon_MaestroConfiguratorTab";
            }
        }
    }
}
