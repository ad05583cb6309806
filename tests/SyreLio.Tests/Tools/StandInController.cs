using System;
using System.IO;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// A controller of the stand-in (the in-memory controller of DraleLix.GMAS.MMCLibDotNET) in the
    /// open workspace, kept in a test's own folder: added by the workspace's create actions and
    /// connected by its connect action, as their menu items run them; Clear ends it.
    /// </summary>
    static class StandInController
    {
        /// <summary>A new folder in the temp folder, for a test's workspace.</summary>
        public static string Folder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A new empty workspace in the folder, opened as the program opens one at its start: the
        /// controllers' bulk reading reads the targets of an open workspace only.
        /// </summary>
        public static void Open(string folder)
        {
            var workspace = MainModel.Instance.Workspace;
            workspace.RemoveAllTargets();
            workspace.Path = Path.Combine(folder, "New.GallerexWS");
            ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
            workspace.PathToLoad = workspace.Path;
            ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();
        }

        /// <summary>The open workspace emptied and kept in the folder, with an EtherCAT controller set to reach the stand-in.</summary>
        public static MaestroTargetModel Add(string folder)
        {
            return Add(folder, false);
        }

        /// <summary>The same, with a Gold drive on the controller's network.</summary>
        public static MaestroTargetModel Add(string folder, out GMASNetworkTargetModel drive)
        {
            var controller = Add(folder, true);
            drive = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().Single();
            return controller;
        }

        static MaestroTargetModel Add(string folder, bool withDrive)
        {
            var workspace = MainModel.Instance.Workspace;
            workspace.RemoveAllTargets();
            workspace.Path = Path.Combine(folder, "New.GallerexWS");
            ActionsRepository.Instance.GetIAction(typeof(CreateGmasEtherCATTargetAction)).Execute();
            var controller = (MaestroTargetModel)workspace.Targets.Single();
            if (withDrive)
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
            Reach(controller);
            return controller;
        }

        /// <summary>
        /// The controller set to reach the stand-in on TCP. The workspace holds the controller's
        /// resources (none yet), so connecting opens no conflict dialog.
        /// </summary>
        public static void Reach(MaestroTargetModel controller)
        {
            controller.Parameters.ResID = "0";
            controller.CommunicationInfo = CommunicationInfo.CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, "127.0.0.1", "127.0.0.1", 5001);
        }

        /// <summary>The workspace's connect action run on the controller.</summary>
        public static void Connect(MaestroTargetModel controller)
        {
            ((IActionBaseExt<TargetModel>)ActionsRepository.Instance.GetIAction(typeof(ConnectAnyTargetAction))).Execute(controller);
        }

        /// <summary>The connected controller switched to OP mode on its communication (the program's mode item asks a WPF confirmation first).</summary>
        public static void ToOperationMode(MaestroTargetModel controller)
        {
            var error = new GMAS_ERROR();
            Assert.Equal(COMMAND_RESULT.COMMAND_OK, ((IGMASCommunication)controller.Communication).ChangeToOperationMode(ref error));
        }

        /// <summary>Every target of the workspace disconnected, the workspace emptied and the folder deleted.</summary>
        public static void Clear(string folder)
        {
            foreach (var target in MainModel.Instance.Workspace.Targets.ToList()) target.Disconnect();
            MainModel.Instance.Workspace.RemoveAllTargets();
            Directory.Delete(folder, true);
        }
    }
}
