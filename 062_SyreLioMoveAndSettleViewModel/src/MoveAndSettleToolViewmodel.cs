/*
 * Backs the Move and Settle tool's screen: it keeps an experiment's steps, its list of tests and
 * the set of targets those steps exercise in sync, and loads and saves the recorder signal setups
 * that go with the tool. When the tool becomes active, default presets are read from disk first
 * and then the last-used recording setups, which fall back to clones of those presets. Whenever
 * the model or its experiment settings are replaced, event subscriptions move from the old objects
 * to the new ones, and a placeholder "none" test is placed at index 0 of TestsWithNoneValue so new
 * steps can default to it. Target selection builds a sorted, filtered tree of drives and groups
 * and prunes base targets that are no longer in it. Per-target settings are saved under the
 * workspaces folder and located again through a map from target name to file path in the settings
 * model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel.Commands;
using SyreLio.MoveAndSettle.ViewModel.Properties;
using SyreLio.Recorder.Action;
using RecorderToolAction = SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.MoveAndSettle.ViewModel
{

    public class MoveAndSettleToolViewModel : ExperimentBaseToolViewModel
    {
        #region Fields
        /// <summary>
        /// Placeholder test with TestID -1. It always sits at index 0 of TestsWithNoneValue and is
        /// the default test for new steps. The Reset handling in TestList_CollectionChanged keeps
        /// it by that ID.
        /// </summary>
        private ExperimentBaseTool.Model.SingleTestModel _noneTestModel;
        protected MoveAndSettleSettingsModel _settingsModel;
        /// <summary>
        /// Sorted default view over TreeList. It is created once in InitializeTreeViewModel and
        /// then only refreshed.
        /// </summary>
        private ICollectionView _treeListView;

        private RecorderToolModel _recorderToolModel;

        private bool _isEditTestsOpening;
        private bool _isSignalsSetupEditorOpening;

        private TabEnum _selectedTabUI;

        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleToolViewModel));

        #endregion

        #region Properties

        /// <summary>
        /// Gets settings model
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // Lazily resolves the settings for this tool's ID from the application-wide
                // settings. If the entry is missing or has another type, a fresh model with reset
                // folders is created and registered under the ID, so later lookups and other
                // readers get the same instance.
                if (_settingsModel == null)
                {
                    var info = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (info.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = info.ToolSettings[ID] as MoveAndSettleSettingsModel;
                    }
                    if (_settingsModel == null)
                    {
                        _settingsModel = new MoveAndSettleSettingsModel();
                        _settingsModel.ResetFolders(info.UserFilesSettings);
                        info.ToolSettings[ID] = _settingsModel;
                    }
                }

                return _settingsModel;
            }
            set
            {
                // A value that is not a MoveAndSettleSettingsModel leaves the field null, so the
                // next get resolves or creates the settings again.
                _settingsModel = value as MoveAndSettleSettingsModel;
            }
        }

        /// <summary>
        /// Test list as is with added none option as first member    
        /// </summary>
        public BetterObservableCollection<ISingleTestModel> TestsWithNoneValue { get; set; }

        public ICollectionView TreeListView
        {
            get { return _treeListView; }
            set
            {
                _treeListView = value;
                this.OnPropertyChanged("TreeListView");
            }
        }

        public RecorderToolModel RecorderToolModel
        {
            get { return _recorderToolModel; }
            set
            {
                _recorderToolModel = value; OnPropertyChanged("RecorderToolModel");
            }
        }

        public bool IsEditTestsOpening
        {
            get { return _isEditTestsOpening; }
            set
            {
                if (_isEditTestsOpening != value)
                {
                    _isEditTestsOpening = value;
                    this.OnPropertyChanged("IsEditTestsOpening");
                }
            }
        }

        public bool IsSignalsSetupEditorOpening
        {
            get { return _isSignalsSetupEditorOpening; }
            set
            {
                if (_isSignalsSetupEditorOpening != value)
                {
                    _isSignalsSetupEditorOpening = value;
                    this.OnPropertyChanged("IsSignalsSetupEditorOpening");
                }
            }
        }

        public TabEnum SelectedTabUI
        {
            get { return _selectedTabUI; }
            set
            {
                if (_selectedTabUI != value)
                {
                    _selectedTabUI = value;
                    this.OnPropertyChanged("SelectedTabUI");
                }
            }
        }

        protected override bool ResultsTabSelected
        {
            get
            {
                // The base class uses this to know whether results are on screen.
                // Model_StateChanged switches to this tab while an experiment runs or is paused.
                return SelectedTabUI == TabEnum.Experiment;
            }
        }
        #endregion
        #region Action Methods

        protected override void AddExpStepCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            MoveAndSettleExpStepModel stepModel = new MoveAndSettleExpStepModel();
            // The handler is attached before the step joins the list, so target changes on the new
            // step keep TestedTargets up to date from the start.
            stepModel.SelectedTargetChanged += expStepModel_SelectedTargetChanged;

            Model.ExperimentSettings.ExperimentSteps.Add(stepModel);

            // The selection is replaced with only the new step, which leaves the user focused on
            // the row just added.
            SelectedExpStepRows.Clear();

            SelectedExpStepRows.Add(stepModel);

            if (TestsWithNoneValue != null && TestsWithNoneValue.Count > 0)
            {
                // Index 0 holds the "none" placeholder (see OnExperimentSettingsChanged), so a new
                // step starts with no real test chosen.
                stepModel.SingleTestModel = TestsWithNoneValue[0] as SingleTestModel;
            }
        }

        protected override void InsertExpStepCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            MoveAndSettleExpStepModel stepModel = new MoveAndSettleExpStepModel();
            stepModel.SelectedTargetChanged += expStepModel_SelectedTargetChanged;

            if (SelectedExpStepRows.Count > 0)
            {
                // Inserts after the last selected row, not the first. With rows at indices 1 and 4
                // selected, chosenItemIndex becomes 4 and the step goes to index 5. A selected row
                // not found in the list gives -1, which the Max against the starting 0 ignores.
                // Every selected row must be a MoveAndSettleExpStepModel, or the cast in the
                // foreach throws.
                int chosenItemIndex = 0;
                foreach (MoveAndSettleExpStepModel expStepModel in SelectedExpStepRows)
                {
                    int currIndex = Model.ExperimentSettings.ExperimentSteps.IndexOf(expStepModel);
                    chosenItemIndex = Math.Max(chosenItemIndex, currIndex);
                }

                Model.ExperimentSettings.ExperimentSteps.Insert(chosenItemIndex + 1, stepModel);
            }
            else
            {
                Model.ExperimentSettings.ExperimentSteps.Add(stepModel);
            }

            SelectedExpStepRows.Clear();

            SelectedExpStepRows.Add(stepModel);

            if (TestsWithNoneValue != null && TestsWithNoneValue.Count > 0)
            {
                stepModel.SingleTestModel = TestsWithNoneValue[0] as SingleTestModel;
            }
        }

        protected override void DeleteCommandExecute()
        {
            if (SelectedExpStepRows != null)
            {
                IList<ExpStepModel> steps = Model != null ? Model.ExperimentSettings.ExperimentSteps : null;
                if (steps != null)
                {
                    // ToList copies the selection, so removing steps does not change the sequence
                    // being enumerated.
                    foreach (MoveAndSettleExpStepModel expStepModelTodDelete in SelectedExpStepRows.ToList())
                    {
                        if (expStepModelTodDelete != null)
                        {
                            // Target is cleared while the handler is still attached. Any
                            // target-change notification the step raises is therefore still
                            // handled, and TryRemoveTestedTarget then sees this step with no
                            // target, so the target can leave TestedTargets if no other step uses
                            // it.
                            expStepModelTodDelete.Target = null;
                            expStepModelTodDelete.SelectedTargetChanged -= expStepModel_SelectedTargetChanged;

                            steps.Remove(expStepModelTodDelete);
                        }
                    }
                }
            }
        }

        protected override void DeleteAllCommandExecute()
        {
            IList<ExpStepModel> steps = Model != null ? Model.ExperimentSettings.ExperimentSteps : null;
            if (steps != null)
            {
                // Iterates over a copy because steps is modified in the loop. Each step is cleared
                // in the same way as in DeleteCommandExecute.
                foreach (MoveAndSettleExpStepModel expStepModelTodDelete in steps.ToList())
                {
                    if (expStepModelTodDelete != null)
                    {
                        expStepModelTodDelete.Target = null;
                        expStepModelTodDelete.SelectedTargetChanged -= expStepModel_SelectedTargetChanged;

                        steps.Remove(expStepModelTodDelete);
                    }
                }
            }
        }

        #endregion Action Methods

        #region OpenEditTestTable Command

        public RelayCommand OpenEditTestCommand { get; set; }

        private void OpenEditTestCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            // The setter only raises PropertyChanged on a real change. Setting false and then true
            // makes every execution raise a notification, even when the flag was already true from
            // an earlier open.
            IsEditTestsOpening = false;
            IsEditTestsOpening = true;
        }

        #endregion OpenEditTestTable Command

        #region OpenEditTestTable Command

        public RelayCommand OpenSignalsSetupEditorCommand { get; set; }

        private void OpenSignalsSetupEditorCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            IsSignalsSetupEditorOpening = true;
        }
        #endregion OpenEditTestTable Command
        #region Constructor

        public MoveAndSettleToolViewModel()
        {
            // Built here and rebuilt in FillAllowedTypes. TestID -1 marks it as the placeholder
            // that survives a Reset of the tests list.
            _noneTestModel = new SingleTestModel()
            {
                TestName = Resources.NoneTestName,
                TestID = -1,
                RelativePosition = 0,
                Repetitions = 0
            };

            ExperimentNameTitle = Resources.ExperimentNameTitle;
            ExperimentPathTitle = Resources.ExperimentPathTitle;
            CurrentProgressTitle = Resources.CurrentProgressTitle;
            EntireProgressTitle = Resources.EntireProgressTitle;
            CurrentPositionsTitle = Resources.CurrentPositionsTitle;

            // Both editor commands share the base class's general can-execute rule.
            OpenEditTestCommand = new RelayCommand(OpenEditTestCommandExecute, GeneralCommandCanExecute);
            OpenSignalsSetupEditorCommand = new RelayCommand(OpenSignalsSetupEditorCommandExecute, GeneralCommandCanExecute);

            // The recorder model exists from construction because the load, save and
            // settings-change paths use it without a null check.
            _recorderToolModel = new RecorderToolModel();
        }

        #endregion

        #region Methods

        private void LoadDefaultPresets()
        {
            try
            {
                // Default presets live under the user's local application data folder. If the Move
                // and Settle preset subfolder is missing, the method logs and returns without
                // touching the current presets.
                string presetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "RecorderPresets");
                string moveAndSettlePresetFolder = Path.Combine(presetFolder, "Move And Settle Presets");

                if (!Directory.Exists(moveAndSettlePresetFolder))
                {
                    log.Error("folder:" + moveAndSettlePresetFolder + " not found. default presets missing.");
                    return;
                }

                string singleTestPresetFileName = Path.Combine(moveAndSettlePresetFolder, "Move&Settle_single_axis_test_preset.gcnf");
                string groupTestPresetFileName = Path.Combine(moveAndSettlePresetFolder, "Move&Settle_group_test_preset.gcnf");

                (SettingsModel as MoveAndSettleSettingsModel).DefaultSingleAxisTestPreset = new RecordingSetup();
                // Both presets are reset to empty setups before loading, so a preset whose file is
                // missing stays empty rather than keeping an earlier value, and can still be
                // cloned later.
                _settingsModel.DefaultGroupTestPreset = new RecordingSetup();

                if (File.Exists(singleTestPresetFileName))
                {
                    XDocument xmlDoc = XDocument.Load(singleTestPresetFileName);
                    // OpenRecorderSetUp fills the passed setup in place from the XML document.
                    new RecorderSaveUtils().OpenRecorderSetUp(_settingsModel.DefaultSingleAxisTestPreset, xmlDoc);
                }
                else
                {
                    log.Error("file:" + moveAndSettlePresetFolder + " not found. default preset missing.");
                }

                if (File.Exists(groupTestPresetFileName))
                {
                    XDocument xmlDoc = XDocument.Load(groupTestPresetFileName);
                    new RecorderSaveUtils().OpenRecorderSetUp(_settingsModel.DefaultGroupTestPreset, xmlDoc);
                }
                else
                {
                    log.Error("file:" + moveAndSettlePresetFolder + " not found. default preset missing.");
                }
            }
            catch (Exception e)
            {
                // Any failure, such as unreadable XML, is only logged, and activation continues
                // with whatever presets were set.
                log.Error("faild during load default presets", e);
            }
        }

        /// <summary>
        /// Must run after LoadDefaultPresets, because both fallbacks clone the default presets.
        /// OnActiveChanged keeps that order.
        /// </summary>
        private void LoadRecrdingSignalsSetups()
        {
            try
            {
                string moveAndSettleLastRecordSetupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "MoveAndSettleSettings");

                // Each flag becomes true only if its saved file exists and OpenRecorderSetUp
                // reports success. A false flag means the matching default preset is cloned
                // instead.
                bool isSingleAxisFileLoaded = false;
                bool isGroupFileLoaded = false;

                if (_recorderToolModel.GmasGeneralRecordingSetup == null)
                {
                    // Created on first use so both the group and single-axis setups have a
                    // container to go in.
                    _recorderToolModel.GmasGeneralRecordingSetup = new GmasGeneralRecordingSetup();
                }

                if (Directory.Exists(moveAndSettleLastRecordSetupFolder))
                {
                    string groupFilePath = Path.Combine(moveAndSettleLastRecordSetupFolder, "GroupRecordingSetup.xml");
                    if (File.Exists(groupFilePath))
                    {
                        XDocument xmlDoc = XDocument.Load(groupFilePath);

                        // A new setup is assigned before loading, so a partly failed load does not
                        // mix into the previous setup. The fallback below then replaces it anyway.
                        RecorderToolModel.GmasGeneralRecordingSetup.GroupSetup = new RecordingSetup();
                        isGroupFileLoaded = new RecorderSaveUtils().OpenRecorderSetUp(RecorderToolModel.GmasGeneralRecordingSetup.GroupSetup, xmlDoc);
                    }

                    string axisFilePath = Path.Combine(moveAndSettleLastRecordSetupFolder, "AxisRecordingSetup.xml");
                    if (File.Exists(axisFilePath))
                    {
                        XDocument xmlDoc = XDocument.Load(axisFilePath);

                        RecorderToolModel.GmasGeneralRecordingSetup.SingleAxisSetup = new RecordingSetup();
                        isSingleAxisFileLoaded = new RecorderSaveUtils().OpenRecorderSetUp(RecorderToolModel.GmasGeneralRecordingSetup.SingleAxisSetup, xmlDoc);
                    }
                }

                if (isSingleAxisFileLoaded == false)
                {
                    // Falls back to a copy of the default preset, so later edits to the working
                    // setup do not change the preset itself.
                    _recorderToolModel.GmasGeneralRecordingSetup.SingleAxisSetup = _settingsModel.DefaultSingleAxisTestPreset.CloneSignalsSetup();
                }

                if (isGroupFileLoaded == false)
                {
                    _recorderToolModel.GmasGeneralRecordingSetup.GroupSetup = _settingsModel.DefaultGroupTestPreset.CloneSignalsSetup();
                }
            }
            catch (Exception e)
            {
                log.Error("faild during Load Recrding Signals Setups", e);
            }
        }

        /// <summary>
        /// A target stays in TestedTargets while any step still references it, compared by
        /// reference. For example, if two steps use axis A and one switches away, A stays; when the
        /// second switches too, A is removed.
        /// </summary>
        private void TryRemoveTestedTarget(ITargetModel targetToRemove)
        {
            bool isTargetStillUsed = Model.ExperimentSettings.ExperimentSteps.Any(x =>
            {
                MoveAndSettleExpStepModel test = x as MoveAndSettleExpStepModel;
                if (test != null && test.Target == targetToRemove)
                {
                    return true;
                }
                return false;
            });
            if (!isTargetStillUsed)
            {
                ((MoveAndSettleExperimentSettingsModel)Model.ExperimentSettings).TestedTargets.Remove(targetToRemove);
            }
        }

        /// <summary>
        /// Called from Deactivate, this persists the current group and single-axis setups that
        /// LoadRecrdingSignalsSetups reads back on the next activation.
        /// </summary>
        private void SaveRecordingSetups()
        {
            string folderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "MoveAndSettleSettings");

            if (Directory.Exists(folderName) == false)
            {
                // The folder is created on demand because it may not exist before the first save.
                Directory.CreateDirectory(folderName);
            }

            XDocument xmlDoc = new XDocument();
            // Each file is written only when serializing into the document succeeds, so a failed
            // serialization leaves any earlier file in place.
            if (new RecorderSaveUtils().SaveRecorderSetUp(RecorderToolModel.GmasGeneralRecordingSetup.GroupSetup, xmlDoc))
            {
                xmlDoc.Save(Path.Combine(folderName, "groupRecordingSetup.xml"));
            }

            XDocument xmlDoc2 = new XDocument();
            if (new RecorderSaveUtils().SaveRecorderSetUp(RecorderToolModel.GmasGeneralRecordingSetup.SingleAxisSetup, xmlDoc2))
            {
                xmlDoc2.Save(Path.Combine(folderName, "axisRecordingSetup.xml"));
            }
        }

        /// <summary>
        /// Retrieves the children of the given GMAS target
        /// </summary>
        /// <param name="gmasName"></param>
        /// <returns></returns>
        public TargetModelsCollection GetGMASChildren(string gmasName)
        {
            TargetModelsCollection children = new TargetModelsCollection();
            // The collection is passed by ref and may be replaced by the callee, so the return
            // below turns a null result into an empty collection.
            Main.Model.MainModel.Instance.Workspace.Targets.GetMaestroChildren(gmasName, ref children);
            return children ?? new TargetModelsCollection();
        }

        protected override void LockModel(ExperimentBaseModel model, bool isLocked)
        {
            if (model != null)
            {
                IList<ExpStepModel> steps = model.ExperimentSettings.ExperimentSteps;
                if (steps != null)
                {
                    foreach (MoveAndSettleExpStepModel stepsModel in steps)
                    {
                        // Sets IgnoreChanges on every step. RefreshBaseTargets uses this to keep
                        // steps from reacting while the base class rebuilds targets. Every step
                        // must be a MoveAndSettleExpStepModel, or the foreach cast throws.
                        stepsModel.IgnoreChanges = isLocked;
                    }
                }
            }
        }

        /// <summary>
        /// Occur when the Active property changes
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActiveChanged(EventArgs e)
        {
            // Presets and recording setups are reloaded on each activation before the base class
            // handles it. Deactivate saves them again.
            if (Active)
            {
                LoadDefaultPresets();
                LoadRecrdingSignalsSetups();
            }

            base.OnActiveChanged(e);
        }

        /// <summary>
        /// Test list change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Tests are renumbered before anything else, so indices match the new order even for
            // removals.
            FixTestsIndexCount();

            UpdateHasChanges(true);

            if (e.NewItems != null)
            {
                // New tests are mirrored into TestsWithNoneValue after the placeholder and watched
                // for edits, so a change to any test marks the experiment as changed.
                foreach (SingleTestModel item in e.NewItems)
                {
                    TestsWithNoneValue.Add(item);
                    item.PropertyChanged += test_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (SingleTestModel item in e.OldItems)
                {
                    TestsWithNoneValue.Remove(item);
                    item.PropertyChanged -= test_PropertyChanged;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no old items, so the mirror is cleared by hand. Everything except
                // the TestID -1 placeholder is removed, and the handler is detached from every
                // entry.
                foreach (SingleTestModel item in TestsWithNoneValue.ToList())
                {
                    if (item.TestID != -1)
                    {
                        TestsWithNoneValue.Remove(item);
                    }
                    item.PropertyChanged -= test_PropertyChanged;
                }
            }

            UpdateHasChanges(true);
            // Tells bindings to re-read the list so dropdowns showing it pick up the changes.
            OnPropertyChanged("TestsWithNoneValue");
        }

        private void FixTestsIndexCount()
        {
            int index = 0;
            foreach (SingleTestModel item in ((MoveAndSettleExperimentSettingsModel)(Model.ExperimentSettings)).TestModelsList)
            {
                // Numbering is 1-based in list order. Three tests get indices 1, 2 and 3.
                item.Index = ++index;
            }
        }

        /// <summary>
        /// Test value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void test_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a watched test counts as an unsaved change.
            UpdateHasChanges(true);
        }

        private void expStepModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // The old target is handled first, so a step switching from A to B can drop A before B
            // is added.
            if (eventArgs.OldTarget != null)
            {
                TryRemoveTestedTarget(eventArgs.OldTarget);
            }
            TargetModel newTarget = eventArgs.NewTarget;
            // A target is added only once and never when its ID is -1. Each add raises
            // TestedTargets_CollectionChanged, which refreshes axis positions.
            if (newTarget != null && !((MoveAndSettleExperimentSettingsModel)Model.ExperimentSettings).TestedTargets.Contains(newTarget) && newTarget.ID != -1)
            {
                // add the new target
                ((MoveAndSettleExperimentSettingsModel)Model.ExperimentSettings).TestedTargets.Add(newTarget);
            }
        }

        private void TestedTargets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the tested targets changes which axes need positions, so they are
            // refreshed and the experiment is marked changed.
            RefreshAxesPositions();
            UpdateHasChanges(true);
        }

        /// <summary>
        /// Init experiment commands
        /// </summary>
        protected override void InitExperimentCommands()
        {
            // Looks up the Move and Settle run, pause, smooth-stop and stop commands by name in
            // the shared command repository. The base class uses these for experiment control.
            experimentStartCommand = CommandRepository.Instance.GetCommand("MoveAndSettleExperimentRunCommand");
            experimentPauseCommand = CommandRepository.Instance.GetCommand("MoveAndSettleExperimentPauseCommand");
            experimentSmoothStopCommand = CommandRepository.Instance.GetCommand("MoveAndSettleExperimentSmoothStopCommand");
            experimentStopCommand = CommandRepository.Instance.GetCommand("MoveAndSettleExperimentStopCommand");
        }

        protected override void OnNeedRefreshTestsList()
        {
            this.OnPropertyChanged("TestsWithNoneValue");
        }

        /// <summary>
        /// check if the default path is empty and if so update it to the default path
        /// </summary>
        protected override void InitDefaultExperimentPath()
        {
            // check that there isn't already a path
            if (String.IsNullOrEmpty(Model.ExperimentSettings.ExperimentPath))
            {
                // Defaults to a subfolder of the user's Documents folder. A path that is already
                // set is never overwritten.
                Model.ExperimentSettings.ExperimentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Gallerex Application Studio", "Move & Settle");
            }
        }

        protected override void Model_StateChanged(object sender, EventArgs e)
        {
            base.Model_StateChanged(sender, e);
            var state = Model.ExperimentProcess.ExperimentState;

            //switch the tab to experiment tab
            if (state == ExperimentState.Running || state == ExperimentState.Paused)
            {
                SelectedTabUI = TabEnum.Experiment;
            }
        }

        protected override void OnExperimentSettingsChanged(ExperimentSettingsModel oldExperimentSettings, ExperimentSettingsModel newExperimentSettings)
        {
            base.OnExperimentSettingsChanged(oldExperimentSettings, newExperimentSettings);

            MoveAndSettleExperimentSettingsModel oldExperimenSettings = oldExperimentSettings as MoveAndSettleExperimentSettingsModel;
            MoveAndSettleExperimentSettingsModel newExperimenSettings = newExperimentSettings as MoveAndSettleExperimentSettingsModel;

            if (oldExperimenSettings != null)
            {
                if (oldExperimenSettings.TestedTargets != null)
                {
                    // Handlers are detached from the old settings so they cannot raise changes
                    // into a model no longer shown.
                    oldExperimenSettings.TestedTargets.CollectionChanged -= TestedTargets_CollectionChanged;
                }
                if (oldExperimenSettings.TestModelsList != null)
                {
                    oldExperimenSettings.TestModelsList.CollectionChanged -= TestList_CollectionChanged;
                }
            }

            if (newExperimenSettings != null)
            {
                if (newExperimenSettings.TestedTargets != null)
                {
                    newExperimenSettings.TestedTargets.CollectionChanged += TestedTargets_CollectionChanged;
                }

                if (newExperimenSettings.TestModelsList != null)
                {
                    newExperimenSettings.TestModelsList.CollectionChanged += TestList_CollectionChanged;
                }

                // Rebuilt from the new tests list with the placeholder inserted at index 0. The
                // Add, Insert and OnModelChanged paths rely on index 0 being that placeholder.
                TestsWithNoneValue = new BetterObservableCollection<ISingleTestModel>(newExperimenSettings.TestModelsList);
                TestsWithNoneValue.Insert(0, _noneTestModel);

                // update recording options
                if (SelectedTarget != null)
                {
                    // With a target selected, the recorder model is pointed at it and its
                    // available signals are initialised for that target.
                    _recorderToolModel.SelectedTarget = SelectedTarget;

                    IActionBaseExt<RecorderToolModel> updateTargetAction = new RecorderToolAction.InitRecorderAvailableSignals();
                    if (updateTargetAction != null)
                    {
                        updateTargetAction.Execute(RecorderToolModel);
                    }
                }
            }
        }

        protected override IEnumerable<ITargetModel> GetExperimentTargets()
        {
            if (Model != null && Model.ExperimentSettings != null && Model.ExperimentSettings.BaseTargets != null && ((MoveAndSettleExperimentSettingsModel)Model.ExperimentSettings).TestedTargets != null)
            {
                // Returns the union of base and tested targets. It returns null when the model,
                // its settings, or either collection is missing.
                return Model.ExperimentSettings.BaseTargets.Union(((MoveAndSettleExperimentSettingsModel)Model.ExperimentSettings).TestedTargets).Distinct();
            }
            return null;
        }

        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            base.OnSelectedTargetChanged(e);
        }

        protected override ExperimentBaseModel CreateModel()
        {
            return new MoveAndSettleModel();
        }

        protected override void OnModelChanged(ExperimentBaseModel oldModel, ExperimentBaseModel newModel)
        {
            // update event registration
            base.OnModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                // Detaches step and test handlers from the old model so edits to it no longer
                // reach this view model.
                foreach (MoveAndSettleExpStepModel expStep in oldModel.ExperimentSettings.ExperimentSteps)
                {
                    expStep.SelectedTargetChanged -= expStepModel_SelectedTargetChanged;
                }

                foreach (SingleTestModel test in ((MoveAndSettleExperimentSettingsModel)oldModel.ExperimentSettings).TestModelsList)
                {
                    test.PropertyChanged -= test_PropertyChanged;
                }
            }

            if (newModel != null)
            {
                foreach (MoveAndSettleExpStepModel expStep in newModel.ExperimentSettings.ExperimentSteps)
                {
                    // Removing before adding keeps a single subscription even if the step was
                    // already attached, so one target change is not handled twice.
                    expStep.SelectedTargetChanged -= expStepModel_SelectedTargetChanged;
                    expStep.SelectedTargetChanged += expStepModel_SelectedTargetChanged;

                    // Steps loaded without a test get the placeholder, but only once
                    // TestsWithNoneValue has been built by OnExperimentSettingsChanged.
                    if (expStep.SingleTestModel == null && TestsWithNoneValue != null && TestsWithNoneValue.Count > 0)
                    {
                        expStep.SingleTestModel = TestsWithNoneValue[0] as SingleTestModel;
                    }
                }

                foreach (SingleTestModel test in ((MoveAndSettleExperimentSettingsModel)newModel.ExperimentSettings).TestModelsList)
                {
                    test.PropertyChanged += test_PropertyChanged;
                }

                // Axis positions and default motion parameters are set only for a non-null new
                // model. The delete-all availability is recalculated in either case.
                RefreshAxesPositions();

                //Set default motion parameters
                SetDefaultAxesMotionParams();
            }

            DeleteAllCanExecute();
        }

        protected override void SaveExperimentSettings(string targetName)
        {
            if (targetName != null)
            {
                // location
                string filePath = string.Empty;

                // save model
                MoveAndSettleExperimentSettingsSaveAsCommand saveCommand = new MoveAndSettleExperimentSettingsSaveAsCommand();

                // save file
                MoveAndSettleSaveUtils utility = new MoveAndSettleSaveUtils();

                // The path is workspaces folder, then the tool's folder name, then the target
                // name, then the settings file name, so each target gets its own folder.
                filePath += Path.Combine(EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.WorkspacesFolder, Resources.MoveAndSettleFolderName, targetName, Resources.MoveAndSettleSettingsFileName);

                // if file does not exist on location, create the location
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                // save file on location
                if (utility.SaveMapFile(Model, filePath, SelectedTarget))
                {
                    // asign false since this is not a user save, but a save used for context mnagment.  
                    SelectedTargetVM.HasChanges = false;
                }
            }
        }

        protected override ExperimentBaseModel LoadExperimentSettings()
        {
            // location to load
            string filePath = string.Empty;

            // load targets file
            filePath = GetFilePathByTarget(SelectedTarget.Name);

            // if file does not exist on location, return to default
            if (string.IsNullOrEmpty(filePath) || !Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                return null;
            }

            // load model
            MoveAndSettleExperimentLoadCommand loadCommad = new MoveAndSettleExperimentLoadCommand();

            // load file
            ExperimentBaseModel model = loadCommad.LoadMapFile(this, filePath);
            return model;
        }

        protected override void InitializeTreeViewModel(bool keepSelection = false)
        {
            // reference workspace tree model
            WorksapceTreeModel = Main.Model.MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] as WorkspaceTreeModel;

            // With no selected target, any old tree is cleared and nothing is built.
            if (SelectedTarget == null)
            {
                // Clear previouse tree
                if (TreeList != null)
                {
                    ClearTree();
                }
                return;
            }

            // Check existence of tree
            if (TreeList == null)
            {
                TreeList = new BetterObservableCollectionUI<TreeNodeModel>();
            }
            else
            {
                // Clear previouse tree
                ClearTree();
            }

            // Get Selected Target 
            var selectedWSNode = WorksapceTreeModel.GetTreeNode(SelectedTarget);
            // Per drive or group, true when keepSelection is set and the node's target is already
            // a base target, so the rebuilt tree re-checks the user's earlier selection.
            Boolean isFlagTargetVisited;
            // Create WorkspaceTreeNodeModel (insert only DriveGroup and Single Drive types into Tree)
            foreach (var gMASModelNode in selectedWSNode.Children)
            {
                // Gather Gmas targets
                if (gMASModelNode.NodeType == TreeNodeType.EtherCATNetwork ||
                    gMASModelNode.NodeType == TreeNodeType.CANNetwork)
                {
                    // Gather driveGroups and single AXIS ref target
                    foreach (WorkspaceTreeNodeModel driveNode in gMASModelNode.Children)
                    {
                        if (driveNode.NodeType == TreeNodeType.EtherCATNetworkDrive ||
                            driveNode.NodeType == TreeNodeType.CANNetworkDrive)
                        {
                            isFlagTargetVisited = false;
                            // take only the selected targets in case of user selection.
                            if (keepSelection &&
                                Model.ExperimentSettings.BaseTargets.Contains(driveNode.Target))
                            {
                                isFlagTargetVisited = true;
                            }
                            AddClonedWorkspaceTreeNodeModel(driveNode, isFlagTargetVisited);
                        }
                    }
                }
            }
            // Add driveGroups and single Axis from 'driveObjects'
            foreach (var driveObjectsNode in selectedWSNode.Children)
            {
                if (driveObjectsNode.NodeType == TreeNodeType.GroupsRoot)
                {
                    foreach (WorkspaceTreeNodeModel driveNode in driveObjectsNode.Children)
                    {
                        // Gather driveGroups and single ref target
                        isFlagTargetVisited = false;
                        // take only the selected targets in case of user selection.
                        if (keepSelection &&
                            Model.ExperimentSettings.BaseTargets.Contains(driveNode.Target))
                        {
                            isFlagTargetVisited = true;
                        }
                        AddClonedWorkspaceTreeNodeModel(driveNode, isFlagTargetVisited);
                    }

                }
            }

            // Remove & disable if necessary group column values in case of checked targets.
            if (keepSelection)
            {
                // Tailor the selected tartes
                foreach (var selectedTarget in Model.ExperimentSettings.BaseTargets.ToList())
                {
                    // Drops base targets that no longer appear in the rebuilt tree, so the
                    // selection cannot refer to drives or groups that were removed.
                    if (TreeList.Any(x => ((WorkspaceTreeNodeModel)x).Target.Equals(selectedTarget)) == false)
                    {
                        Model.ExperimentSettings.BaseTargets.Remove(selectedTarget);
                    }
                }

                // Check case of group & groupAxes used by targets(not the referenced axes)
                var treeViewGroupsNode = TreeList
                    .Where(node => ((WorkspaceTreeNodeModel)node).Target is GMASGroupTargetModel).ToList();
                // Disables every other group that shares an axis name with a checked group. For
                // example, if group A has axes X and Y and is checked, group B with axes Y and Z
                // is disabled, while group C with only Z stays enabled.
                foreach (WorkspaceTreeNodeModel groupNdeoOne in treeViewGroupsNode)
                {
                    if (groupNdeoOne.IsChecked)
                    {
                        var groupOne = groupNdeoOne.Target as GMASGroupTargetModel;
                        IList<String> groupAxesNames = groupOne.Axes.Values.Select(_axis => _axis.Name).ToList();
                        foreach (WorkspaceTreeNodeModel groupNdeoTwo in treeViewGroupsNode)
                        {
                            var groupTwo = groupNdeoTwo.Target as GMASGroupTargetModel;
                            if (groupTwo != null && groupTwo.Equals(groupOne) == false)
                            {
                                var groupTwoAxes = groupTwo.Axes.Values;
                                if (groupTwoAxes.Any(groupAxis => groupAxesNames.Contains(groupAxis.Name)))
                                {
                                    (groupNdeoTwo).Enabled = false;
                                }
                            }
                        }
                    }
                }
            }

            if (TreeList != null)
            {
                if (TreeListView == null)
                {
                    // The view is created once and sorted by IsGroup, then by Text. Later builds
                    // only refresh it, so the sort settings are kept.
                    TreeListView = CollectionViewSource.GetDefaultView(TreeList);

                    TreeListView.SortDescriptions.Add(new SortDescription("IsGroup", ListSortDirection.Ascending));
                    TreeListView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
                }

                // Required in order to see group axes changes.
                TreeListView.Refresh();
            }
        }

        protected override void UpdateUsedTargets()
        {

            base.UpdateUsedTargets();

            ObservableCollection<ITargetModel> testedTargets = (Model.ExperimentSettings as MoveAndSettleExperimentSettingsModel).TestedTargets;

            // Replaces entries that are equal to, but not the same instance as, an available
            // target with that instance. Assigning by index raises a replace notification on the
            // ObservableCollection, which reaches TestedTargets_CollectionChanged.
            for (int i = 0; i < testedTargets.Count; i++)
            {
                ITargetModel target = AvailableTargets.FirstOrDefault(x => x.Equals(testedTargets[i]));

                if (target != null && testedTargets[i] != target)
                {
                    testedTargets[i] = target;
                }
            }
        }

        protected override void FillAllowedTypes()
        {
            // Creates a new placeholder with the same TestID -1 used to recognise it elsewhere.
            _noneTestModel = new SingleTestModel()
            {
                TestName = Resources.NoneTestName,
                TestID = -1,
                RelativePosition = 0,
                Repetitions = 0
            };

            // Managed Drvie against GMAS group. In case GMAS group selected - H&OT is supported.
            SelectionFilter.AllowedTypes.Add(TreeNodeType.EtherCATNetworkDrive);
            SelectionFilter.AllowedTypes.Add(TreeNodeType.GroupRoot);
        }

        protected override string GetSettingsNewFileName()
        {
            return Resources.SettingsNewFileName;
        }

        protected override string GetSettingsFileSuffix()
        {
            return Resources.SettingsFileSuffix;
        }

        protected override void UpdateFilePathInSettings(string targetName, string fullPath)
        {
            if (!string.IsNullOrEmpty(targetName))
            {
                // The entry is added or overwritten per target name. An empty or null name is
                // ignored.
                _settingsModel.SettingsFilePathForTargetsName[targetName] = fullPath;
            }
        }

        protected override string GetFilePathByTarget(string targetName)
        {
            // Reads through the SettingsModel getter first, so _settingsModel is populated before
            // the field is used on the next line.
            if (((MoveAndSettleSettingsModel)SettingsModel).SettingsFilePathForTargetsName.ContainsKey(targetName))
            {
                return _settingsModel.SettingsFilePathForTargetsName[targetName];
            }
            return string.Empty;
        }

        /// <summary>
        /// When selectedTargets are refreshed, experimentStepModel.Target is lost since it's TargetModel class and there for is being compared by reference.
        /// This method reasigns to experimentStepModel.Target the most updated target.
        /// </summary>
        protected override void RefreshBaseTargets(bool keepSelection = false)
        {
            // Steps ignore changes while the base class refreshes targets. After that, each step's
            // target is re-pointed at the current instance.
            LockModel(Model, true);
            base.RefreshBaseTargets(keepSelection);
            LockModel(Model, false);
            RefreshTargetsInSteps();
        }

        private void RefreshTargetsInSteps()
        {
            if (Model != null && Model.ExperimentSettings.ExperimentSteps != null)
            {
                foreach (MoveAndSettleExpStepModel experimentStep in Model.ExperimentSettings.ExperimentSteps)
                {
                    // Matches by Equals against the available targets, so a step gets the current
                    // instance for its old target, or null if none matches.
                    TargetModel experimentTarget = AvailableTargets.FirstOrDefault(x => x.Equals(experimentStep.Target)) as TargetModel;
                    // Clearing first makes the setter see a change even when the found target
                    // equals the old one, so bindings and handlers update.
                    experimentStep.Target = null;
                    experimentStep.Target = experimentTarget;

                    if (experimentStep.Target != null)
                    {
                        // Raising Name on the target makes displays bound to it redraw with the
                        // current instance.
                        experimentStep.Target.OnPropertyChanged("Name");
                    }
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // The base class runs first. After that, the recording setups are written so the next
            // activation can restore them.
            this.SaveRecordingSetups();
        }

        /// <summary>
        /// Return all unsaved target setting files(if exists) to save during 'Save All & Close' command execution. 
        /// </summary>
        /// <returns></returns>
        public override List<FileModel> GetUnsavedFiles()
        {
            List<FileModel> unsavedFiles = new List<FileModel>();

            if (ExperimentModelForTargets != null)
            {
                ExperimentTargetVM experimentTargetVM;
                // Lists one FileModel per target view model with unsaved changes, each tagged with
                // this tool's name and marked as savable.
                foreach (var expModelForTarget in ExperimentModelForTargets)
                {
                    experimentTargetVM = expModelForTarget.Value.VM;
                    if (experimentTargetVM != null && experimentTargetVM.HasChanges)
                    {
                        var fileModel = new FileModel();
                        fileModel.FileName = experimentTargetVM.SettingsFilePathModel.FileName;
                        fileModel.ToolModel = this.Name;
                        fileModel.CanBeSaved = true;
                        unsavedFiles.Add(fileModel);
                    }
                }
            }
            return unsavedFiles;
        }

        protected override void OnExperimentStepsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only re-evaluates whether delete-all is available when steps are added or removed.
            base.DeleteAllCanExecute();
        }

        protected override void HandleGeneralError()
        {
            // Shows the general failure message under the Move and Settle message category; the
            // true argument is passed on to the dispatching service.
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MAS_TOOL, true, "GeneralFailureMAS");
        }
        #endregion

        public override string HelpKey
        {
            // Fixed key used to pick this tool's help content.
            get { return "MoveAndSettle"; }
        }
    }
}
