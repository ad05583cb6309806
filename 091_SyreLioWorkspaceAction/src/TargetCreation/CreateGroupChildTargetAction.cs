/*
 * Adds an axis reference to a named group of a Maestro target. The tuple carries parent name,
 * group name and new target name in that order. The group is found among the parent's children;
 * the new reference is numbered after the existing axes, stored in the group's Axes and added to
 * the workspace, and the parent's resources are saved before the workspace is marked changed.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using System;
using System.Linq;

namespace SyreLio.Workspace.Action.TargetCreation
{
    public class CreateGroupChildTargetAction : IActionBaseExt<Tuple<string, string, string>>
    {
        public void Execute(Tuple<string, string, string> param)
        {
            string parentName = param.Item1;
            string groupName = param.Item2;
            string targetName = param.Item3;

            //get parent group
            TargetModelsCollection children = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(parentName, ref children);
            GMASGroupTargetModel groupTarget = null;

            // The first child of type Group whose name matches exactly wins; if none does, nothing
            // is created.
            foreach(var target in children)
            {
                // Matches the group whose name equals groupName exactly.
                if(target.TargetType == TargetType.Group && target.Name == groupName)
                {
                    groupTarget = target as GMASGroupTargetModel;
                    break;
                }
            }
            if (groupTarget != null)
            {
                // A group already holding 16 axes is left unchanged without error.
                if (groupTarget.Axes.Count >= 16)// it means the group already has in maximum 16 axes
                    return;

                // Numbering follows position: a group holding 3 axes gives the new reference
                // NumberAxis 4.
                int curModulo = groupTarget.Axes.Count() + 1;
                var newAxis = new GMASGroupsReferenceTargetModel(targetName);
                newAxis.NumberAxis = curModulo;
                newAxis.GroupName = groupName;
                newAxis.ParentGMASName = parentName;
                newAxis.TargetType = TargetType;
                GMASGroupsReferenceTargetModel target = newAxis;
                // A name already in Axes is ignored, so repeating the call adds nothing.
                if (groupTarget.Axes.ContainsKey(target.Name) == false)
                {
                    groupTarget.Axes.Add(target.Name, target);

                    WorkspaceModel workspace = MainModel.Instance.Workspace;
                    workspace.AddTarget(target, SaveResId, true);
                    workspace.SaveSpecificMaestroResources(workspace.Targets.GetTarget(target.ParentGMASName));
                    MainModel.Instance.Workspace.Changed = true;
                }
            }
        }

        protected TargetType TargetType
        {
            get { return TargetType.GroupReference; }
        }

        protected bool SaveResId
        {
            get { return true; }
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
