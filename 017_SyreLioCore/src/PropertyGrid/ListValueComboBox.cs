/*
 * A ComboBox edits one element of a list-array property. Setting Index two-way binds SelectedValue
 * and Text to the element's Value and DisplayName under Tag.Value on the DataContext. After the
 * control has loaded, a change of SelectedItem away from a non-null item reports the old item to
 * the node's IArrayPropItem. Nothing is reported while UndoRedoMode is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.Core.PropertyGrid
{
    /// <summary>
    /// A dependency-property that represents a combobox the chooses an
	/// array's item.
    /// </summary>
    public class ListValueComboBox : ComboBox
    {
        #region Dependency Properties

        /// <summary>
        /// With a default of -1, nothing is bound until Index is set to another value.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index",
            typeof(int),
            typeof(ListValueComboBox),
            new UIPropertyMetadata(-1, IndexChanged));

		/// <summary>
		/// Register the SelectedItem change event.
		/// </summary>
		static ListValueComboBox()
		{
			// Adding a change callback to SelectedItem for this type only lets SelectedChanged
			// report edits made through the list.
			SelectedItemProperty.OverrideMetadata(
			typeof(ListValueComboBox),
			new FrameworkPropertyMetadata(null, SelectedChanged));
		}

        /// <summary>
        /// Gets\sets the index.
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets Index value and updates binding.
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">Event args</param>
        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListValueComboBox current = d as ListValueComboBox;
            // For Index 1 the paths are "Tag.Value[1].Value" and "Tag.Value[1].DisplayName".
            Binding binding = new Binding("Tag.Value[" + e.NewValue + "].Value");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			binding.Mode = BindingMode.TwoWay;
            current.SetBinding(SelectedValueProperty, binding);
            // Binding Text to the element's DisplayName keeps the edit box's text matched to the
            // chosen element and writes typed text back to it.
            Binding bindingDisplay = new Binding("Tag.Value[" + e.NewValue + "].DisplayName");
            bindingDisplay.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindingDisplay.Mode = BindingMode.TwoWay;
            current.SetBinding(ComboBox.TextProperty, bindingDisplay);
        }


		/// <summary>
		/// Register SelectedChanged.
		/// Support edit box changes.
		/// </summary>
		/// <param name="d">DependencyObject</param>
		/// <param name="e">Event args</param>
		private static void SelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListValueComboBox listValueComboBox = d as ListValueComboBox;

			// IsLoaded skips selections made while the control is still being built. A null old
			// value skips the first selection.
			if (listValueComboBox.IsLoaded && e.OldValue != null)
			{
				// The DataContext must be a TreeNode whose Tag is an IArrayPropItem. Otherwise the
				// casts throw, or the UndoRedoMode read fails on null.
				IPropItem propItem = ((TreeNode)listValueComboBox.DataContext).Tag as IPropItem;
                if (!propItem.UndoRedoMode)
                {
                    ((IArrayPropItem)propItem).OnArrayValueChanged(listValueComboBox.Index, e.OldValue);
                }
			}
		}


        #endregion
    }
}
