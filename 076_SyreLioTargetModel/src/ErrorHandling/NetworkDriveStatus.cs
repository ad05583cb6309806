/*
 * Holds a network drive's error flag and a raw 32-bit PLC status word as observable properties,
 * announcing each change through PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace SyreLio.Target.Model.ErrorHandling
{
    public class NetworkDriveStatus : INotifyPropertyChanged
    {
        private bool _errorStatus;
        private UInt32 plcStatus;

        public bool ErrorStatus
        {
            get
            {
                return _errorStatus;
            }
            set
            {
                // The error flag notifies on every assignment, even when the value is unchanged.
                _errorStatus = value;
                NotifyPropertyChanged("ErrorStatus");
            }
        }

        public UInt32 PLCStatus
        {
            get
            {
                return plcStatus;
            }
            set
            {
                // The PLC word notifies only when it actually changes, so repeated identical
                // writes raise no event.
                if(plcStatus != value)
                {
                    plcStatus = value;
                    NotifyPropertyChanged("PLCStatus");
                }
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String name)
        {
            // Taking a local copy of the delegate keeps the null check and the call on the same
            // handler list.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        #endregion
    }
}
