/*
 * Hosts a script manager panel as its content and connects it to whichever tool model is assigned.
 * Assigning a model moves this view's event subscriptions to the new model, hands the model to the
 * panel and starts a background runner with the model's runtime data. Clearing the model stops
 * that runner. A single axis target collection is rebuilt from the workspace's children of the
 * selected target. This happens when the selection changes, when a connect for that target ends,
 * or when the tool becomes visible. Visibility also adds the model to or removes it from a shared
 * bulk reading thread.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.GmasScriptManager.Command;
using SyreLio.GmasScriptManager.Command.FileCommands;
using SyreLio.GmasScriptManager.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Action.ErrorHandling;

namespace SyreLio.GmasScriptManager.View
{
    /// <summary>
    /// view of the GMAS Script Management tool
    /// provider tool specific functions
    /// </summary>
    public class GmasScriptManagerToolView : System.Windows.Controls.UserControl, IToolView, IHelpService
    {
        /// <summary>
        /// Null when nothing is assigned or when the assigned model is not a
        /// GmasScriptManagerToolModel.
        /// </summary>
        private GmasScriptManagerToolModel _toolModel;
        private IContainer components = null;
        /// <summary>
        /// Created once with the view. It is started on each model assignment and stopped when the
        /// model is cleared or reported inactive.
        /// </summary>
        private GmasScriptRunningThread _runningThread = new GmasScriptRunningThread();
        private GmasScriptManagerPanel gmasScriptManagerControl1;
        /// <summary>
        /// One instance is reused: it is cleared and refilled before every UpdateAxisTargets call,
        /// so the model always receives this same collection object.
        /// </summary>
        private TargetModelsCollection _axisTargets = new TargetModelsCollection();
        public GmasScriptManagerToolView()
        {
            InitializeComponent();

            // The UIThread option makes Prism call OnConnectActionEnded on the UI thread, so the
            // axis collection is only rebuilt there.
            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(OnConnectActionEnded, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }

        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Unsubscribing from the previous model first keeps its events from reaching this
                // view after the swap.
                if (_toolModel != null)
                {
                    UnregisterToolModelEvents();
                }

                // The as cast turns a model of any other type into null, which leads to the stop
                // branch below.
                _toolModel = value as GmasScriptManagerToolModel;

                if (_toolModel != null)
                {
                    RegisterToolModelEvents();
                    // This need to be after the register to tool model
                    this.gmasScriptManagerControl1.ToolModel = _toolModel;
                    _runningThread.Start(_toolModel.RuntimeModel);
                }

                if (_toolModel == null)
                    // No tool is selected
                {
                         _runningThread.Stop();
                }
               
            }
        }
        #region Private Methods

        private void RegisterToolModelEvents()
        {
            _toolModel.SelectedTargetChanged += new TargetSelectionChangeHandler(TargetSelectionChanged);
            // we want to know if the view is redisplayed and will take over the caption (because of the toolbar index issue)
            _toolModel.VisibleChanged += new EventHandler(ToolModel_VisibleChanged);
            _toolModel.LoadFromWorkspace += new EventHandler(_toolModel_LoadFromWorkspace);
        }

        private void _toolModel_LoadFromWorkspace(object sender, EventArgs e)
        {
            LoadFromWorkspaceCommand loadCommand = new LoadFromWorkspaceCommand();

            loadCommand.Execute(this.ToolModel);
        }

        private void UnregisterToolModelEvents()
        {
            // Removing freshly created delegates works because C# delegate equality compares
            // target and method, not instance.
            _toolModel.SelectedTargetChanged -= new TargetSelectionChangeHandler(TargetSelectionChanged);
            _toolModel.VisibleChanged -= new EventHandler(ToolModel_VisibleChanged);
            _toolModel.LoadFromWorkspace -= new EventHandler(_toolModel_LoadFromWorkspace);
        }

        private void TargetSelectionChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // With no selected target, an empty collection is pushed so the model drops the axes
            // of the previous target.
            if (_toolModel.SelectedTarget != null)
            {
                FillAxisTargets();
            }
            else
            {
                _axisTargets.Clear();
                _toolModel.UpdateAxisTargets(_axisTargets);
            }
        }

        private void OnConnectActionEnded(ConnectActionEndedEventData data)
        {
            // A connect that completes while no model is assigned is ignored.
            if ((ToolModel != null) && (ToolModel.Visible) &&
                (data.Target != null) && (data.Target == ToolModel.SelectedTarget))
            {
                FillAxisTargets();
            }
        }


        private void FillAxisTargets()        
        {
            _axisTargets.Clear();
            // The collection is filled with the children of the selected target, looked up by its
            // name. Callers check first that SelectedTarget is not null.
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(_toolModel.SelectedTarget.Name, ref _axisTargets);
            _toolModel.UpdateAxisTargets(_axisTargets);
        }

      

        private void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (_toolModel != null)
            {
                if (_toolModel.Visible)
                {
                    if (_toolModel != null)
                    {
                        if (_toolModel.SelectedTarget != null)
                        {
                         _toolModel.UpdateStatusBar();
                         FillAxisTargets();
                        }
                    }

                    // Waking the shared thread lets reading for this model begin without waiting
                    // out the thread's current sleep.
                    MaestroBulkReadingThread.Instance.AddToolModel(_toolModel);
                    MaestroBulkReadingThread.Instance.WakeThreadFromSleep();
                }
                else
                {
                    MaestroBulkReadingThread.Instance.RemoveToolModel(_toolModel);
                }
            }

            // This test uses Active, not Visible, and runs after the visibility handling whichever
            // branch was taken.
            if (_toolModel != null && 
                _toolModel.Active==false)
            { // The tool is not visible - stop the running thread
                _runningThread.Stop();
            }

        }

        #endregion

        #region IHelpService implementation

        /// <summary>
        /// Gets the Help key for the associated tool model
        /// </summary>
        public string HelpKey
        {
            get
            {
                // Throws if no model is assigned.
                return ToolModel.HelpKey;
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gmasScriptManagerControl1 = new SyreLio.GmasScriptManager.View.GmasScriptManagerPanel();
            this.Content = gmasScriptManagerControl1;
            this.Name = "GmasScriptManagerToolView";
        }

        #endregion
    }
}
