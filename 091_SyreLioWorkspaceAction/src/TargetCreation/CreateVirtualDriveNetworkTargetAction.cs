/*
 * Creates a virtual drive child of a Maestro by marking a network target's Nnc as Vdm.
 */
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action.TargetCreation
{
    class CreateVirtualDriveNetworkTargetAction : CreateMaestroChildTargetAction
    {
        protected override TargetModel CreateTargetCore()
        {
            GMASNetworkTargetModel networkTarget = new GMASNetworkTargetModel();
            networkTarget.Parameters.Nnc = NNC.Vdm;
            return networkTarget;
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
        /// Same prefix and target type as the Gold drive action, so both kinds share one numbering
        /// sequence: a virtual drive added after a01 and a02 becomes a03.
        /// </summary>
        protected override string NamePrefix
        {
            get { return "a"; }
        }

        protected override DeviceTypeEnum DeviceType
        {
            get { return DeviceTypeEnum.ds402; }
        }
    }
}
