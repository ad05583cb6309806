using System;
using System.IO;
using System.Linq;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.EtherCATDiagnostics.ViewModel;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using Xunit;
using BufferMode = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tests.EtherCAT
{
    public class EtherCATDiagnosticsTests
    {
        // One drive (slave 0) with one 32-bit input and one 32-bit output in the process image.
        const string Config =
            "<EtherCATConfig><Config><Master/>" +
            "<Slave><Info><Name>a01</Name><PhysAddr>1001</PhysAddr><AutoIncAddr>0</AutoIncAddr><ProductName>Gold</ProductName></Info></Slave>" +
            "</Config><GallerexSpecialResources><GallerexPI TotalIN='4' TotalOut='4'><slave ID='0'>" +
            "<Inputs Size='4'><Variable VarType='5' BitSize='32' BitOffs='0' Index='24676' SubIndex='0' VarOffset='0' DisplayName='Position actual value'/></Inputs>" +
            "<Outputs Size='4'><Variable VarType='5' BitSize='32' BitOffs='0' Index='24698' SubIndex='0' VarOffset='0' DisplayName='Target position'/></Outputs>" +
            "</slave></GallerexPI></GallerexSpecialResources></EtherCATConfig>";

        /// <summary>
        /// A workspace with a controller of the stand-in (connected) and its drive, and the diagnostics tool
        /// that makeTool gives on that controller with its EtherCAT configuration; then the job, then the
        /// workspace is cleared.
        /// </summary>
        static void OnTheController(Func<EtherCATDiagnosticsToolModel> makeTool, Action<MaestroTargetModel, GMASNetworkTargetModel, EtherCATDiagnosticsToolModel> job)
        {
            Definitions.Load();
            string folder = StandInController.Folder("ecat-diagnostics");
            try
            {
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);
                // The controller's firmware (the stand-in's 2.0.0.0) has the process image manager,
                // as its personality, which the connect uploads, says.
                StandInController.Connect(controller);
                Assert.True(controller.Connected);

                // The EtherCAT configuration in the controller's resources folder, read as the
                // diagnostics view does when the controller is chosen.
                string resources = Path.Combine(folder, "Targets", controller.Name, "Resources");
                Directory.CreateDirectory(resources);
                File.WriteAllText(Path.Combine(resources, "Config.xml"), Config);
                var tool = makeTool();
                var config = new ConfigXml(resources, true);
                Assert.True(config.FromXML(false));
                tool.TargetsConfigXmlDictionary.Add(controller.Name, config);
                Assert.True(tool.InitiateMasterTarget(controller));
                tool.SelectedTarget = controller;
                Assert.Same(drive, tool.MasterModel.SlavesList[0].TargetModel);
                job(controller, drive, tool);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The diagnostics tool opened from the floating tools tab while the controller activity is current:
        /// made, activated with the current toolset's selection and marked visible as the floating command
        /// does, with its view's model made as its view makes it (the window and the view are WPF). Its tree
        /// holds the controller and the slaves of its EtherCAT configuration.
        /// </summary>
        [Fact]
        public void TheFloatingDiagnosticsTreeShowsTheSlavesOfTheControllersConfiguration()
        {
            Definitions.Load();
            string folder = StandInController.Folder("ecat-floating");
            EtherCATDiagnosticsToolModel tool = null;
            try
            {
                GMASNetworkTargetModel feeder, stacker;
                var controller = ControllerActivityWithTwoSlaves(folder, "Feeder", "Stacker", out feeder, out stacker);

                tool = (EtherCATDiagnosticsToolModel)ToolModelFactory.Instance.GetToolModel("EtherCATDiagnosticsToolModel");
                tool.IsFloating = true;
                var view = new EtherCatDiagnosticsViewModel { ToolModel = tool };
                MainModel.Instance.CurrentActivity.CurrentToolset.ActivateTool(tool);
                tool.Visible = true;

                var controllerNode = view.EtherCatDiagnosticsTreeModel.Root.Children.Single();
                Assert.Same(controller, ((EtherCATTreeNodeModel)controllerNode).Target);
                Assert.Equal(new[] { "Feeder=" + feeder.Name, "Stacker=" + stacker.Name },
                    controllerNode.Children.Cast<EtherCATTreeNodeModel>().Select(n => n.Text + "=" + n.Target.Name));
            }
            finally
            {
                // As the floating window's closing does.
                if (tool != null) MainModel.Instance.CurrentActivity.CurrentToolset.DeactivateTool(tool);
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void RefreshReadsTheMasterStateAndProcessImageAndAnEnteredOutputReachesTheController()
        {
            OnTheController(() => new EtherCATDiagnosticsToolModel(), (controller, drive, tool) =>
            {
                StandInController.ToOperationMode(controller);

                // A value the controller holds for the drive's output.
                drive.MmcNode.WritePIVar(0, new PI_VAR_UNION { _int32 = -250 }, VAR_TYPE.INT32);

                // As the bus diagnostic thread does each cycle, then the refresh the view asks for.
                ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(EtherCATStatisticsAction))).Execute(tool);
                Assert.True(tool.GetStatistic());
                Assert.Equal((byte)LinkLayerState.Operational, tool.MasterModel.MasterState);
                ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(EtherCATRefreshProcessImageValuesAction))).Execute(tool);
                var output = controller.GallerexPI.SlaveGallerexPIList[0].OutputList.Single();
                Assert.Equal("-250", output.Value);
                Assert.Equal("0", controller.GallerexPI.SlaveGallerexPIList[0].InputList.Single().Value);

                // The user enters a new output value in the process image grid.
                var row = new HierarchyProcessImage { Pi = output, SlaveTargetModel = drive };
                var update = (IActionBaseExt<HierarchyProcessImage>)ActionsRepository.Instance.GetIAction(typeof(EtherCATUpdateOutValueAction));
                row.NewValue = "1500";
                update.Execute(row);
                var held = new PI_VAR_UNION();
                drive.MmcNode.ReadPIVar(0, PIVarDirection.OUT, VAR_TYPE.INT32, ref held);
                Assert.Equal(1500, held._int32);
                Assert.Equal("1500", output.Value);

                // Text that is no number for the variable's type is put back and not written.
                row.NewValue = "fast";
                update.Execute(row);
                Assert.Equal("1500", row.NewValue);
                drive.MmcNode.ReadPIVar(0, PIVarDirection.OUT, VAR_TYPE.INT32, ref held);
                Assert.Equal(1500, held._int32);
            });
        }

        /// <summary>
        /// The docked diagnostics tree's context menu, from the definitions through its toolset, made active as
        /// its activity makes it when it becomes current (the ribbon's answer to that change needs WPF). Under
        /// Mono the OP mode switch's wait window (WPF) can't be made: the run stops there, after the switch.
        /// </summary>
        [Fact]
        public void TheControllerNodesOpModeItemPutsTheControllerInOpAndAnItemRunOnTheDrivesNodeDoesNothing()
        {
            IToolsetModel toolset = null;
            try
            {
                OnTheController(() =>
                {
                    toolset = ActivityModelRepository.Instance[typeof(GmasSetupAndMotionActivityModel)].GetToolsets().Single(t => t.Name == "EtherCATDiagnostics");
                    toolset.Activate();
                    return (EtherCATDiagnosticsToolModel)toolset.MainTool;
                }, (controller, drive, tool) =>
                {
                    var comm = (IGMASCommunication)controller.Communication;
                    var error = new GMAS_ERROR();
                    int mode;
                    // In PreOP, as the workspace tree's item leaves it. The controller may hold OP from before, with
                    // its drive powered on: the item switches once the bulk reading shows the motor off.
                    drive.Axis.PowerOff(BufferMode.MC_ABORTING_MODE);
                    var preOp = (IActionBaseExt<TargetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToMaestroPreOpModeAction));
                    Assert.True(SpinWait.SpinUntil(() =>
                    {
                        preOp.Execute(controller);
                        Thread.Sleep(50);
                        return comm.GetGMASOperationMode(out mode, ref error) == COMMAND_RESULT.COMMAND_OK && mode == 1;
                    }, TimeSpan.FromSeconds(10)));
                    // The toolset's tree, built as the diagnostics view builds it.
                    var tree = (EtherCATDiagnosticTreeModel)toolset.TreeModels[0];
                    tree.ApplyTree("New", tool.TargetsConfigXmlDictionary);
                    tree.BuildTree();
                    var controllerNode = tree.Root.Children.Single();
                    var driveNode = controllerNode.Children.Single();
                    // The controller's mode as the bulk reading brings it after the switch.
                    Assert.True(SpinWait.SpinUntil(() =>
                    {
                        tree.UpdateContextMenuCommand.Execute(controllerNode);
                        return controllerNode.ContextMenuList.Select(i => i.Name).SequenceEqual(new[] { "EtherCATDiagnostics_GMAS_SetOPMode" });
                    }, TimeSpan.FromSeconds(10)));
                    var opMode = controllerNode.ContextMenuList.Single();

                    // The item is for the controller's node: on the drive's it is not shown, and run there it does nothing.
                    tree.UpdateContextMenuCommand.Execute(driveNode);
                    Assert.Empty(driveNode.ContextMenuList);
                    opMode.MenuItemCommand.Execute(null);
                    Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.GetGMASOperationMode(out mode, ref error));
                    Assert.Equal(1, mode);

                    tree.UpdateContextMenuCommand.Execute(controllerNode);
                    Assert.IsType<TypeLoadException>(Assert.ThrowsAny<Exception>(() => opMode.MenuItemCommand.Execute(null)).GetBaseException());
                    Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.GetGMASOperationMode(out mode, ref error));
                    Assert.Equal(0, mode);
                });
            }
            finally
            {
                if (toolset != null) toolset.Deactivate();
            }
        }

        #region Diagnostics actions

        /// <summary>
        /// An output of no number type (VarType 12, three bytes) takes the bytes the user enters in the
        /// process image grid, comma-separated, each one whole, the last one too.
        /// </summary>
        [Fact]
        public void AnEnteredRawOutputReachesTheControllerWithItsLastByteWhole()
        {
            OnTheController(() => new EtherCATDiagnosticsToolModel(), (controller, drive, tool) =>
            {
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(MainModel.Instance.Workspace.Path), "Targets", controller.Name, "Resources", "Config.xml"),
                    Config.Replace("VarType='5' BitSize='32' BitOffs='0' Index='24698'", "VarType='12' BitSize='24' BitOffs='0' Index='24698'"));
                Assert.True(controller.LoadGallerexPI(MainModel.Instance.Workspace.Path));
                var row = new HierarchyProcessImage { Pi = controller.GallerexPI.SlaveGallerexPIList[0].OutputList.Single(), SlaveTargetModel = drive };
                row.NewValue = "1,2,30";
                ((IActionBaseExt<HierarchyProcessImage>)ActionsRepository.Instance.GetIAction(typeof(EtherCATUpdateOutValueAction))).Execute(row);
                var held = new PI_VAR_UNION();
                drive.MmcNode.ReadPIVar(0, PIVarDirection.OUT, VAR_TYPE.VAR_TYPE_NONE, ref held);
                Assert.Equal(new byte[] { 1, 2, 30, 0 }, held._rawData);
            });
        }

        #endregion

        /// <summary>
        /// The stand-in controller with two drives, connected, whose EtherCAT configuration names the two
        /// slaves, with the controller activity made current.
        /// </summary>
        static MaestroTargetModel ControllerActivityWithTwoSlaves(string folder, string first, string second, out GMASNetworkTargetModel firstDrive, out GMASNetworkTargetModel secondDrive)
        {
            GMASNetworkTargetModel drive;
            var controller = StandInController.Add(folder, out drive);
            StandInController.Connect(controller);
            ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
            firstDrive = drive;
            secondDrive = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().Single(d => d != drive);
            string resources = Path.Combine(folder, "Targets", controller.Name, "Resources");
            Directory.CreateDirectory(resources);
            File.WriteAllText(Path.Combine(resources, "Config.xml"), "<EtherCATConfig><Config><Master/>" +
                "<Slave><Info><Name>" + first + "</Name><PhysAddr>1001</PhysAddr><AutoIncAddr>0</AutoIncAddr><ProductName>Gold</ProductName></Info></Slave>" +
                "<Slave><Info><Name>" + second + "</Name><PhysAddr>1002</PhysAddr><AutoIncAddr>-1</AutoIncAddr><ProductName>Gold</ProductName></Info></Slave>" +
                "</Config></EtherCATConfig>");
            var activity = ActivityModelRepository.Instance[typeof(GmasSetupAndMotionActivityModel)];
            if (activity.CurrentToolset == null)
                activity.CurrentToolset = activity.GetToolsets()[0];
            ActionsRepository.Instance.GetIAction(typeof(GmasSetupAndMotionActivitySelectionAction)).Execute();
            return controller;
        }

        #region Diagnostics view models

        /// <summary>
        /// The docked diagnostics view left and come back to with the same view, as its toolset's view does
        /// (the tool hidden and deactivated, then activated and shown again), then a drive's node picked in its
        /// tree: the slave panel shows that drive, also when another drive's name starts its name. The toolset
        /// is made current in a domain of its own, as the tools tab's removal of a panel needs WPF (see
        /// Workspace/TargetPickTests).
        /// </summary>
        [Fact]
        public void AfterComingBackToTheDockedViewAPickedDrivesNodeShowsThatDrive()
        {
            var domain = AppDomain.CreateDomain("DockedDiagnostics", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ComeBackToTheDockedViewAndPickADrive);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ComeBackToTheDockedViewAndPickADrive()
        {
            Definitions.Load();
            string folder = StandInController.Folder("ecat-docked-again");
            try
            {
                GMASNetworkTargetModel drive1, drive10;
                ControllerActivityWithTwoSlaves(folder, "Drive1", "Drive10", out drive1, out drive10);
                var toolset = MainModel.Instance.CurrentActivity.GetToolsets().Single(t => t.Name == "EtherCATDiagnostics");
                ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Activity.Action.Toolset.ChangeToolsetAction))).Execute(toolset);
                var tool = (EtherCATDiagnosticsToolModel)toolset.MainTool;
                var view = new EtherCatDiagnosticsViewModel { ToolModel = tool };
                toolset.ActivateTool(tool);
                tool.Visible = true;
                tool.Visible = false;
                toolset.DeactivateTool(tool);
                toolset.ActivateTool(tool);
                tool.Visible = true;

                view.EtherCatDiagnosticsTreeModel.Root.Children.Single().Children.Single(n => n.Text == "Drive10").Selected = true;
                Assert.True(view.SlaveVisability);
                Assert.Same(drive10, view.SlaveVM.SlaveModel.TargetModel);
                tool.Visible = false;
                toolset.DeactivateTool(tool);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        #endregion
    }
}
