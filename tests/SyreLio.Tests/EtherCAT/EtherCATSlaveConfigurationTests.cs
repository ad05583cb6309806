using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using SyreLio.Activity.Action;
using SyreLio.Activity.Action.Toolset;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.EtherCATConfig.Command;
using SyreLio.EtherCATConfig.Command.InitCommands;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.EtherCAT
{
    /// <summary>
    /// The configuration tool reads the controller's configuration as its read command does once
    /// the EtherCAT client has started (ReadEtherCATConfigFileCommand.NewConfigXml): starting the
    /// client and the master (StartClientAndMaster) calls the native ECAT.dll, which is not here,
    /// so the test begins after it. The slave's device comes from the description file in the
    /// user's slave library.
    /// </summary>
    public class EtherCATSlaveConfigurationTests
    {
        // A description (ESI) file of one I/O slave with a CoE mailbox.
        const string Description =
            "<EtherCATInfo><Vendor><Id>#x2A</Id><Name>Test Vendor</Name></Vendor><Descriptions>" +
            "<Groups><Group><Type>IO</Type><Name>IO</Name></Group></Groups><Devices>" +
            "<Device Physics='YY'><Type ProductCode='#x1234' RevisionNo='#x2'>TIO-8</Type><Name>Test IO 8</Name><GroupType>IO</GroupType>" +
            "<Sm ControlByte='#x26' Enable='1' StartAddress='#x1000' DefaultSize='128'>MBoxOut</Sm><Sm ControlByte='#x22' Enable='1' StartAddress='#x1080' DefaultSize='128'>MBoxIn</Sm>" +
            "<Mailbox><CoE/></Mailbox><Eeprom><ByteSize>2048</ByteSize><ConfigData>080E00CC8813000000000000</ConfigData></Eeprom></Device>" +
            "</Devices></Descriptions></EtherCATInfo>";

        // The controller's configuration: that slave, first on the bus, talking CoE.
        const string Config =
            "<EtherCATConfig><Config><Master/>" +
            "<Slave><Info><Name>i01</Name><PhysAddr>1001</PhysAddr><AutoIncAddr>0</AutoIncAddr><VendorId>42</VendorId><ProductCode>4660</ProductCode><RevisionNo>2</RevisionNo></Info>" +
            "<Mailbox><Protocol>CoE</Protocol></Mailbox></Slave>" +
            "</Config><GallerexSpecialResources/></EtherCATConfig>";

        // A start-up command template the user keeps for that device: object 0x6060 set to 8 from
        // PreOp to SafeOp.
        const string Template =
            "<Template><DeviceList><Device><VendorName>Test Vendor</VendorName><ProductCode>4660</ProductCode><RevisionNo>2</RevisionNo></Device></DeviceList><InitUserList><InitCmd CompleteAccess='0'><Transition>PS</Transition><Comment>set mode</Comment>" +
            "<Timeout>100</Timeout><Ccs>1</Ccs><Index>24672</Index><SubIndex>0</SubIndex><Data>08</Data></InitCmd></InitUserList></Template>";

        [Fact]
        public void ASlaveFromItsDescriptionGetsAStartUpCommandAndTheSavedConfigurationHoldsBoth()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "ecat-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string library = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.EtherCATSlaveUserLibrary;
            IToolsetModel previous = null;
            try
            {
                bool read;
                var tool = ConfigurationToolReading(folder, Description, out read);
                Assert.True(read);
                var slave = tool.ConfigMain.SlaveConfigList.Single();
                Assert.Equal("Test IO 8", slave.SlaveMain.Device.Name);

                // The start-up commands page: the user's template for the selected slave's device
                // applied through the template dialog.
                string templates = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio", "Application Studio", "EtherCATTemplates", "InitCommandTemplates");
                Directory.CreateDirectory(templates);
                File.WriteAllText(Path.Combine(templates, "Mode.tmic"), Template);
                tool.SelectedSlaveConfig = slave;
                // The tool's view model, as its view makes it while the configuration toolset is
                // shown (as starting an edit shows it, after the WPF main window is brought up).
                var activity = ActivityModelRepository.Instance[typeof(SystemConfigActivityModel)];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
                ActionsRepository.Instance.GetIAction(typeof(SystemConfigurationActivitySelectionAction)).Execute();
                IToolsetModel toolset = MainModel.Instance.CurrentActivity.GetToolsets().Single(t => t.Name == "EtherCATConfig");
                previous = activity.CurrentToolset;
                ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction))).Execute(toolset);
                var view = new EtherCATConfigViewModel { ToolModel = tool };
                // The tab's manage-templates button, as its handler runs it (the tab sets its
                // buttons' states on the WPF dispatcher, which Mono lacks), opens the dialog's view
                // model; the dialog lists the templates of the slave's device once set up, and its
                // apply button runs on the chosen one.
                new ManageTemplateUserInitCommand().Execute(tool);
                var manage = view.ManageUserInitVM;
                Assert.True(manage.IsOpen);
                Assert.True(manage.Init());
                Assert.Equal(new[] { "Mode" }, manage.Model.NameList);
                manage.Model.SelectedItems = "Mode";
                manage.ApplyManageTemplateUserInitCommand.Execute(manage.Model);

                CommandRepository.Instance.GetCommand(typeof(SaveEtherCATConfigFileCommand)).Execute(tool);
                var saved = XDocument.Load(Path.Combine(tool.PathFolderGMASResource, "Config.xml")).Root.Element("Config").Elements("Slave").Single();
                Assert.Equal("i01", (string)saved.Element("Info").Element("Name"));
                Assert.Equal("Test IO 8", (string)saved.Element("Info").Element("ProductName"));
                var command = saved.Element("Mailbox").Element("CoE").Element("InitCmds").Elements("InitCmd").Single();
                Assert.Equal("PS", (string)command.Element("Transition"));
                Assert.Equal("24672", (string)command.Element("Index"));
                Assert.Equal("08", (string)command.Element("Data"));

                // The dialog's delete button on the chosen template, then again once its file is
                // gone: each click returns.
                Assert.True(Task.Run(() => manage.DeleteManageTemplateUserInitCommand.Execute(manage.Model)).Wait(5000));
                Assert.False(File.Exists(Path.Combine(templates, "Mode.tmic")));
                Assert.Empty(manage.Model.NameList);
                Assert.True(Task.Run(() => manage.DeleteManageTemplateUserInitCommand.Execute(manage.Model)).Wait(5000));
            }
            finally
            {
                // The activity goes back to its toolset, so that no later test meets the
                // configuration's ribbon state.
                if (previous != null)
                    ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction))).Execute(previous);
                EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.EtherCATSlaveUserLibrary = library;
                MainModel.Instance.Workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ADescriptionFileThatIsNoXmlStopsTheConfigurationBeingRead()
        {
            WithConfigurationRead("<EtherCATInfo><Vendor>", (tool, read) =>
            {
                Assert.False(read);
                Assert.Null(tool.ConfigMain.SlaveConfigList.Single().SlaveMain.Device);

                // Saving the slave without its description keeps the configuration file: a failed
                // save shows its error window (WPF, which Mono lacks), and the file must stay.
                string file = Path.Combine(tool.PathFolderGMASResource, "Config.xml");
                Record.Exception(() => tool.ConfigMain.ToXML(tool.ConfigMain.SlaveConfigList, tool.GMASTarget, file));
                var slave = XDocument.Load(file).Root.Element("Config").Elements("Slave").Single();
                Assert.Equal("i01", (string)slave.Element("Info").Element("Name"));
            });
        }

        [Fact]
        public void TheMailboxPageOfASlaveWithoutEoEMacKeepsTheEoEDataLayout()
        {
            WithConfigurationRead(Description, (tool, read) =>
            {
                Assert.True(read);
                tool.SelectedSlaveConfig = tool.ConfigMain.SlaveConfigList.Single();
                // The mailbox page shown for the slave, which has no stored EoE data and no EoE MAC.
                var page = new MailboxPageViewModel { EtherCATToolModel = tool };
                page.Visible = true;

                // The header, then twelve MAC hex digits, then the IP address 0.0.0.0.
                string data = page.GetData();
                Assert.Equal("3F000000", data.Substring(0, 8));
                Assert.Equal("000000000000", data.Substring(8, 12));
                Assert.Equal("00000000", data.Substring(20, 8));
            });
        }

        [Fact]
        public void TheMailboxPageShowsTheStoredEoEDnsNameAndKeepsItsBytes()
        {
            // The slave's stored EoE settings: its MAC, IP 192.168.1.13, mask, gateway, no DNS
            // server, then the DNS name "plc10" as bytes, padded with zero bytes.
            string data = "3F00000010189EFF00130D01A8C000FFFFFF0101A8C000000000706C633130".PadRight(116, '0');
            string config = Config.Replace("<Protocol>CoE</Protocol>", "<Protocol>CoE</Protocol><Protocol>EoE</Protocol><EoE><InitCmds><InitCmd><Data>" + data + "</Data></InitCmd></InitCmds></EoE>");
            WithConfigurationRead(Description, (tool, read) =>
            {
                tool.SelectedSlaveConfig = tool.ConfigMain.SlaveConfigList.Single();
                var page = new MailboxPageViewModel { EtherCATToolModel = tool };
                page.Visible = true;

                Assert.Equal("192.168.1.13", page.IpAddress);
                Assert.Equal("plc10", page.DnsName);
                Assert.Equal(data, page.GetData());
            }, config);
        }

        [Fact]
        public void TheWriteMasterTimeCheckboxOfTheClocksPageIsKeptInTheConfiguration()
        {
            WithConfigurationRead(Description, (tool, read) =>
            {
                // The master's clocks page: distributed clocks switched on, with the first DC slave
                // as reference, and the master's time written to it.
                var page = new DistributedClocksPageViewModel { EtherCATToolModel = tool };
                page.CheckBoxEnable = true;
                page.CheckBoxWriteMaster = true;
                Assert.Equal(1, tool.ConfigMain.Master.MasterDC.MasterTimeAsRef);

                // The page shown again keeps it.
                page.Visible = true;
                Assert.True(page.CheckBoxWriteMaster);
                Assert.Equal(1, tool.ConfigMain.Master.MasterDC.MasterTimeAsRef);
            });
        }

        /// <summary>
        /// Runs a check on the configuration tool reading the controller's configuration with the
        /// given description file, then puts the user's slave library back and clears the
        /// workspace.
        /// </summary>
        static void WithConfigurationRead(string description, Action<EtherCATConfigToolModel, bool> check, string config = Config)
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "ecat-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string library = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.EtherCATSlaveUserLibrary;
            try
            {
                bool read;
                var tool = ConfigurationToolReading(folder, description, out read, config);
                check(tool, read);
            }
            finally
            {
                EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.EtherCATSlaveUserLibrary = library;
                MainModel.Instance.Workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A controller of a new workspace with the configuration in its resources folder, the
        /// description file in the user's slave library (a folder of the test's), and the tool on
        /// the controller, as its view model sets it up, reading the configuration.
        /// </summary>
        static EtherCATConfigToolModel ConfigurationToolReading(string folder, string description, out bool read, string config = Config)
        {
            var workspace = MainModel.Instance.Workspace;
            workspace.RemoveAllTargets();
            workspace.Path = Path.Combine(folder, "New.GallerexWS");
            ActionsRepository.Instance.GetIAction(typeof(CreateGmasEtherCATTargetAction)).Execute();
            var controller = (MaestroTargetModel)workspace.Targets.Single();
            string resources = Path.Combine(folder, "Targets", controller.Name, "Resources");
            Directory.CreateDirectory(resources);
            File.WriteAllText(Path.Combine(resources, "Config.xml"), config);

            string library = Path.Combine(folder, "EtherCAT Slave User Library");
            Directory.CreateDirectory(library);
            File.WriteAllText(Path.Combine(library, "TestIO.xml"), description);
            EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.EtherCATSlaveUserLibrary = library;
            // The slave library the installation puts beside the program (empty here).
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EtherCATSlaveLib"));

            var tool = (EtherCATConfigToolModel)ToolModelFactory.Instance.GetToolModel("EtherCATConfigToolModel");
            tool.GMASTarget = controller;
            tool.PathFolderGMASResource = resources;
            var command = (ReadEtherCATConfigFileCommand)CommandRepository.Instance.GetCommand(typeof(ReadEtherCATConfigFileCommand));
            command.EtherCATToolModel = tool;
            read = command.NewConfigXml(controller);
            return tool;
        }
    }
}
