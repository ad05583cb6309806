/*
 * Disconnects the target selected in the current activity's main tool, and does nothing when no
 * target is selected.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Action
{
    public class DisconnectTarget : IActionBase
    {
        public void Execute()
        {
            TargetModel selectedTarget = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget;
            if (selectedTarget != null)
            {
                selectedTarget.Disconnect();
            }
        }
    }
}
