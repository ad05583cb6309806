/*
 * Creates a drive child of a Maestro as a network target model with a fixed subtype, numbered
 * under the prefix "a" and saving resource IDs to its parent.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    public class CreateGoldDriveMaestroNetworkTargetAction : CreateMaestroChildTargetAction
    {
        protected override TargetModel CreateTargetCore()
        {
            return new GMASNetworkTargetModel() { SubType = "GALLEREX" };
        }

        protected override TargetType TargetType
        {
            get { return TargetType.DriveNGGMASNetwork; }
        }

        protected override bool SaveResId
        {
            get { return true; }
        }

        /// <summary>
        /// Names come from the highest number among siblings of the same target type: with a01 and
        /// a03 present the next is a04, and numbers from 10 up lose the leading zero.
        /// </summary>
        protected override string NamePrefix
        {
            get { return "a"; }
        }

        public virtual void Execute(TargetModel param)
        {
            Execute();
        }

        protected override DeviceTypeEnum DeviceType
        {
            get { return DeviceTypeEnum.ds402; }
        }
    }
}
