namespace SyreLio.Core.UI.WPF.UploadTxtParametersFilter
{
    using SyreLio.Core.Base;

    /// <summary>
    /// Which elements of one array parameter an upload takes: none (ToUpload false) or the
    /// elements RangeStartSelected to RangeStopSelected, within the array's RangeStart to
    /// RangeStop. The choice made in the custom state is kept, so switching to "upload all" or
    /// "ignore all" and back to custom restores it.
    /// </summary>
    public class ArrayFilter : ObservableObject
    {
        private int _rangeStart;
        private int _rangeStop;
        private int _rangeStartSelected;
        private int _rangeStopSelected;
        private bool _toUpload;
        private ArrayCurrentState _state = ArrayCurrentState.Custom;

        private bool _customToUpload;
        private int _customStart;
        private int _customStop;

        public ArrayFilter(string arrayName, int rangeStart, int rangeStartSelected, int rangeStop, int rangeStopSelected, bool ignore)
        {
            ArrayName = arrayName;
            _rangeStart = rangeStart;
            _rangeStop = rangeStop;
            _rangeStartSelected = _customStart = rangeStartSelected;
            _rangeStopSelected = _customStop = rangeStopSelected;
            _toUpload = _customToUpload = !ignore;
        }

        public string ArrayName { get; private set; }

        /// <summary>
        /// First index of the array.
        /// </summary>
        public int RangeStart
        {
            get { return _rangeStart; }
            set
            {
                _rangeStart = value;
                RaisePropertyChanged("RangeStart");
                if (RangeStartSelected < value)
                {
                    RangeStartSelected = value;
                }
            }
        }

        /// <summary>
        /// Last index of the array; a selected end beyond it is moved back to it.
        /// </summary>
        public int RangeStop
        {
            get { return _rangeStop; }
            set
            {
                _rangeStop = value;
                RaisePropertyChanged("RangeStop");
                if (RangeStopSelected > value)
                {
                    RangeStopSelected = value;
                }

                if (_customStop > value)
                {
                    _customStop = value;
                }
            }
        }

        public int RangeStartSelected
        {
            get { return _rangeStartSelected; }
            set
            {
                _rangeStartSelected = value;
                if (_state == ArrayCurrentState.Custom)
                {
                    _customStart = value;
                }

                RaisePropertyChanged("RangeStartSelected");
            }
        }

        public int RangeStopSelected
        {
            get { return _rangeStopSelected; }
            set
            {
                _rangeStopSelected = value;
                if (_state == ArrayCurrentState.Custom)
                {
                    _customStop = value;
                }

                RaisePropertyChanged("RangeStopSelected");
            }
        }

        public bool ToUpload
        {
            get { return _toUpload; }
            set
            {
                _toUpload = value;
                if (_state == ArrayCurrentState.Custom)
                {
                    _customToUpload = value;
                }

                RaisePropertyChanged("ToUpload");
            }
        }

        /// <summary>
        /// True while the filter is in the custom state, where the user edits it.
        /// </summary>
        public bool IsEditable
        {
            get { return _state == ArrayCurrentState.Custom; }
        }

        public ArrayCurrentState ArrayState
        {
            get { return _state; }
        }

        /// <summary>
        /// UploadAll selects the whole array, IgnoreAll none of it, and Custom brings back the
        /// custom choice.
        /// </summary>
        public void SetArrayState(ArrayCurrentState state)
        {
            _state = state;
            switch (state)
            {
                case ArrayCurrentState.UploadAll:
                    SetSelection(true, RangeStart, RangeStop);
                    break;
                case ArrayCurrentState.IgnoreAll:
                    SetSelection(false, _rangeStartSelected, _rangeStopSelected);
                    break;
                default:
                    SetSelection(_customToUpload, _customStart, _customStop);
                    break;
            }

            RaisePropertyChanged("ArrayState");
            RaisePropertyChanged("IsEditable");
        }

        private void SetSelection(bool toUpload, int start, int stop)
        {
            _toUpload = toUpload;
            _rangeStartSelected = start;
            _rangeStopSelected = stop;
            RaisePropertyChanged("ToUpload");
            RaisePropertyChanged("RangeStartSelected");
            RaisePropertyChanged("RangeStopSelected");
        }
    }
}
