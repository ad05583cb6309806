/*
 * Supplies the DriveNG variant of the target-creation action: CreateTarget builds a fresh
 * single-axis model, and the overridden properties give the base class its target type and its two
 * flags.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Workspace.Model;
using System;

namespace SyreLio.Workspace.Action
{
    public class CreateGoldDriveTargetAction : CreateTargetAction
    {
        /// <summary>
        /// Returns an unsaved model with ID 0. Its type comes from the TargetType property below,
        /// and its name comes from the workspace's default naming for DriveNG targets.
        /// </summary>
        protected override TargetModel CreateTarget()
        {
            SingleAxisTargetModel object4Save = new SingleAxisTargetModel();
            object4Save.TargetType = TargetType;
            object4Save.ID = 0;

            TargetModelsCollection targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetNGTargets(ref targets, true);
            object4Save.Name = MainModel.Instance.Workspace.GetDefaultTargetName(TargetType);
            return object4Save;
        }

        protected override TargetType TargetType
        {
            get { return TargetType.DriveNG; }
        }

        protected override bool SaveResId
        {
            get { return false; }
        }

        protected override bool CreatingFolder
        {
            get { return true; }
        }
    }
}
