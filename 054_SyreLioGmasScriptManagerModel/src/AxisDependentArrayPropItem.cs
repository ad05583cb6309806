/*
 * Property-grid items for axis-related script command parameters. A generic item adds settings it
 * only stores. An array-valued variant exposes its contents as a typed list and copies its
 * elements when cloned. An axis selector keeps its previous choice and marks a choice valid only
 * if it is one of its own listed entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Only stores these three settings on top of PropItem&lt;T&gt;; none of this class's own code
    /// reads or acts on them.
    /// </summary>
    public class AxisDependentPropItem<T> : PropItem<T>
    {
        public bool IsForGroup { get; set; }
        public bool NeverVisible { get; set; }

        public object ValueWhenHidden { get; set; }
    }

    /// <summary>
    /// The stored value is a plain Array so the class fits AxisDependentPropItem&lt;Array&gt;; T
    /// only shapes the typed list view and element cloning.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes" )]
    public class AxisDependentArrayPropItem<T> : AxisDependentPropItem<Array>
    {
        /// <summary>
        /// Passes straight through to the base value; the override exists to carry the attributes,
        /// which keep the designer from serializing it.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [SuppressMessage( "Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes" )]
        public override Array Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        [SuppressMessage( "Microsoft.Design", "CA1702" )]
        public List<T> LValue
        {
            // Builds a new list on every call from the elements of Value that are of type T; for T
            // = int, Value {1, "a", 2} gives [1, 2], and null elements are dropped too, so edits
            // to the returned list do not reach Value until assigned back.
            get { return Value.OfType<T>().ToList(); }
            // Stores a fresh T[] built from the given list, which is an Array and so fits the base
            // value type.
            set { Value = value.ToArray(); }
        }

        public override object Clone()
        {
            AxisDependentArrayPropItem<T> clone = (AxisDependentArrayPropItem<T>)base.Clone();

            // The clone gets a newly built array rather than the one held by this item, so later
            // element replacement in one does not show in the other.
            clone.Value = CloneArrayValue();

            return clone;
        }

        private Array CloneArrayValue()
        {
            // Elements implementing ICloneable are copied through Clone; any other element,
            // including value types, is placed in the new array as it is.
            return LValue.Select( item => item is ICloneable ? (T)(item as ICloneable).Clone() : item ).ToArray();
        }
    }

    /// <summary>
    /// A selection item whose list entries wrap script targets; the selected ListItemModel is the
    /// value, while GetValue hands out the wrapped target.
    /// </summary>
    public class AxisPropItem : PropItem<ListItemModel>
    {
        public override object GetValue()
        {
            // Yields null both when nothing is selected and when the selected entry wraps
            // something other than a ScriptTargetModel.
            return Value != null && Value.Value is ScriptTargetModel
                ? Value.Value as ScriptTargetModel
                : null;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [SuppressMessage( "Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes" )]
        public override System.Collections.ObjectModel.ObservableCollection<ListItemModel> ValuesList
        {
            get { return base.ValuesList; }
            set { base.ValuesList = value; }
        }

        public ListItemModel OldValue { get; set; }

        public override ListItemModel Value
        {
            get { return base.Value; }
            set
            {
                // The previous selection is captured before the base value changes, so OldValue
                // always holds the value replaced by the latest assignment.
                OldValue = base.Value;

                base.Value = value;
                // A null entry or one absent from ValuesList is still stored, but IsValid is set
                // false; membership uses the collection's Contains and therefore the entry's
                // equality.
                if (ValuesList.Contains(value))
                {
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
        }

        /// <summary>
        /// Axis getAdditional checkbox
        /// </summary>
        private bool _isAdditional;
        public bool IsAdditional
        {
            get { return _isAdditional; }
            set
            {
                _isAdditional = value;
            }
        }

        /// <summary>
        /// Axis target type: master/slave
        /// </summary>
        public AxisTargetTypes AxisTargetType { get; set; }

        public override bool IsShowText
        {
            // Always true, so this item's text is shown whatever the base rule would decide.
            get { return true; }
        }

        /// <summary>
        /// Allows including IO axis types
        /// </summary>
        public bool SupportIO { get; set; }

        /// <summary>
        /// Defaults to true, unlike the other boolean settings here, which start false.
        /// </summary>
        private bool _supportNonGallerexDevice = true;
        public bool SupportNonGallerexDevice
        {
            get { return _supportNonGallerexDevice; }
            set { _supportNonGallerexDevice = value; }
        }
    }
}
