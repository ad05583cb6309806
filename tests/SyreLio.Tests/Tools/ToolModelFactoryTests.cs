using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.Tools
{
    public class ToolModelFactoryTests
    {
        [Fact]
        public void CreatesANumberedToolModelFromItsDefinition()
        {
            Definitions.Load();

            IToolModel first = ToolModelFactory.Instance.GetToolModel("ItemPropertiesToolModel");
            IToolModel second = ToolModelFactory.Instance.GetToolModel("ItemPropertiesToolModel");
            Assert.Equal("ItemPropertiesToolModel", first.ID);
            Assert.StartsWith("ItemPropertiesToolModel#", first.Name);
            Assert.NotEqual(first.Name, second.Name);
            Assert.Equal("ItemPropertiesToolModel", ToolModelFactory.ConvertToolNameToToolID(second.Name));
            Assert.Null(ToolModelFactory.Instance.GetToolModel("NoSuchTool"));
        }
    }
}
