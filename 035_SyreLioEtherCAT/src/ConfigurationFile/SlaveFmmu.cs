using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Common.Logging;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Represents the EtherCAT Fmmu control in a slave
    /// </summary>
    public class SlaveFmmu : INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveFmmu));

        /// <summary>
        /// Fmmu number in the slave
        /// </summary>
        public int NumFmmu { get; set; }

        /// <summary>
        /// Logical start address
        /// </summary>
        public int LStart
        {
            get { return _lStart; }
            set
            {
                // The field is assigned before notifying, so listeners read the new value. The
                // event is raised even when the value is unchanged.
                _lStart = value;
                OnPropertyChanged("LStart");
            }
        }
        private int _lStart;

        /// <summary>
        /// Length in bytes
        /// </summary>
        public int Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnPropertyChanged("Length");
            }
        }
        private int _length;

        /// <summary>
        /// Logical bit start
        /// </summary>
        public int LStartBit
        {
            get { return _lStartBit; }
            set
            {
                _lStartBit = value;
                OnPropertyChanged("LStartBit");
            }
        }
        private int _lStartBit;

        /// <summary>
        /// Logical bit end
        /// </summary>
        public int LEndBit
        {
            get { return _lEndBit; }
            set
            {
                _lEndBit = value;
                OnPropertyChanged("LEndBit");
            }
        }
        private int _lEndBit;

        /// <summary>
        /// Physical address start
        /// </summary>
        public string PStart
        {
            get { return _pStart; }
            set
            {
                _pStart = value;
                OnPropertyChanged("PStart");
            }
        }
        private string _pStart;

        /// <summary>
        /// Bit order
        /// </summary>
        public string Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                OnPropertyChanged("Flags");
            }
        }
        private string _flags;

        /// <summary>
        /// Mapped SmTx enum/string value
        /// </summary>
        public string MappedSM
        {
            get
            {
                // Sm of -1 yields an empty string. Otherwise the text is built from Sm and
                // InOutType, so Sm 2 gives "SM2:" followed by the InOutType name.
                if (Sm == -1)
                {
                    return string.Empty;
                }
                return String.Format("SM{0}:{1}", Sm, InOutType);
            }
            set
            {
                _mappedSM = String.Format("SM{0}:{1}", Sm, InOutType);
                OnPropertyChanged("MappedSM");
            }
        }
        private string _mappedSM;

        /// <summary>
        /// Sm number.
        /// Must be calculated by the parent object. It is the index of SmTx enum array
        /// </summary>
        public int Sm { get; set; }

        /// <summary>
        /// SU number
        /// </summary>
        public int Su { get; set; }

        /// <summary>
        /// Rx for a master->slave FMMU and Tx for a slave->master FMMU
        /// </summary>
        public FmmuType InOutType { get; set; }

        /// <summary>
        /// Sets the field directly, so no change notification is raised during construction. A new
        /// unit therefore ends at bit 7, the last bit of a byte.
        /// </summary>
        public SlaveFmmu()
        {
            _lEndBit = 7;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            try
            {
                // With no listener attached, setters only store the value.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                // A throwing handler is logged and swallowed, so the setter still completes with
                // the new value already stored. Handlers after the throwing one in the invocation
                // list are not called.
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
    }
}
