/*
 * Presents a ValuesCollection in a property grid as one expandable pseudo-property per item.
 * ValuesCollection implements ICustomTypeDescriptor and, in GetProperties, creates one
 * CollectionPropertyDescriptor per position; each descriptor reads and writes the item at its
 * index. ExpandableObjectConverter lets the grid expand the collection, and ValuesEditor shows no
 * editor button. MultiDriveState is a separate holder for an axis-name list and a count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Text;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class CollectionPropertyDescriptor : PropertyDescriptor
    {

        private ValuesCollection collection;
        private int index = -1;

        public CollectionPropertyDescriptor(ValuesCollection coll, int idx)
            : base("#" + idx.ToString(), null)
        {
            this.collection = coll;
            if (collection.Count - 1 < index)
            {
                index = -1; return;
            }
            this.index = idx;
        }


        public override AttributeCollection Attributes
        {
            get { return new AttributeCollection(null); }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return this.collection.GetType(); }
        }

        /// <summary>
        /// If items were removed so the index now lies past the end, the index is reset to -1 and
        /// the name is empty. Otherwise it shows the one-based position followed by the formatted
        /// item name, such as "1…" for index 0.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (collection.Count - 1 < index)
                {
                    index = -1;
                }
                if (index == -1)
                {
                    return "";
                }
                Values val = collection[index];

                return (this.index + 1).ToString() + String.Format(SyreLio.Tools.Model.Properties.Resources.DisplayNameFormat, val.Name);
            }
        }

        public override string Description
        {
            get
            {
                // Builds "Name=Value" from the item; for example, Name "Speed" and Value 5 give
                // "Speed=5".
                Values val = collection[index];
                StringBuilder builder = new StringBuilder();
                builder.Append(val.Name);
                builder.Append("=");
                builder.Append(val.Value);
                return builder.ToString();
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored; the item is looked up by index in the collection
            // given to the constructor.
            return collection[index];
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override string Name
        {
            // Uses the zero-based index, unlike DisplayName, which is one-based.
            get { return SyreLio.Tools.Model.Properties.Resources.Hashtag + index.ToString(); }
        }

        public override Type PropertyType
        {
            get { return collection[index].GetType(); }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
            // A value that is not a Values stores null at this position because of the as cast.
            collection[index] = value as Values;
        }


    }


    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Editor(typeof(ValuesEditor), typeof(UITypeEditor))]
    public class ValuesCollection : System.Collections.CollectionBase, ICustomTypeDescriptor
    {
        public override string ToString()
        {
            return SyreLio.Tools.Model.Properties.Resources.Values;
        }

        public void Add(Values val)
        {
            this.List.Add(val);
        }

        public void Remove(Values val)
        {
            this.List.Remove(val);
        }

        /// <summary>
        /// Typed access over CollectionBase.List; reading a non-Values entry throws an
        /// InvalidCastException.
        /// </summary>
        public Values this[int index]
        {
            get { return ((Values)this.List[index]); }
            set { this.List[index] = value; }
        }

        #region ICustomTypeDescriptor impl

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returns the collection itself, which is the object the descriptors index into.
            return this;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, so every item is always listed.
            return GetProperties();
        }

        /// <summary>
        /// The descriptors are rebuilt on each call, so after Add or Remove the grid sees the
        /// current items the next time it asks.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Create a new collection object PropertyDescriptorCollection
            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

            // Iterate the list of Values
            for (int i = 0; i < this.List.Count; i++)
            {
                // For each Values create a property descriptor 
                // and add it to the PropertyDescriptorCollection instance
                CollectionPropertyDescriptor pd = new CollectionPropertyDescriptor(this, i);
                pds.Add(pd);
            }

            // return the property descriptor collection
            return pds;
        }

        #endregion

    }

    class ValuesEditor : UITypeEditor
    {
        /// <summary>
        /// None means the grid offers no dropdown or dialog for the collection; editing goes
        /// through the expanded items.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }

    public class MultiDriveState
    {
        public List<string> AxesList { get; set; }
        /// <summary>
        /// AxesCount is set on its own and is not derived from AxesList.Count.
        /// </summary>
        public int AxesCount { get; set; }
        public MultiDriveState()
        {
            AxesList = new List<string>();
            AxesCount = 0;
        }
    }
}
