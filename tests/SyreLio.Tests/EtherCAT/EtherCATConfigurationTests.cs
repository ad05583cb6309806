using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.Tests.Tools;
using Xunit;

namespace SyreLio.Tests.EtherCAT
{
    public class EtherCATConfigurationTests
    {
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
