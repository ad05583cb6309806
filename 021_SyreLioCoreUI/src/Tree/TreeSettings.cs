using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Holds the sort keys and the observable node list that a tree view binds to; both are set
    /// once here and never replaced afterwards.
    /// </summary>
    public class TreeSettings
    {

        public TreeSettings (BetterObservableCollectionUI<TreeNodeModel> treeList, List<String> sortList)
        {
            SortList = sortList;
            TreeList = treeList;
        
        }

        # region Properties

        /// <summary>
        /// Get for the view to subscribe for changes
        /// </summary>
        public List<String> SortList { get; private set; }
        /// <summary>
        /// GetFor the view to subscribe to changes
        /// </summary>
        public BetterObservableCollectionUI<TreeNodeModel> TreeList { get; private set; }
        #endregion

    }
}
