/*
 * Holds a named enumeration with a numeric ID and an ordered list of value strings, and raises
 * PropertyChanged when Name, ID or Values is replaced by a different value. The string constructor
 * splits a comma-separated list through ParseValues. Equality, hashing and ordering use Name and
 * the value sequence but never ID, so items with different IDs can be equal. Dispose clears the
 * values collection itself, and the constructors store that collection by reference, so a
 * collection the caller passed in is emptied too.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EnumItem : INotifyPropertyChanged, IComparable, ICloneable, IDisposable
    {
        private string name;
        private uint id;
        /// <summary>
        /// Stays null when the two-argument constructor is used, so every reader of Values checks
        /// for null.
        /// </summary>
        private ObservableCollection<string> values;

        public EnumItem(string enumName, uint enumID)
        {
            Name = enumName;
            ID = enumID;
        }

        public EnumItem(string enumName, uint enumID, ObservableCollection<string> enumValues)
            : this(enumName, enumID)
        {
            // Stores the caller's collection by reference, so changes made through either side are
            // seen by both.
            Values = enumValues;
        }

        public EnumItem(string enumName, uint enumID, string enumValues)
            : this(enumName, enumID, ParseValues(enumValues))
        {
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (Values == null)
            {
                return;
            }

            Values.Clear();
        }

        #endregion Implementation of IDisposable

        #region Implementation of ICloneable

        public object Clone()
        {
            // Rebuilds the item from Name, ID and the result of CollectionHelper.CloneCollection;
            // the ID is carried over even though Equals ignores it.
            return new EnumItem(Name, ID, CollectionHelper.CloneCollection(Values));
        }

        #endregion Implementation of ICloneable

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Returning early on an equal value means no-op assignments raise no
                // PropertyChanged.
                if (value == name)
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        public uint ID
        {
            get
            {
                return id;
            }
            set
            {
                if(value == id)
                {
                    return;
                }

                id = value;
                OnPropertyChanged("ID");
            }
        }

        public ObservableCollection<string> Values
        {
            get
            {
                return values;
            }
            set
            {
                // ObservableCollection does not override Equals, so this compares references:
                // assigning a different collection with the same contents still raises the event.
                if (Equals(value, values))
                {
                    return;
                }

                values = value;
                OnPropertyChanged("Values");
            }
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the null check
            // and the call from causing a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Events

        #region Overrides from Object

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Exact type match, so an instance of a derived type never equals a plain EnumItem.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            var item = (EnumItem)obj;
            if (String.Compare(Name, item.Name, StringComparison.InvariantCulture) != 0)
            {
                return false;
            }

            // Check Values
            if (Values == null && item.Values == null)
            {
                return true;
            }

            if (Values == null || item.Values == null)
            {
                return false;
            }

            // Order matters, and strings are compared ordinally, so ["A","B"] is not equal to
            // ["B","A"].
            return Values.SequenceEqual(item.Values);
        }

        public override int GetHashCode()
        {
            // Uses the same invariant-culture comparer as Equals on Name, so equal items hash
            // alike.
            return Name == null ? 0 : StringComparer.InvariantCulture.GetHashCode(Name);
        }

        public static bool operator ==(EnumItem objA, EnumItem objB)
        {
            // Object.Equals is used rather than == so this operator does not call itself.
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

        public static bool operator !=(EnumItem objA, EnumItem objB)
        {
            return !(objA == objB);
        }

        public int CompareTo(object obj)
        {
            if (!Equals(obj))
            {
                var item = obj as EnumItem;
                if (item == null)
                {
                    // Null or a non-EnumItem sorts before this item.
                    return 1;
                }

                int result = String.Compare(Name, item.Name, StringComparison.InvariantCulture);
                if (result != 0)
                {
                    return result;
                }

                if (Values == null || item.Values == null)
                {
                    // An item without values sorts before one that has them.
                    return Values == null ? -1 : 1;
                }

                // Example: ["A","B"] against ["A","B","C"] matches for two entries, then the count
                // comparison 2 against 3 returns -1.
                for (int i = 0; i < Math.Min(Values.Count, item.Values.Count); i++)
                {
                    result = String.CompareOrdinal(Values[i], item.Values[i]);
                    if (result != 0)
                    {
                        return result;
                    }
                }

                return Values.Count.CompareTo(item.Values.Count);
                }

            return 0;
            }

        /// <summary>
        /// Returns name of enum value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        #endregion Overides from Object

        /// <summary>
        /// Parse string to obsrvable collection
        /// </summary>
        /// <param name="enumValues"></param>
        /// <returns></returns>
        public static ObservableCollection<string> ParseValues(string enumValues)
            {
            ObservableCollection<string> resValues = new ObservableCollection<string>();
            // Null or empty input gives an empty collection, not null.
            if (!string.IsNullOrEmpty(enumValues))
            {
                // Entries are trimmed but empty ones are kept: "RED, ,GREEN" gives "RED", "",
                // "GREEN".
                var valuesArray = enumValues.Split(',');
                foreach (var value in valuesArray)
                {
                    resValues.Add(value.Trim());
                            }
                        }
                            
            return resValues;
            }


        public string GetInfo(bool typeInfo = true)
        {
            string resultString = Name ;
            if(typeInfo && Values != null && Values.Count > 0)
            {
                resultString += ":";
                // Example: Name "Color" with RED and GREEN gives "Color:\n    #RED ,\n    #GREEN
                // ,", with the separator also after the last value.
                resultString = Values.Aggregate(resultString, (current, val) => current + String.Format("{0}{1}{2}", "\n    #", val, " ,"));
            }

            return resultString;
        }
    }
}
