/*
 * Models one settings entry addressed by a group and a key, both forced to upper case. It holds a
 * string value and raises PropertyChanged when any of the three is assigned. Lookups use
 * ExtendedKey, but equality and hashing look only at the value, compared case-insensitively under
 * the invariant culture. So two parameters with different keys but the same value compare equal. A
 * null value and an empty value are treated as the same state in Equals, GetHashCode and
 * IsEmptyValue.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Prism;
using SyreLio.Settings.Model.Resources;
using Microsoft.Practices.Prism.Logging;

namespace SyreLio.Settings.Model
{
    public class GdiParameter : ICloneable, INotifyPropertyChanged
    {
        #region Public Fields

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Fields

        private string _value;
        private string _key;
        private string _group;

        #endregion

        #region Public Constructors

        /// <summary>
        /// A null group or key is kept as null rather than uppercased, so Group or Key can read
        /// back null, and ExtendedKey then returns an empty string.
        /// </summary>
        public GdiParameter(string group, string key, string value)
        {
            if (group != null)
            {
                this._group = group.ToUpper();
            }

            if (key != null)
            {
                this._key = key.ToUpper();
            }

            this._value = value;
        }

        /// <summary>
        /// Defaults the value to an empty string, which IsEmptyValue reports as empty.
        /// </summary>
        public GdiParameter(string group, string key)
            : this(group, key, string.Empty)
        {
        }

        #endregion

        #region Public Virtual Methods

        public virtual object Clone()
        {
            return new GdiParameter(this.Group, this.Key, this.Value);
        }

        #endregion

        #region Public Properties

        public string Group
        {
            get
            {
                return this._group;
            }

            // A null assignment is ignored and raises no PropertyChanged, unlike Value, which
            // accepts null.
            set
            {
                if (value == null)
                {
                    return;
                }

                this._group = value.ToUpper();
                OnPropertyChanged("Group");
            }
        }

        public virtual string Key
        {
            get
            {
                return this._key;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                this._key = value.ToUpper();
                OnPropertyChanged("Key");
            }
        }

        public virtual string Value
        {
            get
            {
                return this._value;
            }

            set
            {
                this._value = value;
                OnPropertyChanged("Value");
            }
        }

        public bool IsEmptyValue
        {
            get
            {
                return string.IsNullOrEmpty(this.Value);
            }
        }

        public virtual string Name
        {
            get
            {
                return GdiParameterHelper.GetParameterName(this);
            }
        }

        public string ExtendedKey
        {
            get
            {
                return GetExtendedKey(this.Group, this.Key);
            }
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        /// Requires the exact same runtime type, so a base GdiParameter never equals a subclass
        /// instance, and Group and Key take no part. For example, values "True" and "true" are
        /// equal, and null against "" is equal through the empty check.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            GdiParameter other = (GdiParameter)obj;

            if (string.IsNullOrEmpty(this.Value) && string.IsNullOrEmpty(other.Value))
            {
                return true;
            }

            return this.Equals(other.Value);
        }

        public virtual bool Equals(string value)
        {
            return string.Compare(this.Value, value, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Null and empty values both hash to 0, and other values use the same case-insensitive
        /// comparer as Equals, so parameters that compare equal share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            hash += String.IsNullOrEmpty(this.Value) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.Value);

            return hash;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Object.Equals with null avoids recursing into this operator. Two nulls are equal, while
        /// a single null is not.
        /// </summary>
        public static bool operator ==(GdiParameter objA, GdiParameter objB)
        {
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        public static bool operator !=(GdiParameter objA, GdiParameter objB)
        {
            return !(objA == objB);
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Group "Settings" and key "ShowStLine" give "[SETTINGS]SHOWSTLINE". If either argument is
        /// null, the result is an empty string.
        /// </summary>
        public static string GetExtendedKey(string group, string key)
        {
            if (group != null && key != null)
            {
                return String.Format("[{0}]{1}", group.ToUpper(), key.ToUpper());
            }

            return string.Empty;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Copies the delegate to a local, so a handler removed on another thread between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
