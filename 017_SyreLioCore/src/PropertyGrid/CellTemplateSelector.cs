/*
 * Picks the DataTemplate for a property-grid value cell by reading the TreeNode behind the hosting
 * DataGridCell. The templates are plain settable properties, filled in from outside. The path is
 * container, then its ContentPresenter, then that presenter's Parent as a DataGridCell, then the
 * cell's DataContext as a TreeNode. The choice then rests on node.Tag: an IPropItem's
 * EPropertyType, a CollectionViewGroup category, a child of an array-kind IPropItem, a child of a
 * System.Array, or a PropertyInfo. Every unmatched case returns a new, empty DataTemplate rather
 * than null.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Core.PropertyGrid
{
	/// <summary>
	/// The Cell Template Selector
	/// </summary>
	public class CellTemplateSelector : DataTemplateSelector
	{
		#region Properties

        public DataTemplate TextTemplate { get; set; }

        public DataTemplate IPAddressTemplate { get; set; }

        public DataTemplate BoolTempalte { get; set; }

        public DataTemplate EnumTemplate { get; set; }

        public DataTemplate ListTemplate { get; set; }

		public DataTemplate ArrayTemplate { get; set; }

		public DataTemplate ValueTemplate { get; set; }

        public DataTemplate CategoryTextTemplate { get; set; }

        public DataTemplate ArrayValueTemplate { get; set; }

		public DataTemplate MatrixValueTemplate { get; set; }

        public DataTemplate EnumArrayValueTemplate { get; set; }

        public DataTemplate ListArrayValueTemplate { get; set; }

        public DataTemplate CategoryTemplate { get; set; }

        public DataTemplate RangeTemplate { get; set; }

        public DataTemplate NumberTemplate { get; set; }

        public DataTemplate HexNumberTemplate { get; set; }

        public DataTemplate UUNumberTemplate { get; set; }

        public DataTemplate UUNumberDynamicTemplate { get; set; }

        public DataTemplate ObjectListArrayValueTemplate { get; set; }

        public DataTemplate ObjectListArrayValueWithCheckBoxTemplate { get; set; }

		public DataTemplate EditableComboBoxTemplate { get; set; }

        public DataTemplate GenericTemplate { get; set; }

        public DataTemplate BoolArrayTemplate { get; set; }

        public DataTemplate BoolArrayCategoryTemplate { get; set; }

		public DataTemplate NumberDynamicTemplate { get; set; }

        #endregion

		#region public methods

		/// <summary>
		/// Selects the template depending on the item type.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="container">The container.</param>
		/// <returns>The template.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The presenter's direct Parent must be the DataGridCell. A presenter nested deeper,
			// or any other container, falls through to the empty template at the end.
			ContentPresenter presenter = container as ContentPresenter;
			if (presenter != null)
			{
				DataGridCell cell = presenter.Parent as DataGridCell;
				if (cell != null)
				{
					// A cell whose DataContext is not a TreeNode falls through to the empty
					// template.
					TreeNode node = cell.DataContext as TreeNode;
					if (node != null)
					{
						// Checking for property
						if (node.Tag is IPropItem)
						{
							// The node's own IPropItem is checked before the category and child
							// rules, so a property row never reaches them.
							EPropertyType propItem = (node.Tag as IPropItem).Type;
							switch (propItem)
							{
							case EPropertyType.String:
								return TextTemplate;
                            case EPropertyType.IPAddress:
                                return IPAddressTemplate;
                            case EPropertyType.Number:
                                // Number splits on the concrete item type. A MotionPropItem gets
                                // NumberDynamicTemplate and any other IPropItem gets
                                // NumberTemplate. UUNumber below follows the same rule.
                                if (node.Tag is MotionPropItem)
                                {
                                    return NumberDynamicTemplate;
                                }
                                else
                                {
                                    return NumberTemplate;
                                }
                            case EPropertyType.HexNumber:
								return HexNumberTemplate;
                            case EPropertyType.UUNumber:
                                if (node.Tag is MotionPropItem)
                                {
                                    return UUNumberDynamicTemplate;
                                }
                                else
                                {
                                    return UUNumberTemplate;
                                }
                            case EPropertyType.Boolean:
								return BoolTempalte;
							case EPropertyType.Enum:
								return EnumTemplate;
							case EPropertyType.List:
								return ListTemplate;
							case EPropertyType.Range:
								return RangeTemplate;
                            case EPropertyType.EditableCombo:
                                return EditableComboBoxTemplate;
                            case EPropertyType.Generic:
                                return GenericTemplate;
                            // A BoolArray item's own row gets the category-style template. Its
                            // element rows are matched further down through the parent's type and
                            // get BoolArrayTemplate.
                            case EPropertyType.BoolArray:
                                return BoolArrayCategoryTemplate;
                            // A type with no case here, such as EnumArray, ListArray or Array on
                            // the item's own row, gets an empty template in its value cell.
                            default:
								return new DataTemplate();
							}
						}
						// Checking for category
						else if (node.Tag is System.Windows.Data.CollectionViewGroup)
						{
							return CategoryTemplate;
						}
						else if (node.Parent != null && node.Parent.Tag is IPropItem)
						{
							//Checking for EnumArray property
							switch ((node.Parent.Tag as IPropItem).Type)
							{
							// Only nodes whose Tag is neither an IPropItem nor a
							// CollectionViewGroup get here, so these are element rows that take
							// their template from their parent property's type.
							case EPropertyType.EnumArray:
								return EnumArrayValueTemplate;
                            case EPropertyType.ListArray:
                                return ListArrayValueTemplate;
                            case EPropertyType.ObjectListArray:
								return ObjectListArrayValueTemplate;
                        case EPropertyType.ObjectListArrayCheckBox:
								return ObjectListArrayValueWithCheckBoxTemplate;
							case EPropertyType.BoolArray:
								return BoolArrayTemplate;
							// A scalar element gets ArrayValueTemplate. An element whose Tag is
							// itself an array (base type System.Array) breaks out instead. Its
							// parent Tag is an IPropItem, not an array, so it misses the matrix
							// check below and ends with the empty template.
							case EPropertyType.Array:
								//Check is array not matrix
								if (node.Tag.GetType().BaseType != typeof(System.Array))
								{
									return ArrayValueTemplate;
								}
								break;
							}
						}
						// Children of a nested-array row have that array as their parent Tag, so
						// each matrix cell gets MatrixValueTemplate. Element rows of IPropItem
						// types not handled above also fall through to here.
						if (node.Parent != null && node.Parent.Tag is System.Array)
						{
							return MatrixValueTemplate;
						}	
						// Checking for property info
						if (node.Tag is System.Reflection.PropertyInfo)
						{
							// PropertyInfo-tagged nodes are tested last, after all the
							// parent-based rules.
							return ValueTemplate;
						}
					}
				}
			}

			// A null or wrong container, a missing cell, a non-TreeNode DataContext, or any
			// unmatched tag ends here.
			return new DataTemplate();
		}

		#endregion
	}
}
