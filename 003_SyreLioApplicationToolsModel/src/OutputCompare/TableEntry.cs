/*
 * One row of an output compare position table, holding an index, two positions, and a separate
 * validity flag and error text for each position. Changes to Pos1 and Pos2 go through
 * RaisUpdatePos, which raises PropertyChanged and then TableEntryChanged with the property name,
 * so a listener can check the row and report back through SetIsValid.
 */
using SyreLio.Core.Base;
using System;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    /// <summary>
    /// Receives the changed entry and the name of the changed property; the setters pass "Pos1" or
    /// "Pos2".
    /// </summary>
    public delegate void UpdateTableEntry(TableEntry entry, String prop);


    public class TableEntry : ObservableObject
    {
        public event UpdateTableEntry TableEntryChanged;

        public TableEntry()
        {

        }

        private int _index;
        /// <summary>
        /// Index raises only PropertyChanged, not TableEntryChanged, and does so even when the
        /// value is unchanged.
        /// </summary>
        public int Index
        {
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
            get { return _index; }
        }

        private int _pos1;
        public int Pos1
        {
            set
            {
                // Assigning the value the field already holds raises neither event, so listeners
                // do not repeat a check for a position that did not change.
                if (_pos1 != value)
                {
                    _pos1 = value;
                    RaisUpdatePos("Pos1");
                }
            }
            get { return _pos1; }
        }

        private int _pos2;
        public int Pos2
        {
            set
            {
                if (_pos2 != value)
                {
                    _pos2 = value;
                    RaisUpdatePos("Pos2");
                }
            }
            get { return _pos2; }
        }

        /// <summary>
        /// Raises the two notifications in order: PropertyChanged first, then TableEntryChanged;
        /// the event is skipped when it has no subscribers.
        /// </summary>
        public void RaisUpdatePos(String name)
        {
            RaisePropertyChanged(name);
            if (TableEntryChanged != null)
                TableEntryChanged(this, name);
        }

        /// <summary>
        /// Only num 2 selects the second position's flag and error; any other number, 1 or 0
        /// included, updates the first. For example, SetIsValid(false, 2, "x") sets IsValid2 to
        /// false and ValidationErrors2 to "x", while SetIsValid(true, 1, "") sets IsValid to true
        /// and stores null because the error text is empty.
        /// </summary>
        public void SetIsValid(bool valid, int num, string validationError)
        {
            if (num == 2)
            {
                this.IsValid2 = valid;

                if (String.IsNullOrEmpty(validationError))
                    this.ValidationErrors2 = null;
                else
                    this.ValidationErrors2 = validationError;
            }
            else
            {
                this.IsValid = valid;

                if (String.IsNullOrEmpty(validationError))
                    this.ValidationErrors = null;
                else
                    this.ValidationErrors = validationError;
            }
        }

        /// <summary>
        /// IsValid and IsValid2 start as false until SetIsValid sets them.
        /// </summary>
        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }

        private bool _isValid2;
        public bool IsValid2
        {
            get { return _isValid2; }
            set
            {
                _isValid2 = value;
                RaisePropertyChanged("IsValid2");
            }
        }

        private string _ValidationErrors;
        public string ValidationErrors
        {
            get { return _ValidationErrors; }
            set
            {
                _ValidationErrors = value;
                RaisePropertyChanged("ValidationErrors");
            }
        }

        private string _ValidationErrors2;
        public string ValidationErrors2
        {
            get { return _ValidationErrors2; }
            set
            {
                _ValidationErrors2 = value;
                RaisePropertyChanged("ValidationErrors2");
            }
        }
    }
}
