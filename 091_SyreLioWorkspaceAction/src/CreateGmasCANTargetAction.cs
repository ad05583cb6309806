/*
 * Creates Maestro controller targets on CAN: IsCan true makes the inherited CreateTarget set
 * Parameters.CAN, and CreatingFolder true makes Execute create the target's folder under Targets
 * when none exists.
 */
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// A maestro controller of CAN type
    /// </summary>
    public class CreateGmasCANTargetAction : CreateMaestroTargetAction
    {
        #region Properties

        protected override bool IsCan
        {
            get { return true; }
        }

        protected override TargetType TargetType
        {
            get { return TargetType.GMASCAN; }
        }

        protected override bool CreatingFolder
        {
            get { return true; }
        }
        #endregion
    }

    /// <summary>
    /// Only the target type differs; the CAN flag, folder creation and saving of resource IDs are
    /// inherited.
    /// </summary>
    public class CreatePmasCANTargetAction : CreateGmasCANTargetAction
    {
        protected override TargetType TargetType
        {
            get { return TargetType.PMASCAN; }
        }

    }
}
