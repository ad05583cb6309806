/*
 * Adds a drive that sits behind a controller gateway to the workspace. Execute looks up the parent
 * controller by the parameter's ParentGMASName. CreateTarget builds a new single-axis target from
 * the parameter, with a dotted name and with a type and device type derived from the parent. The
 * result is added either with IP data inherited from a CAN controller or as a plain target, after
 * which the parent's resources are saved and the workspace is marked changed.
 */
using System;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.ViewModel;

namespace SyreLio.Workspace.Action.TargetCreation
{
    public class CreateDriveMaestroGatewayTargetAction : IActionBaseExt<TargetModel>
    {
        #region Constructor

        public CreateDriveMaestroGatewayTargetAction()
        {
        }

        #endregion Constructor

        #region Methods
        /// <summary>
        /// The type depends on whether there is a parent and whether it is a gateway. The device
        /// type follows the controller: none gives Unknown, EtherCAT gives IPSingleGw, a gateway
        /// child gives GMASTCPCAN_NG, otherwise GMASTCPCAN.
        /// </summary>
        protected TargetModel CreateTarget(TargetModel param, TargetModel maestroTrg)
        {
            var parent = param.ParentGMASName;
            var targetModel = CreateTargetCore();

            if (targetModel != null)
            {
                // Without a parent name, the target type stays at the new model's default.
                if (!String.IsNullOrEmpty(parent))
                {
                    if (param.TargetType == TargetType.DriveNGGMASNetwork)
                    {
                        targetModel.TargetType = TargetType.DriveNGGMASHost;
                    }
                    else
                    {
                        targetModel.TargetType = TargetType.DriveSimpleIQGMASHost;
                    }

                    targetModel.ParentGMASName = param.ParentGMASName;
                }

                // Example: parent Maestro1 and name Drive2 give Maestro1.Drive2; with no parent
                // the name becomes .Drive2.
                targetModel.Name = param.ParentGMASName + "." + param.Name;
                targetModel.ParentGMASName = param.ParentGMASName;
                // The new target reuses the parameter's ID rather than getting its own.
                targetModel.ID = param.ID;

                if (maestroTrg == null)
                {
                    targetModel.DeviceType = DeviceTypeEnum.Unknown;
                }
                else if (maestroTrg.IsEthercatMaestro())
                {
                    targetModel.DeviceType = DeviceTypeEnum.IPSingleGw;
                }
                else if (targetModel.TargetType == TargetType.DriveNGGMASHost)
                {
                    targetModel.DeviceType = DeviceTypeEnum.GMASTCPCAN_NG;
                }
                else
                {
                    targetModel.DeviceType = DeviceTypeEnum.GMASTCPCAN;
                }
            }

            return targetModel;
        }

        /// <summary>
        /// Each call returns a fresh SingleAxisTargetModel.
        /// </summary>
        protected TargetModel CreateTargetCore()
        {
            return new SingleAxisTargetModel();
        }

        public void Execute(TargetModel param)
        {
            // A null parameter is ignored without error.
            if (param == null)
                return;


            WorkspaceModel workspaceModel = SyreLio.Main.Model.MainModel.Instance.Workspace;

            // Looks the parent controller up by name; a null result leads to the Unknown device
            // type.
            var maestroTrg = workspaceModel.Targets.GetTarget(param.ParentGMASName);
            TargetModel newTarget = CreateTarget(param,maestroTrg);
            if (newTarget != null)
            {
                // The CAN path needs both the controller's address and host address; if any piece
                // is missing the target is added through plain AddTarget instead.
                if (maestroTrg != null && maestroTrg.IsCanMaestro() &&
                    maestroTrg.CommunicationInfo != null && maestroTrg.CommunicationInfo.IpInfo != null &&
                    maestroTrg.CommunicationInfo.IpInfo.Address != null &&
                    maestroTrg.CommunicationInfo.IpInfo.HostAddress != null)
                {
                    ((ICommand)ClassFactory.Instance.GetObject("CreateMaestroCanGatewayCommInfoFromParentCommand")).Execute(newTarget);
                    // Runs after the factory command has built the new target's communication info
                    // from the parent, and passes the parent's two addresses along.
                    workspaceModel.AddTargetInList(newTarget, true, false, maestroTrg.CommunicationInfo.IpInfo.Address, maestroTrg.CommunicationInfo.IpInfo.HostAddress, 0);
                }
                else
                {
                    workspaceModel.AddTarget(newTarget, true, false);
                }
                if (maestroTrg != null)
                {
                    // Saved whenever the parent was found, whichever add path was taken.
                    workspaceModel.SaveSpecificMaestroResources(maestroTrg);
                }

                // Reached only when a target was created; a null parameter leaves the flag
                // unchanged.
                SyreLio.Main.Model.MainModel.Instance.Workspace.Changed = true;
            }
        }

        #endregion Methods

        #region Interface Implementations

        #region IActionBase Members

        /// <summary>
        /// Parameterless execution is not supported; callers must pass the target.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion IActionBase Members



        #endregion Interface Implementations
    }
}
