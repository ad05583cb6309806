using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Xml;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Command;
using SyreLio.Workspace.Model.WorkspaceTree;
using Xunit;

namespace SyreLio.Tests.EtherCAT
{
    public class EtherCATConfigurationTests
    {
        /// <summary>
        /// The workspace tree's Create new EtherCAT configuration on a connected controller. Its
        /// Execute asks first (Yes) and waits behind a waiting window (both WPF), so its worker's
        /// DoWork runs here: past the controller's personality and its change to configuration
        /// mode it gives the controller its addresses, and fails under Mono at the subnet mask
        /// (the Windows IP helper).
        /// </summary>
        [Fact]
        public void ANewConfigurationIsStartedOnAConnectedController()
        {
            Definitions.Load();
            string folder = StandInController.Folder("ecat-new");
            var controller = StandInController.Add(folder);
            try
            {
                StandInController.Connect(controller);
                var command = CommandRepository.Instance.GetCommand("NewEtherCATConfigCommand");
                Assert.True(command.CanExecute(new WorkspaceTreeNodeModel { Target = controller }));

                var stopped = Record.Exception(() => typeof(EtherCATConfigWorkspaceCommand).GetMethod("DoWork", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null));

                Assert.Matches(@"GetSubnetMask[^\n]*\n[^\n]*EtherCATConfigWorkspaceCommand\.DoWork", stopped.InnerException.StackTrace);
                Assert.Equal("127.0.0.2", controller.StartIPAddress);
            }
            finally
            {
                // As the configuration's exit and the working mode's change do: the reading threads
                // back on, the controller out of configuration mode.
                var settings = EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings;
                settings.IsBusDiagnosticEnable = settings.IsSRReadingThreadEnable = settings.IsBulkReadingThreadEnable = true;
                var error = new GMAS_ERROR();
                ((IGMASCommunication)controller.Communication)?.DisableEthercatConfigMode(ref error);
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void AUserDefinedDcModeIsReadBackFromTheConfigFile()
        {
            var description = new XmlDocument();
            description.LoadXml("<Dc><OpMode><Name>DC</Name><Desc>DC-Synchron</Desc><AssignActivate>#x300</AssignActivate></OpMode></Dc>");
            var dc = new DcEtherCAT();
            dc.FromXml(description.DocumentElement);

            // The slave's DC section of a configuration saved with user-defined settings.
            var config = new XmlDocument();
            config.LoadXml("<Slave ID='0'><ActiveOpMode Name='User defined' OpModeSelect='DC'/><AssignActivate>#x700</AssignActivate></Slave>");
            dc.FromXmlConfig(null, config.DocumentElement, 1000);

            Assert.True(dc.UserDefined);
            Assert.Equal(DcEtherCAT.StrUserDefined, dc.ActiveOpMode.Name);
            Assert.Equal(0x700, dc.ActiveOpMode.AssignActivate);
            Assert.Equal("DC", dc.ActiveOpMode.NameOpModeSelect);
            Assert.Equal(0x300, dc.OpModeList["DC"].AssignActivate);
        }

        [Fact]
        public void AnEepromWithTwoCategoriesOfOneNumberIsRead()
        {
            var eeprom = new XmlDocument();
            eeprom.LoadXml("<Eeprom><ByteSize>2048</ByteSize><Category><CatNo>1</CatNo><Data>01</Data></Category><Category><CatNo>1</CatNo><Data>02</Data></Category></Eeprom>");
            var read = new EepromEtherCAT();
            read.FromXml(eeprom.DocumentElement);

            Assert.Equal(2048, read.ByteSize);
            Assert.Equal("01", read.CategoryList[1].Data);
        }

        [Fact]
        public void InitCmdWrittenToConfigFileIsReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ethercat-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "config.xml");
                var written = new InitCmd
                {
                    Transitions = new ObservableCollection<string> { "IP", "PS" },
                    Comment = "set station address",
                    Requires = "cycle",
                    Cmd = 2,
                    Adp = -1,
                    Ado = 0x10,
                    Data = "e803",
                    DataExists = true,
                    ValidateExists = true,
                    ValidateData = "0800",
                    ValidateDataMasc = "",
                    ValidateTimeout = 200
                };

                var config = new EtherCATConfigXMLWrapper(file);
                XmlNode root = config.SelectSingleNode("EtherCATConfig");
                XmlNode node = written.ToXml(config, root);
                Assert.Equal("65535", node.SelectSingleNode("Adp").InnerText);
                config.Save(System.Text.Encoding.ASCII);

                XmlNode readNode = new EtherCATConfigXMLWrapper(file).SelectSingleNode("EtherCATConfig/InitCmd");
                var read = new InitCmd();
                read.FromXml(readNode);

                Assert.Equal(new[] { "IP", "PS" }, read.Transitions);
                Assert.Equal("set station address", read.Comment);
                Assert.Equal("cycle", read.Requires);
                Assert.Equal(2, read.Cmd);
                Assert.Equal(-1, read.Adp);
                Assert.Equal(0x10, read.Ado);
                Assert.True(read.DataExists);
                Assert.Equal("e803", read.Data);
                Assert.False(read.BeforeSlaveExists);
                Assert.True(read.ValidateExists);
                Assert.Equal("0800", read.ValidateData);
                Assert.Equal(string.Empty, read.ValidateDataMasc);
                Assert.Equal(200, read.ValidateTimeout);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
