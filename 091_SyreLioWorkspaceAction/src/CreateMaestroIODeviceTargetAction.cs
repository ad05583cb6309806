/*
 * Creates an I/O device child of a Maestro, prefixed "i" and typed ds401, whose functionality
 * depends on the parent's bus.
 */
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    public class CreateMaestroIODeviceTargetAction : CreateMaestroChildTargetAction
    {
        protected override TargetModel CreateTargetCore()
        {
            var target = new GMASNetworkTargetModel();
            // parentName is the field Execute(string) sets before calling CreateTarget, so this
            // lookup relies on that order.
            var parentTarget = MainModel.Instance.Workspace.Targets.GetTarget(parentName);
            // A missing parent or a non-CAN Maestro falls through to General.
            if (parentTarget != null && parentTarget.IsCanMaestro())
                target.Parameters.Functionality = "IO Device";
            else
                target.Parameters.Functionality = "General";

            return target;
        }

        protected override string NamePrefix
        {
            get { return "i"; }
        }

        protected override TargetType TargetType
        {
            get { return TargetType.DriveIOGMASNetwork; }
        }

        protected override bool SaveResId
        {
            get { return true; }
        }

        protected override DeviceTypeEnum DeviceType
        {
            get { return DeviceTypeEnum.ds401; }
        }
    }
}
