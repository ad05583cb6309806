/*
 * View model for the multi-axes motion tool. It creates the axis and group motion commands and
 * subscribes to events from the tool model and the workspace singleton. For each maestro target it
 * keeps a list of visible axis and group IDs, and it writes that list and the children's motion
 * parameters to XML files in the workspace, then reads them back later. When the selected target,
 * visibility or activity changes, the handlers first save the outgoing target (SaveTargetState,
 * then SaveInWs). They then pick the incoming target's list with Set_currentMotionVisibleAxes and
 * rebuild the panel with GetTargetState. The list must be chosen before GetTargetState runs,
 * because that method reads _currentMotionVisibleAxes, which is shared with the target that owns
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.GMAS;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.View.Model.Common;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.ErrorHandling;
using SyreLio.Workspace.Model;

namespace SyreLio.View.Model.GMAS
{
    /// <summary>
    /// Extends GmasMotionViewModel with multi-axes behaviour. It raises its own PropertyChanged
    /// through a hand-written event backed by _propertyChanged.
    /// </summary>
    public class GmasMultiAxesMotionToolViewModel : GmasMotionViewModel, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Backing delegate for PropertyChanged. It is swapped only by the CompareExchange loops in
        /// the event accessors and is read by NotifyPropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        #endregion //Members

        #region C`tor
        /// <summary>
        /// the default constructor
        /// </summary>
        public GmasMultiAxesMotionToolViewModel() : base()
        {
            // Each command object is created once per view model. The properties have public
            // setters, so a binding or caller can replace them afterwards.
            AxisMoveAbsolute1Command = new AxisMoveAbsolute1Command();
            AxisMoveAbsolute2Command = new AxisMoveAbsolute2Command();
            AxisMoveRelativeLeftCommand = new AxisMoveRelativeLeftCommand();
            AxisMoveRelativeRightCommand = new AxisMoveRelativeRightCommand();
            StopJoggingLeftCommand = new StopJoggingLeftCommand();
            AxisJoggingLeftCommand = new AxisJoggingLeftCommand();
            StopJoggingRightCommand = new StopJoggingRightCommand();
            AxisJoggingRightCommand = new AxisJoggingRightCommand();
            AxisHomeDS402Command = new AxisHomeDS402Command();
            AxisMoveTorque1Command = new AxisMoveTorque1Command();
            AxisMoveTorque2Command = new AxisMoveTorque2Command();
            AxisMoveTorque3Command = new AxisMoveTorque3Command();

            GroupMoveAbsolute1Command = new GroupMoveAbsolute1Command();
            GroupMoveAbsolute2Command = new GroupMoveAbsolute2Command();
            // GroupMoveRelativeCommand is backed by the right-hand relative command and is paired
            // with GroupMoveRelativeLeftCommand for the other direction.
            GroupMoveRelativeCommand = new GroupMoveRelativeRightCommand();
            GroupMoveRelativeLeftCommand = new GroupMoveRelativeLeftCommand();

            // File name for each target's parameter file, saved as PathState + target name + "/" +
            // this name, e.g. PathState + "M1/MultiAxesMotion.mga".
            DEFAULT_FILE_NAME = "MultiAxesMotion.mga";

        }
        #endregion

        #region ToolModel

        /// <summary>
        /// Exposes MotionToolModel under the IToolModel interface. Setting it moves all event
        /// subscriptions from the old model to the new one.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return MotionToolModel;
            }
            set
            {
                // Unsubscribe from the old model before replacing it, so the old model and the
                // workspace stop calling this view model's handlers.
                if (MotionToolModel != null)
                {
                    UnregisterToToolModelEvents();
                }
                // Because of the "as" cast, a value of any other type leaves MotionToolModel null,
                // so no events are registered and no columns are set.
                MotionToolModel = value as GmasMultiAxesMotionToolModel;
                if (MotionToolModel != null)
                {
                    RegisterToToolModelEvents();
                    SetColumnsInPanel();
                }
                // The change is announced even when the new model is null.
                NotifyPropertyChanged("ToolModel");
            }
        }
        #endregion // ToolModel

        #region Commands Properties

        public ICommand AxisMoveAbsolute1Command { get; set; }

        public ICommand AxisMoveAbsolute2Command { get; set; }

        public ICommand AxisMoveRelativeRightCommand { get; set; }

        public ICommand AxisMoveRelativeLeftCommand { get; set; }

        public ICommand StopJoggingLeftCommand { get; set; }

        public ICommand AxisJoggingLeftCommand { get; set; }

        public ICommand StopJoggingRightCommand { get; set; }

        public ICommand AxisJoggingRightCommand { get; set; }

        public ICommand AxisHomeDS402Command { get; set; }

        public ICommand AxisMoveTorque1Command { get; set; }

        public ICommand AxisMoveTorque2Command { get; set; }

        public ICommand AxisMoveTorque3Command { get; set; }

        public ICommand GroupMoveAbsolute1Command { get; set; }

        public ICommand GroupMoveAbsolute2Command { get; set; }

        public ICommand GroupMoveRelativeCommand { get; set; }

        public ICommand GroupMoveRelativeLeftCommand { get; set; }

        #endregion  //Commands Properties

        #region Events

        /// <summary>
        /// Subscribes to the tool model and to the workspace singleton. Every subscription here is
        /// matched by one in UnregisterToToolModelEvents. The cast relies on the ToolModel setter,
        /// which only calls this when MotionToolModel is a GmasMultiAxesMotionToolModel.
        /// </summary>
        public override void RegisterToToolModelEvents()
        {
            base.RegisterToToolModelEvents();
            GmasMultiAxesMotionToolModel model = MotionToolModel as GmasMultiAxesMotionToolModel;
            model.VisibleChanged += _toolModel_VisibleChanged;
            model.ActiveChanged += _toolModel_ActiveChanged;
            model.AxisMotionToolModelAddedEvent += _toolModel_AxisMotionToolModelAddedEvent;
            model.SaveFileEvent += _toolModel_SaveFileEvent;
            model.LoadFileEvent += _toolModel_LoadFileEvent;
            // Workspace events live on a shared singleton, so these handlers keep firing for this
            // view model until they are removed.
            MainModel.Instance.Workspace.LoadedChanged += Workspace_LoadedChanged;
            MainModel.Instance.Workspace.AddTargetWorkspaceEvent += Workspace_AddTargetWorkspaceEvent;
            MainModel.Instance.Workspace.RemoveTargetWorkspaceEvent += Workspace_RemoveTargetWorkspaceEvent;
        }

        /// <summary>
        /// Mirror of RegisterToToolModelEvents. The ToolModel setter calls it with the old model
        /// before that model is replaced.
        /// </summary>
        public override void UnregisterToToolModelEvents()
        {
            base.UnregisterToToolModelEvents();
            GmasMultiAxesMotionToolModel model = MotionToolModel as GmasMultiAxesMotionToolModel;
            model.VisibleChanged -= _toolModel_VisibleChanged;
            model.ActiveChanged -= _toolModel_ActiveChanged;
            model.AxisMotionToolModelAddedEvent -= _toolModel_AxisMotionToolModelAddedEvent;
            model.SaveFileEvent -= _toolModel_SaveFileEvent;
            model.LoadFileEvent -= _toolModel_LoadFileEvent;
            MainModel.Instance.Workspace.LoadedChanged -= Workspace_LoadedChanged;
            MainModel.Instance.Workspace.AddTargetWorkspaceEvent -= Workspace_AddTargetWorkspaceEvent;
            MainModel.Instance.Workspace.RemoveTargetWorkspaceEvent -= Workspace_RemoveTargetWorkspaceEvent;
        }

        /// <summary>
        /// Reacts only when the tool is visible, a target is selected, no connection is in
        /// progress, and the removed target's DictionaryName contains the selected target's name as
        /// a substring.
        /// </summary>
        private void Workspace_RemoveTargetWorkspaceEvent(TargetModel value)
        {
            //Handle the maestro Connection.
            if (ToolModel.Visible && ToolModel.SelectedTarget != null && !((GmasMultiAxesBaseToolModel)MotionToolModel).IsInConnecting && value.DictionaryName.Contains(ToolModel.SelectedTarget.Name))
            {
                ((GmasMultiAxesBaseToolModel)MotionToolModel).VisibleToolChagned();
                // Rebuild the panel from the target first, then save, so the stored state matches
                // what is shown after the change.
                GetTargetState(ToolModel.SelectedTarget);
                SaveTargetState(ToolModel.SelectedTarget);
            }
        }

        /// <summary>
        /// Same condition and steps as the remove handler, for a target added to the workspace.
        /// </summary>
        private void Workspace_AddTargetWorkspaceEvent(TargetModel value)
        {
            //Handle the maestro Connection.
            if (ToolModel.Visible && ToolModel.SelectedTarget != null && !((GmasMultiAxesBaseToolModel)MotionToolModel).IsInConnecting && value.DictionaryName.Contains(ToolModel.SelectedTarget.Name))
            {
                ((GmasMultiAxesBaseToolModel)MotionToolModel).VisibleToolChagned();
                GetTargetState(ToolModel.SelectedTarget);
                SaveTargetState(ToolModel.SelectedTarget);
            }
        }

        /// <summary>
        /// PathState is refreshed only once the workspace reports that it has finished loading.
        /// </summary>
        private void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            if (MainModel.Instance.Workspace.Loaded)
            {
                CheckPathState();
            }
        }

        /// <summary>
        /// Handles a change of selected target: saves the old target, then loads the new one into
        /// the panel.
        /// </summary>
        public override void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Refresh PathState first, because the SaveInWs call below builds its path from it.
            CheckPathState();
            // A null new target clears PrevGmas and returns before the old target is saved.
            if (eventArgs.NewTarget == null)
            {
                _toolsHelper.PrevGmas = null;
                return;
            }
            // The base handler runs only while the tool is visible.
            if (ToolModel.Visible)
            {
                base._toolModel_SelectedTargetChanged(sender, eventArgs);
            }
            //Update the open non fload panel and close the prev target.
            if (eventArgs.OldTarget != null)
            {
                // SaveTargetState returns early unless the old target is still
                // ToolModel.SelectedTarget. The parameter file is then written under the old
                // target's folder.
                SaveTargetState(eventArgs.OldTarget);
                SaveInWs(eventArgs.OldTarget, PathState + eventArgs.OldTarget.Name + "/" + DEFAULT_FILE_NAME);
            }
            // PrevGmas becomes the new target, or null if the new target is not a
            // MaestroTargetModel. In that case Set_currentMotionVisibleAxes returns early and
            // _currentMotionVisibleAxes keeps its previous list.
            _toolsHelper.PrevGmas = eventArgs.NewTarget as MaestroTargetModel;
            Set_currentMotionVisibleAxes(_toolsHelper.PrevGmas);
           
            //Update the visible panel with the target values
            GetTargetState(eventArgs.NewTarget);
            // A target with no visible axes gets the maestro default state.
            if (_currentMotionVisibleAxes != null && _currentMotionVisibleAxes.Count == 0)
            {
                changeMaestroStateToDefault(eventArgs.NewTarget, false);

            }
            // The comparison with the default set-up runs last, after the panel has been rebuilt
            // for the new target.
            CompareWithDefaultSetUp();
           
        }

        /// <summary>
        /// For each newly added axis or group tool model, builds its parameter models from its
        /// command models and subscribes to its selection and removal events.
        /// </summary>
        private void _toolModel_AxisMotionToolModelAddedEvent(object sender, AxisMotionToolModelChangedEventArgs<GmasAxisMotionToolModel> e)
        {
            GmasAxisMotionToolModel axisMotionToolModel = e.ToolModel;
            if (axisMotionToolModel != null)
            {
                if (axisMotionToolModel.CommandsToolModel != null)
                {
                    // Both the motion and the homing 402 parameter models wrap the same
                    // CommandsToolModel. Group parameters are built only when a group commands
                    // model also exists.
                    axisMotionToolModel.MotionParametersModel = new TargetMotionToolParametersModel<GmasAxisCommandsModel>(axisMotionToolModel.CommandsToolModel);
                    axisMotionToolModel.Homing402ParametersModel = new TargetMotionToolParametersModel<GmasAxisCommandsModel>(axisMotionToolModel.CommandsToolModel);
                    if (axisMotionToolModel.GroupCommandsToolModel != null)
                    {
                        axisMotionToolModel.GroupParametersModel = new TargetMotionToolParametersModel<GmasGroupCommandsToolModel>(axisMotionToolModel.GroupCommandsToolModel);
                    }
                }
                // Group tool models are filled from their command parameters at once through the
                // shared action from the repository.
                if (axisMotionToolModel.IsGroup)
                {
                    UpdateGroupMotionToolWithCommandParameters action = (UpdateGroupMotionToolWithCommandParameters)ActionsRepository.Instance.GetIAction(typeof(UpdateGroupMotionToolWithCommandParameters));
                    action.Execute(axisMotionToolModel);
                }
                // These subscriptions are removed in axisMotionToolModel_RemovedEvent.
                axisMotionToolModel.SelectedAxisChanged += axisModel_SelectedAxisChanged;
                axisMotionToolModel.RemovedEvent += axisMotionToolModel_RemovedEvent;
            }

        }

        /// <summary>
        /// Shown: the tool joins the bulk reading thread and loads the selected maestro's panel.
        /// Hidden: the tool leaves the thread and the previous maestro's state is saved.
        /// </summary>
        private void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            // Refresh PathState before any save below uses it.
            CheckPathState();
            if (ToolModel.Visible)
            {
                (MotionToolModel as GmasMultiAxesMotionToolModel).VisibleToolChagned();
                if (ToolModel.SelectedTarget != null)
                {
                    // Communication events are hooked only when a target is selected; the hide
                    // branch unhooks them under the same condition.
                    RegisterToCommunicationEvent();
                }
                MaestroTargetModel maestroTargetModel = ToolModel.SelectedTarget as MaestroTargetModel;
                if (maestroTargetModel != null)
                {
                    // Only the non-floating panel is rebuilt here; the state is saved in both
                    // cases.
                    if (!ToolModel.IsFloating)
                    {
                        Set_currentMotionVisibleAxes(maestroTargetModel);
                        GetTargetState(ToolModel.SelectedTarget);
                        // Set_currentMotionVisibleAxes has just assigned a non-null list for this
                        // maestro target, so Count can be read directly.
                        if (_currentMotionVisibleAxes.Count == 0)
                        {
                            changeMaestroStateToDefault(ToolModel.SelectedTarget, false);
                        }
                    }
                    SaveTargetState(ToolModel.SelectedTarget);
                }
                // Register for bulk reading, then wake the thread so reading starts without
                // waiting for its sleep to end.
                MaestroBulkReadingThread.Instance.AddToolModel(MotionToolModel);
                MaestroBulkReadingThread.Instance.WakeThreadFromSleep(); 
            }
            else
            {
                // Stop bulk reading before saving, then write the previous maestro's state and
                // parameter file.
                MaestroBulkReadingThread.Instance.RemoveToolModel(MotionToolModel);
                if (_toolsHelper.PrevGmas != null)
                {
                    SaveTargetState(_toolsHelper.PrevGmas);
                    SaveInWs(_toolsHelper.PrevGmas, PathState + _toolsHelper.PrevGmas.Name + "/" + DEFAULT_FILE_NAME);
                }
                if (ToolModel.SelectedTarget != null)
                {
                    UnregisterToCommunicationEvent();
                }
            }
        }

        /// <summary>
        /// Removes both handlers added in _toolModel_AxisMotionToolModelAddedEvent, so a removed
        /// axis model no longer references this view model.
        /// </summary>
        private void axisMotionToolModel_RemovedEvent(object sender, EventArgs e)
        {
            GmasAxisMotionToolModel axisMotionToolModel = sender as GmasAxisMotionToolModel;
            if (axisMotionToolModel == null)
            {
                return;
            }
            axisMotionToolModel.SelectedAxisChanged -= axisModel_SelectedAxisChanged;
            axisMotionToolModel.RemovedEvent -= axisMotionToolModel_RemovedEvent;
        }

        /// <summary>
        /// When a group tool model changes its selected axis, the group is refilled from its
        /// command parameters. Non-group models are ignored.
        /// </summary>
        private void axisModel_SelectedAxisChanged(object sender, EventArgs e)
        {
            GmasAxisMotionToolModel axisMotionToolModel = sender as GmasAxisMotionToolModel;
            if (axisMotionToolModel == null)
            {
                return;
            }
            if (axisMotionToolModel.IsGroup)
            {
                UpdateGroupMotionToolWithCommandParameters action = (UpdateGroupMotionToolWithCommandParameters)ActionsRepository.Instance.GetIAction(typeof(UpdateGroupMotionToolWithCommandParameters));
                action.Execute(axisMotionToolModel);
            }
        }

        /// <summary>
        /// Chooses which of the target's three visible-axes lists backs the panel: floating, GSM or
        /// normal, tested in that order, so a floating tool uses the floating list even while in
        /// GSM. Each list is created on first use and filled from the matching state file. Later
        /// calls return the same list object, so edits made through _currentMotionVisibleAxes
        /// change the target's list directly.
        /// </summary>
        private void Set_currentMotionVisibleAxes(MaestroTargetModel maestro_target)
        {
           
            // A null target leaves _currentMotionVisibleAxes unchanged.
            if (maestro_target == null)
            {
                return;
            }
            if (ToolModel.IsFloating)
            {

                if (maestro_target.Floating_MotionVisibleAxes == null)
                {
                    maestro_target.Floating_MotionVisibleAxes = new List<int>();
                    GetTargetStateFromFile(maestro_target, maestro_target.Floating_MotionVisibleAxes);
                }
                _currentMotionVisibleAxes = maestro_target.Floating_MotionVisibleAxes;
            }
            else if (((GmasMultiAxesMotionToolModel)MotionToolModel).IsInGSM)
            {
                if (maestro_target.GSM_MotionVisibleAxes == null)
                {
                    maestro_target.GSM_MotionVisibleAxes = new List<int>();
                    GetTargetStateFromFile(maestro_target, maestro_target.GSM_MotionVisibleAxes);
                }
                _currentMotionVisibleAxes = maestro_target.GSM_MotionVisibleAxes;
            }
            else
            {
                if (maestro_target.MotionVisibleAxes == null)
                {
                    maestro_target.MotionVisibleAxes = new List<int>();
                    GetTargetStateFromFile(maestro_target, maestro_target.MotionVisibleAxes);
                }
                _currentMotionVisibleAxes = maestro_target.MotionVisibleAxes;
            }


        }



        /// <summary>
        /// When the tool becomes inactive, the previous maestro's state and parameters are saved
        /// and PrevGmas is cleared, so later handlers do not save it a second time.
        /// </summary>
        private void _toolModel_ActiveChanged(object sender, EventArgs e)
        {
            CheckPathState();
            if (!ToolModel.Active)
            {
                //Update and close prev maestro
                if (_toolsHelper.PrevGmas != null)
                {
                    SaveTargetState(_toolsHelper.PrevGmas);
                    SaveInWs(_toolsHelper.PrevGmas, PathState + _toolsHelper.PrevGmas.Name + "/" + DEFAULT_FILE_NAME);
                }
                _toolsHelper.PrevGmas = null;
            }
        }

        /// <summary>
        /// The sender's ToString() is used as the destination path. isDefaultSave is false, so only
        /// one file is written, with the visible axes appended inside it.
        /// </summary>
        private void _toolModel_SaveFileEvent(object sender, EventArgs e)
        {
            if (sender != null)
            {
                SaveInWs(ToolModel.SelectedTarget, sender.ToString(), false);
            }
        }

        /// <summary>
        /// Does nothing without a path or a previous maestro. Parameters are loaded first, then the
        /// visible-axes list is refilled from the same file, and only then is the panel rebuilt
        /// from that list.
        /// </summary>
        private void _toolModel_LoadFileEvent(object sender, EventArgs e)
        {
            if (sender == null || _toolsHelper.PrevGmas == null)
            {
                return;
            }
            GetFromWs(sender.ToString());
            GetTargetStateFromFile(_toolsHelper.PrevGmas, _currentMotionVisibleAxes, sender.ToString());
            GetTargetState(_toolsHelper.PrevGmas);
        }
        #endregion // Events

        #region Get target data

        /// <summary>
        /// Saves the target state for maestro device
        /// </summary>
        public override void SaveTargetState(TargetModel targetModel)
        {
            // Only the currently selected target is saved. Any other target, or null, is ignored.
            if (targetModel == null || ToolModel.SelectedTarget != targetModel)
            {
                return;
            }
            //update the data
            List<int> id = new List<int>();
            // Collects IDs in DesignList order. A group entry counts only when IsGroup is set and
            // its target is a GMASGroupTargetModel. Otherwise only GMASNetworkTargetModel targets
            // count, and entries with no target are skipped.
            for (int i = 0; i < MotionToolModel.DesignList.Count; i++)
            {
                if (MotionToolModel.DesignList[i] is GmasAxisMotionToolModel)
                {
                    GmasAxisMotionToolModel curr_axis = MotionToolModel.DesignList[i] as GmasAxisMotionToolModel;
                    if (curr_axis.SelectedTarget != null)
                    {
                        if (curr_axis.IsGroup && curr_axis.SelectedTarget is GMASGroupTargetModel)
                        {
                            int groupID = curr_axis.SelectedTarget.ID;
                            id.Add(groupID);
                        }
                        else if(curr_axis.SelectedTarget is GMASNetworkTargetModel)
                        {
                            int axisID = curr_axis.SelectedTarget.ID; 
                            id.Add(axisID);
                        }
                    }
                }
            }
            // The collected ID list is handed to the base SaveState for this target.
            SaveState(targetModel, id);
        }


        /// <summary>
        /// Loads the target's data, then adds one panel column for each visible ID that matches an
        /// axis in AxesList. IDs with no matching axis are removed from the visible list. Returns
        /// false only for a null target.
        /// </summary>
        public override bool GetTargetState(TargetModel targetModel)
        {
            if (targetModel == null)
            {
                return false;
            }
            SetNewData(targetModel);
            //update the visible panel with the target values
            int colNumber = 0;
            int numOfAxes = getNumOfAxis(targetModel);            
            
            // Process at most as many IDs as the list holds, even if the target reports more axes.
            if(_currentMotionVisibleAxes != null && _currentMotionVisibleAxes.Count < numOfAxes)
            {
                numOfAxes = _currentMotionVisibleAxes.Count;
            }
            // Example: list [3,7,9], numOfAxes 3, no axis with ID 7. At i=0, 3 goes into column 0.
            // At i=1, 7 is removed, giving [3,9], and i drops to 0 and numOfAxes to 2. The loop
            // then reads 9 at i=1 into column 1 and stops.
            for (int i = 0; i < numOfAxes; i++)
            {
                int axisID = _currentMotionVisibleAxes[i];
                TargetModel axis = MotionToolModel.AxesList.Where(a => a.ID == axisID).FirstOrDefault();
                if (axis != null)
                {
                    AddNewAxis(colNumber, axis);
                    colNumber++;
                }
                else
                {
                    _currentMotionVisibleAxes.RemoveAt(i);//Remove the ID from the visible axes list since we did not find it's axis.
                    //Update for next iteration.
                    i--;
                    numOfAxes--;
                    
                }
            }
            // The column count is updated once, after all columns have been added.
            ChangeNumOfCol();
            return true;

        }

        /// <summary>
        /// Refills motionVisibleAxes from a state file, trying three formats in order: a
        /// VisibleAxes element (at the root or under GmasMotionParametersAndState), then an
        /// AxesState list matched by name, then the first element read as a drive dictionary. If
        /// the file does not exist, the list is left untouched.
        /// </summary>
        private void GetTargetStateFromFile(TargetModel targetModel, List<int> motionVisibleAxes, string filePath = null)
        {
            if(filePath == null)
            {
                // The default path comes from GetToolStateFilePath, so it carries the Floating_ or
                // GSM_ prefix for the current mode. The trailing separator makes the target's own
                // folder the directory.
                filePath = GetToolStateFilePath(PathState + targetModel.Name + "\\");
            }
            
            if (File.Exists(filePath))
            {
                XDocument file = LoadXmlDocument(filePath);
                XElement visibleAxes = file.Element("VisibleAxes");
                if(visibleAxes == null && file.Element("GmasMotionParametersAndState") != null)
                {
                    visibleAxes = file.Element("GmasMotionParametersAndState").Element("VisibleAxes");
                }
                if (visibleAxes != null)
                {
                    motionVisibleAxes.Clear();
                    foreach (XElement element in visibleAxes.Nodes())
                    {
                        // Each child element's text is read as an integer ID, matching the
                        // elements that SaveToolState writes.
                        motionVisibleAxes.Add(Convert.ToInt32(element.Value));
                    }
                }
                else//In case of no visibleAxes data in the file, load it from the Maestro.
                {
                    TargetModel currAxis = null;
                    MaestroTargetModel maestro = targetModel as MaestroTargetModel;
                    // The maestro's own Axes are used when present; otherwise the network axes are
                    // fetched from the workspace by maestro name.
                    List<TargetModel> listMotionAxis = maestro.Axes;
                    if (maestro.Axes == null)
                    {
                        TargetModelsCollection axesCollection = new TargetModelsCollection();
                        MainModel.Instance.Workspace.Targets.GetMaestroNetworkNGTargets(maestro.Name, ref axesCollection);
                        listMotionAxis = axesCollection.ToList();
                    }
                    List<TargetModel> maestroGroups = null;
                    // Groups come from the workspace when the maestro is disconnected or not in
                    // operational mode, and from its live Groups otherwise.
                    if (!maestro.Connected || !maestro.IsOperationalMode)
                    {
                        TargetModelsCollection tmpColGroup = new TargetModelsCollection();
                        MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(
                            maestro.Name, ref tmpColGroup);
                        maestroGroups = tmpColGroup.ToList();
                    }
                    else
                    {
                        maestroGroups = maestro.Groups.ToList<TargetModel>();
                    }

                    XElement AxesStateElement = file.Element("AxesState");
                    if (AxesStateElement != null)
                    {
                        motionVisibleAxes.Clear();
                        // The IsGroup flag decides whether the name is looked up among groups or
                        // axes. Names that match nothing are skipped.
                        foreach (XElement aData in AxesStateElement.Element("AxesList").Nodes())
                        {
                            currAxis = null;
                            string axisName = aData.Element("AxisName").Value;
                            bool isGroup = Convert.ToBoolean(aData.Element("IsGroup").Value);
                            if (isGroup)
                            {
                                for (int k = 0; k < maestroGroups.Count; k++)
                                {
                                    if (maestroGroups[k].Name == axisName)
                                    {
                                        currAxis = maestroGroups[k];
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                for (int j = 0; j < listMotionAxis.Count; j++)
                                {
                                    if (listMotionAxis[j].Name == axisName)
                                    {
                                        currAxis = listMotionAxis[j];
                                        break;
                                    }
                                }
                            }
                            if (currAxis != null)
                            {
                                motionVisibleAxes.Add(currAxis.ID);
                            }
                        }
                    }
                    else//No VisibleAxes or axes state in file, use file 'DriveDictionary' and load visible axes from there
                    {
                        motionVisibleAxes.Clear();
                        currAxis = null;
                        XElement elemDriveDic = file.FirstNode as XElement;
                        // Each Drive's Name loses everything up to and including its first '.',
                        // e.g. "M1.Axis_A" becomes "Axis_A". A name with no '.' gives IndexOf -1,
                        // so Remove(0, 0) leaves it unchanged.
                        var currDrives = elemDriveDic.Descendants("Drive").Select(a => new { axisName = a.Attribute("Name").Value.Remove(0, a.Attribute("Name").Value.IndexOf('.') + 1) });
                        foreach (var item in currDrives)
                        {
                            currAxis = null;
                            // Axes are searched first. Groups are tried only if no axis has that
                            // name.
                            for (int j = 0; j < listMotionAxis.Count; j++)
                            {
                                if (listMotionAxis[j].Name == item.axisName)
                                {
                                    currAxis = listMotionAxis[j];
                                    break;
                                }
                            }
                            if (currAxis == null)
                            {
                                for (int k = 0; k < maestroGroups.Count; k++)
                                {
                                    if (maestroGroups[k].Name == item.axisName)
                                    {
                                        currAxis = maestroGroups[k];
                                        break;
                                    }
                                }
                            }
                            if (currAxis != null)
                            {
                                motionVisibleAxes.Add(currAxis.ID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads an XML file with DTD processing ignored and no resolver, so external resources are
        /// not fetched. The reader is disposed once the document has been loaded.
        /// </summary>
        private static XDocument LoadXmlDocument(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                return XDocument.Load(reader);
            }
        }
        #endregion // Get target data

        #region Save in WS

        /// <summary>
        /// Writes the target's motion parameters to the given path. The default save also writes
        /// the visible axes to a separate state file beside it. Nothing is written if the directory
        /// is missing or serialization fails.
        /// </summary>
        public override void SaveInWs(TargetModel target, string path, bool isDefaultSave = true)
        {
            if (Directory.Exists(Path.GetDirectoryName(path)))
            {
                XDocument xDoc = new XDocument();
                XDocument xDoc2 = null;
                if (isDefaultSave)
                {
                    xDoc2 = new XDocument();
                }
                Boolean succeeded = SaveMaestroChildrenMotionParameters(target as MaestroTargetModel, xDoc, xDoc2);
                if (succeeded)
                {
                    xDoc.Save(path);
                    if (isDefaultSave)
                    {
                        xDoc2.Save(GetToolStateFilePath(path));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the state file path in the directory of the given path. Example:
        /// ".../M1/MultiAxesMotion.mga" in GSM mode gives ".../M1\GSM_MultiAxesMotion.xml".
        /// Floating is tested before GSM.
        /// </summary>
        private string GetToolStateFilePath(string path)
        {
            string format = "\\{0}MultiAxesMotion.xml";
            string newPath = Path.GetDirectoryName(path);
            if (ToolModel.IsFloating)
            {
                newPath += String.Format(format, "Floating_");
            }
            else if (((GmasMultiAxesMotionToolModel)MotionToolModel).IsInGSM)
            {
                newPath += String.Format(format, "GSM_");
            }
            else
            {
                newPath += String.Format(format, "");
            }
            return newPath;
        }

        /// <summary>
        /// Fills doc with one parameter element per network axis and per group, then adds the
        /// visible axes to toolStateDoc, or to doc when toolStateDoc is null. Returns false for a
        /// null target or if any step throws.
        /// </summary>
        public bool SaveMaestroChildrenMotionParameters(MaestroTargetModel maestroTarget,
            XDocument doc, XDocument toolStateDoc)
        {
            if (maestroTarget == null)
            {
                return false;
            }
            try
            {
                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                XElement maestroChildrenData = new XElement("MotionParameters");
                List<TargetModel> maestroAxes = maestroTarget.Axes;
                List<TargetModel> maestroGroups = null;
                // With no live Axes, both axes and groups are read from the workspace. Otherwise
                // the live Axes and the live Groups are used.
                if (maestroAxes == null)
                {
                    maestroAxes = _toolsHelper.getAxesFromWs(maestroTarget);
                    maestroGroups = _toolsHelper.getGroupsFromWs(maestroTarget);
                }
                //Axes
                foreach (TargetModel axis in maestroAxes)
                {
                    // Axes that are not network target models are skipped.
                    GMASNetworkTargetModel NGAxis = axis as GMASNetworkTargetModel;
                    if (NGAxis != null)
                    {
                        SerilizeMaestroChildMotionParameters(maestroChildrenData, NGAxis, NGAxis.MotionParameters);
                    }
                }
                //Groups
                if (maestroGroups == null)
                {
                    foreach (GMASGroupTargetModel group in maestroTarget.Groups)
                    {
                        SerilizeMaestroChildMotionParameters(maestroChildrenData, group, group.MotionParameters);
                    }
                }
                else
                {
                    foreach (GMASGroupTargetModel group in maestroGroups)
                    {
                        SerilizeMaestroChildMotionParameters(maestroChildrenData, group, group.MotionParameters);
                    }
                }

                doc.Add(new XElement("GmasMotionParametersAndState", maestroChildrenData));
                // A null toolStateDoc means the single-file save, so VisibleAxes is nested under
                // the GmasMotionParametersAndState root.
                if (toolStateDoc == null)
                {
                    SaveToolState(maestroTarget, doc);
                }
                else
                {
                    SaveToolState(maestroTarget, toolStateDoc);
                }
                return true;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the visible IDs as elements named AxisName. GetTargetStateFromFile reads their
        /// text back as integers.
        /// </summary>
        private void SaveToolState(MaestroTargetModel maestroTarget, XDocument doc)
        {
            XElement visibleAxes = new XElement("VisibleAxes");
            foreach (int id in _currentMotionVisibleAxes)
            {
                visibleAxes.Add(new XElement("AxisName", string.IsNullOrEmpty(id.ToString()) ? " " : id.ToString()));
            }
            // The element is nested under an existing root, or becomes the root of an empty state
            // document.
            if (doc.Element("GmasMotionParametersAndState") != null)
            {
                doc.Element("GmasMotionParametersAndState").Add(visibleAxes);
            }
            else
            {
                doc.Add(visibleAxes);
            }
        }

        /// <summary>
        /// Appends one GMASNetworkTargetMotionParameters element per child, for groups as well as
        /// axes, with IsGroup telling them apart. Position fields are written only for axes, whose
        /// model is read as GmasAxisMotionModel. The jogging, profile and homing fields follow for
        /// both.
        /// </summary>
        private void SerilizeMaestroChildMotionParameters(XElement doc, TargetModel target, GmasChildMotionModel motionModel)
        {
            bool isGroup = target is GMASGroupTargetModel ? true : false;
            int axisID = target.ID;
            XElement child = new XElement("GMASNetworkTargetMotionParameters",
                new XElement("networkID", axisID),
                new XElement("IsGroup", isGroup),
                new XElement("MotionMode", motionModel.MotionMode));
            doc.Add(child);
            if (!isGroup)
            {
                child.Add
                    (
                            new XElement("AbsolutePosition1", (motionModel as GmasAxisMotionModel).AbsolutePosition1),
                            new XElement("AbsolutePosition2", (motionModel as GmasAxisMotionModel).AbsolutePosition2),
                            new XElement("AbsoluteIsRepetitive", (motionModel as GmasAxisMotionModel).AbsoluteIsRepetitive),
                            new XElement("RelativePosition", (motionModel as GmasAxisMotionModel).RelativePosition),
                            new XElement("RelativeIsRepetitive", (motionModel as GmasAxisMotionModel).RelativeIsRepetitive)
                    );
            }
            child.Add(
                    new XElement("JoggingRunHeld", motionModel.JoggingRunHeld),
                    new XElement("Speed", motionModel.Speed),
                    new XElement("DwellTime", motionModel.DwellTime),
                    new XElement("Acceleration", motionModel.Acceleration),
                    new XElement("Deceleration", motionModel.Deceleration),
                    new XElement("StopDeceleration", motionModel.StopDeceleration),
                    new XElement("Jerk", motionModel.Jerk),
                    new XElement("Direction", motionModel.Direction),
                    new XElement("BufferedMode", motionModel.BufferedMode),
                    new XElement("ProfilerMode", motionModel.ProfilerMode),
                    new XElement("HomePosition", motionModel.HomePosition),
                    new XElement("SetPosition", motionModel.SetPosition),
                    new XElement("HomingDirection", motionModel.HomingDirection),
                    new XElement("HomingMode", motionModel.HomingMode),
                    new XElement("SwitchMode", motionModel.SwitchMode),
                    new XElement("DistanceLimit", motionModel.DistanceLimit),
                    new XElement("TorqueLimit", motionModel.TorqueLimit),
                    new XElement("TimeLimit", motionModel.TimeLimit),
                    new XElement("DetectionTimeLimit", motionModel.DetectionTimeLimit),
                    new XElement("DetectionVelocityLimit", motionModel.DetectionVelocityLimit),
                    new XElement("VelocityHigh", motionModel.VelocityHigh),
                    new XElement("VelocityLow", motionModel.VelocityLow),
                    new XElement("HomingMethod", motionModel.HomingMethod),
                    new XElement("HomeAcceleration", motionModel.HomeAcceleration),
                    new XElement("HomeVelocity", motionModel.HomeVelocity),
                    new XElement("HomeBufferedMode", motionModel.HomeBufferedMode)

                    );
        }

        /// <summary>
        /// Loads the file and passes it with PrevGmas to the load-parameters action. Does nothing
        /// without a previous maestro or when the file is missing.
        /// </summary>
        public override void GetFromWs(string path)
        {
            if (_toolsHelper.PrevGmas == null || !File.Exists(path))
            {
                return;
            }
            XDocument doc = LoadXmlDocument(path);
            LoadMaestroMotionParametersAction action = new LoadMaestroMotionParametersAction();
            action.Execute(new Tuple<MaestroTargetModel, XDocument>(_toolsHelper.PrevGmas, doc));
        }

        #endregion // Save in WS
        #region INotifyPropertyChanged

        /// <summary>
        /// Event handler to notify the UI of changes in the ViewModel
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: combine with a snapshot and swap only if the field still holds
            // that snapshot. Otherwise retry with the newer value, so a concurrent add or remove
            // is not lost.
            add
            {
                PropertyChangedEventHandler collection_changed = _propertyChanged;

                PropertyChangedEventHandler other_vaule;

                do
                {
                    other_vaule = collection_changed;

                    PropertyChangedEventHandler combine_changed = (PropertyChangedEventHandler)Delegate.Combine(other_vaule, value);

                    // CompareExchange returns the value it found. Equality with the snapshot means
                    // the swap took effect and the loop ends.
                    collection_changed = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combine_changed, other_vaule);

                }
                while (collection_changed != other_vaule);
            }
            // Same retry loop as add, using Delegate.Remove instead of Combine.
            remove
            {
                PropertyChangedEventHandler collection_changed = _propertyChanged;

                PropertyChangedEventHandler other_vaule;

                do
                {
                    other_vaule = collection_changed;

                    PropertyChangedEventHandler remove_changed = (PropertyChangedEventHandler)Delegate.Remove(other_vaule, value);

                    collection_changed = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, remove_changed, other_vaule);

                }
                while (collection_changed != other_vaule);
            }
        }

        /// <summary>
        /// Notifies the UI of changes in the ViewModel
        /// </summary>
        /// <param name="name"></param>
        protected void NotifyPropertyChanged(String name)
        {
            // Any exception thrown by a subscriber is caught and ignored, so it does not reach the
            // property setter that raised the notification.
            try
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception )
            {
            }
        }
        #endregion // INotifyPropertyChanged
    }
}
