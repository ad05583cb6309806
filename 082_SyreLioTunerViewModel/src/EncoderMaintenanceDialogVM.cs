/*
 * Backs a maintenance dialog for a serial absolute encoder. Each of three commands writes one
 * drive parameter through the sensor's selected drive and reports a failed write through the error
 * service. Two computed properties tell the view whether the reset actions apply to the current
 * sensor and drive firmware. Sensor must be assigned before any of these properties are read or
 * commands are run.
 */
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.ViewModel
{
    public class EncoderMaintenanceDialogVM : INotifyPropertyChanged
    {
        #region Properties
        public SerialAbsoluteSensorModel Sensor { get; set; }

        int _position;
        public int Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the sensor ID; true only for the four listed sensors.
        /// </summary>
        public bool CanResetSingleMultiturn
        {
            get
            {
                switch (Sensor.SensorID)
                {
                    case SensorID.HEI_M:
                    case SensorID.FBK_18Bit_NoPulsar_NON_ROHS_M:
                    case SensorID.ENDAT_2_1_M:
                    case SensorID.ENDAT_2_2_M:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// A DriveVersion of null counts as capable. Otherwise ENDAT_2_1_M is checked against a
        /// different firmware threshold than every other sensor.
        /// </summary>
        public bool CanResetErrors
        {
            get
            {
                switch (Sensor.SensorID)
                {
                    case SensorID.ENDAT_2_1_M:
                        return DriveVersion == null || DriveVersion >= NotationConventions.DS402UnitsVrsion;
                    default:
                        return DriveVersion == null || DriveVersion >= NotationConventions.ErrorBitMaskFirmwareVersion;
                }
            }
        }
        /// <summary>
        /// Neither computed property raises a change notification when this version or Sensor
        /// changes.
        /// </summary>
        public Version DriveVersion { get; set; }

        #endregion

        #region Commands
        public RelayCommand ResetSingleturnCommand { get; private set; }
        public RelayCommand ResetMultiturnCommand { get; private set; }
        public RelayCommand ResetErrorsCommand { get; private set; }
        #endregion

        #region c'tor
        /// <summary>
        /// The commands have no can-execute predicate, so they are always enabled.
        /// </summary>
        public EncoderMaintenanceDialogVM()
        {
            ResetSingleturnCommand = new RelayCommand(ResetSingleturn);
            ResetMultiturnCommand = new RelayCommand(ResetMultiturn);
            ResetErrorsCommand = new RelayCommand(ResetErrors);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Singleturn reset sends the Position value, while the other two resets send the sensor's
        /// socket number.
        /// </summary>
        private void ResetSingleturn()
        {
            SendCommand("TW[18]", Position);
        }

        private void ResetMultiturn()
        {
            SendCommand("TW[19]", (int)Sensor.Socket.SocketNum);
        }

        private void ResetErrors()
        {
            SendCommand("TW[20]", (int)Sensor.Socket.SocketNum);
        }

        /// <summary>
        /// A false return from the drive is treated as failure. The message shows the attempted
        /// "name=value" assignment together with the text the drive returned in err.
        /// </summary>
        private void SendCommand(string paramName, int value)
        {
            string err;
            var toolIsOpen = Sensor.PageModel.ToolModel.SelectedDrive.SendParamCheckErr(paramName, value, out err, false);

            if (!toolIsOpen)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(paramName + "=" + value, err);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
