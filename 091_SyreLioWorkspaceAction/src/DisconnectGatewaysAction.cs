using System;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Disconnects the gateway drives of a controller, the ones ConnectGatewaysAction connects:
    /// its EtherCAT gateway drives, or its CAN gateway drives.
    /// </summary>
    public class DisconnectGatewaysAction : IActionBaseExt<TargetModel>
    {
        public void Execute(TargetModel maestro)
        {
            if (maestro == null)
            {
                return;
            }
            TargetModelsCollection targets = new TargetModelsCollection();
            TargetModelsCollection wt = MainModel.Instance.Workspace.Targets;
            if (maestro.IsEthercatMaestro())
            {
                wt.GetMaestroGatewayEthercatTargets(maestro.Name, ref targets);
            }
            else if (maestro.IsCanMaestro())
            {
                wt.GetMaestroGatewayCANTargets(maestro.Name, ref targets, false);
            }
            foreach (TargetModel trg in targets)
            {
                if (trg.Connected)
                {
                    trg.Disconnect();
                }
            }
        }

        public void Execute()
        {
            // The controller must be given; use Execute(TargetModel).
            throw new NotSupportedException();
        }
    }
}
