using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SyreLio.GMASEventLogger.Model
{
    /// <summary>
    /// Represents a general parameter and its view.
    /// </summary>
    public class GdiParameter : ICloneable, INotifyPropertyChanged
    {
        private string _value;
        private string _key;

        /// <summary>
        /// Creates a new instance from key value pair.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public GdiParameter(string key, string value)
        {
            // A null key is not stored, so _key stays null and Key and Name return null until a
            // non-null key is set.
            if (key != null)
            {
                _key = key;
            }

            // The constructor assigns fields directly, so no PropertyChanged is raised during
            // construction. Value may be null.
            _value = value;
        }

        /// <summary>
        /// Creates a new instance from a key, with an empty value.
        /// </summary>
        /// <param name="key">The key.</param>
        public GdiParameter(string key) : this(key, string.Empty)
        {
        }


        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // The copy gets the same key and value but none of this instance's PropertyChanged
            // subscribers.
            return new GdiParameter(Key, Value);
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public virtual string Key
        {
            get { return _key; }
            set
            {
                // Null keys are ignored silently, with no change notification, so a key once set
                // can never go back to null.
                if (value == null)
                {
                    return;
                }

                _key = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public virtual string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        /// <value>
        /// The name of the parameter.
        /// </value>
        public virtual string Name
        {
            // Name only mirrors Key. Setting Key raises a notification for "Key" only, never for
            // "Name".
            get { return Key; }
        }


        /// <summary>
        /// Only Value takes part in equality, not Key, for the same runtime type. Null and empty
        /// values count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            GdiParameter objPassed = (GdiParameter)obj;

            if ((string.IsNullOrEmpty(Value)) && (string.IsNullOrEmpty(objPassed.Value)))
            {
                return true;
            }
            else
            {
                // Values are compared ignoring case with invariant culture, so "On" equals "ON".
                return string.Compare(Value, (objPassed).Value, StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode += string.IsNullOrEmpty(Value) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Value);
            return hashCode;
        }



        /// <summary>
        /// Object.Equals is used for the null checks because "objA == null" would call this
        /// operator again and recurse.
        /// </summary>
        public static bool operator ==(GdiParameter objA, GdiParameter objB)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.Equals(objA, null) && System.Object.Equals(objB, null))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (System.Object.Equals(objA, null) || System.Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        public static bool operator !=(GdiParameter objA, GdiParameter objB)
        {
            return !(objA == objB);
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.  
        // The CallerMemberName attribute that is applied to the optional propertyName  
        // parameter causes the property name of the caller to be substituted as an argument.  
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
