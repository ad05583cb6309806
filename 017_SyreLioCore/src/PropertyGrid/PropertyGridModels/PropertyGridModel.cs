/*
 * Supplies the tree structure a tree grid walks to display a list of property items. GetChildren
 * and HasChildren answer by node type. The root yields category groups from a grouped, filtered
 * collection view, and a group yields its items. Array, object and collection items yield their
 * elements or the reflected properties of their value. InitialExpanded decides which nodes start
 * open, and FilterGroups hides items whose IsPropertyVisible is false. PropertiesList and
 * AllowArrayLengthToVisible are dependency properties, so they can be bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class PropertyGridModel : FrameworkElement, ITreeGridModel
    {
        public static readonly DependencyProperty PropertiesListProperty = DependencyProperty.Register("PropertiesList", typeof(ObservableCollection<IPropItem>), typeof(PropertyGridModel));
        public static readonly DependencyProperty AllowArrayLengthToVisibleProperty = DependencyProperty.Register("AllowArrayLengthToVisible", typeof(bool),
            typeof(PropertyGridModel), new UIPropertyMetadata(false));

        public ObservableCollection<IPropItem> PropertiesList
        {
            get { return (ObservableCollection<IPropItem>)GetValue(PropertiesListProperty); }
            set { SetValue(PropertiesListProperty, value); }
        }

        public bool AllowArrayLengthToVisible
        {
            get { return (bool)GetValue(AllowArrayLengthToVisibleProperty); }
            set { SetValue(AllowArrayLengthToVisibleProperty, value); }
        }

        public PropertyGridModel(ObservableCollection<IPropItem> propertiesList, bool allowArrayLengthToVisible)
        {
            PropertiesList = propertiesList;
            AllowArrayLengthToVisible = allowArrayLengthToVisible;
        }

        /// <summary>
        /// Built on the first request for the root's children and reused after that. It wraps
        /// whichever PropertiesList collection is set at that moment.
        /// </summary>
        private BetterListCollectionView1UI coll;

        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
            {
                // Replacing PropertiesList later does not rebuild this view.
                if (coll == null)
                {
                    coll = new BetterListCollectionView1UI(this.PropertiesList);

                    // Groups items by their Category. The filter runs FilterGroups on every item,
                    // so hidden properties drop out of their groups.
                    coll.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                    coll.Filter = FilterGroups;
                }
              
                return coll.Groups;
            }
            else if (parent is CollectionViewGroup)
            {
                return (parent as CollectionViewGroup).Items;
            }
            else if (parent is PropItem<object>)
            {
                var item = parent as PropItem<object>;
                // The children are the PropertyInfo entries of the value's runtime type, not the
                // property values.
                return item.Value.GetType().GetProperties();
            }
            else if (parent is PropItem<Array>)
            {
                var item = parent as IArrayPropItem;
                var arrayLengthToVisible = item.ArrayLengthToVisible;

                // The array is cut short only when all three conditions hold. For example, with a
                // ten-element array and ArrayLengthToVisible 4, only the first four elements come
                // back, as a new object array. The count must not exceed the array's length, or
                // Array.Copy throws.
                if (item.AllowChangeArrayLength && arrayLengthToVisible.HasValue && AllowArrayLengthToVisible)
                {
                    var arr = new object[arrayLengthToVisible.Value];
                    Array.Copy((parent as PropItem<Array>).Value, arr, arrayLengthToVisible.Value);
                    return arr;
                }
                else
                {
                    return (parent as PropItem<Array>).Value;
                }
            }
            else if (parent is ModelBindingPropItem<ObservableCollection<double>>)
            {
                return (parent as ModelBindingPropItem<ObservableCollection<double>>).Value;
            }
            else if (parent is Array)
            {
                return (parent as Array);
            }

            // Any other node, such as a PropertyInfo or a single element, has no children.
            return null;
        }

        /// <summary>
        /// Covers the same node types as GetChildren and answers true for them even when their
        /// collection is empty.
        /// </summary>
        public bool HasChildren(object parent)
        {
            if (parent == null)
                return true;

            if (parent is CollectionViewGroup)
                return true;

            if (parent is PropItem<object>)
                return true;

            if (parent is PropItem<Array>)
                return true;

            if (parent is Array)
                return true;

            if (parent is ModelBindingPropItem<ObservableCollection<double>>)
                return true;

            return false;
        }


        public bool InitialExpanded(object parent)
        {
            if (parent is IPropItem)
                return (parent as IPropItem).IsExpanded;

            if (parent is CollectionViewGroup)
            {
                // A group opens when any item in its category has IsParentExpanded set, including
                // items the filter hides, since this scans PropertiesList rather than the view. A
                // group with a null name matches items that have no category.
                var childs = this.PropertiesList.Where(x => (x.Category == null && (parent as CollectionViewGroup).Name == null) || ((parent as CollectionViewGroup).Name != null && x.Category == (parent as CollectionViewGroup).Name.ToString()));
                foreach (var child in childs)
                {
                    if (child.IsParentExpanded)
                        return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns null until GetChildren has been called for the root.
        /// </summary>
        public BetterListCollectionView1UI GetCollection()
        {
            return coll;
        }

        public bool FilterGroups(object de)
        {
            var result = true;
            var item = de as IPropItem;
            // Objects that are not property items pass the filter.
            if (item != null)
            {
                result = item.IsPropertyVisible;
            }
            return result;
        }
    }
}
