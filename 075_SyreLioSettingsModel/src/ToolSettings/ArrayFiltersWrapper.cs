using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Settings.Model.General;

namespace SyreLio.Settings.Model.ToolSettings
{
    /// <summary>
    /// The saved upload choice for one drive array: its filter, the index range the array holds,
    /// the range the user picked and whether the array is uploaded whole, ignored or by that range.
    /// </summary>
    [Serializable]
    public class ArrayFiltersWrapper : INotifyPropertyChanged
    {
        private int _customFirstIndex;
        private int _customLastIndex;
        private ArrayState _arrayState;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the picked first or last index changes.
        /// </summary>
        public event Action CustomIndexChangedEvent;

        public ArrayFiltersWrapper()
        {
            ArrayFilter = new ArrayFilters();
        }

        [XmlElement]
        public ArrayFilters ArrayFilter { get; set; }

        [XmlAttribute]
        public int MinIndex { get; set; }

        [XmlAttribute]
        public int MaxIndex { get; set; }

        [XmlAttribute]
        public int CustomFirstIndex
        {
            get { return _customFirstIndex; }
            set
            {
                if (_customFirstIndex != value)
                {
                    _customFirstIndex = value;
                    OnPropertyChanged("CustomFirstIndex");
                    OnCustomIndexChanged();
                }
            }
        }

        [XmlAttribute]
        public int CustomLastIndex
        {
            get { return _customLastIndex; }
            set
            {
                if (_customLastIndex != value)
                {
                    _customLastIndex = value;
                    OnPropertyChanged("CustomLastIndex");
                    OnCustomIndexChanged();
                }
            }
        }

        [XmlAttribute]
        public ArrayState ArrayState
        {
            get { return _arrayState; }
            set
            {
                _arrayState = value;
                OnPropertyChanged("ArrayState");
            }
        }

        public void SetState(ArrayState state)
        {
            ArrayState = state;
        }

        private void OnCustomIndexChanged()
        {
            if (CustomIndexChangedEvent != null)
            {
                CustomIndexChangedEvent();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
