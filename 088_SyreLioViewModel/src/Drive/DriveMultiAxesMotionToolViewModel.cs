/*
 * Connects a multi-axis drive motion panel to its tool model and the workspace, handling
 * visibility, activation, axis add/remove, target selection and save/load events by starting or
 * stopping a business-logic object and each per-axis motion model. The layout is stored in
 * "MultiDriveMotion.maf" under PathState in one of two XML forms: a MultiDriveState snapshot of
 * axis names written with XmlSerializer, or a full XDocument carrying every axis's motion and
 * homing parameters. Loading accepts either form and falls back to the snapshot when the full-form
 * root element is absent. SaveState has to run before a snapshot save, because SaveInWs writes
 * only the State already held.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Tools.Command.Drive;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.View.Model.Common;
using SyreLio.View.Model.Properties;

namespace SyreLio.View.Model.Drive
{
    /// <summary>
    /// Per-axis work is done through the AxisMotionToolModel entries in MotionToolModel.DesignList;
    /// entries of other types are skipped by every loop here.
    /// </summary>
    public class DriveMultiAxesMotionToolViewModel : MultiMotionViewModel
    {
        /// <summary>
        /// Stays true until a state file has actually been read on show or activation, so a missing
        /// file is looked for again next time; Workspace_LoadedChanged sets it back to true when a
        /// workspace loads while the tool is hidden.
        /// </summary>
        private bool _isFirstVisibility = true;
        private const string DEFAULT_FILE_NAME = "MultiDriveMotion";
        /// <summary>
        /// Built in the ToolModel setter, so every handler and Activate/Deactivate depend on a
        /// drive tool model having been assigned first.
        /// </summary>
        private DriveMultiAxesMotionToolViewBL _businessLogic;

        /// <summary>
        /// Only the commands are created here; no events are subscribed until ToolModel is set.
        /// </summary>
        public DriveMultiAxesMotionToolViewModel()
        {
            DriveJoggingRunHeldLeft = new DriveJoggingRunHeldLeft();
            DriveJoggingRunHeldRight = new DriveJoggingRunHeldRight();
            DriveDeleteCommand = new DriveDeleteCommand();
        }

        #region Properties

        /// <summary>
        /// Accepts any IToolModel, but only a DriveMultiAxesMotionToolModel is kept; any other
        /// value leaves MotionToolModel null and no events subscribed.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return MotionToolModel; }
            set
            {
                // Handlers are removed from the old model before it is replaced, so a reassigned
                // model never fires into this view model twice.
                if (MotionToolModel != null)
                    UnregisterToToolModelEvents();

                // The "as" cast turns a model of another type into null, which skips the
                // registration block below.
                MotionToolModel = value as DriveMultiAxesMotionToolModel;

                if (MotionToolModel != null)
                {
                    RegisterToToolModelEvents();

                    _businessLogic = new DriveMultiAxesMotionToolViewBL(MotionToolModel as DriveMultiAxesMotionToolModel);

                    // If the panel was already running, the new model's axis tools and business
                    // logic are started right away.
                    if (IsActive)
                        Activate();
                }
            }
        }

        #endregion Properties

        #region Commands

        public System.Windows.Input.ICommand DriveJoggingRunHeldLeft { get; set; }

        public System.Windows.Input.ICommand DriveJoggingRunHeldRight { get; set; }

        public System.Windows.Input.ICommand DriveDeleteCommand { get; set; }

        #endregion Commands

        #region AxisMotionToolModel events

        /// <summary>
        /// The sender's string form is used as the target path; State is refreshed first and then
        /// the full parameter document (isDefaultSave false) is written there.
        /// </summary>
        private void driveTool_SaveStateEvent(object sender, EventArgs e)
        {
            SaveState();
            SaveInWs(null, sender.ToString(), false);
        }

        /// <summary>
        /// The sender's string form names the file; GetFromWs ignores the request when that file
        /// does not exist.
        /// </summary>
        private void driveTool_LoadStateEvent(object sender, EventArgs e)
        {
            GetFromWs(sender.ToString());
        }

        /// <summary>
        /// The removed axis's target is taken out of the business logic and its selection handler
        /// detached, mirroring the added-event handler.
        /// </summary>
        private void _toolModel_AxisMotionToolModelDeletedEvent(object sender, AxisMotionToolModelChangedEventArgs<AxisMotionToolModel> e)
        {
            _businessLogic.RemoveTarget(e.ToolModel.SelectedTarget as SingleAxisTargetModel);
            e.ToolModel.SelectedTargetChanged -= DriveMultiAxesMotionToolViewModel_SelectedTargetChanged;
        }

        /// <summary>
        /// Expects SelectedTarget to be a SingleAxisTargetModel, since its DataLoadOn flag is read
        /// through an "as" cast.
        /// </summary>
        private void _toolModel_AxisMotionToolModelAddedEvent(object sender, AxisMotionToolModelChangedEventArgs<AxisMotionToolModel> e)
        {
            e.ToolModel.SelectedTargetChanged += DriveMultiAxesMotionToolViewModel_SelectedTargetChanged;

            // With data loading on, the axis is shown as starting before it is handed to the
            // business logic.
            if ((e.ToolModel.SelectedTarget as SingleAxisTargetModel).DataLoadOn)
            {
                e.ToolModel.DriveStatus = AxisState.AxisStateStarting;
            }

            // "None" is the placeholder target and is never passed to the business logic; the
            // second argument is the inverse of DataLoadOn, e.g. DataLoadOn true passes false.
            if (e.ToolModel.SelectedTarget.Name != "None")
                _businessLogic.AddTarget(e.ToolModel.SelectedTarget as SingleAxisTargetModel, !(e.ToolModel.SelectedTarget as SingleAxisTargetModel).DataLoadOn);
        }

        private void DriveMultiAxesMotionToolViewModel_DataLoadOnChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Moves the business-logic registration from the old target to the new one and then
        /// refreshes State.
        /// </summary>
        private void DriveMultiAxesMotionToolViewModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // While the tool model sets NoRelateTargetSelectionChanging, selection changes are
            // ignored entirely, including the SaveState call.
            if (!(MotionToolModel as DriveMultiAxesMotionToolModel).NoRelateTargetSelectionChanging)
            {
                if (eventArgs.OldTarget != null) _businessLogic.RemoveTarget(eventArgs.OldTarget as SingleAxisTargetModel);

                if (eventArgs.NewTarget != null)
                {
                    _businessLogic.AddTarget(eventArgs.NewTarget as SingleAxisTargetModel, !(eventArgs.NewTarget as SingleAxisTargetModel).DataLoadOn);

                    // Every axis tool in the design list that points at the new target is marked
                    // as starting, not only the one that raised the event.
                    if ((eventArgs.NewTarget as SingleAxisTargetModel).DataLoadOn)
                    {
                        for (int i = 0; i < MotionToolModel.DesignList.Count; i++)
                        {
                            if (MotionToolModel.DesignList[i] is AxisMotionToolModel)
                            {
                                AxisMotionToolModel tempMotionToolModel = MotionToolModel.DesignList[i] as AxisMotionToolModel;
                                if (tempMotionToolModel.SelectedTarget == eventArgs.NewTarget)
                                {
                                    tempMotionToolModel.DriveStatus = AxisState.AxisStateStarting;
                                }
                            }
                        }
                    }
                }

                // Refreshes the in-memory snapshot only; nothing is written to disk here.
                SaveState();
            }
        }
        #endregion AxisMotionToolModel events

        #region DriveTool's events

        #region Start/Stop visibility or activate tool

        /// <summary>
        /// Showing the tool may restore the saved layout and then activates it; hiding it stops
        /// everything and writes the snapshot file.
        /// </summary>
        private void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (MotionToolModel.Visible)
            {
                // The state file is read only on the first successful show; later shows keep the
                // current design list.
                if (_isFirstVisibility)
                {
                    if (File.Exists(PathState + "MultiDriveMotion.maf"))
                    {
                        GetFromWs(PathState + "MultiDriveMotion.maf");
                        GetState();
                        _isFirstVisibility = false;
                    }
                    else
                    {
                        // Without a state file the panel only lays out its columns, and the flag
                        // stays true so a later show tries the file again.
                        SetColumnsInPanel();
                    }
                }

                CheckPathState();
                Activate();
            }
            else
            {
                // Order matters on hide: axis tools and business logic stop first, then per-axis
                // models are saved, State is rebuilt, and the snapshot form is written.
                Deactivate();
                SaveAllMotionModels();
                SaveState();
                SaveInWs(null, PathState + "MultiDriveMotion.maf", true);
            }
        }

        #endregion Start/Stop visibility or activate tool

        /// <summary>
        /// Saving is skipped while the workspace is not loaded, so axis list changes made during
        /// loading do not replace State.
        /// </summary>
        private void driveTool_AxesListChanged(object sender, EventArgs e)
        {
            if (MainModel.Instance.Workspace.Loaded)
            {
                SaveState();
            }
        }

        /// <summary>
        /// Same restore-or-save logic as the visibility handler, but CheckPathState runs before the
        /// file check and no Activate or Deactivate call is made.
        /// </summary>
        private void driveTool_ActiveChanged(object sender, EventArgs e)
        {
            CheckPathState();

            if (ToolModel.Active)
            {
                if (_isFirstVisibility)
                {
                    if (File.Exists(PathState + "MultiDriveMotion.maf"))
                    {
                        GetFromWs(PathState + "MultiDriveMotion.maf");
                        GetState();
                        _isFirstVisibility = false;
                    }
                    else
                    {
                        SetColumnsInPanel();
                    }
                }
            }
            else
            {
                SaveAllMotionModels();
                SaveState();
                SaveInWs(null, PathState + "MultiDriveMotion.maf", true);
            }
        }

        #endregion DriveTool's events

        #region Workspace events

        /// <summary>
        /// Reacts only when the workspace becomes loaded; unloading does nothing here.
        /// </summary>
        private void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            if (MainModel.Instance.Workspace.Loaded)
            {
                CheckPathState();

                if (ToolModel.Visible)
                {
                    if (File.Exists(PathState + "MultiDriveMotion.maf"))
                    {
                        GetFromWs(PathState + "MultiDriveMotion.maf");
                        GetState();
                    }
                    else
                    {
                        // With no state file, the design list is emptied and the column count
                        // reset to -1 before the panel is laid out again.
                        MotionToolModel.ClearDesingList();
                        MotionToolModel.CurrentNumOfColumns = -1;
                        SetColumnsInPanel();
                    }
                }
                else
                {
                    // A hidden tool is emptied and its first-visibility flag reset, so the next
                    // show or activation reads the new workspace's file.
                    MotionToolModel.ClearDesingList();
                    MotionToolModel.CurrentNumOfColumns = -1;
                    _isFirstVisibility = true;
                }
            }
        }

        #endregion Workspace events

        #region Register/Unregister events

        /// <summary>
        /// Must remove exactly the handlers RegisterToToolModelEvents adds; the workspace
        /// subscription holds a delegate to this instance until removed here.
        /// </summary>
        public override void UnregisterToToolModelEvents()
        {
            var toolModel = (MotionToolModel as DriveMultiAxesMotionToolModel);

            toolModel.VisibleChanged -= _toolModel_VisibleChanged;
            toolModel.AxisMotionToolModelAddedEvent -= _toolModel_AxisMotionToolModelAddedEvent;
            toolModel.AxisMotionToolModelDeletedEvent -= _toolModel_AxisMotionToolModelDeletedEvent;
            toolModel.HomeDS402StopEvent -= _toolModel_HomeDS402StopEvent;
            toolModel.AxesListChanged -= driveTool_AxesListChanged;
            toolModel.ActiveChanged -= driveTool_ActiveChanged;
            toolModel.LoadStateEvent -= driveTool_LoadStateEvent;
            toolModel.SaveStateEvent -= driveTool_SaveStateEvent;

            MainModel.Instance.Workspace.LoadedChanged -= Workspace_LoadedChanged;
        }

        /// <summary>
        /// Called from the ToolModel setter after MotionToolModel is set, because the cast here
        /// must yield a drive tool model.
        /// </summary>
        public override void RegisterToToolModelEvents()
        {
            var toolModel = (MotionToolModel as DriveMultiAxesMotionToolModel);

            toolModel.VisibleChanged += _toolModel_VisibleChanged;
            toolModel.AxisMotionToolModelAddedEvent += _toolModel_AxisMotionToolModelAddedEvent;
            toolModel.AxisMotionToolModelDeletedEvent += _toolModel_AxisMotionToolModelDeletedEvent;
            toolModel.HomeDS402StopEvent += _toolModel_HomeDS402StopEvent;
            toolModel.AxesListChanged += driveTool_AxesListChanged;
            toolModel.ActiveChanged += driveTool_ActiveChanged;
            toolModel.LoadStateEvent += driveTool_LoadStateEvent;
            toolModel.SaveStateEvent += driveTool_SaveStateEvent;
            MainModel.Instance.Workspace.LoadedChanged += Workspace_LoadedChanged;
        }

        #endregion Register/Unregister events

        #region Load/Save Motion models

        /// <summary>
        /// Loads the motion models from files
        /// </summary>
        private void LoadAllMotionModels()
        {
            // Null entries and the "None" placeholder are skipped; each remaining axis uses
            // PathState + name + "/MotionModel", so axis "X1" under "ws/" gives
            // "ws/X1/MotionModel".
            foreach (SingleAxisTargetModel axis in MotionToolModel.AxesList)
            {
                if (axis != null)
                {
                    if(axis.Name == "None")
                        continue;
                    string filePath = this.PathState + axis.Name + "/MotionModel";
                    LoadMotionModel(filePath, axis);
                }
            }
        }

        /// <summary>
        /// Per-axis counterpart of LoadAllMotionModels, using the same path scheme and skips;
        /// called when the tool is hidden or deactivated.
        /// </summary>
        private void SaveAllMotionModels()
        {
            foreach (SingleAxisTargetModel axis in MotionToolModel.AxesList)
            {
                if (axis != null)
                {
                    if (axis.Name == "None")
                        continue;
                    string filePath = this.PathState + axis.Name + "/MotionModel";
                    SaveMotionModel(filePath, axis);
                }
            }
        }
        #endregion

        /// <summary>
        /// Deactivate all tools
        /// </summary>
        private void Deactivate()
        {
            // Axis tools are stopped before the business logic.
            for (int i = 0; i < MotionToolModel.DesignList.Count; i++)
            {
                if (MotionToolModel.DesignList[i] is AxisMotionToolModel)
                {
                    AxisMotionToolModel tempMotionToolModel = MotionToolModel.DesignList[i] as AxisMotionToolModel;
                    tempMotionToolModel.Deactivate();
                }
            }
            // IsActive set to false here is what keeps a later ToolModel assignment from
            // auto-activating.
            _businessLogic.Stop();
            IsActive = false;
        }

        /// <summary>
        /// Activate all tools
        /// </summary>
        private void Activate()
        {
            // Each axis tool is started before the business logic is launched.
            for (int i = 0; i < MotionToolModel.DesignList.Count; i++)
            {
                if (MotionToolModel.DesignList[i] is AxisMotionToolModel)
                {
                    AxisMotionToolModel tempMotionToolModel = MotionToolModel.DesignList[i] as AxisMotionToolModel;
                    tempMotionToolModel.Activate();
                    // The "is" check guards the cast, so targets of other types are started
                    // without a status change.
                    if (tempMotionToolModel.SelectedTarget is SingleAxisTargetModel && (tempMotionToolModel.SelectedTarget as SingleAxisTargetModel).DataLoadOn)
                    {
                        tempMotionToolModel.DriveStatus = AxisState.AxisStateStarting;
                    }
                }
            }
            _businessLogic.Launch();
            IsActive = true;
        }

        #region Save/Load

        /// <summary>
        /// Snapshot of the axis names in display order plus the design-list count; null until
        /// SaveState runs or a snapshot file is deserialized.
        /// </summary>
        public MultiDriveState State { get; set; }

        /// <summary>
        /// isDefaultSave true writes the State snapshot with XmlSerializer; false writes the full
        /// per-axis parameter document. The target argument is not read.
        /// </summary>
        public override void SaveInWs(TargetModel target, string path, bool isDefaultSave = true)
        {
            if (isDefaultSave)
            {
                // Nothing is written when no snapshot exists yet, so an existing file on disk is
                // left unchanged.
                if (State == null)
                {
                    return;
                }
                var file = new FileInfo(path);
                // Creates any missing parent folders for the state file before the writer opens
                // it.
                file.Directory.Create();

                var xmlSerializer = new XmlSerializer(typeof(MultiDriveState));
                // Only serialization errors are caught and reported; an exception from opening the
                // file propagates to the caller.
                using (TextWriter textWriter = new StreamWriter(path))
                {
                    try
                    {
                        xmlSerializer.Serialize(textWriter, State);
                    }
                    catch (Exception ex)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MultiMotion",
                                 new[] { Resources.Save_multi_drive_motion, ex.Message });
                    }
                }
            }
            else
            {
                // The file is written only when building the document succeeded; otherwise the
                // error has already been shown and the old file stays.
                var doc = new XDocument();
                if (SaveAxesMotionParameters(doc))
                {
                    doc.Save(path);
                }
            }
        }

        /// <summary>
        /// The Get method is applied for the data recovery
        /// </summary>
        public override void GetFromWs(string path)
        {
            // A missing file is silently ignored, leaving the current layout unchanged.
            if (!File.Exists(path))
            {
                return;
            }
            LoadAxesMotionParameters(path);
        }

        /// <summary>
        /// Rebuilds State from the current design list, in list order.
        /// </summary>
        public void SaveState()
        {
            // While the design list is flagged as being cleared, State is left as it is.
            if (MotionToolModel.IsClearDesingList)
                return;

            State = new MultiDriveState();
            for (int i = 0; i < MotionToolModel.DesignList.Count; i++)
            {
                if (MotionToolModel.DesignList[i] is AxisMotionToolModel)
                {
                    AxisMotionToolModel tempMotionToolModel = MotionToolModel.DesignList[i] as AxisMotionToolModel;
                    // Axis tools with no target are left out of AxesList but still counted in
                    // AxesCount, so three entries with one empty give AxesList 2 and AxesCount 3.
                    if (tempMotionToolModel.SelectedTarget != null)
                    {
                        State.AxesList.Add(tempMotionToolModel.SelectedTarget.Name);
                    }
                }
            }
            // AxesCount counts every design-list entry, not only axis tools.
            State.AxesCount = MotionToolModel.DesignList.Count;
        }

        /// <summary>
        /// Returns false only when State is null; otherwise the design list is rebuilt from the
        /// stored names.
        /// </summary>
        public bool GetState()
        {
            if (State == null)
                return false;
            MotionToolModel.ClearDesingList();

            foreach (var axisName in State.AxesList)
            {
                // A name with no matching axis yields null, and that null target is still passed
                // to AddAxisMotionTool; duplicate names add one tool each.
                var target = MotionToolModel.AxesList.Where(a => a.Name == axisName).FirstOrDefault();
                MotionToolModel.AddAxisMotionTool(target, false);
            }

            // The column count follows the rebuilt list; State.AxesCount is not read.
            MotionToolModel.CurrentNumOfColumns = MotionToolModel.DesignList.Count;

            return true;
        }

        /// <summary>
        /// Builds a MotionParameters element with one child per axis tool under a
        /// MultiAxesMotionParametersAndState root and returns false when anything throws.
        /// </summary>
        public bool SaveAxesMotionParameters(XDocument doc)
        {
            try
            {
                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                var motionParamsXml = new XElement("MotionParameters");
                // The foreach cast throws InvalidCastException for a design-list entry that is not
                // an AxisMotionBaseToolModel, which the catch below reports.
                foreach (AxisMotionBaseToolModel motionModel in MotionToolModel.DesignList)
                {
                    var singleAxisMotionModel = motionModel as AxisMotionToolModel;
                    if (singleAxisMotionModel != null)
                        SerilizeAxisMotionParameters(motionParamsXml, singleAxisMotionModel);
                }

                doc.Add(new XElement("MultiAxesMotionParametersAndState", motionParamsXml));

                return true;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                // Returning false tells SaveInWs to skip writing the file. The exception is
                // reported to the user.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MultiMotion",
                         new[] { Resources.Save_multi_drive_motion, message });
                return false;
            }
        }

        /// <summary>
        /// Child element order and names must match what DeserilizeAxisMotionParameters reads,
        /// since that method looks up each field by name.
        /// </summary>
        private void SerilizeAxisMotionParameters(XElement doc, AxisMotionToolModel motionModel)
        {
            var axisParams = new XElement("SingleAxisTargetMotionParameters");
            doc.Add(axisParams);

            // XElement writes numbers and booleans in invariant XML form, e.g. 0.5 and "true",
            // which is why the float fields are read back with InvariantCulture; enum fields are
            // written as names.
            axisParams.Add(
                new XElement("AxisName", motionModel.SelectedTarget.Name),
                new XElement("UnitMode", motionModel.UnitMode),
                new XElement("AbsolutePosition1", motionModel.AbsolutePosition1),
                new XElement("AbsolutePosition2", motionModel.AbsolutePosition2),
                new XElement("AbsoluteIsRepetitive", motionModel.AbsoluteIsRepetitive),
                new XElement("RelativePosition", motionModel.RelativePosition),
                new XElement("RelativeIsRepetitive", motionModel.RelativeIsRepetitive),
                new XElement("JoggingRunHeld", motionModel.JoggingRunHeld),
                new XElement("Speed", motionModel.Speed),
                new XElement("DwellTime", motionModel.DwellTime),
                new XElement("Acceleration", motionModel.Acceleration),
                new XElement("Deceleration", motionModel.Deceleration),
                new XElement("StopDeceleration", motionModel.StopDeceleration),
                new XElement("SmoothFactor", motionModel.SmoothFactor),
                new XElement("HoldingTorqueInStandStill", motionModel.HoldingTorqueInStandStill),
                new XElement("TorqueWhileInConstantSpeed", motionModel.TorqueWhileInConstantSpeed),
                new XElement("TorqueWhileAccelerating", motionModel.TorqueWhileAccelerating),
                new XElement("AccelerationCurrentFeedForward", motionModel.AccelerationCurrentFeedForward),
                new XElement("VelocityCurrentFeedForward", motionModel.VelocityCurrentFeedForward),
                new XElement("HomingOffset", motionModel.HomingOffset),
                new XElement("HomingMethod", motionModel.HomingMethod),
                new XElement("HomingAcceleration", motionModel.HomingAcceleration),
                new XElement("HomingPositionLimit", motionModel.HomingPositionLimit),
                new XElement("HomingTorqueLimit", motionModel.HomingTorqueLimit),
                new XElement("LowSpeed", motionModel.LowSpeed),
                new XElement("HighSpeed", motionModel.HighSpeed),
                new XElement("HomingTimeLimit", motionModel.HomingTimeLimit),
                new XElement("DetectionVelocityLimit", motionModel.DetectionVelocityLimit),
                new XElement("DetectionTimeLimit", motionModel.DetectionTimeLimit));
        }

        /// <summary>
        /// Reads the full parameter form when the root is MultiAxesMotionParametersAndState,
        /// otherwise tries the MultiDriveState snapshot form; every failure is reported, not
        /// rethrown.
        /// </summary>
        private void LoadAxesMotionParameters(string path)
        {
            try
            {
                var doc = XDocument.Load(path);
                // The root element name decides which of the two file formats is parsed.
                var element = doc.Element("MultiAxesMotionParametersAndState");
                if (element != null)
                {
                    MotionToolModel.ClearDesingList();
                    // A missing MotionParameters element or a non-element child node throws and
                    // ends the load at that point, with the outer catch reporting it.
                    foreach (var node in element.Element("MotionParameters").Nodes())
                    {
                        // Each node is matched to an axis by its AxisName text; an unknown name
                        // gives a null target.
                        var target = MotionToolModel.AxesList.Where(a => a.Name == ((XElement)node).Element("AxisName").Value).FirstOrDefault();
                        MotionToolModel.AddAxisMotionTool(target, false);
                        // The tool just added is found again by its target so its saved parameters
                        // can be applied; with no match the node adds a tool but sets no
                        // parameters.
                        var motionModel = MotionToolModel.DesignList.FirstOrDefault(x => x.SelectedTarget == target) as AxisMotionToolModel;
                        if (motionModel != null)
                        {
                            DeserilizeAxisMotionParameters((XElement)node, motionModel);
                        }
                    }

                    MotionToolModel.CurrentNumOfColumns = MotionToolModel.DesignList.Count;
                }

                else
                {
                    // Snapshot fallback: the file is read as a MultiDriveState and the layout
                    // rebuilt from it.
                    try
                    {
                        var xmlSerializer = new XmlSerializer(typeof(MultiDriveState));
                        using (TextReader textReader = new StreamReader(path))
                        {
                            try
                            {
                                // On a deserialization error State keeps its previous value, so
                                // GetState below may rebuild from an older snapshot.
                                State = (MultiDriveState)xmlSerializer.Deserialize(textReader);
                            }
                            catch (Exception ex)
                            {
                                RaiseLoadErrorMessage(ex);
                            }
                        }
                        // This message appears only when State is still null after reading, which
                        // GetState reports as false.
                        if (!GetState())
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MultiMotion",
                                  new[] { Resources.Upload_File, Resources.Some_axes_in_file_Not_Compatible });
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        RaiseLoadErrorMessage(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseLoadErrorMessage(ex);
            }
        }

        /// <summary>
        /// Fields are assigned in order, so a missing element or bad number throws partway and
        /// leaves the earlier fields already changed; the caller's catch reports it.
        /// </summary>
        private void DeserilizeAxisMotionParameters(XElement node, AxisMotionToolModel motionModel)
        {
            UnitMode unitMode;
            // An unparseable unit name leaves the current unit unchanged instead of failing.
            if (Enum.TryParse(node.Element("UnitMode").Value, out unitMode))
                motionModel.UnitMode = unitMode;

            motionModel.AbsolutePosition1 = Convert.ToInt32(node.Element("AbsolutePosition1").Value);
            motionModel.AbsolutePosition2 = Convert.ToInt32(node.Element("AbsolutePosition2").Value);
            motionModel.AbsoluteIsRepetitive = Convert.ToBoolean(node.Element("AbsoluteIsRepetitive").Value);

            motionModel.RelativePosition = Convert.ToInt32(node.Element("RelativePosition").Value);
            motionModel.RelativeIsRepetitive = Convert.ToBoolean(node.Element("RelativeIsRepetitive").Value);

            motionModel.JoggingRunHeld = Convert.ToBoolean(node.Element("JoggingRunHeld").Value);

            motionModel.Speed = Convert.ToInt32(node.Element("Speed").Value);
            motionModel.DwellTime = Convert.ToInt32(node.Element("DwellTime").Value);
            motionModel.Acceleration = Convert.ToInt32(node.Element("Acceleration").Value);
            motionModel.Deceleration = Convert.ToInt32(node.Element("Deceleration").Value);
            motionModel.StopDeceleration = Convert.ToInt32(node.Element("StopDeceleration").Value);
            motionModel.SmoothFactor = Convert.ToInt32(node.Element("SmoothFactor").Value);

            motionModel.HoldingTorqueInStandStill = Convert.ToSingle(node.Element("HoldingTorqueInStandStill").Value, CultureInfo.InvariantCulture);
            motionModel.TorqueWhileInConstantSpeed = Convert.ToSingle(node.Element("TorqueWhileInConstantSpeed").Value, CultureInfo.InvariantCulture);
            motionModel.TorqueWhileAccelerating = Convert.ToSingle(node.Element("TorqueWhileAccelerating").Value, CultureInfo.InvariantCulture);

            motionModel.AccelerationCurrentFeedForward = Convert.ToSingle(node.Element("AccelerationCurrentFeedForward").Value, CultureInfo.InvariantCulture);
            motionModel.VelocityCurrentFeedForward = Convert.ToSingle(node.Element("VelocityCurrentFeedForward").Value, CultureInfo.InvariantCulture);

            motionModel.HomingOffset = Convert.ToInt32(node.Element("HomingOffset").Value);

            SyreLio.Target.Model.HomingMethodEnum homingMethod;
            if (Enum.TryParse(node.Element("HomingMethod").Value, out homingMethod))
                motionModel.HomingMethod = homingMethod;

            // Convert.ToUInt32 throws OverflowException on a negative value such as "-1".
            motionModel.HomingAcceleration = Convert.ToUInt32(node.Element("HomingAcceleration").Value);
            motionModel.HomingPositionLimit = Convert.ToInt32(node.Element("HomingPositionLimit").Value);
            motionModel.HomingTorqueLimit = Convert.ToSingle(node.Element("HomingTorqueLimit").Value, CultureInfo.InvariantCulture);

            motionModel.LowSpeed = Convert.ToUInt32(node.Element("LowSpeed").Value);
            motionModel.HighSpeed = Convert.ToUInt32(node.Element("HighSpeed").Value);

            motionModel.HomingTimeLimit = Convert.ToInt32(node.Element("HomingTimeLimit").Value);
            motionModel.DetectionVelocityLimit = Convert.ToSingle(node.Element("DetectionVelocityLimit").Value, CultureInfo.InvariantCulture);
            motionModel.DetectionTimeLimit = Convert.ToInt32(node.Element("DetectionTimeLimit").Value);
        }

        /// <summary>
        /// Shared by every load path so all load failures show the same title with the exception
        /// text.
        /// </summary>
        private void RaiseLoadErrorMessage(Exception ex)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MultiMotion",
                                 new[] { Resources.Load_multi_drive_motion_state, ex.Message });
        }
        #endregion
    }
}
