/*
 * Specializes the array item for ListItemModel elements and relays changes made to single
 * elements. Each time Value is assigned, the items in ValuesList get this class's handler. When
 * one of those items reports a change, the handler finds every position that item holds in Value.
 * It then raises ArrayListPropItemChangedHandler with that index, the item, the whole array and
 * the boolean flag.
 */
using SyreLio.Core.PropertyGrid.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels {
    public class ArrayListPropItem : ArrayPropItem<ListItemModel> {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ObservableCollection<ListItemModel> ValuesList {
            get { return base.ValuesList; }
            set { base.ValuesList = value; }
        }

        public override Array Value {
            get { return base.Value; }
            set {
                base.Value = value;
                AddEvent();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps each item subscribed at most once, so
        /// calling this after every Value assignment does not make one change fire several times.
        /// </summary>
        public void AddEvent() {
            if (ValuesList != null)
                foreach (var item in ValuesList) {
                    item.ChangeListItemModelHandler -= listItemModel_ChangeListItemModelHandler;
                    item.ChangeListItemModelHandler += listItemModel_ChangeListItemModelHandler;
                }
        }

        /// <summary>
        /// Compares the item with the elements of Value using ==, not with ValuesList, so an item
        /// absent from Value raises nothing. An item stored at indexes 1 and 3 raises the event
        /// twice, once per index.
        /// </summary>
        void listItemModel_ChangeListItemModelHandler(ListItemModel item, bool isBoolValue) {
            for (int i = 0; i < Value.Length; i++) {
                if (item == Value.GetValue(i) as ListItemModel) {
                    if (ArrayListPropItemChangedHandler != null)
                        ArrayListPropItemChangedHandler(i, item, Value, isBoolValue);
                }
            }
        }

        public event ArrayListPropItemChanged ArrayListPropItemChangedHandler;
    }
}
