/*
 * Mirrors a drive's status register into observable properties. Setting StatusRegister decodes
 * bits 16 and 17 into RecordingState, bit 4 into MotorIsEnabled and bit 12 into ProgramStatus,
 * each through its own setter. As a result, notifications for derived values fire before the one
 * for StatusRegister itself. ErrorStatus is set on its own and is not derived from the register.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Programs;

namespace SyreLio.Target.Model.ErrorHandling
{
    public class DriveStatus : INotifyPropertyChanged
    {
        private int _statusRegister;
        private bool _errorStatus;
        private RrFlag _recordingState;
        private bool _motorIsEnabled;
        private ProgramStatus _programStatus;

        public DriveStatus()
        {
            // Starting at InvalidProgramStatus means the status stays invalid while bit 12 is
            // clear; it reaches Done only after bit 12 has first been seen set.
            _programStatus = ProgramStatus.InvalidProgramStatus;
        }

        public int StatusRegister
        {
            get { return _statusRegister; }
            set
            {
                // Decoding runs only when the value differs, so rewriting the same register raises
                // nothing, and -1 is discarded without touching any state.
                if (_statusRegister != value)
                {
                    if (value == -1)
                    {
                        return;
                    }
                    this._statusRegister = value;
                    //update RecordingState
                    BitHelper32 sr = new BitHelper32(_statusRegister);
                    // For example, a register of 0x30010 has bits 16, 17 and 4 set, giving
                    // RProgress and an enabled motor, with bit 12 clear.
                    SetRecordingState(sr.IsBitSet(16), sr.IsBitSet(17));
                    //update MotorIsEnabled
                    MotorIsEnabled = sr.IsBitSet(4);
                    //update ProgramStatus status
                    bool u = sr.IsBitSet(12);
                    // Bit 12 acts on edges only: Running with the bit clear becomes Done, and any
                    // other status with the bit set becomes Running. Every other combination
                    // leaves the status unchanged, so Done persists until bit 12 is set again.
                    if (ProgramStatus == ProgramStatus.Running && u == false)
                    {
                        ProgramStatus = ProgramStatus.Done;
                    }
                    else if (ProgramStatus != ProgramStatus.Running && u == true)
                    {
                        ProgramStatus = ProgramStatus.Running;
                    }
                    // Raised last, after any notifications that this write caused on the derived
                    // properties.
                    NotifyPropertyChanged("StatusRegister");
                }
            }
        }
        public bool ErrorStatus
        {
            get { return _errorStatus; }
            // Unlike the other setters there is no equality check, so every assignment notifies,
            // even with an unchanged value.
            set { this._errorStatus = value; NotifyPropertyChanged("ErrorStatus"); }
        }
        public RrFlag RecordingState
        {
            get { return _recordingState; }
            set
            {
                if (_recordingState != value)
                {
                    this._recordingState = value; NotifyPropertyChanged("RecordingState");
                }
            }
        }
        public bool MotorIsEnabled
        {
            get { return _motorIsEnabled; }
            set
            {
                if (_motorIsEnabled != value)
                {
                    this._motorIsEnabled = value; NotifyPropertyChanged("MotorIsEnabled");
                }
            }
        }

        public ProgramStatus ProgramStatus
        {
            get { return _programStatus; }
            set
            {
                if (_programStatus != value)
                {
                    this._programStatus = value;
                    NotifyPropertyChanged("ProgramStatus");
                }
            }
        }

        #region helper methods

        /// <summary>
        /// calc and set the RecordingState according to the status register bit 16 and 17
        /// </summary>
        public void SetRecordingState(bool SRbit16, bool SRbit17)
        {
            //recording status
            RrFlag recState;
            // With bit 16 set, bit 17 chooses between RProgress and RWait; with bit 16 clear, bit
            // 17 alone gives REnd and neither gives ROff.
            if (SRbit16 == true && SRbit17 == true)
            {
                recState = RrFlag.RProgress;
            }
            else if (SRbit16 == true && SRbit17 == false)
            {
                recState = RrFlag.RWait;
            }
            else if (SRbit17 == true)
            {
                recState = RrFlag.REnd;
            }
            else
            {
                recState = RrFlag.ROff;
            }
            RecordingState = recState;
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name.</param>
        protected void NotifyPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list if a handler unsubscribes concurrently.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
