using System;
using System.IO;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using Xunit;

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

        [Fact]
        public void RefreshReadsTheMasterStateAndProcessImageAndAnEnteredOutputReachesTheController()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "ecat-diagnostics-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var workspace = MainModel.Instance.Workspace;
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                ActionsRepository.Instance.GetIAction(typeof(CreateGmasEtherCATTargetAction)).Execute();
                var controller = (MaestroTargetModel)workspace.Targets.Single();
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                var drive = workspace.Targets.OfType<GMASNetworkTargetModel>().Single();

                // The controller's firmware (the stand-in's 2.0.0.0) has the process image manager,
                // as its personality, which the connect uploads, says. The workspace holds
                // the controller's resources (none yet), so connecting opens no conflict dialog.
                controller.Parameters.ResID = "0";
                controller.CommunicationInfo = CommunicationInfo.CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, "127.0.0.1", "127.0.0.1", 5001);
                ((IActionBaseExt<TargetModel>)ActionsRepository.Instance.GetIAction(typeof(ConnectAnyTargetAction))).Execute(controller);
                Assert.True(controller.Connected);
                var error = new GMAS_ERROR();
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, ((IGMASCommunication)controller.Communication).ChangeToOperationMode(ref error));

                // The EtherCAT configuration in the controller's resources folder, read as the
                // diagnostics view does when the controller is chosen.
                string resources = Path.Combine(folder, "Targets", controller.Name, "Resources");
                Directory.CreateDirectory(resources);
                File.WriteAllText(Path.Combine(resources, "Config.xml"), Config);
                var tool = new EtherCATDiagnosticsToolModel();
                var config = new ConfigXml(resources, true);
                Assert.True(config.FromXML(false));
                tool.TargetsConfigXmlDictionary.Add(controller.Name, config);
                Assert.True(tool.InitiateMasterTarget(controller));
                tool.SelectedTarget = controller;
                Assert.Same(drive, tool.MasterModel.SlavesList[0].TargetModel);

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
            }
            finally
            {
                foreach (var target in MainModel.Instance.Workspace.Targets.ToList()) target.Disconnect();
                MainModel.Instance.Workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }
    }
}
