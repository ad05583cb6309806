/*
 * Feeds a tree grid from a hierarchy of HierarchyProcessImage nodes: a null parent stands for the
 * root and yields Children, and every node starts expanded.
 */
using System.Collections;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.EtherCATDiagnostics.Model
{
    public class TreeModelProcessImage : ITreeGridModel
    {
        public IList Children
        {
            get;
            set;
        }
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
            {
                return Children;
            }
            else
            {
                // Any parent that is not a HierarchyProcessImage throws InvalidCastException here.
                return ((HierarchyProcessImage)parent).Children;
            }

        }
        public bool HasChildren(object parent)
        {
            if (parent == null)
            {
                return true;
            }
            else
            {
                // A node whose Children list is non-null but empty still reports that it has
                // children.
                return ((HierarchyProcessImage)parent).Children != null;
            }
        }

        public bool InitialExpanded(object parent)
        {
            return true;
        }
    }
}
