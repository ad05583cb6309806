/*
 * Edits the parameters of a drive error mapping table and passes each change on as a numbered
 * "PC[n]" parameter through OnParameterChanged. The model owns a current DriveErrorTableModel and
 * subscribes to its events. It also holds an optional experiment table that is kept in step only
 * for the modulo settings. Most setters compare before storing, so assigning an equal value raises
 * nothing. ModuloMode and ModuloPosition write straight into ErrorTableModel, so a table must be
 * assigned before either of them is set.
 */
using System;

namespace SyreLio.ErrorMapping.Model.Editing
{
    public class DriveErrorMappingEditingModel : ErrorMappingEditingModel, IDeviceErrorMappingEditingModel
    {
        /// <summary>
        /// This is a public delegate field rather than an event. It is raised with this model as
        /// sender whenever the current table reports that its inserted values changed.
        /// </summary>
        public EventHandler ErrorTableModel_ChangedEvent;
        public event EventHandler DriveModuloModeChangedEvent;
        /// <summary>
        /// Invoked when the current table sends a modulo warning. It stays null, and nothing is
        /// called, until a caller assigns it.
        /// </summary>
        public WarningModuloMode WarnOnModulo;
        private Dimension1 _listDimension;
        private DriveErrorTableModel _errorTableModel;
        private Dimension1 _experimentListDimension;
        private DriveErrorTableModel _experimentErrorTableModel;
        private Dimension1 _selectedListDimension;
        /// <summary>
        /// True by default, so grid points start out shown as columns and rows.
        /// </summary>
        private bool _onTableGridPoints = true;
        private bool _moduloMode;
        private double _moduloPosition;
        /// <summary>
        /// Starts at 1, and the Socket setter never stores 0.
        /// </summary>
        private int _socket = 1;
        private ArrayMappedEnum _arrayMapped;
        private int _fromIndex;

        public DriveErrorMappingEditingModel()
        {
            // Assigned first because the FromIndex and ModuloPosition setters below both
            // dereference ErrorTableModel. Setting it also subscribes to the table's events.
            ErrorTableModel = new DriveErrorTableModel();
            // The backing field starts at 0, so this raises PC[4] and a recomputed PC[5]. For
            // example, with a 10-point table PC[5] becomes 10 + 1 - 1 = 10.
            FromIndex = 1;
            // Changing from 0 to 1 sets RollOverPosition on the table and raises PC[8]. The
            // experiment table is still null, so it is skipped.
            ModuloPosition = 1;
            ArrayMapped = ArrayMappedEnum.NT;
            // ListDimension has not been set yet, so both values are null and this assignment
            // raises no event.
            SelectedListDimension = ListDimension;
        }

        /// <summary>
        /// Defines the Dimension1 of the mapping table
        /// </summary>
        public Dimension1 ListDimension
        {
            get { return _listDimension; }
            set
            {
                if (_listDimension != value)
                {
                    _listDimension = value;
                    OnPropertyChanged("ListDimension");
                }
            }
        }

        /// <summary>
        /// Defines the array that holds
        /// all the points in the table
        /// </summary>
        public DriveErrorTableModel ErrorTableModel
        {
            get { return _errorTableModel; }
            set
            {
                if (_errorTableModel != value)
                {
                    // Detaches from the previous table so that only the current table's events
                    // reach this model.
                    if (_errorTableModel != null)
                    {
                        ErrorTableModel.IsInsertValuesChangedEvent -= ErrorTableModel_IsInsertValuesChanged;
                        ErrorTableModel.ParameterChanged -= ErrorTableModel_ParameterChanged;
                        ErrorTableModel.IsParamsLegalChangedEvent -= ErrorTableModel_IsParamsLegalChanged;
                        ErrorTableModel.SendWarningModuloMode -= ErrorTableModel_SendWarningModuloMode;
                    }
                    _errorTableModel = value;
                    // Null is accepted. In that case no handlers are attached and
                    // GetCanCreateTable returns false.
                    if (_errorTableModel != null)
                    {
                        ErrorTableModel.IsInsertValuesChangedEvent += ErrorTableModel_IsInsertValuesChanged;
                        ErrorTableModel.ParameterChanged += ErrorTableModel_ParameterChanged;
                        ErrorTableModel.IsParamsLegalChangedEvent += ErrorTableModel_IsParamsLegalChanged;
                        ErrorTableModel.SendWarningModuloMode += ErrorTableModel_SendWarningModuloMode;
                    }

                    OnPropertyChanged("ErrorTableModel");
                }
            }
        }

        /// <summary>
        /// Defines the experiment Dimension1
        /// </summary>
        public Dimension1 ExperimentListDimension
        {
            get { return _experimentListDimension; }
            set
            {
                if (_experimentListDimension != value)
                {
                    _experimentListDimension = value;
                    OnPropertyChanged("ExperimentListDimension");
                }
            }
        }

        /// <summary>
        /// Defines the experiment ErrorTableModel reprsenting the mapping table
        /// </summary>
        public DriveErrorTableModel ExperimentErrorTableModel
        {
            get { return _experimentErrorTableModel; }
            set
            {
                if (_experimentErrorTableModel != value)
                {
                    _experimentErrorTableModel = value;
                    OnPropertyChanged("ExperimentErrorTableModel");
                }
            }
        }

        /// <summary>
        ///  Defines the selected Dimension1 - Real or Experiment
        /// </summary>
        public Dimension1 SelectedListDimension
        {
            get { return _selectedListDimension; }
            set
            {
                if (_selectedListDimension != value)
                {
                    _selectedListDimension = value;
                    OnPropertyChanged("SelectedListDimension");
                }
            }
        }

        /// <summary>
        /// Defines wheter the show the grid points as columns and rows
        /// </summary>
        public bool OnTableGridPoints
        {
            get { return _onTableGridPoints; }
            set
            {
                // There is no equality check here, so every set raises the change notification.
                _onTableGridPoints = value;
                OnPropertyChanged("OnTableGridPoints");
            }
        }

        /// <summary>
        /// Defines whether modulo correction should be used in the calculations
        /// </summary>
        public bool ModuloMode
        {
            set
            {
                if (_moduloMode != value)
                {
                    _moduloMode = value;
                    OnPropertyChanged("ModuloMode");

                    //Must be set for ApplyOnTarget()
                    ErrorTableModel.IsModulo = value;
                    if (ExperimentErrorTableModel != null) ExperimentErrorTableModel.IsModulo = value; //Set in order to sync printings (ShowGraph)
                    // Raised only after both tables carry the new flag, so listeners read
                    // consistent state.
                    if (DriveModuloModeChangedEvent != null) DriveModuloModeChangedEvent(this, EventArgs.Empty);
                }
            }
            get { return _moduloMode; }
        }

        /// <summary>
        /// Value of modulo for example (0.180) for Encoder 
        /// </summary>
        public double ModuloPosition
        {
            set
            {
                if (_moduloPosition != value)
                {
                    _moduloPosition = value;
                    // The roll-over position follows the modulo position on both tables, and PC[8]
                    // is raised only after the tables are updated.
                    ErrorTableModel.RollOverPosition = value;
                    if (ExperimentErrorTableModel != null) ExperimentErrorTableModel.RollOverPosition = value;
                    OnPropertyChanged("ModuloPosition");
                    OnParameterChanged("PC[8]", _moduloPosition);
                }
            }
            get { return _moduloPosition; }
        }

        /// <summary>
        /// Defines the socket down which we send the error mapping command
        /// </summary>
        public int Socket
        {
            get { return _socket; }
            set
            {
                if (_socket != value)
                {
                    // The comparison uses the raw value, so setting 0 while the socket is 1 still
                    // passes. It stores 1 and raises PC[2] with 1.
                    _socket = value == 0 ? 1: value;
                    OnPropertyChanged("Socket");
                    OnParameterChanged("PC[2]", _socket);
                }
            }
        }

        /// <summary>
        /// Defines whether all the actual points that form the table ar true or false or not mapped
        /// </summary>
        public ArrayMappedEnum ArrayMapped
        {
            get { return _arrayMapped; }
            set
            {
                if (_arrayMapped != value)
                {
                    _arrayMapped = value;
                    OnPropertyChanged("ArrayMapped");
                    // Sent as the enum's integer value, not its name.
                    OnParameterChanged("PC[3]", (int)_arrayMapped);
                }
            }
        }

        /// <summary>
        /// Defines the start index for error mapping command
        /// </summary>
        public int FromIndex
        {
            get { return _fromIndex; }
            set
            {
                if (_fromIndex != value)
                {
                    _fromIndex = value;
                    OnPropertyChanged("FromIndex");
                    // Routed through the table handler instead of OnParameterChanged, so PC[5],
                    // the end index, is recomputed and raised before PC[4]. For example, 20 points
                    // with FromIndex 5 gives PC[5] = 20 + 5 - 1 = 24.
                    ErrorTableModel_ParameterChanged("PC[4]", _fromIndex);
                }
            }
        }

        /// <summary>
        /// Tells weather the current table was changed (since last table increment point)
        /// </summary>
        public bool IsChangedTarget { get; set; }

        public override bool GetCanCreateTable
        {
            get
            {
                // A table can be created only when one exists and its parameters are legal.
                return ErrorTableModel != null && ErrorTableModel.ParamsLegal;                
            }
        }

        #region Event handlers

        public void ErrorTableModel_IsInsertValuesChanged(object sender, EventArgs e)
        {
            // Relays the event with this model as sender instead of the table.
            if (ErrorTableModel_ChangedEvent != null) ErrorTableModel_ChangedEvent(this, EventArgs.Empty);
        }

        public void ErrorTableModel_IsParamsLegalChanged(object sender, EventArgs e)
        {
            // Tells listeners to re-read GetCanCreateTable, which depends on ParamsLegal.
            if(CanCreateTableEvent != null) CanCreateTableEvent(this, EventArgs.Empty);
        }

        private void ErrorTableModel_ParameterChanged(string ChangedParamName, object value)
        {
            // A PC[5] value coming from the table is not passed on as it is. It is replaced by the
            // last index: the number of points plus FromIndex minus one.
            if (ChangedParamName == "PC[5]")
            {
                value = ErrorTableModel.NumberOfPoint + FromIndex - 1;

            }
            else if (ChangedParamName == "PC[4]")
            {
                // A new start index also shifts the end index, so PC[5] is raised first and PC[4]
                // follows at the end of this method.
                object v = ErrorTableModel.NumberOfPoint + FromIndex - 1;
                OnParameterChanged("PC[5]", v);
            }
            OnParameterChanged(ChangedParamName, value);
        }

        private void ErrorTableModel_SendWarningModuloMode(int newInterval, ArrayMappedEnum arrayName)
        {
            // Passes this model's own ArrayMapped value along with the new interval.
            if (WarnOnModulo != null) WarnOnModulo(newInterval, ArrayMapped);
        }
        #endregion
    }
}
