/*
 * Holds one sizing entry: a name, title and description plus three unsigned counts (allocated,
 * used and maximum). The allocated count is valid when it lies between used and maximum, both
 * bounds inclusive. Every setter raises PropertyChanged, and the count setters also raise it for
 * the derived IsValid and IsInvalid. The IDataErrorInfo indexer formats a message only for the
 * AllocateNum column and stores it in Error. The copy constructor, and so Clone, copies every
 * value including Error, and ToString gives the Name=number form of the allocated count.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region HotSizingItem
    public class HotSizingItem : INotifyPropertyChanged, ICloneable, IDataErrorInfo
    {
        #region Private Members
        private string _name;
        private string _title;
        private string _description;
        private uint _allocateNum;
        private uint _usedNum;
        private uint _maxNum;

        #endregion

        #region Constructor
        /// <summary>
        /// Assigns through the property setters, so PropertyChanged is raised for each one, but no
        /// handler can be attached yet. Error starts empty because no check has run.
        /// </summary>
        public HotSizingItem(string name, string title, string description, uint allocate, uint used, uint max)
        {
            Name = name;                        // Variables Name
            Title = title;                      // Variables Title
            Description = description;          // Variables Description
            AllocateNum = allocate;             // Allocated number of variables
            UsedNum = used;                     // Number of variables used
            MaxNum = max;                       // Maximum possible number of variables
            
            Error = string.Empty;
        }

        /// <summary>
        /// Copies value by value. Error is copied as it is, so a copy taken after a failed
        /// AllocateNum check carries the old message until the indexer is read again.
        /// </summary>
        public HotSizingItem(HotSizingItem item)
        {
            Name = item.Name;                        // Variables Name
            Title = item.Title;                      // Variables Title
            Description = item.Description;          // Variables Description
            AllocateNum = item.AllocateNum;          // Allocated number of variables
            UsedNum = item.UsedNum;                  // Number of variables used
            MaxNum = item.MaxNum;                    // Maximum possible number of variables

            Error = item.Error;
        }

        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Make Clone from this object
        /// </summary>
        public object Clone()
        {
            return new HotSizingItem(this);
        }
        #endregion

        #region Class Methods
        public override string ToString()
        {
            // Uses the invariant culture to keep the number culture-independent, so an item D8
            // with 523 allocated gives "D8=523", the same NAME=number form that
            // HotSizingItems.Initialize parses.
            return string.Format("{0}={1}", Name, AllocateNum.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region Class Operators
        public static explicit operator string(HotSizingItem item)
        {
            // A null item converts to an empty string instead of throwing.
            return item != null ? item.ToString() : string.Empty;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Variables Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Variables Title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Variables Description
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Allocated number of variables
        /// </summary>
        public uint AllocateNum
        {
            get { return _allocateNum; }
            set
            {
                _allocateNum = value;
                OnPropertyChanged("AllocateNum");

                // IsValid and IsInvalid are computed from the three counts, so each count setter
                // announces them too; without this, bindings to them would show stale values.
                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsInvalid");
            }
        }

        /// <summary>
        /// Number of variables used
        /// </summary>
        public uint UsedNum
        {
            get { return _usedNum; }
            set
            {
                _usedNum = value;
                OnPropertyChanged("UsedNum");

                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsInvalid");
            }
        }

        /// <summary>
        /// Maximum possible number of variables
        /// </summary>
        public uint MaxNum
        {
            get { return _maxNum; }
            set
            {
                _maxNum = value;
                OnPropertyChanged("MaxNum");

                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsInvalid");
            }
        }

        /// <summary>
        /// Allocated number lies between the used and the maximum number
        /// </summary>
        public bool IsValid
        {
            // For example, used 12, allocated 10 and max 65534 fails because 10 < 12, while
            // allocated 12 with used 12 passes.
            get { return (AllocateNum <= MaxNum && AllocateNum >= UsedNum); }
        }

        public bool IsInvalid
        {
            get { return !IsValid; }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler that is
            // removed between the check and the call from leaving it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                var msg = string.Empty;

                // Only AllocateNum is checked; every other column gets an empty string and leaves
                // Error as it was.
                if (columnName == "AllocateNum")
                {
                    // The upper bound is tested first, so when AllocateNum breaks both bounds the
                    // "greater than" message is chosen. Each message is formatted with Title,
                    // AllocateNum and the bound it breaks.
                    if (AllocateNum > MaxNum)
                    {
                        msg = string.Format(Properties.Resources.HotSizing_Number_of_allocated_objects_cannot_be_greater_than, Title, AllocateNum, MaxNum);
                    }
                    else if (AllocateNum < UsedNum)
                    {
                        msg = string.Format(Properties.Resources.HotSizing_Number_of_allocated_objects_cannot_be_lower_than_the_number_of_used, Title, AllocateNum, UsedNum);
                    }

                    // Error keeps the result of the last AllocateNum check. Changing UsedNum or
                    // MaxNum alone does not update it until this indexer is read again for
                    // AllocateNum.
                    Error = msg;
                }

                return msg;
            }
        }

        /// <summary>
        /// Set only by the constructors and the indexer; empty means the last AllocateNum check
        /// passed or none has run.
        /// </summary>
        public string Error { get; protected set; }

        #endregion
    }
    #endregion
}
