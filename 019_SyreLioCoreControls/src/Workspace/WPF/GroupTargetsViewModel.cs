using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// Dialog model for choosing the drives of an axes group: every drive of the group's GMAS is
    /// listed by name, checked when the group already holds it.
    /// </summary>
    public class GroupTargetsViewModel : ObservableObject
    {
        private readonly GMASGroupAxesCollection _groupDrives;
        private string _title;

        public GroupTargetsViewModel(WorkspaceTreeNodeModel groupNode)
        {
            _groupDrives = GetGroupDrives(groupNode);
            Targets = new ObservableCollection<TragetViewModel>();
            foreach (var target in GetGmasDrives(groupNode).OrderBy(t => t.Name))
            {
                Targets.Add(new TragetViewModel(target) { IsInGroup = _groupDrives.ContainsKey(target.Name) });
            }
        }

        public ObservableCollection<TragetViewModel> Targets { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// The group's own reference to the drive, or null when the group does not hold it.
        /// </summary>
        public TargetModel GetGroupReference(TragetViewModel target)
        {
            GMASGroupsReferenceTargetModel reference;
            return _groupDrives.TryGetValue(target.Name, out reference) ? reference : null;
        }

        /// <summary>
        /// True when the group's GMAS has at least one drive that the group does not hold yet.
        /// </summary>
        public static bool WorkspaceHasFreeAxesForTheGroup(WorkspaceTreeNodeModel groupNode)
        {
            var groupDrives = GetGroupDrives(groupNode);
            return GetGmasDrives(groupNode).Any(t => !groupDrives.ContainsKey(t.Name));
        }

        private static GMASGroupAxesCollection GetGroupDrives(WorkspaceTreeNodeModel groupNode)
        {
            var group = groupNode == null ? null : groupNode.Target as GMASGroupTargetModel;
            return group != null && group.Axes != null ? group.Axes : new GMASGroupAxesCollection();
        }

        private static IEnumerable<TargetModel> GetGmasDrives(WorkspaceTreeNodeModel groupNode)
        {
            var targets = new TargetModelsCollection();
            if (groupNode != null && groupNode.Target != null)
            {
                MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(groupNode.Target.ParentGMASName, ref targets);
            }
            return targets;
        }
    }
}
