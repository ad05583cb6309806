/*
 * Holds the application's single data model: workspace, target selection, current activity,
 * selected tree node, settings and status. Instances are created only through GetInstance, which
 * builds the model under a lock on first use. Construction subscribes to the application context's
 * settings-changed event. After that, every settings change resets the workspace path to the
 * default workspace from the new settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SyreLio.Activity.Model;
using SyreLio.Core.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
using log4net;
using System.ComponentModel;


namespace SyreLio.Main.Model
{
    /// <summary>
    /// Describes the instance of the application data model.  It is singleton.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "OPC40020:DependencyObjectsNeedDependencyProperties", Justification = "This class should not contain dependency properties because is is needed in the WinForms")]
    public class MainModel
    {
        /// <summary>
        /// Created lazily by GetInstance; the constructor is private, so no other class can create
        /// one.
        /// </summary>
        static MainModel _instance;
        /// <summary>
        /// Created at construction; the Workspace getter recreates it only if it is null.
        /// </summary>
        WorkspaceModel _workspace = new WorkspaceModel();
        string _defaultWorkspaceFilePath;
        TargetSelection _targetSelection = new TargetSelection();
        private static readonly ILog log = LogManager.GetLogger(typeof(MainModel));

        public event WorkspaceModel.ActivityDelegate ActivityChanged;

        IActivityModel _currentActivity;
        TreeNodeModel _selectedNode;
        private SettingsModel _settings = new SettingsModel();
        private StatusModel _statusModel;

        MainModel()
        {
            // The singleton stays subscribed for as long as it lives, which ties the workspace
            // path to whatever settings are current.
            EASApplicationContext.Instance.CurrentSettingsModelChanged += AppContext_CurrentSettingsModelChanged;
        }

        /// <summary>
        /// Retrieves the singleton instance of the class
        /// </summary>
        public static MainModel Instance { get { return GetInstance(); } }

        /// <summary>
        /// Retrieves the singleton instance of the class
        /// </summary>
        public static MainModel GetInstance()
        {
            // The lock makes concurrent first calls share one instance; syncRoot is set by its
            // static initializer before it is read here.
            lock (syncRoot)
            {
                return _instance ?? (_instance = new MainModel());
            }
        }

        /// <summary>
        /// Default path for the workspace file
        /// </summary>
        public string DefaultWorkspaceFilePath
        {
            get { return _defaultWorkspaceFilePath; }
            set { _defaultWorkspaceFilePath = value; }
        }

        /// <summary>
        /// Gets the singleton instance of the workspace within the model.  Allways returns a valid instance.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WorkspaceModel Workspace
        {
            get
            {
                if (_workspace == null)
                {
                    _workspace = new WorkspaceModel();
                }
                return _workspace;
            }
        }

        /// <summary>
        /// Like Workspace, this never returns null: a missing selection is replaced by a new one.
        /// </summary>
        public TargetSelection TargetSelection
        {
            get
            {
                if (_targetSelection == null)
                {
                    _targetSelection = new TargetSelection();
                }
                return _targetSelection;
            }
        }

        /// <summary>
        /// Gets the current activity within the model.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IActivityModel CurrentActivity
        {
            get { return _currentActivity; }
            // The new value is stored before handlers run and stays stored if a handler throws;
            // the exception is logged and rethrown to the setter's caller. Handlers receive the
            // new activity as the sender as well as in the event args.
            set
            {
                var oldActivity = _currentActivity;
                _currentActivity = value;
                if (ActivityChanged != null)
                {
                    try
                    {
                        ActivityChanged(value, new ActivityChangeEventArgs { NewActivity = _currentActivity, OldActivity = oldActivity });
                    }
                    catch (Exception e)
                    {
                        log.Error("Exception when invoking ActivityChanged event", e);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The selected node in the workspace tree, changed only by GUI
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TreeNodeModel SelectedWorkspaceNode
        {
            get { return _selectedNode; }
            set { _selectedNode = value; }
        }

        /// <summary>
        /// Gets the current application settings model.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SettingsModel SettingsModel
        {
            get { return _settings; }
            set { _settings = value; }
        }
        
        /// <summary>
        /// Gets fireware status model
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StatusModel StatusModel
        {
            // Fetched lazily from the application context; if that returns null, the next get asks
            // again.
            get
            {
                if (_statusModel == null)
                {
                    _statusModel = EASApplicationContext.Instance.StatusModel;
                }
                return _statusModel;
            }
        }

        void AppContext_CurrentSettingsModelChanged(object sender, EventArgs e)
        {
            // Writes the field directly rather than through Workspace; the field is set at
            // construction and nothing in this class clears it.
            _workspace.Path = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.DefaultWorkspace;
        }

        private static object syncRoot = new Object();

    }
}
