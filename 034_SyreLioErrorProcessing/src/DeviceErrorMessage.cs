/*
 * Holds one device error or notice for display: a code, message text, details and resolution, plus
 * flags for error versus notice, close state and an optional OK/Cancel prompt. The constructors
 * chain, so every instance starts with an unknown device family and IsClose false, and the five-
 * and six-argument forms also set mmcErrors to MMC_SUCCESS. Only ErrorMessage raises
 * PropertyChanged, so changes to other properties send no notification. CloseMessage runs the
 * reset command only when asked to and when that command is set and can execute.
 */
using System.ComponentModel;
using Common.Logging;
using System.Windows.Input;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.ErrorProcessing
{
    public class DeviceErrorMessage : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceErrorMessage));

        #region Constructors

        public DeviceErrorMessage()
        {
            DeviceFamilyType = DeviceFamilyType.Unknown;
            IsClose = false;
        }

        /// <summary>
        /// Chains through the five-argument constructor to the parameterless one, so
        /// DeviceFamilyType is first set to Unknown and then overwritten with type.
        /// </summary>
        public DeviceErrorMessage(DeviceFamilyType type, bool IsError, string CodeID, string ErrorMessage, string Details, string Resolution)
           : this(IsError, CodeID, ErrorMessage, Details, Resolution)
        {
            DeviceFamilyType = type;
            IsClose = false;
        }

        public DeviceErrorMessage(bool IsError, string CodeID, string ErrorMessage, string Details, string Resolution)
            : this()
        {
            this.IsError = IsError;
            this.CodeID = CodeID;
            this.ErrorMessage = ErrorMessage;
            this.Details = Details;
            this.Resolution = Resolution;
            IsClose = false;
            mmcErrors = MMCErrors.MMC_SUCCESS;
        }

        #endregion

        #region Public Properties

        public bool IsError { get; set; }
        public string CodeID { get; set; }

        public bool IsOkCancelMessage { get; set; }

        public string OkCancelMessage { get; set; }

        public DeviceFamilyType DeviceFamilyType { get; set; }
        public ICommand ResetErrorCommand { get; set; }
        public bool IsClose {get; set;}


        public bool ResetButtonRequired { 
            get { return resetButtonRequired; } 
            set { resetButtonRequired = value; } 
        }

        private string _errorMessage;
        private bool resetButtonRequired;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                // Raised on every set, even when the new value equals the old one.
                NotifyPropertyChanged("ErrorMessage");
            }
        }
        public string Details { get; set; }
        public string Resolution { get; set; }
        
        #endregion
  
        #region Public Methods

        /// <summary>
        /// Does not change IsClose itself; with the default false argument the call does nothing.
        /// </summary>
        public void CloseMessage(bool isClearErrorNeeded = false)
        {
            if (isClearErrorNeeded && ResetErrorCommand != null && ResetErrorCommand.CanExecute(null))
            {
                ResetErrorCommand.Execute(null);
            }
        }

        #endregion


        private void NotifyPropertyChanged(string name)
        {
            // The null check avoids an exception when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The parameterless constructor leaves this at the enum's default value, since only the
        /// other two constructors assign MMC_SUCCESS.
        /// </summary>
        public MMCErrors mmcErrors { get; set; }
    }
}
