/*
 * Holds the gain-scheduling settings for one tuning page and sends each edit to the target device.
 * Each numeric property setter stores the new value, raises a property-change notification, and
 * then calls OnModelPropertyChanged with a device parameter name such as "GS[4]". The high speed
 * range is sent one of two ways, chosen by the firmware version of the selected single-axis
 * target. It goes either as an absolute value on GS[13] or as an integer ratio of high to low
 * range on GS[6]. Four FilterRow collections hold the filter tables, and each table's selected-row
 * setter passes the row index with its own scheduling object to VelPosDesignData and then raises
 * that table's event. GetSchedulingIndex turns the selected PIP row into an index used by the base
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SyreLio.Core.UI;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A.AB;
using FilterType = SyreLio.Tuner.A.AB.FilterType;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.Validation;
using SyreLio.Target.Model.TargetDevices;
using Strings = SyreLio.Tuner.Model.Properties.Resources;
using SyreLio.Core.Base.Strings;
using System.Windows;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// Represents model of Scheduling tuning page.
    /// </summary>
    public class SchedulingPageModel : VelocityPositionBaseModel
    {
        #region Params

        /// <summary>
        /// Low Boundaries.
        /// </summary>
        public const string LowBoundaries_PARAM = "LowBoundaries";

        /// <summary>
        /// High Boundaries.
        /// </summary>
        public const string HighBoundaries_PARAM = "HighBoundaries";

        /// <summary>
        /// LowSpeedRange parameter.
        /// </summary>
        public const string LowSpeedRange_PARAM = "LowSpeedRange";

        /// <summary>
        /// HighSpeedRange parameter.
        /// </summary>
        public const string HighSpeedRange_PARAM = "HighSpeedRange";

        /// <summary>
        /// SettlingControllerTime parameter.
        /// </summary>
        public const string SettlingControllerTime_PARAM = "SettlingControllerTime";

        /// <summary>
        /// PIPFilter parameter.
        /// </summary>
        public const string PIPFilter_PARAM = "PIPFilter";

        /// <summary>
        /// VelFirstFilter parameter.
        /// </summary>
        public const string VelFirstFilter_PARAM = "VelFirstFilter";

        /// <summary>
        /// VelSecondFilter parameter.
        /// </summary>
        public const string VelSecondFilter_PARAM = "VelSecondFilter";

        /// <summary>
        /// PosFirstFilter parameter.
        /// </summary>
        public const string PosFirstFilter_PARAM = "PosFirstFilter";

        /// <summary>
        /// FilterUpTable parameter.
        /// </summary>
        public const string FilterUpTable_PARAM = "FilterUpTable";

        /// <summary>
        /// FilterDownTable parameter.
        /// </summary>
        public const string FilterDownTable_PARAM = "FilterDownTable";

        /// <summary>
        /// PositionErrorGain parameter.
        /// </summary>
        public const string PositionErrorGain_PARAM = "PositionErrorGain";
        #endregion

        /// <summary>
        /// Range validation error resource name.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        /// <summary>
        /// Events indicating that row from PIPF table was changed.
        /// </summary>
        public event EventHandler PIPRowChangedEvent;

        /// <summary>
        /// Events indicating that row from Vel1 table was changed.
        /// </summary>
        public event EventHandler Vel1RowChangedEvent;

        /// <summary>
        /// Events indicating that row from Vel2 table was changed.
        /// </summary>
        public event EventHandler Vel2RowChangedEvent;

        /// <summary>
        /// Events indicating that row from Pos table was changed.
        /// </summary>
        public event EventHandler PosRowChangedEvent;

        #region fields
        /// <summary>
        /// Defaults to 100. With the high range default of 6200, the GS[6] ratio sent on older
        /// firmware is 6200 / 100 = 62.
        /// </summary>
        private int _lowSpeedRange = 100;

        /// <summary>
        /// LowSpeedRange parameter.
        /// </summary>
        [Param("GS[1]")]
        [System.ComponentModel.DataAnnotations.Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "GS_1_PositiveErrorMessage")]
        public int LowSpeedRange
        {
            get
            {
                return _lowSpeedRange;
            }
            set
            {
                // Only a real change is notified and written. Assigning the same value again sends
                // nothing to the device.
                if (_lowSpeedRange != value)
                {
                    _lowSpeedRange = value;
                    OnPropertyChanged(LowSpeedRange_PARAM, true);
                    // Changing the low range sends GS[1], and on older firmware also the GS[6] ratio.
                    OnModelPropertyChanged(LowSpeedRange_PARAM, "GS[1]", LowSpeedRange);
                    // The version stays null unless the selected target is a
                    // SingleAxisTargetModel. A null version takes the same branch as firmware
                    // older than MaximumSpeedFirmwareVersion.
                    Version firmwareVersion = null;
                    if (ToolModel.SelectedTarget is SingleAxisTargetModel)
                    {
                        firmwareVersion = ((SingleAxisTargetModel)ToolModel.SelectedTarget).FirmwareMainVersion;
                    }
                    if (firmwareVersion == null || firmwareVersion < NotationConventions.MaximumSpeedFirmwareVersion)
                    {
                        // The ratio uses integer division and drops any remainder, so high 6200
                        // with low 150 sends 41. The zero check avoids a DivideByZeroException:
                        // the Range attribute only reports a validation error and does not stop a
                        // zero being stored. With a zero low range, the raw high range is sent
                        // instead.
                        OnModelPropertyChanged(HighSpeedRange_PARAM, "GS[6]", (_lowSpeedRange == 0) ? _highSpeedRange : (_highSpeedRange / _lowSpeedRange));
                    }
                }
            }
        }



        /// <summary>
        /// Defaults to 1500, inside the 100 to 3000 range. As with the other Range attributes here,
        /// values outside the range are still stored and sent, and only flagged by validation.
        /// </summary>
        private int _filterUpTable = 1500;


        /// <summary>
        /// FilterUpTable parameter.
        /// </summary>
        [Param("GS[4]")]
        [System.ComponentModel.DataAnnotations.Range(100, 3000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources),
            ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int FilterUpTable
        {
            get
            {
                return _filterUpTable;
            }
            set
            {
                if (_filterUpTable != value)
                {
                    _filterUpTable = value;
                    OnPropertyChanged(FilterUpTable_PARAM, true);
                    OnModelPropertyChanged(FilterUpTable_PARAM, "GS[4]", _filterUpTable);
                }
            }
        }

        /// <summary>
        /// Defaults to 1500 and is written to GS[5]. It has the same 100 to 3000 validation range
        /// as FilterUpTable.
        /// </summary>
        private int _filterDownTable = 1500;

        /// <summary>
        /// FilterDownTable parameter.
        /// </summary>
        [Param("GS[5]")]
        [System.ComponentModel.DataAnnotations.Range(100, 3000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources),
            ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int FilterDownTable
        {
            get
            {
                return _filterDownTable;
            }
            set
            {
                if (_filterDownTable != value)
                {
                    _filterDownTable = value;
                    OnPropertyChanged(FilterDownTable_PARAM, true);
                    OnModelPropertyChanged(FilterDownTable_PARAM, "GS[5]", _filterDownTable);
                }
            }
        }

        /// <summary>
        /// Defaults to 6200. The Param attribute names both GS[6] and GS[13] because the setter
        /// writes to one or the other, depending on firmware.
        /// </summary>
        private int _highSpeedRange = 6200;

        /// <summary>
        /// HighSpeedRange parameter.
        /// </summary>
        [Param("GS[6]", ParamName2 = "GS[13]")]
        [System.ComponentModel.DataAnnotations.Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "GreaterThan0ErrorMessage")]
        public int HighSpeedRange
        {
            get
            {
                return _highSpeedRange;
            }
            set
            {
                if (_highSpeedRange != value)
                {
                    _highSpeedRange = value;

                    // The UI notification always fires first. The device write that follows goes
                    // to only one of the two parameters.
                    OnPropertyChanged(HighSpeedRange_PARAM, true);

                    Version firmwareVersion = null;
                    if (ToolModel.SelectedTarget is SingleAxisTargetModel)
                    {
                        firmwareVersion = ((SingleAxisTargetModel)ToolModel.SelectedTarget).FirmwareMainVersion;
                    }
                    // Only a known version at or above MaximumSpeedFirmwareVersion gets the
                    // absolute value on GS[13]. A null version or an older one falls through to
                    // the ratio. This condition is the inverse of the one in the LowSpeedRange
                    // setter, so both setters agree on which firmware uses GS[6].
                    if (firmwareVersion  != null && firmwareVersion >= NotationConventions.MaximumSpeedFirmwareVersion)
                    {
                        OnModelPropertyChanged(HighSpeedRange_PARAM, "GS[13]", _highSpeedRange);
                    }
                    else
                    {
                        // Same ratio as in LowSpeedRange: high 6200 and low 100 send 62. A low
                        // range of zero sends the raw high range.
                        OnModelPropertyChanged(HighSpeedRange_PARAM, "GS[6]", (_lowSpeedRange == 0) ? _highSpeedRange : (_highSpeedRange / _lowSpeedRange));
                    }
                }
            }
        }

        private bool _isByCommand;

        /// <summary>
        /// If is true then scheduling done by command, otherwise by Feedback.
        /// </summary>
        [Param("GS[7]")]
        public bool IsByCommand
        {
            get
            {
                return _isByCommand;
            }
            set
            {
                // This setter has no equality check, unlike the numeric setters. Every assignment,
                // even with an unchanged value, raises the notification and writes GS[7] again.
                _isByCommand = value;
                OnPropertyChanged("IsByCommand", true);
                // The bool is passed as is. Whatever converts it for the device lies beyond this
                // method.
                OnModelPropertyChanged("IsByCommand", "GS[7]", IsByCommand);
            }
        }

        /// <summary>
        /// Defaults to 54, inside the validation range 0 to 1200, and is written to GS[10].
        /// </summary>
        private int _positionErrorGain = 54;

        /// <summary>
        /// PositionErrorGain parameter.
        /// </summary>
        [Param("GS[10]")]
        [System.ComponentModel.DataAnnotations.Range(0, 1200, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources),
ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int PositionErrorGain
        {
            get
            {
                return _positionErrorGain;
            }
            set
            {
                if (_positionErrorGain != value)
                {
                    _positionErrorGain = value;
                    OnPropertyChanged(PositionErrorGain_PARAM, true);
                    OnModelPropertyChanged(PositionErrorGain_PARAM, "GS[10]", _positionErrorGain);
                }
            }
        }


        /// <summary>
        /// Defaults to 0, which is the bottom of the 0 to 8000 validation range.
        /// </summary>
        private int _settlingControllerTime;

        /// <summary>
        /// Settling Controller Time.
        /// </summary>
        [Param("GS[11]")]
        [System.ComponentModel.DataAnnotations.Range(0, 8000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources),
ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int SettlingControllerTime
        {
            get
            {
                return _settlingControllerTime;
            }
            set
            {
                if (_settlingControllerTime != value)
                {
                    _settlingControllerTime = value;
                    OnPropertyChanged(SettlingControllerTime_PARAM, true);
                    OnModelPropertyChanged(SettlingControllerTime_PARAM, "GS[11]", SettlingControllerTime);
                }
            }
        }

        /// <summary>
        /// No Range attribute applies, so any int, negative ones included, passes validation and is
        /// written to GS[19].
        /// </summary>
        private int _lowBoundaries;

        /// <summary>
        /// LowBoundaries parameter.
        /// </summary>
        [Param("GS[19]")]
        public int LowBoundaries
        {
            get
            {
                return _lowBoundaries;
            }
            set
            {
                if (_lowBoundaries != value)
                {
                    _lowBoundaries = value;
                    OnPropertyChanged(LowBoundaries_PARAM, true);
                    OnModelPropertyChanged(LowBoundaries_PARAM, "GS[19]", LowBoundaries);
                }
            }
        }

        /// <summary>
        /// Like LowBoundaries, this has no validation range and is written to GS[20]. Nothing here
        /// checks that it is above LowBoundaries.
        /// </summary>
        private int _highBoundaries;

        /// <summary>
        /// HighBoundaries parameter.
        /// </summary>
        [Param("GS[20]")]
        public int HighBoundaries
        {
            get
            {
                return _highBoundaries;
            }
            set
            {
                if (_highBoundaries != value)
                {
                    _highBoundaries = value;
                    OnPropertyChanged(HighBoundaries_PARAM, true);
                    OnModelPropertyChanged(HighBoundaries_PARAM, "GS[20]", HighBoundaries);
                }
            }
        }

        private SensorID _selectedSensor;
        public SensorID SelectedSensor
        {
            get
            {
                return _selectedSensor;
            }
            set
            {
                // The selection is stored and notified only. No device parameter is written for
                // the sensor here.
                _selectedSensor = value;
                OnPropertyChanged("SelectedSensor", true);
            }
        }

        /// <summary>
        /// Swapping in a new collection raises PIPFilter_PARAM. Adding or removing rows in the
        /// current collection does not go through this setter, and nothing here sends the table
        /// contents to the device.
        /// </summary>
        private ObservableCollection<FilterRow> _pipFilter = new ObservableCollection<FilterRow>();
        public ObservableCollection<FilterRow> PIPFilter
        {
            get
            {
                return _pipFilter;
            }
            set
            {
                _pipFilter = value;
                OnPropertyChanged(PIPFilter_PARAM, true);
            }
        }

        /// <summary>
        /// Backs the first velocity filter table. Its selected row is tracked by SelectedVel1Row.
        /// </summary>
        private ObservableCollection<FilterRow> _velFirstFilter = new ObservableCollection<FilterRow>();
        public ObservableCollection<FilterRow> VelFirstFilter
        {
            get
            {
                return _velFirstFilter;
            }
            set
            {
                _velFirstFilter = value;
                OnPropertyChanged(VelFirstFilter_PARAM, true);
            }
        }

        /// <summary>
        /// Backs the second velocity filter table. Its selected row is tracked by SelectedVel2Row.
        /// </summary>
        private ObservableCollection<FilterRow> _velSecondFilter = new ObservableCollection<FilterRow>();
        public ObservableCollection<FilterRow> VelSecondFilter
        {
            get
            {
                return _velSecondFilter;
            }
            set
            {
                _velSecondFilter = value;
                OnPropertyChanged(VelSecondFilter_PARAM, true);
            }
        }

        /// <summary>
        /// Backs the first position filter table. Its selected row is tracked by SelectedPosRow.
        /// </summary>
        private ObservableCollection<FilterRow> _posFirstFilter = new ObservableCollection<FilterRow>();
        public ObservableCollection<FilterRow> PosFirstFilter
        {
            get
            {
                return _posFirstFilter;
            }
            set
            {
                _posFirstFilter = value;
                OnPropertyChanged(PosFirstFilter_PARAM, true);
            }
        }

        /// <summary>
        /// This setter and the next two only store and notify. No equality check or device write is
        /// done for filter types.
        /// </summary>
        private FilterType _firstVelFilter;
        public FilterType FirstVelFilter
        {
            get
            {
                return _firstVelFilter;
            }
            set
            {
                _firstVelFilter = value;
                OnPropertyChanged(FirstVelFilter_PARAM, true);
            }
        }

        private FilterType _secondVelFilter;
        public FilterType SecondVelFilter
        {
            get
            {
                return _secondVelFilter;
            }
            set
            {
                _secondVelFilter = value;
                OnPropertyChanged(SecondVelFilter_PARAM, true);
            }
        }

        private FilterType _firstPosFilter;
        public FilterType FirstPosFilter
        {
            get
            {
                return _firstPosFilter;
            }
            set
            {
                _firstPosFilter = value;
                OnPropertyChanged(FirstPosFilter_PARAM, true);
            }
        }

        /// <summary>
        /// Passed to VelPosDesignData when a Vel1 row is selected. It is null until assigned, and
        /// the null is passed through as is.
        /// </summary>
        private VelocityDesignScheduling _firstVelScheduling;
        public VelocityDesignScheduling FirstVelScheduling
        {
            get
            {
                return _firstVelScheduling;
            }
            set
            {
                _firstVelScheduling = value;
                OnPropertyChanged("FirstVelScheduling", true);
            }
        }

        /// <summary>
        /// Passed to VelPosDesignData when a Vel2 row is selected.
        /// </summary>
        private VelocityDesignScheduling _secondVelScheduling;
        public VelocityDesignScheduling SecondVelScheduling
        {
            get
            {
                return _secondVelScheduling;
            }
            set
            {
                _secondVelScheduling = value;
                OnPropertyChanged("SecondVelScheduling", true);
            }
        }

        /// <summary>
        /// Passed to VelPosDesignData when a position-table row is selected, despite its
        /// velocity-named type.
        /// </summary>
        private VelocityDesignScheduling _firstPosScheduling;
        public VelocityDesignScheduling FirstPosScheduling
        {
            get
            {
                return _firstPosScheduling;
            }
            set
            {
                _firstPosScheduling = value;
                OnPropertyChanged("FirstPosScheduling", true);
            }
        }

        private ObservableCollection<SensorID> _sensorsList = new ObservableCollection<SensorID>();
        /// <summary>
        /// Represents the list of all sensors available.
        /// </summary>
        public ObservableCollection<SensorID> SensorsList
        {
            get { return _sensorsList; }
            // Replacing the list notifies bindings under "SensorsList". It does not reset
            // SelectedSensor, so the old selection may no longer be in the new list.
            set { _sensorsList = value; OnPropertyChanged("SensorsList", true); }
        }

        #region Desing Data

        private FilterRow _selectedPIPRow;
        /// <summary>
        /// Gets or sets the selected row of PID matrix
        /// </summary>
        public FilterRow SelectedPIPRow
        {
            get { return _selectedPIPRow; }
            set
            {

                // The comparison uses the reference or Equals of FilterRow. Selecting the same row
                // again does nothing, so neither the design data nor subscribers are notified
                // twice.
                if (SelectedPIPRow != value)
                {
                    _selectedPIPRow = value;
                    OnPropertyChanged("SelectedPIPRow", true);
                    // Clearing the selection to null skips the design-data update, because
                    // RowIndex cannot be read. The event below is still raised.
                    if (_selectedPIPRow != null)
                    {
                        // The PIP table uses SelectedScheduling rather than one of the three
                        // scheduling properties declared here. The row index goes unchanged to the
                        // design data.
                        VelPosDesignData.OnSelectedRowIndexChanged(_selectedPIPRow.RowIndex, SelectedScheduling);
                    }

                    // The null check skips raising when nothing is subscribed. The event is raised
                    // after the design data has been told the new index, so handlers see the
                    // updated state.
                    if (PIPRowChangedEvent != null)
                    {
                        PIPRowChangedEvent(this, new EventArgs());
                    }
                }
            }
        }

        private FilterRow _selectedVel1Row;
        /// <summary>
        /// Gets or sets the selected row of PID matrix
        /// </summary>
        public FilterRow SelectedVel1Row
        {
            get { return _selectedVel1Row; }
            set
            {
                // Same pattern as SelectedPIPRow: store, notify, update the design data for a
                // non-null row, then raise the table's event.
                if (SelectedVel1Row != value)
                {
                    _selectedVel1Row = value;
                    OnPropertyChanged("SelectedVel1Row", true);
                    if (_selectedVel1Row != null)
                    {
                        // The first velocity table pairs its row index with FirstVelScheduling.
                        VelPosDesignData.OnSelectedRowIndexChanged(_selectedVel1Row.RowIndex, FirstVelScheduling);
                    }
                    if (Vel1RowChangedEvent != null)
                    {
                        Vel1RowChangedEvent(this, new EventArgs());
                    }
                }
            }
        }

        private FilterRow _selectedVel2Row;
        /// <summary>
        /// Gets or sets the selected row of PID matrix
        /// </summary>
        public FilterRow SelectedVel2Row
        {
            get { return _selectedVel2Row; }
            set
            {
                // As in the other selected-row setters, a repeat selection of the same row is
                // ignored.
                if (SelectedVel2Row != value)
                {
                    _selectedVel2Row = value;
                    OnPropertyChanged("SelectedVel2Row", true);
                    if (_selectedVel2Row != null)
                    {
                        // The second velocity table pairs its row index with SecondVelScheduling.
                        VelPosDesignData.OnSelectedRowIndexChanged(_selectedVel2Row.RowIndex, SecondVelScheduling);
                    }
                    if (Vel2RowChangedEvent != null)
                    {
                        Vel2RowChangedEvent(this, new EventArgs());
                    }
                }
            }
        }

        private FilterRow _selectedPosRow;
        /// <summary>
        /// Gets or sets the selected row of PID matrix
        /// </summary>
        public FilterRow SelectedPosRow
        {
            get { return _selectedPosRow; }
            set
            {
                // Only a changed selection goes on to the design data and the event.
                if (SelectedPosRow != value)
                {
                    _selectedPosRow = value;
                    OnPropertyChanged("SelectedPosRow", true);
                    if (_selectedPosRow != null)
                    {
                        // The position table pairs its row index with FirstPosScheduling.
                        VelPosDesignData.OnSelectedRowIndexChanged(_selectedPosRow.RowIndex, FirstPosScheduling);
                    }
                    if (PosRowChangedEvent != null)
                    {
                        PosRowChangedEvent(this, new EventArgs());
                    }
                }
            }
        }

        #endregion Desing Data

        #endregion

        /// <summary>
        /// Gets the index of scheduling.
        /// </summary>
        /// <returns></returns>
        public override int GetSchedulingIndex()
        {
            // Only the PIP table selection decides the result. Selections in the velocity and
            // position tables have no effect here.
            if (SelectedPIPRow != null)
            {
                // Subtracts one from RowIndex, so a row with RowIndex 1 gives 0 and RowIndex 5
                // gives 4.
                return SelectedPIPRow.RowIndex - 1;
            }

            // Fixed fallback returned whenever no PIP row is selected, including after the
            // selection is cleared to null.
            return 62;
        }
    }
}
