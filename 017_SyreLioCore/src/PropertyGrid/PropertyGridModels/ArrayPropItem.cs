/*
 * Holds an array value for a property grid, with a typed list view of its elements, per-index
 * descriptions, hints for showing or changing the array length, and a notification when one
 * element changes. The base item stores the array as a plain Array. LValue converts between that
 * array and List<T>, and Clone builds a copy whose elements are cloned where they support it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class ArrayPropItem<T> : PropItem<Array>, IArrayPropItem
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Array Value
        {
            get { return base.Value; }
            set
            {
                base.Value = value;
            }
        }

        public List<T> LValue
        {
            get
            {
                // OfType drops nulls and elements not of type T, so an array holding a, null and b
                // yields a list of two.
                return Value.OfType<T>().ToList();
            }
            set
            {
                this.Value = value.ToArray();
            }
        }

        public event ArrayPropItemChanged ArrayPropItemChangedHandler;

        private Dictionary<int, string> _indexesDesc = new Dictionary<int, string>();


        public Dictionary<int, string> IndexesDesc
        {
            get { return _indexesDesc; }
            set { _indexesDesc = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsShowIndexesDesc { get; set; }

        public int? ArrayLengthToVisible { get; set; }

        public bool AllowChangeArrayLength { get; set; }

        public override string ValueType
        {
            get
            {
                // Reports the element type, not the array type; for T of int this is Int32.
                return typeof(T).Name;
            }
        }

        public override object Clone() {
            var newItem = ((ArrayPropItem<T>)base.Clone());
            // Elements that implement ICloneable are cloned and the others are shared with the
            // source. Because the copy goes through LValue, nulls and elements that are not T are
            // dropped.
            newItem.Value = CloneArrayValue();
            // Clears any subscribers the base clone carried over, so changes to the clone do not
            // notify the source's listeners.
            newItem.ArrayPropItemChangedHandler = null;
            return newItem;
        }

        private Array CloneArrayValue() {
            return LValue.Select(item =>
                            item is ICloneable ? (T) (item as ICloneable).Clone() : item)
                .ToArray();
        }

        /// <summary>
        /// Passes the changed index, that element's previous value and the whole current array, not
        /// just the new element.
        /// </summary>
        public void OnArrayValueChanged(int index, object oldValue)
        {
            if (ArrayPropItemChangedHandler != null)
                ArrayPropItemChangedHandler(this, index, oldValue, Value);
        }

    }
}
