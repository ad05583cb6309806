using System.IO;
using Spring.Context.Support;
using SyreLio.Core.Base;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.Tools
{
    public class ToolModelFactoryTests
    {
        [Fact]
        public void CreatesANumberedToolModelFromItsDefinition()
        {
            WpfTypesUnderMono.Register();
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<objects xmlns='http://www.springframework.net'>" +
                "<object id='ItemPropertiesToolModel' type='SyreLio.Tools.Model.ItemPropertiesToolModel, SyreLio.Tools.Model' singleton='false'>" +
                "<property name='ID' value='ItemPropertiesToolModel'/></object></objects>");
            try
            {
                ClassFactory.Instance.Factory = new XmlApplicationContext(path);
                ToolModelFactory.Initialize(ClassFactory.Instance.Factory);

                IToolModel first = ToolModelFactory.Instance.GetToolModel("ItemPropertiesToolModel");
                IToolModel second = ToolModelFactory.Instance.GetToolModel("ItemPropertiesToolModel");
                Assert.Equal("ItemPropertiesToolModel", first.ID);
                Assert.StartsWith("ItemPropertiesToolModel#", first.Name);
                Assert.NotEqual(first.Name, second.Name);
                Assert.Equal("ItemPropertiesToolModel", ToolModelFactory.ConvertToolNameToToolID(second.Name));
                Assert.Null(ToolModelFactory.Instance.GetToolModel("NoSuchTool"));
            }
            finally { File.Delete(path); }
        }
    }
}
