/*
 * Wraps an InnerDataUnit<T> as one Modbus data value that can be shown in a bound tree view. Inner
 * holds the address, region, value and sub-container, and this class forwards those properties to
 * it. Changes reported by Inner come back through Inner_ValueChanged, which raises the binding
 * notifications and the unit's own ValueChanged event and pushes the new value into any
 * sub-container. FillValues loads raw register data without raising ValueChanged, and Children
 * builds sub-items lazily through the FillChildren hook.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Класс, поддерживающий работу с данными Modbus.
    /// </summary>
    /// <remarks>Вся гибкость достигается путем тонкой настройки Inner.</remarks>
    /// <typeparam name="T">Тип обрабатываемых данных.</typeparam>
    public class DataUnit<T> : IModbusDataUnit, INotifyPropertyChanged
    {
        /// <summary>
        /// Представляет отображаемый тип данных.
        /// </summary>
        private static string type;
        private bool isExpanded;

        /// <summary>
        /// Computes the shared type label once per closed T from its bit width, e.g. 4 bytes for
        /// int gives 32. Buffer.ByteLength accepts only arrays of primitive types, so any other T
        /// makes type initialization fail.
        /// </summary>
        static DataUnit()
        {
            type = string.Format(Resources.DataTypeFormat, Buffer.ByteLength(new T[1]) * 8);
        }

        /// <summary>
        /// Detaches this unit from Inner, so later changes to Inner no longer raise this unit's
        /// events or refresh its sub-container.
        /// </summary>
        public virtual void RemoveValueChanged()
        {
            Inner.ValueChanged -= Inner_ValueChanged;
        }

        public DataUnit()
        {
            Inner = new InnerDataUnit<T>();
            Inner.ValueChanged += Inner_ValueChanged;
        }

        protected virtual string BuildAdressDescreption()
        {
            // Pads the address to five digits, so an address of 42 is shown as 00042.
            return string.Format(Resources.AdressDescription, Region, Adress.ToString().PadLeft(5, '0'));
        }

        /// <summary>
        /// Binding notifications for Value and DisplayValue are always raised. ValueChanged and the
        /// sub-container refresh are skipped while FillValues is running (inChange is true), so raw
        /// loads do not report themselves as edits.
        /// </summary>
        void Inner_ValueChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                PropertyChanged(this, new PropertyChangedEventArgs("DisplayValue"));
            }

            if (!inChange)
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
                if (SubContainer != null)
                {
                    SubContainer.FillValues(new[] { Value });
                }
            }
        }

        /// <summary>
        /// The given inner is used as it is and subscribed to at once, so a null argument fails
        /// here.
        /// </summary>
        public DataUnit(InnerDataUnit<T> inner)
        {
            Inner = inner;
            Inner.ValueChanged += Inner_ValueChanged;
        }

        #region IModbusDataUnit implementation

        public string Alias { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ChildAlias { get; set; }

        public InnerDataUnit<T> Inner { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
            }
        }

        public int Adress
        {
            get
            {
                return Inner.Adress;
            }
            set
            {
                Inner.Adress = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Region
        {
            get
            {
                return Inner.Region;
            }
            set
            {
                Inner.Region = value;
            }
        }

        public virtual bool HasChildren
        {
            get { return true; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList Children
        {
            // FillChildren gets one chance to create the sub-container. Without one the property
            // returns null instead of an empty list.
            get
            {
                if (SubContainer == null)
                {
                    FillChildren();
                    if (SubContainer == null)
                    {
                        return null;
                    }
                }

                return SubContainer.GetSubData();
            }
        }

        /// <summary>
        /// Empty hook that derived units override to set SubContainer.
        /// </summary>
        protected virtual void FillChildren()
        {
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISubDataContainer SubContainer
        {
            get { return Inner.SubContainer; }
            set { Inner.SubContainer = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string DisplayType
        {
            get { return type; }
        }
        bool inChange;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual T Value
        {
            get { return Inner.Value; }
            set
            {
                Inner.Value = value;
            }
        }

        /// <summary>
        /// Reinterprets the first sizeof(T) bytes of arr as one T. For example, two ushort
        /// registers become one int, with their bytes combined in memory order. An array shorter
        /// than T, or a non-primitive array, makes BlockCopy throw.
        /// </summary>
        public void FillValues(Array arr)
        {
            inChange = true;
            var tempArr = new T[1];
            Buffer.BlockCopy(arr, 0, tempArr, 0, Buffer.ByteLength(tempArr));
            Value = tempArr[0];
            inChange = false;
        }

        public event EventHandler<EventArgs> ValueChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public object GetValue()
        {
            return Value;
        }

        public void SetValue(object value)
        {
            // Unboxing needs the exact type, so a boxed int passed to a DataUnit<short> throws
            // InvalidCastException.
            Value = (T)value;
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Name { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TypeName { get; set; }

        private string adressDescription;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string AdressDescription
        {
            get
            {
                // The text is built on first read and then cached, so later changes to Adress or
                // Region do not change it.
                if (adressDescription == null)
                {
                    adressDescription = BuildAdressDescreption();
                }
                return adressDescription;
            }
        }

        private IModbusDataUnit parent;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IModbusDataUnit Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parent"));
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModbusConfiguration.GmasDataType DataType { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string DisplayValue
        {
            get { return Value.ToString(); }
            set
            {
                // Parses the text into T, so "12" becomes 12 for an int unit. Text that cannot be
                // parsed makes Convert.ChangeType throw.
                Value = (T)Convert.ChangeType(value, typeof(T));
            }
        }
        #endregion
    }
}
