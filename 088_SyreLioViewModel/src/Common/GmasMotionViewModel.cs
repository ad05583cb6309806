/*
 * Keeps a multi-axis motion panel's list of visible axes in step with the selected target device
 * and with the motion tool model. Handlers registered on the tool model and on the selected
 * MaestroTargetModel react to target switches, axis changes, connection state and column-count
 * changes. They reload the saved axis list through the abstract GetTargetState, rebuild a default
 * layout when that list comes back empty, and persist the result through SaveTargetState.
 * SaveState writes the list into one of three per-target slots, chosen by the floating and GSM
 * flags, and caches it in _currentMotionVisibleAxes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Controls;
using SyreLio.Core;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Security.Permissions;
using SyreLio.Settings.Model;
using SyreLio.Tools.Command.GMAS;
using SyreLio.Tools.Model.MultiAxesMotion;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Workspace.Model;
using SyreLio.Tools.Model;
namespace SyreLio.View.Model.Common
{
    /// <summary>
    /// Subclasses supply GetTargetState and SaveTargetState; the connection and axes-changed
    /// handlers read _currentMotionVisibleAxes.Count right after GetTargetState, so that field must
    /// be non-null by then.
    /// </summary>
    public abstract class GmasMotionViewModel:MultiMotionViewModel
    {

        #region Properties

        public ICommand AxisSeeErrorCommand { get; set; }
        public ICommand AxisOnOffCommand { get; set; }
        public ICommand GroupOnOffCommand { get; set; }
        public ICommand AxisStopCommand { get; set; }
        public ICommand AxisStopRepetitiveCommand { get; set; }
        public ICommand AxisResetCommand { get; set; }
        public ICommand GmasDeleteAxisMotionPanelCommand { get; set; }
        public ICommand AxisSetModeCommand { get; set; }
        public ICommand AxisZeroPositionCommand { get; set; }
        public ICommand GroupStopAxesCommand { get; set; }

        /// <summary>
        /// File name appended to PathState and the previous target's name when that target's state
        /// is written to the workspace as a new connection starts.
        /// </summary>
        public string DEFAULT_FILE_NAME      =  "GmasMultiMotion.msh";
        #endregion Properties

        #region Member Variables
        
        /// <summary>
        /// Holds the previously used target (PrevGmas), fills default axis info into the tool model
        /// and decides whether the current layout matches the default setup.
        /// </summary>
        public GmasMotionToolsHelper _toolsHelper = new GmasMotionToolsHelper();
        /// <summary>
        /// Set by SaveState; getNumOfAxis treats null as zero axes, while the connection and
        /// axes-changed handlers read its Count directly.
        /// </summary>
        protected List<int> _currentMotionVisibleAxes;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// constructor sets commands and global bindings
        /// </summary>
        public GmasMotionViewModel()
        {
            // Every command property gets its own instance here, so bindings see non-null commands
            // as soon as the view model exists.
            AxisOnOffCommand = new AxisOnOffCommand();
            GroupOnOffCommand = new GroupOnOffCommand();
            AxisStopCommand = new AxisStopCommand();
            AxisStopRepetitiveCommand = new AxisStopRepetitiveCommand();
            AxisResetCommand = new AxisResetCommand();
            GmasDeleteAxisMotionPanelCommand = new GmasDeleteAxisMotionPanelCommand();
            AxisSetModeCommand = new AxisSetModeCommand();
            AxisZeroPositionCommand = new AxisZeroPositionCommand();
            AxisSeeErrorCommand = new AxisSeeErrorCommand();
            GroupStopAxesCommand = new GroupStopAxesCommand();
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// register to multi axes model events
        /// </summary>
        public override void RegisterToToolModelEvents()
        {
            // MotionToolModel must be a GmasMultiAxesBaseToolModel here, because the cast result
            // is used without a check.
            var motionToolModel = MotionToolModel as GmasMultiAxesBaseToolModel;
            // The target-change handler moves the axes-changed and property-changed subscriptions
            // from the old target to the new one.
            MotionToolModel.SelectedTargetChanged+=new TargetSelectionChangeHandler(_toolModel_SelectedTargetChanged);
            motionToolModel.DesignListCollectionChanged += _toolModel_AxisMotionCollectionChanged;
            motionToolModel.SetDefaultAxesEvent +=_toolModel_SetDefaultAxesEvent; 
            motionToolModel.PropertyChanged += maestroToolModel_PropertyChanged;
        }

        void maestroToolModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of CurrentNumOfColumns re-checks whether the layout still matches the
            // default setup; other property changes are ignored.
            if (e.PropertyName == "CurrentNumOfColumns")
            {
                CompareWithDefaultSetUp();
            }
        }

        /// <summary>
        /// unregister from toolModel events
        /// </summary>
        public override void UnregisterToToolModelEvents()
        {
            // Detaches handlers added in RegisterToToolModelEvents; building a new
            // TargetSelectionChangeHandler still removes the earlier one because delegate equality
            // compares target object and method.
            var maestro = MotionToolModel as Tools.Model.MultiAxesMotion.GmasMultiAxesBaseToolModel;
            MotionToolModel.SelectedTargetChanged -= new TargetSelectionChangeHandler(_toolModel_SelectedTargetChanged);
            maestro.DesignListCollectionChanged -= _toolModel_AxisMotionCollectionChanged;
            maestro.SetDefaultAxesEvent -= _toolModel_SetDefaultAxesEvent; 
        }

        /// <summary>
        ///  register to communication event when new axis is added
        /// </summary>
        public void RegisterToCommunicationEvent()
        {
            // Only a MaestroTargetModel gets the subscriptions; a null target or any other type
            // leaves nothing attached.
            var targetModel = (MotionToolModel.SelectedTarget as MaestroTargetModel);
            if (targetModel != null)
            {
                (targetModel).AxesChangedEvent += new EventHandler(MaestroMultiAxesMotionToolViewModel_AxesChangedEvent);
                targetModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SelectedTarget_PropertyChanged);
            }
        }

        void SelectedTarget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When operational mode changes, each GMAS axis model in the design list that has a
            // status model re-reads its parameters once; entries of other types or without a
            // status model are skipped.
            if (e.PropertyName == "IsOperationalMode")
            {
                foreach (var gb in MotionToolModel.DesignList)
                {
                    var gasModel = gb as GmasAxisMotionToolModel;
                    if (gasModel != null)
                    {
                        if (gasModel.StatusToolModel != null)
                        {
                            gasModel.StatusToolModel.RefreshParametersOnce();
                        }
                    }
                }
            }

            if (e.PropertyName == "IsEstablishingConnection")
            {

                // Connection changes are handled only while the panel is visible and a target is
                // selected.
                if (MotionToolModel.Visible && MotionToolModel.SelectedTarget != null)
                {
                    // Connection starting: IsInConnecting makes the axes-changed handler ignore
                    // events until the connection ends, and the previous target's state is saved
                    // in memory and to the workspace file.
                    if ((MotionToolModel.SelectedTarget as MaestroTargetModel).IsEstablishingConnection == true)
                    {

                        (MotionToolModel as GmasMultiAxesMotionToolModel).IsInConnecting = true;
                        // With no previous target nothing is saved.
                        if (_toolsHelper.PrevGmas != null)
                        {
                            SaveTargetState(_toolsHelper.PrevGmas);
                            // For a previous target named "G1" the path is PathState followed by
                            // "G1/GmasMultiMotion.msh".
                            SaveInWs(_toolsHelper.PrevGmas, PathState + _toolsHelper.PrevGmas.Name + "/" + DEFAULT_FILE_NAME, true);
                        }
                    }
                    else
                    {
                        (MotionToolModel as GmasMultiAxesMotionToolModel).IsInConnecting = false;
                        (MotionToolModel as GmasMultiAxesMotionToolModel).VisibleToolChagned();
                        // Connection finished: after clearing the flag and refreshing the visible
                        // tool, the saved axis list is reloaded, a default layout is built if it
                        // came back empty, and the resulting state is saved, the same sequence as
                        // the axes-changed handler.
                        var targetModel = sender as MaestroTargetModel;
                        GetTargetState(targetModel);
                        if (_currentMotionVisibleAxes.Count == 0)
                        {
                            changeMaestroStateToDefault(targetModel, false);
                        }
                        SaveTargetState(targetModel);
                    }
                }
            }
        }
               
        /// <summary>
        /// unregister from target
        /// </summary>
        public void UnregisterToCommunicationEvent()
        {
            // Detaches from whichever target is selected at call time, so it has to run before the
            // selection moves to another target.
            var targetModel = (MotionToolModel.SelectedTarget as MaestroTargetModel);
            if (targetModel != null)
            {
                targetModel.AxesChangedEvent -= MaestroMultiAxesMotionToolViewModel_AxesChangedEvent;
                targetModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SelectedTarget_PropertyChanged);
            }
        }

        /// <summary>
        /// saves target state according tool type(floating, GSM, inner
        /// </summary>
        /// <param name="targetModel"></param>
        public  void  SaveState(TargetModel targetModel,List< int> _axisStateList)
        {
            // Non-Maestro targets are ignored and the cached list keeps its previous value.
            var model = targetModel as MaestroTargetModel;
            if (model == null)
            {
                return;
            }
            // The floating flag takes priority over GSM; when neither holds, the list goes into
            // the regular MotionVisibleAxes slot.
            if (MotionToolModel.IsFloating)
            {
                model.Floating_MotionVisibleAxes = _axisStateList;
            }
            else if ((MotionToolModel as GmasMultiAxesMotionToolModel).IsInGSM)
            {
                model.GSM_MotionVisibleAxes = _axisStateList;
            }
            else
            {
                model.MotionVisibleAxes = _axisStateList;
            }
            // The same list instance is stored in the target slot and cached here, so later
            // changes to the list show in both.
            _currentMotionVisibleAxes = _axisStateList;
        }


        /// <summary>
        /// set tool to default state
        /// </summary>
        /// <param name="targetModel"> targetModel</param>
        public void SetNewData(TargetModel targetModel)
        {
            (MotionToolModel as GmasMultiAxesBaseToolModel).IsChange = true;
            // IsChange is set first so that design-list change events raised meanwhile skip saving
            // target state (see _toolModel_AxisMotionCollectionChanged); ChangeNumOfCol clears it
            // again.
            _toolsHelper.SetMaestroAxesInfo(MotionToolModel as GmasMultiAxesBaseToolModel,false);
            MotionToolModel.ClearDesingList();
        }
        /// <summary>
        /// add new axis to motion model
        /// </summary>
        /// <param name="count"> index in axisList of motion Tool Model</param>
        public  void AddNewAxis(int count ,TargetModel selectedAxis)
        {
            // count picks which DesignList entry receives the target, so it has to point at the
            // panel just added.
            MotionToolModel.AddAxisMotionTool(null, false);
            MotionToolModel.DesignList[count].SelectedTarget=(selectedAxis);
        }
        public void ChangeNumOfCol()
        {
            // Sets the column count to the number of panels and clears IsChange, ending the batch
            // started by SetNewData so later collection changes save target state again.
            MotionToolModel.CurrentNumOfColumns = MotionToolModel.DesignList.Count;
            (MotionToolModel as GmasMultiAxesMotionToolModel).IsChange = false;
        }
        /// <summary>
        /// gets num of visible axes, limited to the maximal number of columns
        /// </summary>
        /// <param name="targetModel"></param>
        /// <returns></returns>
        protected int getNumOfAxis(TargetModel targetModel)
        {
            // Example: 12 cached axes with a maximum of 8 columns gives 8; 5 axes gives 5; a null
            // cache gives 0.
            int numOfAxes = 0;
            if (_currentMotionVisibleAxes != null)
            {
                numOfAxes = _currentMotionVisibleAxes.Count;
                int maxNumOfAxes = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings.MultiAxisMaxNumOfColumns;
                
                if (numOfAxes > maxNumOfAxes)
                {
                    numOfAxes = maxNumOfAxes ;
                }
            }
            return numOfAxes;
        }

        
        /// <summary>
        /// change maestro state according prev num of axes
        /// </summary>
        /// <param name="targetModel"></param>
        protected void changeMaestroStateToDefault(TargetModel targetModel, bool setDefaultParameters)
        {
            // Clears the panels, fills default axis info, lays out the columns, optionally resets
            // motion parameters of each GMAS child axis, and saves the new state for the target
            // last so it holds the rebuilt layout.
            MotionToolModel.ClearDesingList();
            _toolsHelper.SetMaestroAxesInfo(MotionToolModel as GmasMultiAxesBaseToolModel, true);
            SetColumnsInPanel();
            if (setDefaultParameters)
            {
                foreach (var axis in MotionToolModel.AxesList)
                {
                    if (axis is GMASChildTargetModel)
                    {
                        (axis as GMASChildTargetModel).MotionParameters.SetDefaultParameters();
                    }
                }
            }
            SaveTargetState(targetModel);

        }
        /// <summary>
        /// when the selected target changed update the motion engine target
        /// </summary>
        /// <param name="sender">
        /// the event sender
        /// </param>
        /// <param name="eventArgs">
        /// the event data
        /// </param>
        public virtual  void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // The old target's handlers are removed before the new target's are added, so a target
            // switched away from no longer drives this view model.
            if (eventArgs.OldTarget != null && eventArgs.OldTarget is MaestroTargetModel)
            {
                ((eventArgs.OldTarget as MaestroTargetModel).AxesChangedEvent) -= new EventHandler(MaestroMultiAxesMotionToolViewModel_AxesChangedEvent);
                (eventArgs.OldTarget as MaestroTargetModel).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SelectedTarget_PropertyChanged);
            }
            if (eventArgs.NewTarget is MaestroTargetModel)
            {
                (eventArgs.NewTarget as MaestroTargetModel).AxesChangedEvent += new EventHandler(MaestroMultiAxesMotionToolViewModel_AxesChangedEvent);
                (eventArgs.NewTarget as MaestroTargetModel).PropertyChanged += SelectedTarget_PropertyChanged;
            }
        }
      
        /// <summary>
        /// Events are ignored while a connection is being established, because the
        /// connection-finished branch of SelectedTarget_PropertyChanged runs the same reload
        /// afterwards.
        /// </summary>
        private  void MaestroMultiAxesMotionToolViewModel_AxesChangedEvent(object sender, EventArgs e)
        {
            var motionToolModel = MotionToolModel as GmasMultiAxesBaseToolModel;
            if (!motionToolModel.IsInConnecting)
            {
                (MotionToolModel as GmasMultiAxesBaseToolModel).VisibleToolChagned();
                var targetModel = sender as MaestroTargetModel;
                GetTargetState(targetModel);
                if (_currentMotionVisibleAxes.Count == 0)
                {
                    changeMaestroStateToDefault(targetModel, false);
                }
                SaveTargetState(targetModel);
            }
        }

        private void _toolModel_AxisMotionCollectionChanged(object sender, EventArgs e)
        {
            // A null sender does nothing; while IsChange is set, between SetNewData and
            // ChangeNumOfCol, state is not saved but the default-setup comparison still runs.
            if (sender != null)
            {
                if (!(MotionToolModel as GmasMultiAxesBaseToolModel).IsChange)
                {
                    SaveTargetState(sender as MaestroTargetModel);
                }
                CompareWithDefaultSetUp();
            }
        }

        /// <summary>
        /// Stores in IsAsDefaultSetUp whether the helper finds the current layout equal to the
        /// default setup.
        /// </summary>
        protected void CompareWithDefaultSetUp()
        {
            (MotionToolModel as GmasMultiAxesMotionToolModel).IsAsDefaultSetUp = _toolsHelper.IsAsDefaultSetUp(MotionToolModel as GmasMultiAxesBaseToolModel);
        }

        private void _toolModel_SetDefaultAxesEvent(object sender, EventArgs e)
        {
            // Display restarts from axis 1 before the default layout is rebuilt for the selected
            // target.
            MotionToolModel.StartFromAxis = 1;
            changeMaestroStateToDefault(MotionToolModel.SelectedTarget, false);

            CompareWithDefaultSetUp();//Update IsAsDefault when all data is ready
        }

        #endregion Methods

        #region Definitions
        /// <summary>
        /// Persists the current axis layout for the given target; called after every reload,
        /// rebuild and collection change outside a batch.
        /// </summary>
        public abstract void SaveTargetState(TargetModel targetModel);

        /// <summary>
        /// Loads the saved axis layout for the given target into the view model's state.
        /// </summary>
        public abstract bool GetTargetState(TargetModel targetModel);

        #endregion Definitions
    }
}
