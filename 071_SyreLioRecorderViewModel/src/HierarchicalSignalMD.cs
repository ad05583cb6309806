using System.Collections;
using System.ComponentModel;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// A group node of the signal trees in the signals and trigger dialogs. Children holds either
    /// signals (or trigger setups) or further groups; ChildrenCollectionView is the filtered view
    /// of Children that the tree shows.
    /// </summary>
    public class HierarchicalSignalMD
    {
        public string Name { get; set; }

        public IList Children { get; set; }

        public ICollectionView ChildrenCollectionView { get; set; }
    }
}
