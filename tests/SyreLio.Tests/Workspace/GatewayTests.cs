using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.ViewModel;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    /// <summary>
    /// A drive's gateway connection on a CAN controller of the stand-in, added and connected through
    /// the workspace tree's items: the gateway reaches the drive through the controller's CAN bus.
    /// The connect item's action waits on its loading window, which is WPF and can't open under
    /// Mono: the item runs up to it, and its worker's steps run here (Tools/StandInDrive).
    /// </summary>
    public class GatewayTests
    {
        [Fact]
        public void TheConnectGatewaysItemConnectsADrivesGatewayThroughItsController()
        {
            string folder = StandInController.Folder("gateway");
            try
            {
                Definitions.Load();
                StandInController.Open(folder);
                var tree = WorkspaceTreeContextMenuTests.Tree();
                var gateway = AddGateway(tree);
                var controller = MainModel.Instance.Workspace.Targets.OfType<MaestroTargetModel>().Single();
                var drive = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().Single();
                Assert.Equal(SenderTypes.GMASTCPCAN_NG, gateway.CommunicationInfo.Type);

                // The controller is connected first, then its gateway up to the loading window.
                Run(tree, tree.GetTreeNode(controller), "SystemConfiguration_GMAS_ConnectGateways");
                Assert.True(controller.Connected);
                StandInDrive.Connect(gateway);
                string written;
                drive.SendCommand("AC=250000", out written);
                Assert.Equal("250000", StandInDrive.Read(gateway, "AC"));

                Run(tree, tree.GetTreeNode(controller), "SystemConfiguration_GMAS_DisconnectGmasAndGateways");
                Assert.False(gateway.Connected);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void TheConnectGatewaysItemIsNotOfferedForAControllerWithNoCommunication()
        {
            string folder = StandInController.Folder("gateway-offline");
            try
            {
                Definitions.Load();
                StandInController.Open(folder);
                var tree = WorkspaceTreeContextMenuTests.Tree();
                AddGateway(tree);
                var controller = MainModel.Instance.Workspace.Targets.OfType<MaestroTargetModel>().Single();
                // As the configuration view leaves a controller whose communication is set to none.
                controller.CommunicationInfo = new CommunicationInfo();

                var controllerNode = tree.GetTreeNode(controller);
                tree.UpdateContextMenuCommand.Execute(controllerNode);
                Assert.DoesNotContain(controllerNode.ContextMenuList, i => i.Name == "SystemConfiguration_GMAS_ConnectGateways");
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void AGatewayIsNotConnectableWhileItsControllerHasNoCommunication()
        {
            string folder = StandInController.Folder("gateway-none");
            try
            {
                Definitions.Load();
                StandInController.Open(folder);
                var tree = WorkspaceTreeContextMenuTests.Tree();
                var gateway = AddGateway(tree);
                // As the configuration view sets a Gold gateway of a CAN controller, and stores a
                // controller whose communication is set to none.
                gateway.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", "5001");
                MainModel.Instance.Workspace.Targets.OfType<MaestroTargetModel>().Single().CommunicationInfo = null;

                Assert.False(CommandRepository.Instance.GetCommand("ConnectDeviceCommand").CanExecute(tree.GetTreeNode(gateway)));
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// A CAN controller set to reach the stand-in, a Gold drive on it and the drive's gateway
        /// connection, each added by its item; the gateway.
        /// </summary>
        static SingleAxisTargetModel AddGateway(WorkspaceTreeModel tree)
        {
            var targets = MainModel.Instance.Workspace.Targets;
            Run(tree, (WorkspaceTreeNodeModel)tree.Root, "SystemConfig_AddCANGMAS");
            var controller = targets.OfType<MaestroTargetModel>().Single();
            StandInController.Reach(controller);
            Run(tree, tree.GetTreeNode(controller), "SystemConfig_AddGoldDrive");
            Run(tree, tree.GetTreeNode(targets.OfType<GMASNetworkTargetModel>().Single()), "SystemConfiguration_DriveGoldMASNetwork_AddDriveGatewayconnection");
            return targets.OfType<SingleAxisTargetModel>().Single(t => t.TargetType == TargetType.DriveNGGMASHost);
        }

        /// <summary>A right-click on the node, then its enabled item run.</summary>
        static void Run(WorkspaceTreeModel tree, WorkspaceTreeNodeModel node, string name)
        {
            tree.UpdateContextMenuCommand.Execute(node);
            MenuItemModel item = node.ContextMenuList.Single(i => i.Name == name);
            Assert.True(item.Enabled);
            item.MenuItemCommand.Execute(null);
        }
    }
}
