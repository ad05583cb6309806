/*
 * Links a parent data unit to a fixed list of child units and copies values in both directions.
 * FillValues writes a parent value into the children by raw byte copy. A child's ValueChanged
 * calls UpdateParents, which gathers all child values and hands them to the parent's FillValues.
 * The inChange flag keeps writes made during FillValues from echoing back to the parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SyreLio.Tools.Model
{
    public class SubDataContainer<T> : ISubDataContainer, IValueFiller
    {
        protected List<DataUnit<T>> SubData { get; set; }

        protected bool inChange;

        public SubDataContainer(List<DataUnit<T>> subData, IModbusDataUnit parent)
        {
            Parent = parent;
            SubData = subData;

            for (int i = 0; i < SubData.Count; i++ )
            {
                if (SubData[i] != null)
                {
                    SubData[i].ValueChanged += new EventHandler<EventArgs>(item_ValueChanged);
                    subData[i].Parent = parent;
                }
            }
        }

        public void RemoveValueChangedHandler()
        {
            for (int i = 0; i < SubData.Count; i++)
            {
                if (SubData[i] != null)
                {
                    SubData[i].ValueChanged -= new EventHandler<EventArgs>(item_ValueChanged);
                    SubData[i].RemoveValueChanged();
                }
            }
        }

        private void item_ValueChanged(object sender, EventArgs e)
        {
            if (!inChange)
                UpdateParents();
        }

        protected virtual void UpdateParents()
        {
            T[] value = new T[SubData.Count];

            for (int i = 0; i < SubData.Count; i++)
                value[i] = SubData[i].Value;

            Parent.FillValues(value);
        }

        public virtual void FillValues(Array arr)
        {
            inChange = true;
            var arr1 = new T[SubData.Count];
            // Copies bytes rather than elements, so on a little-endian machine one Int32 of
            // 0x00010002 fills two Int16 slots with 2 and then 1. The source must not be larger in
            // bytes than the children array.
            Buffer.BlockCopy(arr, 0, arr1, 0, Buffer.ByteLength(arr));

            for (int i = 0; i < SubData.Count; i++)
                SubData[i].Value = arr1[i];

            inChange = false;
        }

        public IDataUnit Parent { get; private set; }

        public IList GetSubData()
        {
            return SubData;
        }
    }
}
