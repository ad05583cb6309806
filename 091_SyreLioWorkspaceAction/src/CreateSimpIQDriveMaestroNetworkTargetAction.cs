/*
 * Creates simple IQ drive children of a Maestro, named b01, b02 and so on by the inherited
 * numbering, with resource IDs saved to the parent.
 */
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// For simple IQ drives
    /// </summary>
    public class CreateSimpIQDriveMaestroNetworkTargetAction : CreateMaestroChildTargetAction
    {
        protected override TargetModel CreateTargetCore()
        {
            var gmasTarget = new GMASNetworkTargetModel();
            // The inherited CreateTarget overwrites DeviceType only when a parent name is given;
            // this assignment is what remains when it is empty.
            gmasTarget.DeviceType = DeviceTypeEnum.ds402;
            gmasTarget.SubType = "GALLEREX";
            return gmasTarget;
        }

        protected override string NamePrefix
        {
            get { return "b"; }
        }
        protected override TargetType TargetType
        {
            get { return TargetType.DriveSimpleIQGMASNetwork; }
        }
    
        protected override bool SaveResId
        {
            get { return true; }
        }

        protected override DeviceTypeEnum DeviceType
        {
            get { return DeviceTypeEnum.ds402; }
        }
    }
}
