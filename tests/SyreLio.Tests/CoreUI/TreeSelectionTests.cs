using SyreLio.Core.UI.Tree;
using Xunit;

namespace SyreLio.Tests.CoreUI
{
    public class TreeSelectionTests
    {
        class OnlyDrives : ITreeNodeSelectionFilter
        {
            public bool AcceptSelection(TreeNodeType nodeType, string targetName = null, TreeNodeModel node = null) => nodeType == TreeNodeType.DirectAccessDrive;
        }

        [Fact]
        public void FilterAndObserversDecideWhatIsSelected()
        {
            var drive = new TreeNodeModel { NodeType = TreeNodeType.DirectAccessDrive };
            var controller = new TreeNodeModel { NodeType = TreeNodeType.GMAS };
            var selection = new TreeSelectionModel { SelectionFilter = new OnlyDrives() };

            selection.SelectItem(controller, false);
            Assert.Null(selection.SelectedItem);
            selection.SelectItem(drive, false);
            Assert.Same(drive, selection.SelectedItem);

            selection.TreeNodeSelectionChanging += (s, e) => e.Cancel = true;
            selection.UnselectItem(drive);
            Assert.Same(drive, selection.SelectedItem);
        }

        [Fact]
        public void PreviewTellsObserversTheNodeIsBeingSelected()
        {
            var drive = new TreeNodeModel { NodeType = TreeNodeType.DirectAccessDrive };
            var selection = new TreeSelectionModel();
            bool? seen = null;
            selection.TreeNodeSelectionChanging += (s, e) => seen = e.Selected;

            selection.CanPreviewSelectedItem(new TreeNodeModelSelectedChangingEventArgs { NewSelectedNode = drive });
            Assert.True(seen);
            Assert.True(drive.Selected);
        }
    }
}
