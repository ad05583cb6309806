/*
 * Chooses the header-column template for a property-grid row. It finds the nearest DataGridCell
 * above the presenter in the visual tree and inspects the TreeNode in its DataContext. A
 * PropertyInfo tag gets the property header and a CollectionViewGroup gets category text. A child
 * of an array-kind IPropItem or of a System.Array gets the array index header. Everything else
 * gets DisplayNameTemplate, including no cell, a null DataContext or a non-TreeNode.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
	/// <summary>
	/// The HeaderColumn Template Selector.
	/// </summary>
	class HeaderColumnTemplateSelector : DataTemplateSelector
	{
		#region Properties
		/// <summary>
		/// Gets\sets the Category text Template.
		/// </summary>
		public DataTemplate CategoryTextTemplate { get; set; }

		/// <summary>
		/// Gets\sets the Property header Template.
		/// </summary>
		public DataTemplate PropertyheaderTemplate { get; set; }

		/// <summary>
		/// Gets\sets the Name header Template.
		/// </summary>
		public DataTemplate DisplayNameTemplate { get; set; }

		/// <summary>
		/// Gets\sets the Array index header Template.
		/// </summary>
		public DataTemplate ArrayIndexTemplate { get; set; }
		
		#endregion

		 public override DataTemplate SelectTemplate(object item, DependencyObject container)
		 {
			 ContentPresenter presenter = container as ContentPresenter;
			 if (presenter != null)
			 {
				 // The cell is searched for up the visual tree, so the presenter need not be the
				 // cell's direct child.
				 DataGridCell cell = VisualHelper.FindVisualParent<DataGridCell>(presenter);
				 if (cell != null)
				 {
					 object content = cell.DataContext;
					 if (content != null)
					 {
						 if (content is TreeNode && (content as TreeNode).Tag is PropertyInfo)
						 {
							 return PropertyheaderTemplate;
						 }

						 if (content is TreeNode && (content as TreeNode).Tag is System.Windows.Data.CollectionViewGroup)
						 {
							 return CategoryTextTemplate;
						 }

						 //Support sub tree node
						 if (content is TreeNode && (content as TreeNode).Parent != null
							 && (content as TreeNode).Parent.Tag is IPropItem)
						 {
							 // These six array kinds match. There is no element-type test, so
							 // nested-array rows under an Array item also get the index header. A
							 // child of any other IPropItem type goes on to the System.Array
							 // check.
							 if ((((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.Array)
								|| (((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.ListArray)
								|| (((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.EnumArray)
								 || (((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.BoolArray)
								 || (((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.ObjectListArray)
								 || (((content as TreeNode).Parent.Tag as IPropItem).Type == EPropertyType.ObjectListArrayCheckBox))
							 {
								 return ArrayIndexTemplate;
							 }
						 }

						 if (content is TreeNode && (content as TreeNode).Parent != null
							 && (content as TreeNode).Parent.Tag is System.Array)
						 {
							 // Children of a nested-array row have that array as their parent Tag,
							 // so matrix cells are labelled by index too.
							 return ArrayIndexTemplate;
						 }
					 }
				 }
			 }
			 // Also covers every unmatched TreeNode.
			 return DisplayNameTemplate;
		 }
	}
}
