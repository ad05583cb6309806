using System;
using System.ComponentModel;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.Target.Model;

namespace SyreLio.ErrorMapping.Model.Experiment
{
    /// <summary>
    /// Model for all the important parameters of the error correction table during an experiment
    /// </summary>
    public class ExperimentTableParameters : INotifyPropertyChanged
    {
        /// <summary>Raises when property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private double _conversionFactor;
        private ConnectionTypeEnum _connectionType;
        private ErrorMappingEditingModel _editingModelParameters;
        private ErrorMappingEditingModel _verificationEditingModelParameters;
        private double _errCorrValueOffset;
        /// <summary>Raises when GmasNetworkDriveName changed</summary>
        public EventHandler GmasNetworkDriveNameChanged;

        /// <summary>If true, no actual changes happen when parameters changed</summary>
        public bool IgnoreChanges;

        private string _gmasNetworkDriveName;
        private PositionEnum _position;
        private string _directAccessDriveName;
        private string _commandText;

        /// <summary>
        /// Initializes a new instance of the ExperimentTableParameters class.
        /// Default conversion factor if 1 to avoid division by zero.
        /// </summary>
        public ExperimentTableParameters()
        {
            // Set through the property so the zero-initialised field is replaced and the change
            // check passes.
            ConversionFactor = 1;
        }

        /// <summary>
        /// Gets or sets conversion factor for converting measurements from source unit into
        /// the table unit.
        /// </summary>
        public double ConversionFactor
        {
            get { return _conversionFactor; }
            set
            {
                if (_conversionFactor != value)
                {
                    _conversionFactor = value;
                    OnPropertyChanged("ConversionFactor");
                }
            }
        }

        /// <summary>
        /// Gets or sets type of connection for reading table from VEL
        /// </summary>
        public ConnectionTypeEnum ConnectionType
        {
            get { return _connectionType; }
            set
            {
                if (_connectionType != value)
                {
                    _connectionType = value;
                    OnPropertyChanged("ConnectionType");
                }
            }
        }

        /// <summary>
        /// Gets or sets model parameters for drawing
        /// </summary>
        public ErrorMappingEditingModel EditingModelParameters
        {
            get { return _editingModelParameters; }
            set
            {
                if (_editingModelParameters != value)
                {
                    _editingModelParameters = value;
                    OnPropertyChanged("EditingModelParameters");
                }
            }
        }

        /// <summary>
        /// Gets or sets model parameters for drawing the proofing/verification table
        /// </summary>
        public ErrorMappingEditingModel VerificationEditingModelParameters
        {
            get { return _verificationEditingModelParameters; }
            set
            {
                if (_verificationEditingModelParameters != value)
                {
                    _verificationEditingModelParameters = value;
                    OnPropertyChanged("VerificationEditingModelParameters");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this table is loaded from the verification file
        /// </summary>
        public bool IsLoadFromVerificationFile { get; set; }

        /// <summary>
        /// Gets or sets offset for the errorCorrection table launch value
        /// </summary>
        public double ErrCorrValueOffset
        {
            get { return _errCorrValueOffset; }
            set
            {
                if (_errCorrValueOffset != value)
                {
                    _errCorrValueOffset = value;
                    OnPropertyChanged("ErrCorrValueOffset");
                }
            }
        }

        /// <summary>
        /// Gets or sets name of the drive in the network to access the GMAS module.
        /// This Name must be on the network json
        /// </summary>
        public string GmasNetworkDriveName
        {
            get { return _gmasNetworkDriveName; }
            set
            {
                // While IgnoreChanges is true the assignment is dropped with no notification, and
                // the old name is kept. Only this property honours the flag; all other properties,
                // including DirectAccessDriveName, still change.
                if (!IgnoreChanges)
                {
                    if (_gmasNetworkDriveName != value)
                    {
                        _gmasNetworkDriveName = value;
                        OnPropertyChanged("GmasNetworkDriveName");

                        // Raised after PropertyChanged. GmasNetworkDriveNameChanged is a public
                        // delegate field rather than an event, so assigning it with = replaces
                        // every existing handler. Subscribe with += instead.
                        if (GmasNetworkDriveNameChanged != null)
                        {
                            GmasNetworkDriveNameChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the GMAS network drive according to a selected axis
        /// </summary>
        /// <param name="SelectedAxis">The selected axis which runs in the wanted GMAs network drive</param>
        public void SetGmasNetworkDrive(TargetModel SelectedAxis)
        {
            // A null axis clears the name. The assignment goes through the setter, so it is
            // dropped while IgnoreChanges is set; otherwise it raises both notifications.
            GmasNetworkDriveName = SelectedAxis == null ? null : SelectedAxis.Name;
        }

        /// <summary>
        /// Gets or sets the position of the table used for the experiment
        /// </summary>
        public PositionEnum Position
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
        /// Gets or sets name of the drive in the network to access the direct mode.
        /// This Name must be on the network json
        /// </summary>
        public string DirectAccessDriveName
        {
            get { return _directAccessDriveName; }
            set
            {
                // Strings compare by value, so assigning an equal name raises nothing.
                if (_directAccessDriveName != value)
                {
                    _directAccessDriveName = value;
                    OnPropertyChanged("DirectAccessDriveName");
                }
            }
        }

        /// <summary>
        /// Sets the Direct access network drive according to a selected axis
        /// </summary>
        /// <param name="SelectedAxis">The selected axis which runs in the wanted direct access network drive</param>
        public void SetDirectAccessDrive(TargetModel SelectedAxis)
        {
            // A null axis clears the name. Unlike the GMAS drive name, this assignment is not
            // gated by IgnoreChanges.
            DirectAccessDriveName = SelectedAxis == null ? null : SelectedAxis.Name;
        }

        /// <summary>
        /// Gets or sets command text used for the experiment
        /// </summary>
        public string CommandText
        {
            get { return _commandText; }
            set
            {
                if (_commandText != value)
                {
                    _commandText = value;
                    OnPropertyChanged("CommandText");
                }
            }
        }

        /// <summary>
        /// Calls OnPropertyChanged when property is changed
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
