/*
 * Holds the ECAM table configuration page. It has index, starting-position and gap values written
 * to EM registers, three mode choices written as true/false flags to MM registers, and an editable
 * row collection. Each register setter acts only on a real change: it raises OnPropertyChanged for
 * itself, and for its partner in a bounded pair, and calls OnParameterChanged. FirstIndex and
 * LastIndex, and MasterGap and LastGapShortening, carry Compare attributes naming each other, so
 * notifying both reruns the pair's validation. The setters store and send any value, and Range and
 * Compare only report errors through validation.
 */
namespace SyreLio.ApplicationTools.Model.ExternalReference
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Core.Resources.Properties;
    using SyreLio.Tuner.Model.Validation;
    using CompareAttribute = SyreLio.Tuner.Model.Validation.CompareAttribute;
    using ToolsResources = SyreLio.ApplicationTools.Model.Properties.Resources;

    public class EcamTableConfigurationPageModel : ApplicationToolsBaseModel
    {
        #region Constants
        /// <summary>
        /// FirstIndex property.
        /// </summary>
        public const string FirstIndex_PARAM = "FirstIndex";

        /// <summary>
        /// LastIndex property.
        /// </summary>
        public const string LastIndex_PARAM = "LastIndex";

        /// <summary>
        /// StartingPosition property.
        /// </summary>
        public const string StartingPosition_PARAM = "StartingPosition";

        /// <summary>
        /// MasterGap property.
        /// </summary>
        public const string MasterGap_PARAM = "MasterGap";

        /// <summary>
        /// LastGapShortening property.
        /// </summary>
        public const string LastGapShortening_PARAM = "LastGapShortening";

        /// <summary>
        /// RangeValidationErrorDA property.
        /// </summary>
        private const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        #endregion

        #region Private Members
        private TableTypeEnum _tableType;
        private int _firstIndex;
        private int _lastIndex;
        private int _startingPosition;
        private int _masterGap;
        private int _lastGapShortening;
        private InterpolationTypeEnum _interpolationType;
        private IndexSearchModeEnum _indexSearchMode;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the table type.
        /// </summary>
        /// <value>The table type.</value>
        public TableTypeEnum TableType
        {
            get
            {
                return _tableType;
            }

            set
            {
                if (_tableType != value)
                {
                    _tableType = value;
                    this.OnPropertyChanged("TableType", true);
                    // MM[2] is sent as a bool that is true only for NonConstantMasterGap; every
                    // other table type sends false.
                    this.OnParameterChanged("MM[2]", _tableType == TableTypeEnum.NonConstantMasterGap);                    
                }
            }
        }

        /// <summary>
        /// PTP EM[5] register
        /// </summary>
        [Range(1, 2048, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Compare(CompareOperator.LessThanOrEqualTo, "LastIndex", typeof(ToolsResources), @"LastIndexPropertyName")]
        public int FirstIndex
        {
            get
            {
                return _firstIndex;
            }

            set
            {
                if (_firstIndex != value)
                {
                    this._firstIndex = value;
                    this.OnPropertyChanged(FirstIndex_PARAM, true);
                    // LastIndex is notified too because its Compare attribute checks it against
                    // FirstIndex. Example: first 10 with last 5 flags both; changing first to 4
                    // clears both errors.
                    this.OnPropertyChanged(LastIndex_PARAM, true);
                    this.OnParameterChanged("EM[5]", this._firstIndex);
                }
            }
        }

        /// <summary>
        /// PTP EM[2] register
        /// </summary>
        [Compare(CompareOperator.graterThanOrEqual, "FirstIndex", typeof(ToolsResources), @"FirstIndexPropertyName")]
        [Range(2, 2048, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int LastIndex
        {
            get
            {
                return _lastIndex;
            }

            set
            {
                if (_lastIndex != value)
                {
                    this._lastIndex = value;
                    this.OnPropertyChanged(LastIndex_PARAM, true);
                    this.OnPropertyChanged(FirstIndex_PARAM, true);
                    this.OnParameterChanged("EM[2]", this._lastIndex);
                }
            }
        }

        /// <summary>
        /// PTP EM[3] register
        /// </summary>
        public int StartingPosition
        {
            get
            {
                return _startingPosition;
            }

            set
            {
                if (_startingPosition != value)
                {
                    // No range or compare rule applies, so any int is sent to EM[3].
                    this._startingPosition = value;
                    this.OnPropertyChanged(StartingPosition_PARAM, true);
                    this.OnParameterChanged("EM[3]", this._startingPosition);
                }
            }
        }

        /// <summary>
        /// PTP EM[4] register
        /// </summary>
        [Compare(CompareOperator.graterThanOrEqual, "LastGapShortening", typeof(ToolsResources), @"LastGapShorteningPropertyName")]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorFrom_DA") ]
        public int MasterGap
        {
            get
            {
                return _masterGap;
            }

            set
            {
                if (_masterGap != value)
                {
                    this._masterGap = value;
                    this.OnPropertyChanged(MasterGap_PARAM, true);
                    // LastGapShortening is re-notified because its Compare requires it to be at
                    // most MasterGap. Example: gap 10 with shortening 12 flags both; raising the
                    // gap to 12 satisfies both, since equality is allowed.
                    this.OnPropertyChanged(LastGapShortening_PARAM, true);
                    this.OnParameterChanged("EM[4]", this._masterGap);
                }
            }
        }

        /// <summary>
        /// PTP EM[7] register
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorFrom_DA")]
        [Compare(CompareOperator.LessThanOrEqualTo, "MasterGap", typeof(ToolsResources), @"MasterGapPropertyName")]
        public int LastGapShortening
        {
            get
            {
                return _lastGapShortening;
            }

            set
            {
                if (_lastGapShortening != value)
                {
                    // Zero is allowed for the shortening, while MasterGap's Range requires at
                    // least 1.
                    this._lastGapShortening = value;
                    this.OnPropertyChanged(LastGapShortening_PARAM, true);
                    this.OnPropertyChanged(MasterGap_PARAM, true);
                    this.OnParameterChanged("EM[7]", this._lastGapShortening);
                }
            }
        }

        /// <summary>
        /// Gets or sets the interpolation type.
        /// </summary>
        /// <value>The interpolation type.</value>
        public InterpolationTypeEnum InterpolationType
        {
            get
            {
                return _interpolationType;
            }

            set
            {
                if (_interpolationType != value)
                {
                    _interpolationType = value;
                    this.OnPropertyChanged("InterpolationType", true);
                    // Sent as a bool: true for Linear, false for any other interpolation type.
                    this.OnParameterChanged("MM[4]", _interpolationType == InterpolationTypeEnum.Linear);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index search mode.
        /// </summary>
        /// <value>The index search mode.</value>
        public IndexSearchModeEnum IndexSearchMode
        {
            get
            {
                return _indexSearchMode;
            }

            set
            {
                if (_indexSearchMode != value)
                {
                    _indexSearchMode = value;
                    this.OnPropertyChanged("IndexSearchMode", true);
                    // Sent as a bool: true for Direct, false for any other search mode.
                    this.OnParameterChanged("MM[5]", _indexSearchMode == IndexSearchModeEnum.Direct);
                }
            }
        }

        /// <summary>
        /// Gets or sets the edit table.
        /// </summary>
        /// <value>The edit table.</value>
        public ObservableCollection<TableRow> EditTable
        {
            get
            {
                return _editTable;
            }

            set
            {
                // Only replacing the collection raises this notification. Rows added, removed or
                // changed inside it are reported by ObservableCollection's own events, and no
                // register is sent in either case.
                if (_editTable != value)
                {
                    _editTable = value;
                    OnPropertyChanged("EditTable", true);
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection, so EditTable returns an empty collection rather than null
        /// until it is replaced; the setter does accept null.
        /// </summary>
        private ObservableCollection<TableRow> _editTable = new ObservableCollection<TableRow>();
        #endregion
    }
}
