/*
 * Decides whether a device can be removed from the workspace tree and hands its target to the
 * attached action. CanExecute first refuses a connected Maestro, a Maestro with any connected
 * EtherCAT or CAN gateway target, and a connected DriveNG or DriveSimpleIQ drive. It then looks up
 * the node's parent GMAS node. A node with no such parent is removable; otherwise the decision
 * depends on the parent's kind and connection and on whether the target is a virtual axis or a
 * group. Execute does not re-check these rules itself.
 */
using System;
using System.Windows.Input;
using SyreLio.Workspace.Command;

using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Collections;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.WorkspaceTree;



namespace SyreLio.Workspace.Command
{

    
    public class RemoveDeviceCommand : ICommand
    {
        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            if (wtn == null)
            {
                return false;
            }

            TargetModel tm = wtn.Target;

            if (tm == null)
            {
                return false;
            }

            if (tm.IsMaestro())
            {
                if (tm.Connected)
                    return false;
                else if(IsOneOfTheGateWaysConnected(tm))
                    return false;
            }
            else if ((tm.TargetType == TargetType.DriveNG)||(tm.TargetType == TargetType.DriveSimpleIQ))
            {
                if (tm.Connected)
                    return false;
            }



            // Example: a virtual axis under a disconnected EtherCAT Maestro passes the EtherCAT
            // rule because it is virtual, passes the connected-parent rule, and ends at true. A
            // non-virtual, non-group axis under the same Maestro is refused even while
            // disconnected.
            WorkspaceTreeNodeModel parent = WorkspaceCommandUtils.GetParentGmasNode(wtn);
          
            if(parent==null)
                return true;

            if (tm.TargetType == TargetType.DriveIOGMASNetwork)
            {
                return !parent.Target.Connected;
            }


		if(parent.Target.IsEthercatMaestro()&& tm.TargetType != TargetType.Group && IsVirtualAxis(tm) == false)
			return false;
               
            if (parent.Target.Connected && IsVirtualAxis(tm))
                return false;

            if (parent.Target.IsCanMaestro() && parent.Target.Connected)
                return false;

			// This test reads the parent node's own Connected property, not its Target's.
			if (tm.TargetType == TargetType.Group && parent.Connected == true)
				return false;
				
            return true;

			
	     

        }

        public void Execute(object parameter)
        {
            if (this.Action != null)
            {
                if (this.Action != null)
                {

                    WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

                    if (wtn == null)
                    {
                        return;
                    }

                    TargetModel tm = wtn.Target;
                    // Passes the node's Target as it stands, without repeating the CanExecute
                    // checks.
                    this.Action.Execute(tm);
                }

            }
        }
        private bool IsOneOfTheGateWaysConnected(TargetModel trg)
        {
            // Gateways are gathered from all workspace targets by the Maestro's name. A Maestro
            // that is neither EtherCAT nor CAN leaves the list empty and counts as having no
            // connected gateway.
            TargetModelsCollection gateways = new TargetModelsCollection();
            TargetModelsCollection targetsCollection = MainModel.Instance.Workspace.Targets;
            if(trg.IsEthercatMaestro())
            {
                targetsCollection.GetMaestroGatewayEthercatTargets(trg.Name, ref gateways);
            }
            else if (trg.IsCanMaestro())
            {
                targetsCollection.GetMaestroGatewayCANTargets(trg.Name, ref gateways, false);
            }
            if(gateways.Count>0)
            {
              foreach(TargetModel gateway in gateways)
              {
                  if (gateway.Connected)
                      return true;
              }
            }
            return false;
        }

        private bool IsVirtualAxis(TargetModel trg)
        {
			     return trg.Parameters.Nnc == NNC.Vdm;
        }
        #endregion


        public IActionBaseExt<TargetModel> Action{ get; set; }
        

        public static string RemoveDeviceId = "RemoveDevice";

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
