using System.Collections.Generic;
using System.Linq;
using SyreLio.GmasIEC61131Programming.View.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using Xunit;

namespace SyreLio.Tests.IEC61131
{
    public class ContextMenuTests
    {
        /// <summary>
        /// A project node of the IEC projects tree shows the menu its context menu command reads from
        /// the shipped Configuration/GmasIECProgrammingContextMenuProject.xml; each item runs a command
        /// the definitions hold.
        /// </summary>
        [Fact]
        public void ProjectNodesMenuLoadsFromItsFileWithDefinedCommands()
        {
            Definitions.Load();
            var node = new ProjectTreeNodeModel();

            var menu = ((ContextMenuShowCommand)node.ContextMenuCommand).ContextMenuModel;

            Assert.NotNull(menu);
            Assert.Equal("GmasIECProgrammingContextMenuProject", menu.Name);
            Assert.NotEmpty(menu.Items);
            foreach (var item in Commands(menu.Items))
                Assert.True(item.Command != null, string.Format("'{0}' names '{1}', which is not defined", item.Name, item.CommandName));
            Assert.NotNull(menu.FindItemByCommandName("AddNewProgramIECCommand"));
            Assert.NotNull(menu.FindItemByCommandName("CompileProjectIECCommand"));
        }

        private static IEnumerable<MenuItemModel> Commands(IEnumerable<MenuItemModel> items)
        {
            return items.SelectMany(item => item.IsSubmenu ? Commands(item.Items) : new[] { item });
        }
    }
}
