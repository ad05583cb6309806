/*
 * Ties the recording ribbon tab to a recorder tool model: its commands start and stop recording,
 * change trigger mode, open the signal and trigger editors, and load, save, apply and manage
 * configuration presets. Most handlers fetch an action from ActionsRepository by type and run it
 * on the tool model or its current recording setup. A preset gallery, PresetItems, is filled from
 * files in a per-user folder and with an extension chosen by tuner mode or target type. The
 * gallery is rebuilt when the tool model is replaced, when the target type changes and after the
 * manage dialog returns true. Dialogs are owned by the floating tool window when the tool floats,
 * otherwise by the main window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SyreLio.Controller.Action;
using SyreLio.Core.Controls.Tools;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Command;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.View;
using SyreLio.Recorder.ViewModel.Ribbon;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Ribbon view model for the recording tab; the tool model field it reads everywhere is
    /// replaced through OnToolModelChanged, which also hands it to the start and stop commands.
    /// </summary>
    public class RecordingRibbonViewModel : RecorderBaseRibbonViewModel
    {
        /// <summary>
        /// Shared by all instances; used only to log exceptions caught while building, saving or
        /// managing presets.
        /// </summary>
        private readonly static ILog _log = LogManager.GetLogger(typeof(RecordingRibbonViewModel));

        /// <summary>
        /// Last size of the signals edit dialog, 550 by 550 at first; dialog_Closing updates both
        /// fields so the next dialog opens at the size the user left it. They live only in this
        /// instance.
        /// </summary>
        private double _signalsEditDialogHeigh = 550;
        private double _signalsEditDialogWidth = 550;
        /// <summary>
        /// Creates every command and an empty preset list before filling the gallery;
        /// InitPresetsGallery needs PresetItems to exist, so that assignment must come first.
        /// </summary>
        public RecordingRibbonViewModel()
        {
            StopRecordCommand = new StopCommand();
            StartRecordCommand = new StartCommand();
            StartRecordImmediateCommand = new StartImmediateCommand();
            AdjustRecordTimeListCommand = new RelayCommand<SelectionChangedEventArgs>(AdjustRecordTimeListExec);
            OpenTriggerDialogCommand = new RelayCommand(OpenTriggerDialogExec, CommandsCanExec);
            OpenSignalsDialogCommand = new RelayCommand(OpenSignalsDialogExec, CommandsCanExec);
            ChangeTriggerCommand = new RelayCommand<TriggerMode>(ChangeTriggerExec, ChangeTriggerCanExec);
            LoadConfigurationCommand = new RelayCommand(LoadConfigurationExec, CommandsCanExec);
            SaveConfigurationCommand = new RelayCommand(SaveConfiguratioExec, CommandsCanExec);
            ApplyPresetCommand = new RelayCommand(ApplyPresetExec, ApplyPresetCanExec);
            SavePresetCommand = new RelayCommand(SavePresetExec, SavePresetCanExec);
            ManagePresetCommand = new RelayCommand(ManagePresetExec);
            PresetItems = new ObservableCollection<PresetComboBoxItem>();
            InitPresetsGallery();
        }

        /// <summary>
        /// Lists the preset files for the current tool model in PresetItems. It picks a folder and
        /// extension from tuner mode or target type, creates missing folders, then adds one item
        /// per file with that extension. Any exception is logged and the list is left as it was
        /// before the failing step.
        /// </summary>
        private void InitPresetsGallery()
        {
            try
            {
                // With no tool model or target it returns at once; OnToolModelChanged and target
                // type changes call it again later.
                if (_recorderToolModel == null || _recorderToolModel.SelectedTarget == null)
                    return;

                // The RecorderPresets root under the user's local application data folder;
                // SavePresetExec builds the same path, and the two must stay in step so saved
                // presets show up here.
                string gallerexConfigurationFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "RecorderPresets");
                if (!Directory.Exists(gallerexConfigurationFolder))
                {
                    Directory.CreateDirectory(gallerexConfigurationFolder);
                }
                string presetsFolderPath = string.Empty;
                string fileExtention = string.Empty;
                // Tuner mode takes priority over the target type. For example, a tuner on a GMAS
                // target still uses the verification folder and .rcnf.
                if (this._recorderToolModel.IsTuner)
                {
                    presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "VelPos Verification Presets");
                    fileExtention = ".rcnf";
                }
                else
                {
                    // A target type not listed here leaves both strings empty;
                    // Directory.CreateDirectory then throws on the empty path, the catch logs it,
                    // and the list is not cleared.
                    switch (_recorderToolModel.SelectedTarget.TargetType)
                    {
                        case TargetType.DriveNG:
                        case TargetType.DriveSimpleIQ:
                        case TargetType.DrivePlatinum:
                        case TargetType.DriveNGGMASHost:
                        case TargetType.DriveSimpleIQGMASHost:
                            presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "DrivePresets");
                            fileExtention = ".rcnf";
                            break;
                        case TargetType.GMAS:
                        case TargetType.GMASCAN:
                        case TargetType.PMAS:
                        case TargetType.PMASCAN:
                            {
                                presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "GMASPresets");
                                fileExtention = ".gcnf";
                                break;
                            }
                    }
                }
                if (!Directory.Exists(presetsFolderPath))
                {
                    Directory.CreateDirectory(presetsFolderPath);
                }
                // Directory.GetFiles is not recursive, so presets in subfolders are not listed.
                var itemsPath = Directory.GetFiles(presetsFolderPath);

                // The list is cleared only after the folder is known, so a failure before this
                // keeps the old entries.
                PresetItems.Clear();
                foreach (var item in itemsPath)
                {
                    var extention = Path.GetExtension(item);
                    // Path.GetExtension keeps the dot and the compare is case-sensitive, so
                    // Fast.rcnf is listed but Fast.RCNF or Fast.gcnf in a drive folder is skipped.
                    if (extention == fileExtention)
                    {
                        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(item);
                        PresetItems.Add(new PresetComboBoxItem() { Name = fileNameWithoutExtension, File = item });
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Exception in getting recorder preset (settings gallery) ex= {0}", ex);
            }
        }

        #region helper funcitons

        /// <summary>
        /// Shared guard for most commands: a tool model and target must be set and no recording may
        /// be running.
        /// </summary>
        private bool CommandsCanExec()
        {
            return _recorderToolModel != null && _recorderToolModel.SelectedTarget != null && !_recorderToolModel.IsInRecording;
        }

        /// <summary>
        /// Automatic trigger mode is offered only when the base guard passes and the selected
        /// target reports IsMaestro; every other mode needs only the base guard.
        /// </summary>
        private bool ChangeTriggerCanExec(TriggerMode trigMode)
        {
            bool baseRes = CommandsCanExec();
            if (trigMode == TriggerMode.Automatic)
                return baseRes && _recorderToolModel.SelectedTarget.IsMaestro();
            else
                return baseRes;
        }
        /// <summary>
        /// Apply also needs a gallery selection, which ApplyPresetExec reads without a null check.
        /// </summary>
        private bool ApplyPresetCanExec()
        {
            return CommandsCanExec() && PresetSelectedItem != null;
        }
        /// <summary>
        /// Unlike the other guards, saving a preset is allowed while a recording is running.
        /// </summary>
        private bool SavePresetCanExec()
        {
            return !(_recorderToolModel == null || _recorderToolModel.SelectedTarget == null);
        }

        #endregion

        #region props & commands

        private SyreLio.Ribbons.Core.ViewModel.TargetSelectionVM _targetSelection;
        public SyreLio.Ribbons.Core.ViewModel.TargetSelectionVM TargetSelection
        {
            get { return _targetSelection; }
            set { _targetSelection = value; OnPropertyChanged("TargetSelection"); }
        }

        private int _recordTimeSelectedIndex;
        /// <summary>
        /// Index into the current setup's LengthBuffer; setting a new value recomputes
        /// RecordingLength before change notification, and setting the same value does nothing.
        /// </summary>
        public int RecordTimeSelectedIndex
        {
            get
            {
                return _recordTimeSelectedIndex;
            }
            set
            {
                if (_recordTimeSelectedIndex != value)
                {
                    _recordTimeSelectedIndex = value;
                    // Runs before OnPropertyChanged, so listeners see the new RecordingLength
                    // already stored.
                    SelectedRecordTimeIndexChanged();
                    OnPropertyChanged("RecordTimeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Gallery items shown in the preset combo box; InitPresetsGallery clears and refills this
        /// same collection rather than replacing it.
        /// </summary>
        private ObservableCollection<PresetComboBoxItem> _presetItems;
        public ObservableCollection<PresetComboBoxItem> PresetItems
        {
            get { return _presetItems; }
            set { _presetItems = value; OnPropertyChanged("PresetItems"); }
        }

        /// <summary>
        /// Current gallery selection; ApplyPresetCanExec depends on it, and ApplyPresetExec reads
        /// its File.
        /// </summary>
        private PresetComboBoxItem _presetSelectedItem;
        public PresetComboBoxItem PresetSelectedItem
        {
            get { return _presetSelectedItem; }
            set { _presetSelectedItem = value; OnPropertyChanged("PresetSelectedItem"); }
        }

        /// <summary>
        /// These setters raise no change notification; the values are only read when the next
        /// signals dialog is created.
        /// </summary>
        public double SignalsEditDialogHeigh
        {
            get
            {
                return _signalsEditDialogHeigh;
            }
            set
            {
                _signalsEditDialogHeigh = value;
            }
        }
        public double SignalsEditDialogWidth
        {
            get
            {
                return _signalsEditDialogWidth;
            }
            set
            {
                _signalsEditDialogWidth = value;
            }
        }

        /// <summary>
        /// The start and stop commands are not RelayCommands; OnToolModelChanged gives each of them
        /// the tool model.
        /// </summary>
        public StopCommand StopRecordCommand { get; set; }

        public StartCommand StartRecordCommand { get; set; }

        public StartImmediateCommand StartRecordImmediateCommand { get; set; }

        /// <summary>
        /// Bound to the record time list's selection change; the event args are not used.
        /// </summary>
        public RelayCommand<SelectionChangedEventArgs> AdjustRecordTimeListCommand { get; set; }

        public RelayCommand OpenSignalsDialogCommand { get; set; }

        public RelayCommand OpenTriggerDialogCommand { get; set; }

        public RelayCommand<TriggerMode> ChangeTriggerCommand { get; set; }

        public RelayCommand LoadConfigurationCommand { get; set; }

        public RelayCommand SaveConfigurationCommand { get; set; }

        public RelayCommand LoadPresetCommand { get; set; }

        public RelayCommand ApplyPresetCommand { get; set; }

        public RelayCommand SavePresetCommand { get; set; }

        public RelayCommand ManagePresetCommand { get; set; }
        #endregion

        /// <summary>
        /// Lets AdjustRecorderAvailableDurationsAction recompute the durations on offer for the
        /// current setup; nothing runs if the action is not found or there is no setup.
        /// </summary>
        private void AdjustRecordTimeListExec(SelectionChangedEventArgs param)
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderAvailableDurationsAction)) as IActionBaseExt<RecordingSetup>;
            if (action != null && _recorderToolModel.CurrentRecordingSetup != null)
            {
                action.Execute(_recorderToolModel.CurrentRecordingSetup);
            }
        }

        /// <summary>
        /// Builds a base editor model over the tool model, lets InitializeSignalsSetupEditorAction
        /// fill it, then shows the triggers dialog modally.
        /// </summary>
        private void OpenTriggerDialogExec()
        {
            var model = new SignalsSetupEditorBaseModel(_recorderToolModel);

            var action = ActionsRepository.Instance.GetIAction(typeof(InitializeSignalsSetupEditorAction)) as IActionBaseExt<SignalsSetupEditorBaseModel>;
            action.Execute(model);
            var dialog = new TriggersEditDialog(model);
            OpenDialog(dialog);
        }

        /// <summary>
        /// Same set-up as the trigger dialog but with the full signals editor model and the
        /// remembered dialog size.
        /// </summary>
        private void OpenSignalsDialogExec()
        {
            var model = new SignalsSetupEditorModel(_recorderToolModel);

            var action = ActionsRepository.Instance.GetIAction(typeof(InitializeSignalsSetupEditorAction)) as IActionBaseExt<SignalsSetupEditorBaseModel>;
            action.Execute(model);
            var dialog = new SignalsEditDialog(model, SignalsEditDialogHeigh, SignalsEditDialogWidth);
            // The Closing handler copies the dialog's final size back into the size properties.
            dialog.Closing += dialog_Closing; ;
            OpenDialog(dialog);
        }

        /// <summary>
        /// Sets the new trigger mode, re-runs the duration adjustment while keeping the chosen
        /// duration, refreshes signals when switching into Automatic, and finally nudges the start
        /// command to re-check.
        /// </summary>
        private void ChangeTriggerExec(TriggerMode triggerMode)
        {
            // Must be read before the mode is assigned below; afterwards the old mode is gone.
            // True only when switching into Automatic from another mode.
            bool target_rebuild_command_exec = triggerMode == TriggerMode.Automatic && !(_recorderToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic);
            try
            {
                // The assignment can throw; the catch shows an error panel and returns before
                // anything else changes.
                _recorderToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode = triggerMode;
            }
            catch (Exception ex)
            {
                // The mode's display name is the resource named after the enum value plus Trigger,
                // for example AutomaticTrigger for TriggerMode.Automatic.
                MessagePanel.ShowErrorMessagePanel(Properties.Resources.TriggerModeHeader, string.Format(Properties.Resources.TriggerModeErrorBody, Properties.Resources.ResourceManager.GetString(triggerMode.ToString() + "Trigger"), string.Format(Properties.Resources.TriggerModeErrorDetails, ex.Message)), System.Windows.Forms.MessageBoxButtons.OK);
                return;
            }
            // Saves the chosen duration, because the adjust action below works on the same setup
            // and the value is put back right after it.
            var frq = _recorderToolModel.CurrentRecordingSetup.RecordingDuration;

            var actionExt = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderAvailableDurationsAction)) as IActionBaseExt<RecordingSetup>;
            if (actionExt != null)
            {
                actionExt.Execute(_recorderToolModel.CurrentRecordingSetup);
            }
            // Restores the duration saved above, so any change the adjust action made to it is
            // undone.
            _recorderToolModel.CurrentRecordingSetup.RecordingDuration = frq;
            // Only a switch into Automatic rebuilds the signals; staying in Automatic or switching
            // to any other mode does not.
            if (target_rebuild_command_exec)
            {
                var action = ActionsRepository.Instance.GetIAction(typeof(RefreshSignalsAction)) as IActionBaseExt<RecorderToolModel>;
                if (action != null)
                    action.Execute(_recorderToolModel);
            }

            // Runs after the trigger change is final, including when no signals refresh was
            // needed.
            RefreshStartCommandCanExec();
        }

        private void LoadConfigurationExec()
        {
            // The action lookup is cast to the concrete action type here rather than to the
            // generic interface used for saving.
            var action = ActionsRepository.Instance.GetIAction(typeof(LoadRecorderConfiguratonAction)) as LoadRecorderConfiguratonAction;
            if (action != null)
                action.Execute(_recorderToolModel);
        }

        private void SaveConfiguratioExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(SaveRecorderConfiguratonAction)) as IActionBaseExt<RecorderToolModel>;
            if (action != null)
                action.Execute(_recorderToolModel);
        }

        /// <summary>
        /// Loads the selected preset file into the tool model by passing both as a tuple to
        /// LoadRecorderConfigurationFromPathAction.
        /// </summary>
        private void ApplyPresetExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(LoadRecorderConfigurationFromPathAction)) as LoadRecorderConfigurationFromPathAction;
            if (action != null)
                action.Execute(new System.Tuple<RecorderToolModel, string>(_recorderToolModel, PresetSelectedItem.File));
        }

        /// <summary>
        /// Asks the user for a preset name, saves the current configuration into the gallery folder
        /// under that name, and appends the new item to PresetItems. Errors are logged, not shown.
        /// </summary>
        private void SavePresetExec()
        {
            try
            {
                string gallerexConfigurationFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "RecorderPresets");
                if (!Directory.Exists(gallerexConfigurationFolder))
                {
                    Directory.CreateDirectory(gallerexConfigurationFolder);
                }
                string presetsFolderPath = string.Empty;
                string fileExtention = string.Empty;
                if (this._recorderToolModel.IsTuner)
                {
                    presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "VelPos Verification Presets");
                    fileExtention = ".rcnf";
                }
                else
                {
                    switch (_recorderToolModel.SelectedTarget.TargetType)
                    {
                        case TargetType.DriveNG:
                        case TargetType.DriveSimpleIQ:
                        case TargetType.DrivePlatinum:
                        case TargetType.DriveNGGMASHost:
                        case TargetType.DriveSimpleIQGMASHost:
                            presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "DrivePresets");
                            fileExtention = ".rcnf";
                            break;
                        case TargetType.GMAS:
                        case TargetType.GMASCAN:
                        case TargetType.PMAS:
                        case TargetType.PMASCAN:
                            {
                                presetsFolderPath = Path.Combine(gallerexConfigurationFolder, "GMASPresets");
                                fileExtention = ".gcnf";
                                break;
                            }
                    }
                }
                if (!Directory.Exists(presetsFolderPath))
                {
                    Directory.CreateDirectory(presetsFolderPath);
                }

                // The name dialog gets every file name in the folder without its extension,
                // whatever the extension, so it sees names used by other preset kinds as well.
                var ItemsPath = Directory.GetFiles(presetsFolderPath);
                List<string> filesList = new List<string>();
                foreach (var item in ItemsPath)
                {
                    filesList.Add(Path.GetFileNameWithoutExtension(item));
                }

                var name = string.Empty;
                var vm = new SaveRecorderPresetNameViewModel();
                vm.Files = filesList.ToArray();
                var view = new SaveRecorderPresetNameView(vm);
                // Same owner choice as OpenDialog: the floating tool window when floating,
                // otherwise the main window.
                if (this._recorderToolModel.IsFloating)
                {
                    // Setting Owner on a WindowInteropHelper sets the native owner of the WPF
                    // window, so the dialog stays above that window; the helper object itself is
                    // not kept.
                    new WindowInteropHelper(view) { Owner = new WindowInteropHelper(this._recorderToolModel.FloatingToolWindow).Handle };
                }
                else
                {
                    var windowHandler = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                    new WindowInteropHelper(view) { Owner = windowHandler };
                }
                view.ShowDialog();
                // Nothing is saved or added unless the name dialog reports success.
                if (vm.DialogResult)
                {
                    // For example, entering Fast in drive mode gives DrivePresets\Fast.rcnf under
                    // the RecorderPresets folder.
                    name = Path.Combine(presetsFolderPath, vm.NameTextBox + fileExtention);
                    if (this._recorderToolModel.SelectedTarget != null)
                    {
                        // The expected extension is the one chosen together with the folder, by
                        // tuner mode or target type, so the file is saved where the gallery looks.
                        var ex = Path.GetExtension(name);
                        if (ex != fileExtention)
                        {
                            return;
                        }

                        var action = ActionsRepository.Instance.GetIAction(typeof(SaveRecorderConfigurationPresetAction)) as SaveRecorderConfigurationPresetAction;
                        if (action != null)
                            action.Execute(new System.Tuple<RecorderToolModel, string>(_recorderToolModel, name));
                    }
                    // The item is added whenever the dialog succeeded and the extension check did
                    // not return, including when no target is set and no save action ran.
                    var presetName = Path.GetFileNameWithoutExtension(name);
                    PresetItems.Add(new PresetComboBoxItem() { Name = presetName, File = name });
                }
            }
            catch (Exception e)
            {
                _log.ErrorFormat("exception in saving preset exception= {0}", e);
            }
        }

        /// <summary>
        /// Opens the preset management dialog and rebuilds the gallery from disk only when it
        /// returns true, since the dialog can change the files.
        /// </summary>
        private void ManagePresetExec()
        {
            try
            {
                if (_recorderToolModel != null)
                {
                    var dialog = new ManagePresetDialog(_recorderToolModel);
                    if (this._recorderToolModel.IsFloating)
                    {
                        new WindowInteropHelper(dialog) { Owner = new WindowInteropHelper(_recorderToolModel.FloatingToolWindow).Handle };
                    }
                    else
                    {
                        var windowHandler = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                        new WindowInteropHelper(dialog) { Owner = windowHandler };
                    }
                    if (dialog.ShowDialog() == true)
                        InitPresetsGallery();
                }

            }
            catch (Exception e)
            {
                _log.ErrorFormat("exception in manage preset exception= {0}", e);
            }
        }

        /// <summary>
        /// Shows a dialog modally, owned by the floating tool window when the tool floats or by the
        /// main window otherwise.
        /// </summary>
        private void OpenDialog(Window dialog)
        {
            if (this._recorderToolModel.IsFloating)
            {
                new WindowInteropHelper(dialog) { Owner = new WindowInteropHelper(this._recorderToolModel.FloatingToolWindow).Handle };
            }
            else
            {
                var windowHandler = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                new WindowInteropHelper(dialog) { Owner = windowHandler };
            }
            dialog.ShowDialog();
        }

        /// <summary>
        /// Remembers the signals dialog's size as it closes; any other sender is ignored.
        /// </summary>
        private void dialog_Closing(object sender, CancelEventArgs e)
        {

            var dialog = sender as SignalsEditDialog;

            if (dialog == null) return;

            this.SignalsEditDialogHeigh = dialog.Height;
            this.SignalsEditDialogWidth = dialog.Width;
        }

        /// <summary>
        /// Recomputes RecordingLength from the selected duration, and only when the index lies
        /// inside a non-empty LengthBuffer; otherwise the stored length is left unchanged.
        /// </summary>
        private void SelectedRecordTimeIndexChanged()
        {
            if (_recorderToolModel != null && RecordTimeSelectedIndex >= 0 &&
                _recorderToolModel.CurrentRecordingSetup != null && _recorderToolModel.CurrentRecordingSetup.LengthBuffer != null &&
                _recorderToolModel.CurrentRecordingSetup.LengthBuffer.Length > 0 && RecordTimeSelectedIndex < _recorderToolModel.CurrentRecordingSetup.LengthBuffer.Length)
            {
                // The stored length is the selected LengthBuffer entry scaled by the trigger and
                // target type. It uses a factor of 1 when the trigger is DefinedSamples or the target is a
                // drive type, and 0.5 otherwise. For example, an entry of 4000 gives 4000 on a
                // drive target and 2000 on a Maestro with another trigger. The (int) cast
                // drops the fraction, so an odd entry such as 4001 on the 0.5 path gives 2000.
                _recorderToolModel.CurrentRecordingSetup.RecordingLength = (int) (
                    _recorderToolModel.CurrentRecordingSetup.LengthBuffer[RecordTimeSelectedIndex] *
                            (_recorderToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.DefinedSamples ||
                            _recorderToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQ ||
                            _recorderToolModel.SelectedTarget.TargetType == TargetType.DriveNG ||
                            _recorderToolModel.SelectedTarget.TargetType == TargetType.DrivePlatinum ||
                            _recorderToolModel.SelectedTarget.TargetType == TargetType.DriveNGGMASHost ||
                            _recorderToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASHost
                                ? 1 : 0.5));//the gate creates "double" length
            }
        }

        private void RefreshStartCommandCanExec()
        {
            // this is a hack to cause recorder tool model to refresh the valid start trigger to start command
            if (_recorderToolModel != null)
                _recorderToolModel.SelectedTarget = _recorderToolModel.SelectedTarget;
        }

        #region implementation of base class

        /// <summary>
        /// Fixed help lookup key for this ribbon tab.
        /// </summary>
        public override string HelpKey
        {
            get { return "EASII_Infrastructure_Ribbon_RecorderingTab"; }
        }

        /// <summary>
        /// Runs when the tool model is replaced. Target selection always gets the new model, even
        /// null; base work, the commands and the gallery are updated only for a non-null model.
        /// </summary>
        protected override void OnToolModelChanged()
        {
            if (_targetSelection != null)
                _targetSelection.ToolModel = _recorderToolModel;
            if (_recorderToolModel != null)
            {
                base.OnToolModelChanged();
                StartRecordCommand.ToolModel = _recorderToolModel;
                StartRecordImmediateCommand.ToolModel = _recorderToolModel;
                StopRecordCommand.ToolModel = _recorderToolModel;

                // The gallery is rebuilt last, after the commands hold the new model.
                InitPresetsGallery();
            }
        }

        /// <summary>
        /// Both handlers are added after the base subscriptions and removed in the same order in
        /// UnsubscribeToolModelEvents.
        /// </summary>
        protected override void SubscribeToolModelEvents()
        {
            base.SubscribeToolModelEvents();
            this._recorderToolModel.SelectedTargetChanged += ToolModelSelectedTargetChanged;
            this._recorderToolModel.ActiveChanged += ToolModelActiveChanged;
        }

        protected override void UnsubscribeToolModelEvents()
        {
            base.UnsubscribeToolModelEvents();
            this._recorderToolModel.SelectedTargetChanged -= ToolModelSelectedTargetChanged;
            this._recorderToolModel.ActiveChanged -= ToolModelActiveChanged;
        }

        /// <summary>
        /// When the tool model turns inactive, its events are unsubscribed; nothing in this class
        /// subscribes them again.
        /// </summary>
        private void ToolModelActiveChanged(object sender, EventArgs e)
        {
            //ribbon tab delete for a non active tool model
            if (!_recorderToolModel.Active)
                UnsubscribeToolModelEvents();
        }

        /// <summary>
        /// Reloads the gallery only on the first target or when the type changes. For example,
        /// moving between two DriveNG targets keeps the list, while DriveNG to GMAS reloads from
        /// GMASPresets.
        /// </summary>
        private void ToolModelSelectedTargetChanged(object sender, Target.Model.TargetSelectionEventArgs eventArgs)
        {
            if (eventArgs.NewTarget != null && (eventArgs.OldTarget == null || eventArgs.OldTarget.TargetType != eventArgs.NewTarget.TargetType))
            {
                InitPresetsGallery();
            }
        }

        #endregion
    }
    /// <summary>
    /// One gallery entry: the display name is the file name without its extension, and File is the
    /// full path that apply loads.
    /// </summary>
    public class PresetComboBoxItem
    {
        public string Name { get; set; }

        public string File { get; set; }

        /// <summary>
        /// The combo box shows Name because it falls back to ToString when no template is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
