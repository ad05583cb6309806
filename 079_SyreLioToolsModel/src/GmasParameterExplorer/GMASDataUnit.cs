using System;
using System.Collections;
using System.ComponentModel;
using SyreLio.Tools.Model.Properties;
 

namespace SyreLio.Tools.Model.GMASParameterExplorer
{
    public class GMASDataUnit<T> : IDataUnit, IChildrenContainer, IValueFiller , INotifyPropertyChanged
    {
        private ISubDataContainer subDataContainer;
        /// <summary>
        /// Computed once for each closed T as the bit width of T, e.g. int gives 4 * 8 = 32.
        /// Buffer.ByteLength accepts only primitive element types, so T must be primitive.
        /// </summary>
        private static string type = string.Format(Resources.DataTypeFormat, Buffer.ByteLength(new T[1]) * 8);
        private bool inChange;
        private T value;
        private T fileValue;

        #region IStructUnit Members

        #region IDataUnit Members
        /// <summary>
        /// Gets or sets the alias type for the children rows
        /// </summary>
        public string ChildAlias { get; set; }

        /// <summary>
        /// Gets or sets the address
        /// </summary>
        public int Adress { get; set; }

        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        /// <value>The region.</value>
        public int Region { get; set; }

        /// <summary>
        /// Gets whether has children.
        /// </summary>
        public virtual bool HasChildren
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <returns>the children</returns>
        public IList Children
        {
            get
            {
                // Children are built lazily on first access. If FillChildren leaves no container,
                // this returns null and FillChildren runs again on the next access.
                if (subDataContainer == null)
                {
                    FillChildren();
                    if (subDataContainer == null) return null;
                }
                return subDataContainer.GetSubData();
            }
        }

        /// <summary>
        /// Fills the children container.
        /// </summary>
        protected virtual void FillChildren()
        {
        }

        public ISubDataContainer SubContainer
        {
            get { return subDataContainer; }
            set
            {
                // The value must not be null, because the next line sets its Parent.
                subDataContainer = value;
                subDataContainer.Parent = this;
            }
        }

        #endregion


        /// <summary>
        /// Gets or sets the description translation id.
        /// </summary>
        /// <value>The description translation id.</value>
        public string Description { get; set; }

        /// <summary>
        ///  Gets or sets the minimum
        /// </summary>
        /// <value>The minimum.</value>
        public string Min { get; set; }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public string Max { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public T Value 
        { 
            get { return value;  } 
            set 
            {
                this.value = value;
                OnPropertyChanged("Value");
            } 
        }

        public T FileValue
        {
            get { return fileValue; }
            set
            {
                fileValue = value;
                OnPropertyChanged("FileValue");
            }
        }

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged;

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }

            // inChange is true only while FillValues writes Value. This keeps a value that came
            // from the container from being pushed back into it or reported through ValueChanged.
            // A FileValue change also takes this path and pushes Value, not FileValue.
            if (!inChange)
            {
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
                if (subDataContainer != null) subDataContainer.FillValues(new T[] { Value });
            }
        }

        /// <summary>
        /// Reinterprets the first sizeof(T) bytes of arr as one T. For T = int on little-endian
        /// Windows, byte[] {1,0,0,0} gives 1. arr must be a primitive array holding at least that
        /// many bytes.
        /// </summary>
        public void FillValues(Array arr)
        {
            inChange = true;
            var val = new T[1];
            Buffer.BlockCopy(arr, 0, val, 0, Buffer.ByteLength(val));
            Value = val[0];
            inChange = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IValueFiller Members

        public object GetValue()
        {
            return value;
        }

        /// <summary>
        /// This is an unboxing cast, so the object must be a boxed T of exactly that type. For
        /// example, a boxed int passed to a GMASDataUnit&lt;short&gt; throws InvalidCastException.
        /// </summary>
        public void SetValue(object value)
        {
            Value = (T)value;
        }

        public string Name
        {
            get;
            set;
        }

        public bool IsExpanded
        {
            get;
            set;
        }
        #endregion

    }
}
