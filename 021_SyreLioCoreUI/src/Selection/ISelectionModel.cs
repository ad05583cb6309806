using System;
using System.Collections.Generic;

namespace SyreLio.Core.UI.Selection
{    
    /// <summary>
    /// A selection model for single and multiple selection.
    /// </summary>    
    public interface ISelectionModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether is multi select.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if is multi select; otherwise, <c>false</c>.
        /// </value>
        bool IsMultiSelect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is multi and single select.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if is multi and single select; otherwise, <c>false</c>.
        /// </value>
        bool IsMultiAndSingleSelect { get; set; }

        
        /// <summary>
        /// Gets or sets selection mode
        /// </summary>
        /// <value>
        /// 	Seleciton mode
        /// </value>
        SelectionMode SelectionMode { get; set; }


        /// <summary>
        /// selected item (may be part of SelectedNodes).
        /// </summary>
        ISelectable SelectedItem { get; }

        /// <summary>
        /// Gets the selected items (may include the SelectedItem).
        /// </summary>
        /// <value>The selected items.</value>
        System.Collections.IEnumerable SelectedItems { get; }

        /// <summary>
        /// Selects the item.
        /// </summary>
        /// <param name="item">The item.</param>        
        /// <param name="inMultiSelect">if set to <c>true</c> is multi select.</param>
        /// <returns></returns>
        bool SelectItem(ISelectable item,  bool inMultiSelect);

        /// <summary>
        /// Selects the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="notify">if set to <c>true</c> notifies.</param>
        /// <param name="inMultiSelect">if set to <c>true</c> is multi select.</param>
        /// <returns></returns>
        bool SelectItem(ISelectable item, bool notify, bool inMultiSelect);

        /// <summary>
        /// Unselects the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="inMultiSelect">if set to <c>true</c> is multi select.</param>
        /// <returns></returns>
        bool UnselectItem(ISelectable item, bool inMultiSelect);

        /// <summary>
        /// Unselects the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="notify">if set to <c>true</c> notifies.</param>
        /// <param name="inMultiSelect">if set to <c>true</c> is multi select.</param>
        /// <returns></returns>
        bool UnselectItem(ISelectable item, bool notify, bool inMultiSelect);

        /// <summary>
        /// Clears this selection model.
        /// </summary>
        bool Clear();

        /// <summary>
        /// Clears this selection model.
        /// </summary>
        /// <param name="notify">if set to <c>true</c> notifies.</param>
        bool Clear(bool notify);

        /// <summary>
        /// Selects the items.
        /// </summary>
        /// <param name="items">The items.</param>
        void SelectItems(IList<ISelectable> items);

        /// <summary>
        /// Selects the items.
        /// </summary>
        /// <param name="items">The items to select.</param>
        /// <param name="notify">if set to <c>true</c>, notify.</param>
        void SelectItems(IList<ISelectable> items, bool notify);

        /// <summary>
        /// Determines whether the item is selected
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if the specified item is selected; otherwise, <c>false</c>.
        /// </returns>
        bool IsItemSelected(ISelectable item);

        /// <summary>
        /// Gets the selected items count.
        /// </summary>
        /// <value>The selected items count.</value>
        int SelectedItemsCount { get; }

        /// <summary>
        /// Asks the model whether a pending tree selection may be previewed before it is applied.
        /// </summary>
        bool CanPreviewSelectedItem(Tree.TreeNodeModelSelectedChangingEventArgs args);

        /// <summary>
        /// Is raised when the selection changing.
        /// </summary>        
        event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        /// <summary>
        /// Is raised when the selection changed.
        /// </summary>        
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;        
    }    
}
