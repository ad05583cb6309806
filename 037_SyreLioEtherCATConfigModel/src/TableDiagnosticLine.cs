/*
 * Represents one row of the diagnostic table: a slave's name, position and state, plus the receive
 * error and lost link counters of its two ports. The counters are stored as text so that an empty
 * string can stand for a slave without statistics. DiagnosticPageModel creates these rows and
 * reuses them on later refreshes, writing through the setters.
 */
using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.Core.Base.Enums;

namespace SyreLio.EtherCATConfig.Model
{
    public class TableDiagnosticLine : INotifyPropertyChanged
    {
        private string cmdName;
        private int    position;
        private EtherCATState state;
        private string rxerrorA;
        private string lostLinksA;
        private string rxerrorB;
        private string lostLinksB;

        /// <summary>
        /// Each setter compares against the stored value and raises PropertyChanged only on a real
        /// change. Rewriting a reused row with identical data therefore causes no view updates;
        /// strings are compared by value.
        /// </summary>
        public string CmdName
        {
            get { return cmdName; }
            set 
            {
                if (cmdName != value)
                {
                    cmdName = value;
                    OnPropertyChanged("CmdName");
                }
            }
        }

        public int Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        public EtherCATState State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// The A columns hold port 0 counters and the B columns port 1 counters, or an empty string
        /// when the slave has no statistics.
        /// </summary>
        public string RxerrorA
        {
            get { return rxerrorA; }
            set
            {
                if (rxerrorA != value)
                {
                    rxerrorA = value;
                    OnPropertyChanged("RxerrorA");
                }
            }
        }
        
        public string LostLinksA
        {
            get { return lostLinksA; }
            set
            {
                if (lostLinksA != value)
                {
                    lostLinksA = value;
                    OnPropertyChanged("LostLinksA");
                }
            }
        }

        public string RxerrorB
        {
            get { return rxerrorB; }
            set
            {
                if (rxerrorB != value)
                {
                    rxerrorB = value;
                    OnPropertyChanged("RxerrorB");
                }
            }
        }

        public string LostLinksB
        {
            get { return lostLinksB; }
            set
            {
                if (lostLinksB != value)
                {
                    lostLinksB = value;
                    OnPropertyChanged("LostLinksB");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(String name)
        {
            // Handler exceptions are logged through the static Log and swallowed, so a failing
            // subscriber cannot break the update that sets several cells in a row.
            try
            {
                PropertyChangedEventHandler handler = PropertyChanged;

                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        /// <summary> log </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(TableDiagnosticLine));
    }
}
