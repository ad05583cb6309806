/*
 * Base for Maestro controller creation: subclasses supply the type, CAN flag and folder choice,
 * and the inherited Execute prepares the target's folder and adds the returned model to the
 * workspace.
 */
using SyreLio.Communication.Base;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    public abstract class CreateMaestroTargetAction : CreateTargetAction
    {
        #region Overrides of CreateTargetAction

        protected override TargetModel CreateTarget()
        {
            MaestroTargetModel maestroTarget = new MaestroTargetModel();
            // The type is set first because the default name is looked up by it.
            maestroTarget.TargetType = TargetType;
            maestroTarget.Name = MainModel.Instance.Workspace.GetDefaultTargetName(maestroTarget.TargetType);
            maestroTarget.Parameters.CAN = IsCan;
            return maestroTarget;
        }

        protected abstract bool IsCan { get; }
        protected override bool SaveResId
        {
            get { return true; }
        }

        #endregion
    }
}
