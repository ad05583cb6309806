using System;
using System.ComponentModel;

namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// Base of every error mapping editing model (drive and GMAS tables). It holds the state that
    /// the tool and the ribbon read whatever the device: whether the table is enabled, whether it
    /// uses zero padding and which target axis it corrects. Parameter changes meant for the device
    /// are reported through ParameterChanged.
    /// </summary>
    public class ErrorMappingEditingModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a table can or can no longer be created; derived models raise it when the
        /// legality of their parameters changes.
        /// </summary>
        public EventHandler CanCreateTableEvent;

        /// <summary>Raised after IsEnable changed.</summary>
        public event EventHandler IsEnable_ChangedEvent;

        /// <summary>Raised with the device parameter name and its new value.</summary>
        public event ParameterChangedEventHandler ParameterChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isEnable;
        private bool _zeroPadding;
        private string _targetAxisName;

        /// <summary>
        /// Whether the correction table is enabled on the device.
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                    if (IsEnable_ChangedEvent != null)
                        IsEnable_ChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Whether the table is padded with a zero point at each end.
        /// </summary>
        public bool ZeroPadding
        {
            get { return _zeroPadding; }
            set
            {
                if (_zeroPadding != value)
                {
                    _zeroPadding = value;
                    OnPropertyChanged("ZeroPadding");
                }
            }
        }

        /// <summary>
        /// Name of the target axis whose position is corrected by the table.
        /// </summary>
        public string TargetAxisName
        {
            get { return _targetAxisName; }
            set
            {
                if (_targetAxisName != value)
                {
                    _targetAxisName = value;
                    OnPropertyChanged("TargetAxisName");
                    OnParameterChanged("TargetAxisName", _targetAxisName);
                }
            }
        }

        /// <summary>
        /// Whether the current parameters allow building a table; the base model has no table.
        /// </summary>
        public virtual bool GetCanCreateTable
        {
            get { return false; }
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnParameterChanged(string ChangedParamName, object value)
        {
            if (ParameterChanged != null)
                ParameterChanged(ChangedParamName, value);
        }
    }
}
