/*
 * Tree node model for one drive target in the drive programming tree, reporting its display name,
 * connection, motor state, program status and whether it is the target being debugged. Assigning
 * Target moves the PropertyChanged handler and the selection-changing guard from the old target to
 * the new one. ProgramStatus and MotorIsEnabled changes from single-axis targets are relayed to
 * the tree as node-change events. A debugger subscription made in the constructor keeps
 * IsUnderDebugger current, and Dispose must be called to release it from the shared Messenger.
 * While the tool is downloading, any change of selection is cancelled.
 */
#region

using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

#endregion

namespace SyreLio.DriveProgramming.Model.DeviceTree
{
    public class DeviceTreeNodeModel : DriveUPTreeNodeModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceTreeNodeModel));
        #region Protected Properties

        /// <summary>
        /// Target this node shows; assign it through Target so the event handlers move with it.
        /// </summary>
        protected TargetModel _target;
        /// <summary>
        /// Link to the drive project, read only by Name for DriveProject nodes, where a null link
        /// or null project yields an empty name.
        /// </summary>
        protected DriveProjectRelationshipModel _relModel;
        protected bool _isBold;

        #endregion

        #region C'TOR

        /// <summary>
        /// Subscribes to debugger notifications on the shared Messenger so IsUnderDebugger is
        /// re-raised when a session detaches or stops; the subscription lasts until Dispose.
        /// </summary>
        public DeviceTreeNodeModel()
        {
            Messenger.Instance.GetEvent<DebugNotification>().Subscribe(OnDebugNotification);
        }

        #endregion

        #region Base Class Override

        /// <summary>
        /// Pairs with the constructor's subscription so a disposed node stops receiving debugger
        /// notifications.
        /// </summary>
        public override void Dispose()
        {
            Messenger.Instance.GetEvent<DebugNotification>().Unsubscribe(OnDebugNotification);
            base.Dispose();
        }

        #endregion

        #region Public Properties

        public TargetModel Target
        {
            get { return _target; }
            // Unhooks both handlers from the old target before storing the new one, so a reused
            // node neither hears the old target nor registers twice. The selection guard is
            // attached only while a target is set. ProgramStatus and IsUnderDebugger are raised on
            // every assignment, null included, because both are derived from the target.
            set
            {
                if (_target != null)
                {
                    _target.PropertyChanged -= _target_PropertyChanged;
                    this.TreeNodeModelSelectedChangingEvent -= DeviceTreeNodeModel_TreeNodeModelSelectedChangingEvent;
                }
                _target = value;
                if (_target != null)
                {
                    _target.PropertyChanged += _target_PropertyChanged;
                    this.TreeNodeModelSelectedChangingEvent += DeviceTreeNodeModel_TreeNodeModelSelectedChangingEvent;
                }
                OnPropertyChanged("ProgramStatus");
                OnPropertyChanged("IsUnderDebugger");
            }
        }

        /// <summary>
        /// Cancels a pending selection change while the tool model reports a download in progress;
        /// with no tree or tool model attached the change goes through.
        /// </summary>
        private void DeviceTreeNodeModel_TreeNodeModelSelectedChangingEvent(TreeNodeModelSelectedChangingEventArgs args)
        {
            if (this.TreeModel != null && this.TreeModel.ToolModel != null)
            {
                if (!TreeModel.ToolModel.IsDownloading)
                    return;
                else
                    args.Cancel = true;
            }
        }

        /// <summary>
        /// Detaches only the PropertyChanged handler and leaves the target and the selection guard
        /// in place; a later Target assignment still works, because removing a handler that is not
        /// present does nothing.
        /// </summary>
        public void RemoveReference()
        {
            if (_target != null)
                _target.PropertyChanged -= _target_PropertyChanged;
        }

        /// <summary>
        /// Only single-axis targets are handled, matching what MotorOn and ProgramStatus read. A
        /// ProgramStatus change is re-raised on this node, and both it and MotorIsEnabled fire a
        /// tree node-change event for this node with the flag false; other property names are
        /// ignored.
        /// </summary>
        private void _target_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is SingleAxisTargetModel))
                return;
            switch (e.PropertyName)
            {
                case "ProgramStatus":
                    OnPropertyChanged("ProgramStatus");
                    TreeModel.CallNodeChangeEvent(new TreeNodeModelExpandEventArgs(this, false));
                    break;
                case "MotorIsEnabled":
                    TreeModel.CallNodeChangeEvent(new TreeNodeModelExpandEventArgs(this, false));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Workspace nodes get a fixed label and DriveProject nodes the linked project's name;
        /// every other node type takes the target's name.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (NodeType)
                {
                    case TreeNodeType.Workspace:
                        return "Workspace";
                    case TreeNodeType.DriveProject:
                        if (_relModel == null || _relModel.Project == null)
                            return string.Empty;
                        return _relModel.Project.ProjectName;
                }
                return _target.Name;
            }
        }

        public bool IsBold
        {
            get { return _isBold; }
            set { _isBold = value; }
        }

        public DriveProjectRelationshipModel RelationshipModel
        {
            get { return _relModel; }
            set { _relModel = value; }
        }

        #endregion

        #region Dynamic properties

        /// <summary>
        /// Connected/Disconnected
        /// </summary>
       public bool Connected
        { get { return this._target != null && _target.Connected; } }

        /// <summary>
        /// Motor on/off
        /// </summary>
        public bool MotorOn
        {
            get
            {
                var target = this.Target as SingleAxisTargetModel;
                return (target != null && target.MotorStatus);
            }
        }

        /// <summary>
        /// Stop/Running/Feedback Autophasing/Power Autophasing
        /// </summary>
        public ProgramStatus ProgramStatus
        {
            // Unknown when the target is absent or not single-axis; otherwise the target's raw
            // status is cast, so the enum values have to match the drive's status codes.
            get
            {
                var target = this.Target as SingleAxisTargetModel;
                if (target == null)
                    return ProgramStatus.Unknown;

                return (ProgramStatus)target.ProgramStatus;
            }
        }

        /// <summary>
        /// True when the target of this node is currently being debugged
        /// </summary>
        public bool IsUnderDebugger
        {
            // True only when the tool's debug model holds this same TargetModel instance (a
            // reference comparison) and reports a running session; a missing tree, tool or debug
            // model gives false.
            get
            {
                bool isDebuged = false;
                if (TreeModel != null && this.TreeModel.ToolModel != null && TreeModel.ToolModel.DebugModel != null)
                {
                    if (this.Target == TreeModel.ToolModel.DebugModel.Target && TreeModel.ToolModel.DebugModel.IsRunning())
                        isDebuged = true;
                }
                return isDebuged;
            }
        }


        /// <summary>
        /// Only detach and stop steps re-raise IsUnderDebugger so bound views read it again; other
        /// steps are ignored.
        /// </summary>
        private void OnDebugNotification(DebugerStep step)
        {
            switch (step)
            {
                case DebugerStep.DetachFromProcess:
                case DebugerStep.DebuggerStoped:
                    OnPropertyChanged("IsUnderDebugger");
                    break;
            }
        }

        #endregion
    }
}
