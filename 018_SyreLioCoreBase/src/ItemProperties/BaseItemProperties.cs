using System.Linq;
using System.ComponentModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Core.Base.ItemProperties
{
    /// <summary>
    /// Base class for many object properties classes providing interface for classes derived from it
    /// with necessary events and methods.
    /// </summary>
    /// <typeparam name="T">Generic type of item properties derived from INamedElements. This will be also
    /// IItemsProperties type.</typeparam>
    public class BaseItemProperties<T> : IItemProperties<T>, INamedElementOwner where T : INamedElement
    {

        #region Private/Protected members

        protected T _item;

        #endregion Private/Protected members

        #region IItemProperties Members

        [Browsable(false)]
        public virtual T Item
        {
            get { return _item; }
            protected set 
            {
                // No equality check is made, so assigning the same item still stores it and
                // nothing is raised.
                _item = value; 
            }
        }

        /// <summary>
        /// Hidden from the property grid; nothing in this class sets or reads it, so derived
        /// classes own when it turns true or false.
        /// </summary>
        [Browsable(false)]
        public virtual bool Changed
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual bool ChangedActive
        {
            get;
            set;
        }

        #endregion IItemProperties Members

        #region IItemProperties<T> Members

        /// <summary>
        /// The base returns default(T), which is null for reference types, so callers get no item
        /// unless a derived class overrides this.
        /// </summary>
        public virtual T ApplyChanges()
        {
            return default(T);
        }

        #endregion IItemProperties<T> Members

        #region INamedElementOwner Members

        /// <summary>
        /// Returns the wrapped item as <see cref="INamedElement"/>. Can be overridden in a derived class.
        /// </summary>
        [Browsable(false)]
        public virtual INamedElement INamedElement
        {
            // Reads the field directly, so an override of Item does not change what this returns.
            get { return _item; }
        }

        #endregion INamedElementOwner Members

    }//end class BaseItemProperties<T> : IItemProperties<T
}//end namespace SyreLio.Core.Base.ItemProperties
