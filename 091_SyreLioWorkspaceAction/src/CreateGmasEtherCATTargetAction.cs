/*
 * Creates Maestro controller targets over EtherCAT by leaving Parameters.CAN false in the
 * inherited CreateTarget, with a target folder created when none exists.
 */
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// A maestro controller of EtherCAT type
    /// </summary>
    public class CreateGmasEtherCATTargetAction : CreateMaestroTargetAction
    {
        #region Properties

        protected override bool IsCan
        {
            get { return false; }
        }

        protected override TargetType TargetType
        {
            get { return TargetType.GMAS; }
        }

        protected override bool CreatingFolder
        {
            get { return true; }
        }
        #endregion
    }

    /// <summary>
    /// Shares every setting with the GMAS variant except the target type, which also decides the
    /// default name the workspace hands out.
    /// </summary>
    public class CreatePmasEtherCATTargetAction : CreateGmasEtherCATTargetAction
    {
        protected override TargetType TargetType
        {
            get { return TargetType.PMAS; }
        }
    }
}
