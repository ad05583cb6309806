/*
 * Backs the dialog that edits the recording trigger of the selected target. It builds a tree of
 * trigger sources that can be searched and filtered, keeps the enable flags for the delay, slope
 * and level controls in step with the chosen source and slope, and on save writes a TriggerSetup
 * back into the model's recording setup. The constructor builds the tree through InitSignalsList,
 * which takes the multi-axis path when the model has GmasAxes and the drive path otherwise. It
 * then selects the target's current trigger and replays its slope through the matching command.
 * Selecting a source sets flags through TriggerSourceSelect or TrigerSourceSelectGmas, and the
 * slope executors then decide which of High, Low and SlopeLevel are editable. Most tree nodes
 * share FilterSignals as their view filter, so search and the extended-list toggle only refresh
 * views instead of rebuilding the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using SyreLio.Core.Model;
using SyreLio.Core.Base.Errors;
using SyreLio.Tools.Model;
using SyreLio.ErrorProcessing.Properties;
using System.Windows.Forms;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.Action;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System.Collections;
using System.ComponentModel;

using GalaSoft.MvvmLight.Command;
using TriggerSetup = SyreLio.Recorder.Model.Setup.TriggerSetup;

namespace SyreLio.Recorder.ViewModel
{
    public class TriggerEditViewModel : INotifyPropertyChanged, IHelpService
    {
        #region Fields

        /// <summary>
        /// Starts as Unsearch. The SearchText setter switches it to Search as soon as the text is
        /// non-empty.
        /// </summary>
        private SearchStatus _showSearchResults = SearchStatus.Unsearch;
        /// <summary>
        /// Default view over the top-level group list. Only AddSignalsNotSimpliq assigns it, so it
        /// stays null on the SimplIQ and multi-axis paths, which is why the ExtendedSignalsList
        /// setter checks it before use.
        /// </summary>
        private ICollectionView _signalsMetaDataCollectionView;
        private string _searchText;

        
        /// <summary>
        /// Turned on in the constructor for gold drives, and by AddGmasCategoriesNode when any
        /// listed signal has a non-empty NameUser. FilterSignals applies its user-signal
        /// restriction only while this is true.
        /// </summary>
        private bool _isExtendedSignalsOptionVisible;

        /// <summary>
        /// The constructor loads this from the settings directly rather than through the property,
        /// so no refresh or settings write happens during construction.
        /// </summary>
        private bool _extendedSignalsList;

        private List<bool> _booleanTriggerValues = new List<bool>() { true, false };
        private List<HierarchicalSignalMD> _signalMetaDataList = new List<HierarchicalSignalMD>();

        /// <summary>
        /// FilterSignals compares MetaData.NameUser with this value. While the extended list is off
        /// and the option is visible, signals whose NameUser differs are hidden.
        /// </summary>
        private const string USER = "User";

        #endregion

        #region SetupRecordingDialog using model

        /// <summary>
        /// FilterSignals reads _searchText, so the field must be stored before any view is
        /// refreshed.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                
                // Whitespace-only text counts as a search here, but FilterSignals tests with
                // IsNullOrWhiteSpace and lets every item through for such text.
                if (string.IsNullOrEmpty(SearchText))
                {
                    ShowSearchResults = SearchStatus.Unsearch;
                }
                else
                {
                    ShowSearchResults = SearchStatus.Search;
                }

                // Nested views are refreshed before their parent because a parent's filter result
                // for a group node depends on that node's ChildrenCollectionView.IsEmpty. If the
                // parent ran first, a group whose matches had just disappeared would stay visible.
                foreach (var hier in SignalMetaDataList)
                {
                    // Only the first child is inspected to tell a node of sub-groups from a node
                    // of signals. GetGroupNode builds each child list with a single element type,
                    // so that list holds either all groups or no groups.
                    if (hier.Children.Count > 0 && hier.Children[0] is HierarchicalSignalMD)
                    {
                        foreach (HierarchicalSignalMD child in hier.Children)
                        {
                            child.ChildrenCollectionView.Refresh();
                        }

                        hier.ChildrenCollectionView.Refresh();
                    }
                    else
                    {
                        hier.ChildrenCollectionView.Refresh();
                    }
                }

                OnPropertyChanged("SearchText");
            }
        }

        public bool IsExtendedSignalsOptionVisible
        {
            get { return _isExtendedSignalsOptionVisible; }
            set
            {
                _isExtendedSignalsOptionVisible = value;
                OnPropertyChanged("IsExtendedSignalsOptionVisible");
            }
        }

        public bool ExtendedSignalsList
        {
            get { return _extendedSignalsList; }
            set
            {
                // The field is set first because both refresh calls below and FilterSignals read
                // it.
                _extendedSignalsList = value;

                // Nested views are refreshed first so that the top-level filter sees current
                // IsEmpty values.
                RefreshSignalsBySearch(_signalMetaDataList);

                if (_signalsMetaDataCollectionView != null)
                {
                    RefreshSignalsMetaDataFilter();
                }
                // Persisted so that the next dialog the constructor opens starts with the same
                // choice.
                EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel.ExtendedSignalsListForTriggers = value;

                OnPropertyChanged("ExtendedSignalsList");
            }
        }

        /// <summary>
        /// True for any selected target that is not a Maestro and not one of the three SimpleIQ
        /// drive types listed. The constructor uses it to show the extended-signals option.
        /// </summary>
        public bool IsGoldDrive
        {
            get
            {
                return !Model.ToolModel.SelectedTarget.IsMaestro() &&
                    Model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQ &&
                    Model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQGMASHost &&
                    Model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQGMASNetwork;
            }
        }

        public SearchStatus ShowSearchResults
        {
            get { return _showSearchResults; }
            set
            {
                _showSearchResults = value;
                OnPropertyChanged("ShowSearchResults");
            }
        }

        SignalsSetupEditorBaseModel _model;
        /// <summary>
        /// The setter raises no change notification. The constructor stores the model through the
        /// field.
        /// </summary>
        public SignalsSetupEditorBaseModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        bool _isGmas;
        /// <summary>
        /// Set by InitSignalsList from whether the model has GmasAxes. It decides whether the GMAS
        /// or the drive enable-flag table is applied when a source is selected.
        /// </summary>
        public bool IsGmas
        {
            get { return _isGmas; }
            set
            {
                if (_isGmas != value)
                {
                    _isGmas = value;
                    OnPropertyChanged("IsGmas");
                }
            }
        }
        object _signalMetaDataSelected;
        /// <summary>
        /// Group nodes are not accepted as a selection. The field keeps its previous value and the
        /// source flags are untouched, but the target-based slope refresh below still runs on the
        /// kept selection and the change is still announced.
        /// </summary>
        public object SignalMetaDataSelected
        {
            get { return _signalMetaDataSelected; }
            set
            {
                if (!(value is HierarchicalSignalMD))
                {
                    _signalMetaDataSelected = value;
                    // Announces Source first so the displayed name follows the new selection
                    // before the flags change.
                    OnPropertyChanged("Source");
                    // Stays SIGNAL for a SignalSetup or a null value. It is replaced by the
                    // trigger's own Type only when a TriggerSetup is selected, because
                    // MetaDataSelected is null in that case.
                    TriggerSetupType sourceType = TriggerSetupType.SIGNAL;
                    SignalSetup setup = MetaDataSelected;
                    if (setup != null)
                    {
                        LevelUnit = setup.MetaData == null ? string.Empty : setup.MetaData.NameUnit;
                        // A GMAS signal whose PIData.DataType is "0" may keep only NEWTRIGG,
                        // EXPRESSION, HYST_NEG or HYST_NEG_POS, and any other slope is moved to
                        // EXPRESSION. For other signals, those four slopes fall back to EITHER.
                        if (IsGmas && setup.PIData != null && setup.PIData.DataType == "0")
                        {
                            if (SlopeTypeGmas != TriggerSlopeGmas.NEWTRIGG &&
                                SlopeTypeGmas != TriggerSlopeGmas.EXPRESSION &&
                                SlopeTypeGmas != TriggerSlopeGmas.HYST_NEG &&
                                SlopeTypeGmas != TriggerSlopeGmas.HYST_NEG_POS)
                            {
                                SlopeTypeGmas = TriggerSlopeGmas.EXPRESSION;
                                // The executor repeats the assignment, then recomputes the GMAS
                                // level flags for the forced slope.
                                SetSlopeTypeGmasExecute(TriggerSlopeGmas.EXPRESSION);
                            }
                        }
                        else
                        {
                            if (SlopeTypeGmas == TriggerSlopeGmas.NEWTRIGG || SlopeTypeGmas == TriggerSlopeGmas.EXPRESSION ||
                                SlopeTypeGmas == TriggerSlopeGmas.HYST_NEG || SlopeTypeGmas == TriggerSlopeGmas.HYST_NEG_POS)
                            {
                                SlopeTypeGmas = TriggerSlopeGmas.EITHER;
                                SetSlopeTypeGmasExecute(TriggerSlopeGmas.EITHER);
                            }
                        }
                    }
                    else
                    {
                        // A selection that is not a signal has no unit, so the "Level" caption is
                        // cleared.
                        LevelUnit = string.Empty;
                        if (value is TriggerSetup)
                        {
                            sourceType = ((TriggerSetup)value).Type;
                        }
                    }
                    // The flag table must match the kind of controls the view is showing for this
                    // target family.
                    if (IsGmas)
                    {
                        TrigerSourceSelectGmas(sourceType);
                    }
                    else
                    {
                        TriggerSourceSelect(sourceType);
                    }
                }

                // Reads the stored field, not value, so a rejected group node reuses the previous
                // selection's target. The slope is applied again after the source flags change, so
                // a UNION slope on a source that disables the union button is demoted to HIGH by
                // SetSlopeTypeExecute.
                TargetModel theSelectedTarget = null;
                if ((_signalMetaDataSelected as TriggerSetup) != null)
                {
                    theSelectedTarget = ((TriggerSetup)_signalMetaDataSelected).Target;
                }
                if ((_signalMetaDataSelected as SignalSetup) != null)
                {
                    theSelectedTarget = ((SignalSetup)_signalMetaDataSelected).Target;
                }
                if (theSelectedTarget != null)
                {
                    // These four SimpleIQ target types use the drive slope executor. Every other
                    // target, or a target that cannot be resolved, uses the GMAS executor or skips
                    // the refresh.
                    if (theSelectedTarget.TargetType == TargetType.DriveSimpleIQ ||
                    theSelectedTarget.TargetType == TargetType.DriveSimpleIQGMASHost ||
                    theSelectedTarget.TargetType == TargetType.EASSERVO_SIMPLIQ_DRIVE ||
                    theSelectedTarget.TargetType == TargetType.GMAS_SIMPLIQ_DRIVE
                    )
                    {
                        SetSlopeTypeExecute(this.SlopeType);
                    }
                    else
                    {
                        SetSlopeTypeGmasExecute(this.SlopeTypeGmas);
                    }

                }

                OnPropertyChanged("SignalMetaDataSelected");
            }
        }
        /// <summary>
        /// Null whenever the selection is a TriggerSetup or nothing has been selected.
        /// </summary>
        public SignalSetup MetaDataSelected
        {
            get { return _signalMetaDataSelected as SignalSetup; }
        }

        /// <summary>
        /// Gives the display name of the current source. Triggers without a signal show their own
        /// Name. Signals are qualified by target, axis or socket, and otherwise fall back to
        /// MetaDataSelected.Name.
        /// </summary>
        public string Source
        {
            get
            {
                if (MetaDataSelected == null)
                {
                    if (_signalMetaDataSelected is TriggerSetup)
                    {
                        TriggerSetup trgSetup = _signalMetaDataSelected as TriggerSetup;
                        if (trgSetup.TriggerSignal == null && trgSetup.Target != null)
                        {
                            // For these target types a signal-less trigger is prefixed with the
                            // target name. For example, target "Axis1" with trigger "Level" shows
                            // "Axis1.Level".
                            if (trgSetup.Target.TargetType == TargetType.EASSERVO_DIRECT_SERVO_MASTER || trgSetup.Target.TargetType == TargetType.MAESTRO_DIRECT_BACK_PANNEL ||
                                trgSetup.Target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                                trgSetup.Target.TargetType == TargetType.GMAS_MICRO_SIMPLIQ_DRIVE)
                            {
                                return string.Format("{0}.{1}", trgSetup.Target.Name, trgSetup.Name);
                            }
                        }
                        return trgSetup.Name;
                    }
                    return string.Empty;
                }

                // Plain metadata, extended metadata marked InAxes, or any PI data takes the
                // qualified-name path. Extended metadata outside axes with no PI data falls
                // through to the bare Name.
                if ((MetaDataSelected.MetaData != null && !(MetaDataSelected.MetaData is SignalMetaDataEx))||
                    (MetaDataSelected.MetaData is SignalMetaDataEx && ((SignalMetaDataEx)MetaDataSelected.MetaData).InAxes)||
                    (MetaDataSelected.PIData != null))
                {
                    SignalSetup setup = _signalMetaDataSelected as SignalSetup;
                    if (setup != null)
                    {
                        string signalsName;
                        // Preference order is MetaData.Name, then PIData.Name, and PIData.Alias
                        // when the PI name is empty.
                        if (setup.MetaData != null)
                        {
                            signalsName = setup.MetaData.Name;
                        }
                        else if (string.IsNullOrEmpty(setup.PIData.Name))
                        {
                            signalsName = setup.PIData.Alias;
                        }
                        else
                        {
                            signalsName = setup.PIData.Name;
                        }

                        // On a Maestro the target name is used as a prefix. Otherwise the axis or
                        // socket number is formatted into the name.
                        if (Model.ToolModel.SelectedTarget.IsMaestro())
                        {
                            return string.Format("{0}.{1}", setup.Target.Name, signalsName);
                        }
                        else
                        {
                            if (setup.MetaData != null && setup.MetaData.AxisRelated)
                            {
                                // Axis numbers are shown one-based and socket numbers as stored.
                                // AxisOrSocketIndex 0 gives axis 1 but socket 0, which matches the
                                // group names built in AddSignalsNotSimpliq.
                                return string.Format(SyreLio.Recorder.Action.Properties.Resources.AxisRelatedSignalNameFormat, setup.AxisOrSocketIndex + 1, signalsName);
                            }
                            else if (setup.MetaData != null && setup.MetaData.SocketRelated)
                            {
                                return string.Format(SyreLio.Recorder.Action.Properties.Resources.SocketRelatedSignalNameFormat, setup.AxisOrSocketIndex, signalsName);
                            }
                            else
                            {
                                return signalsName;
                            }
                        }
                    }
                }

                return MetaDataSelected.Name;
            }
        }

        /// <summary>
        /// The getter adds a caption to the stored unit. For example, unit "A" reads back as "Level
        /// A", and an empty or null unit gives an empty string. The setter compares against the raw
        /// unit.
        /// </summary>
        public string LevelUnit
        {
            get
            {
                return string.IsNullOrEmpty(_levelUnit) ? string.Empty : "Level " +
                _levelUnit;
            }
            set
            {
                if (_levelUnit != value)
                {
                    _levelUnit = value;
                    OnPropertyChanged("LevelUnit");
                }
            }
        }

        public List<bool> BooleanTriggerValues
        {
            get { return _booleanTriggerValues; }
            set { _booleanTriggerValues = value; }
        }

        /// <summary>
        /// Replacing the list does not rebuild _signalsMetaDataCollectionView. The tree builders
        /// add to the backing field directly.
        /// </summary>
        public List<HierarchicalSignalMD> SignalMetaDataList
        {
            get { return _signalMetaDataList; }
            set
            {
                _signalMetaDataList = value;
                OnPropertyChanged("SignalMetaDataList");
            }
        }

        private TriggerSlope _slopeType = TriggerSlope.UNION;
        /// <summary>
        /// The setter is private, so only the slope helpers and the constructor change it. The save
        /// step copies it into the trigger.
        /// </summary>
        public TriggerSlope SlopeType
        {
            get { return _slopeType; }
            private set
            {
                _slopeType = value;
                OnPropertyChanged("SlopeType");

            }
        }

        private TriggerSlopeGmas _slopeTypeGmas = TriggerSlopeGmas.NOSLOPE;
        /// <summary>
        /// Starts as NOSLOPE. SetSlopeTypeGmasExecute and the constructor are the places that
        /// assign it.
        /// </summary>
        public TriggerSlopeGmas SlopeTypeGmas
        {
            get { return _slopeTypeGmas; }
            private set
            {
                _slopeTypeGmas = value;
                OnPropertyChanged("SlopeTypeGmas");
            }
        }

        private string _delay = "0";
        /// <summary>
        /// Input is normalised to carry a percent sign. For example, "30" becomes "30 %", and text
        /// that already contains "%" is kept as typed. The initial "0" has no sign until assigned,
        /// and SaveTriggersExecute strips the sign before parsing.
        /// </summary>
        public string Delay
        {
            get { return _delay; }
            set
            {
                if (!value.Contains("%"))
                {
                    _delay = value.Trim() + " %";
                }
                else
                {
                    _delay = value;
                }
                OnPropertyChanged("Delay");
            }
        }

        private bool _delayEnabled;

        /// <summary>
        /// Cleared for the DELAY source in both flag tables. Every other handled source type
        /// enables it.
        /// </summary>
        public bool DelayEnabled
        {
            get { return _delayEnabled; }
            set
            {
                if (_delayEnabled != value)
                {
                    _delayEnabled = value;
                    OnPropertyChanged("DelayEnabled");
                }
            }
        }

        private bool _levelEnabled;
        private string _levelUnit;

        /// <summary>
        /// Low and High are also announced so that bound validation re-runs when the level inputs
        /// become editable or read-only.
        /// </summary>
        public bool LevelEnabled
        {
            get { return _levelEnabled; }
            set
            {
                if (_levelEnabled != value)
                {
                    _levelEnabled = value;
                    OnPropertyChanged("LevelEnabled");
                    OnPropertyChanged("Low");
                    OnPropertyChanged("High");
                }
            }
        }

        private bool _highEnabled;
        public bool HighEnabled
        {
            get { return _highEnabled; }
            set
            {
                if (_highEnabled != value)
                {
                    _highEnabled = value;
                    OnPropertyChanged("HighEnabled");
                }
            }
        }

        private bool _lowEnabled;
        public bool LowEnabled
        {
            get { return _lowEnabled; }
            set
            {
                if (_lowEnabled != value)
                {
                    _lowEnabled = value;
                    OnPropertyChanged("LowEnabled");
                };
            }
        }

        private bool _slopeLevelEnabled;
        public bool SlopeLevelEnabled
        {
            get { return _slopeLevelEnabled; }
            set
            {
                if (_slopeLevelEnabled != value)
                {
                    _slopeLevelEnabled = value;
                    OnPropertyChanged("SlopeLevelEnabled");
                }
            }
        }

        private bool _gmasSlopeEnabled;
        /// <summary>
        /// Disabling clears HighEnabled and LowEnabled even when the flag was already off. A GMAS
        /// source without a slope therefore leaves no pair of level fields editable.
        /// </summary>
        public bool GmasSlopeEnabled
        {
            get { return _gmasSlopeEnabled; }
            set
            {
                if (_gmasSlopeEnabled != value)
                {
                    _gmasSlopeEnabled = value;
                    OnPropertyChanged("GmasSlopeEnabled");
                }
                if (!_gmasSlopeEnabled)
                {
                    this.HighEnabled = this.LowEnabled = false;
                }
            }
        }

        private bool _btnUnionEnabled;
        /// <summary>
        /// Enables the drive UNION button. SetSlopeTypeExecute also reads this flag and turns a
        /// UNION request into HIGH when it is off.
        /// </summary>
        public bool BtnUnionEnabled
        {
            get { return _btnUnionEnabled; }
            set
            {
                if (_btnUnionEnabled != value)
                {
                    _btnUnionEnabled = value;
                    OnPropertyChanged("BtnUnionEnabled");
                }
            }
        }

        private bool _btnHighEnabled;
        /// <summary>
        /// Enables the drive HIGH slope button. It is set only for the DIGITAL and SIGNAL sources.
        /// </summary>
        public bool BtnHighEnabled
        {
            get { return _btnHighEnabled; }
            set
            {
                if (_btnHighEnabled != value)
                {
                    _btnHighEnabled = value;
                    OnPropertyChanged("BtnHighEnabled");
                }
            }
        }

        private bool _btnLowEnabled;
        /// <summary>
        /// Enables the drive LOW slope button, under the same source rules as the HIGH button.
        /// </summary>
        public bool BtnLowEnabled
        {
            get { return _btnLowEnabled; }
            set
            {
                if (_btnLowEnabled != value)
                {
                    _btnLowEnabled = value;
                    OnPropertyChanged("BtnLowEnabled");
                }
            }
        }

        private double _low;

        /// <summary>
        /// Low, High and SlopeLevel each announce all three, so validation rules that compare the
        /// fields are re-evaluated together.
        /// </summary>
        public double Low
        {
            get { return _low; }
            set
            {
                _low = value;
                OnPropertyChanged("Low");
                OnPropertyChanged("High");
                OnPropertyChanged("SlopeLevel");
            }
        }

        private double _high;

        public double High
        {
            get { return _high; }
            set
            {
                _high = value;
                OnPropertyChanged("High");
                OnPropertyChanged("Low");
                OnPropertyChanged("SlopeLevel");
            }
        }

        private double _slopeLevel;

        public double SlopeLevel
        {
            get { return _slopeLevel; }
            set
            {
                _slopeLevel = value;
                OnPropertyChanged("High");
                OnPropertyChanged("Low");
                OnPropertyChanged("SlopeLevel");
            }
        }

        /// <summary>
        /// Tells GetHighValue and GetLowValue which of High or Low the single SlopeLevel field
        /// feeds on save. SetHigh, SetLow and SetLevel set it.
        /// </summary>
        private bool _isSlopeLevelHigh;

        /// <summary>
        /// Filled once by InitDelayAvailableValues as pairs of percent value and caption for the
        /// delay choices.
        /// </summary>
        public List<KeyValuePair<int, string>> DelayAvailableValues { get; set; }

        private bool? _isCloseDialog;
        /// <summary>
        /// Nullable. Save and cancel both set it to true, and its change notification is raised on
        /// every assignment.
        /// </summary>
        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            set
            {
                _isCloseDialog = value;
                OnPropertyChanged("IsCloseDialog");
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. The commands must exist before they are executed below. The
        /// gold-drive check must run before the tree is built so that FilterSignals sees the
        /// option's visibility. The tree builders select the global DELAY entry, which the stored
        /// trigger then replaces.
        /// </summary>
        public TriggerEditViewModel(SignalsSetupEditorBaseModel model)
        {
            _model = model;
            this.SetSlopeTypeCommand = new RelayCommand<TriggerSlope>((st) => this.SetSlopeTypeExecute(st));
            this.SetSlopeTypeGmasCommand = new RelayCommand<TriggerSlopeGmas>((st) => this.SetSlopeTypeGmasExecute(st));
            this.SaveTriggersCommand = new RelayCommand(() => this.SaveTriggersExecute());
            this.CancelCommand = new RelayCommand(() => this.CancelExecute());
            _extendedSignalsList = EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel.ExtendedSignalsListForTriggers;

            if (this.IsGoldDrive)
            {
                this.IsExtendedSignalsOptionVisible = true;
            }

            InitSignalsList();
            InitDelayAvailableValues();

            // Looks up the selected target's setup through the indexer and reads its trigger
            // without a null check. The rest of the constructor dereferences trigger.
            RecordingSetup setup = model.ToolModel.RecordingSetups[model.ToolModel.SelectedTarget];
            TriggerSetup trigger = setup.TriggerSetup;
            
            
            // A trigger that wraps a signal is shown through that signal so Source and the units
            // reflect it. Otherwise the TriggerSetup itself is selected, which runs the source
            // flag table for its Type.
            if (trigger.TriggerSignal != null)
            {
                this.SignalMetaDataSelected = trigger.TriggerSignal;
            }
            else
            {
                this.SignalMetaDataSelected = trigger;
            }
            // The family in use has its slope replayed through its command so that its enable
            // flags are recomputed. The other family's slope is only stored, so saving does not
            // lose it.
            if (model.ToolModel.IsGmas)
            {
                SlopeType = trigger.SlopeType;
                SetSlopeTypeGmasCommand.Execute(trigger.SlopeTypeGmas);
                if (trigger != null)
                {
                    if (trigger.TriggerSignal != null)
                    {
                        SignalsUtils signalsUtils = new SignalsUtils();
                        // Runs after the selection above on the stored trigger signal, and only on
                        // the GMAS path.
                        signalsUtils.UpdateSignalNameByUU(trigger.TriggerSignal, false);
                    }
                }
            }
            else
            {
                SlopeTypeGmas = trigger.SlopeTypeGmas;
                this.SetSlopeTypeCommand.Execute(trigger.SlopeType);
            }

            
            
            // A trigger with an empty Name stops here. Delay keeps its unsigned "0" and all level
            // values stay 0.
            if (trigger.Name.Equals(String.Empty))
            {
                return;
            }
            this.Delay = (trigger.Delay).ToString();
            // The conversion reads SignalMetaDataSelected, so the levels must be loaded after the
            // selection is made.
            this.High = ValueConversionIfNeeded(trigger.High, true);
            this.Low = ValueConversionIfNeeded(trigger.Low, true);
            // SlopeLevel takes whichever stored level is non-zero, preferring High. For example,
            // High 0 and Low 2.5 give a SlopeLevel of 2.5.
            this.SlopeLevel = this.High == 0 ? this.Low : this.High;
        }

        /// <summary>
        /// Produces eleven entries from 0 to 100 in steps of 10. For example, i = 3 gives the pair
        /// (30, "30 %").
        /// </summary>
        protected void InitDelayAvailableValues()
        {
            DelayAvailableValues = new List<KeyValuePair<int, string>>();

            var step = 0;
            for (int i = 0; i <= 10; i++)
            {
                step = i * 10;
                DelayAvailableValues.Add(new KeyValuePair<int, string>(step, step + " %"));
            }
        }

        /// <summary>
        /// The GMAS path sets IsGmas before building, because building selects the DELAY entry and
        /// that selection must use the GMAS flag table. If both model lists are null, no tree is
        /// built and IsGmas stays false.
        /// </summary>
        private void InitSignalsList()
        {
            if (_model.GmasAxes != null)
            {
                IsGmas = true;
                AddSignalsGmas();
            }
            else
            {
                if (_model.SignalMetaDataList != null)
                {
                    AddSignals();
                    IsGmas = false;
                }
            }
        }

        /// <summary>
        /// Works in two stages. While the extended list is off and the option is visible, signals
        /// that are not user signals are rejected and group nodes are decided by whether their own
        /// view is empty. After that, a blank search accepts everything, triggers and signals match
        /// by case-insensitive substring of the trimmed text, group nodes pass when non-empty, and
        /// anything else is rejected.
        /// </summary>
        private bool FilterSignals(object item)
        {
            var signalSetup = item as SignalSetup;

            if (!this.ExtendedSignalsList && this.IsExtendedSignalsOptionVisible)
            {
                if (signalSetup != null)
                {
                    // Signals without metadata, such as PI-only entries, are not rejected here and
                    // go on to the search test.
                    if (signalSetup.MetaData != null && signalSetup.MetaData.NameUser != USER)
                    {
                        return false;
                    }
                }
                else
                {
                    var hierarchicalMD = item as HierarchicalSignalMD;
                    if (hierarchicalMD != null)
                    {
                        // Returns before the search test, so a group with visible children is
                        // shown even when its own name does not match.
                        return !hierarchicalMD.ChildrenCollectionView.IsEmpty;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(_searchText))
            {
                return true;
            }

            var trgrSetup = item as TriggerSetup;
            if (trgrSetup != null)
            {
                // Matching is a lowercase substring test. For example, the search " vel " matches
                // a trigger named "Velocity Error".
                return trgrSetup.Name.ToLower().Contains(_searchText.Trim().ToLower());
            }

            if (signalSetup != null)
            {
                return signalSetup.Name.ToLower().Contains(_searchText.Trim().ToLower());
            }

            var search = item as HierarchicalSignalMD;
            return search != null && !search.ChildrenCollectionView.IsEmpty;
        }

        /// <summary>
        /// Builds the Global group for drive targets: a DELAY trigger, a LEVEL trigger and six
        /// DIGITAL triggers. It then adds either the fixed SimplIQ groups or groups taken from
        /// signal metadata.
        /// </summary>
        private void AddSignals()
        {
            TargetModel target = Model.ToolModel.SelectedTarget;
            HierarchicalSignalMD globalGroup = new HierarchicalSignalMD { Name = Properties.Resources.TreeGlobal };
            globalGroup.Children = new List<TriggerSetup>();
            globalGroup.ChildrenCollectionView = CollectionViewSource.GetDefaultView(globalGroup.Children);
            globalGroup.ChildrenCollectionView.Filter = FilterSignals;

            _signalMetaDataList.Add(globalGroup);

            globalGroup.Children.Add(new TriggerSetup(target, TriggerSetupType.DELAY));
            // Selecting the DELAY entry while it is the only child applies the DELAY flag table
            // before the other entries exist.
            SignalMetaDataSelected = globalGroup.Children[0];
            TriggerSetup setup = new TriggerSetup(target, TriggerSetupType.LEVEL);
            globalGroup.Children.Add(setup);

            for (int i = 0; i < 6; i++)
            {
                string digitalInputName = Properties.Resources.DigitalInput + " " + (i + 1);
                // Each digital input gets metadata keyed 1002 + i. For i = 0 to 5 that gives keys
                // 1002 to 1007 and names ending in " 1" to " 6".
                SignalMetaData metaDatadi = new SignalMetaData(1002 + i, 0, 0, digitalInputName);
                SignalSetup signal = new SignalSetup() { MetaData = metaDatadi, Name = digitalInputName, Target = target };
                globalGroup.Children.Add(new TriggerSetup(signal, TriggerSetupType.DIGITAL));

            }
            if (target.IsSimplIQDrive())
            {
                // Refreshes the Global view so its filter covers the entries just added. The
                // metadata-grouped path refreshes all groups later instead.
                globalGroup.ChildrenCollectionView.Refresh();
                AddSignalsSimpliq();
            }
            else
            {
                AddSignalsNotSimpliq();
            }
        }



        /// <summary>
        /// Fills eight named groups, in the order shown, from fixed lists of signal keys.
        /// AddVectorsNode skips any key the model does not contain, so a group can end up empty.
        /// </summary>
        private void AddSignalsSimpliq()
        {
            int[] velocity = {
                                1, 9, 16, 63, 71, 72, 92, 93, 96, 97, 115, 121, 122, 124
                            };

            int[] position = {
                                2, 3, 5, 8, 47, 58, 64, 94, 95
                            };
            int[] currents = {
                                6, 10, 11, 14, 15, 21, 22, 23, 24, 32, 33, 34, 51, 52, 53, 54, 61, 62, 86
                            };

            int[] inputs = {
                                4, 12, 13, 73, 104, 105
                            };

            int[] voltage = {
                                7, 41, 42, 43, 46
                              };

            int[] system = {
                                27, 28, 29, 44, 45, 48, 49, 50, 68, 80, 81, 82, 83, 84, 85
                            };

            int[] general = {
                                19, 20, 30, 31, 35, 36, 37, 38, 39, 40, 55, 56, 57, 59, 60, 65, 66, 67, 69, 70,
                                74, 75, 76, 77, 78, 79, 87, 88, 89, 90, 91, 98, 99, 100, 101, 102, 103, 106, 107, 108,
                                109, 110, 111, 112, 113, 114, 116, 117, 123, 125
                           };
            int[] control = {
                                17, 18, 25, 26
                            };
            AddVectorsNode("Velocity", velocity);
            AddVectorsNode("Position", position);
            AddVectorsNode("Current", currents);
            AddVectorsNode("Inputs", inputs);
            AddVectorsNode("Voltage", voltage);
            AddVectorsNode("System", system);
            AddVectorsNode("General", general);
            AddVectorsNode("Control", control);
        }
        /// <summary>
        /// Scans every model signal and adds those that CheckNodeType accepts for the description's
        /// node type. Only desc.NodeType takes part in the test.
        /// </summary>
        private void AddGmasSignalsNode(GmasNodeDescription desc, HierarchicalSignalMD hierarchicalSignal)
        {
            foreach (KeyValuePair<SignalKey, SignalSetup> signal in this._model.SignalMetaDataList)
            {
                SignalSetup signalMD = signal.Value;

                if (!CheckNodeType((int)signal.Key, desc, signalMD))
                {
                    continue;
                }

                hierarchicalSignal.Children.Add(signalMD);
            }
        }

        /// <summary>
        /// Refreshes the second-level views before each top-level node's view, because group
        /// filtering depends on children's IsEmpty. Deeper levels are not refreshed here.
        /// </summary>
        private void RefreshSignalsBySearch(List<HierarchicalSignalMD> signalMetaDataList)
        {
            foreach (var hier in signalMetaDataList)
            {
                foreach (var hh in hier.Children)
                {
                    var hSetup = hh as HierarchicalSignalMD;
                    if (hSetup != null)
                    {
                        hSetup.ChildrenCollectionView.Refresh();
                    }
                }
                hier.ChildrenCollectionView.Refresh();
            }
        }

        /// <summary>
        /// Precondition: _signalsMetaDataCollectionView must already exist. With the extended list
        /// on, the top-level filter is removed, so empty groups stay visible there while nested
        /// views keep their own filters.
        /// </summary>
        private void RefreshSignalsMetaDataFilter()
        {
            if (_extendedSignalsList)
            {
                _signalsMetaDataCollectionView.Filter = null;
            }
            else
            {
                _signalsMetaDataCollectionView.Filter = FilterSignals;
            }

            _signalsMetaDataCollectionView.Refresh();
        }

        /// <summary>
        /// Signals without a NameGroup are left out. Axis- and socket-related signals go under a
        /// main "axis" or "socket" node with a sub-group per NameGroup, and the rest go to a
        /// top-level group per NameGroup. The top-level view is created only after the list is
        /// complete.
        /// </summary>
        private void AddSignalsNotSimpliq()
        {
            foreach (SignalSetup signal in _model.SignalMetaDataList.Values)
            {
                if (!String.IsNullOrEmpty(signal.MetaData.NameGroup))
                {
                    if (signal.MetaData.AxisRelated)
                    {
                        // Uses a one-based axis number, so index 0 lands under the group formatted
                        // with 1. Socket groups use the raw index, matching the Source formatting.
                        this.AddHierarchicalGroupNode(signal, string.Format(Properties.Resources.AxisNameFormat, (signal.AxisOrSocketIndex + 1)));
                    }
                    else if (signal.MetaData.SocketRelated)
                    {
                        this.AddHierarchicalGroupNode(signal, string.Format(Properties.Resources.SocketNameFormat, signal.AxisOrSocketIndex));
                    }
                    else
                    {
                        this.AddSignalsGroupNode(signal);
                    }
                }
            }

            RefreshSignalsBySearch(_signalMetaDataList);

            _signalsMetaDataCollectionView = CollectionViewSource.GetDefaultView(_signalMetaDataList);

            RefreshSignalsMetaDataFilter();
        }

        /// <summary>
        /// Builds or reuses a two-level path: the main node in the top-level list holds sub-groups,
        /// and the sub-group holds the signal.
        /// </summary>
        private void AddHierarchicalGroupNode(SignalSetup signal, string mainGroupName)
        {
            HierarchicalSignalMD mainGroupNode = GetGroupNode(mainGroupName, _signalMetaDataList, hasInternalGroups: true);
            HierarchicalSignalMD groupNode = GetGroupNode(signal.MetaData.NameGroup, mainGroupNode.Children, hasInternalGroups: false);
            groupNode.Children.Add(signal);
        }

        /// <summary>
        /// Looks up an existing node by exact, case-sensitive name, so duplicates merge into the
        /// first match. Otherwise it creates a node whose child list type follows
        /// hasInternalGroups, gives it a filtered view and appends it. The SearchText setter relies
        /// on that child type when it checks Children[0].
        /// </summary>
        private HierarchicalSignalMD GetGroupNode(string groupName, IList hierarchicalList, bool hasInternalGroups = false)
        {
            foreach (HierarchicalSignalMD node in hierarchicalList)
            {
                if (node.Name.Equals(groupName))
                {
                    return node;
                }
            }

            // A new node is appended last, so groups appear in the order in which their first
            // signal was met.
            HierarchicalSignalMD hierarchicalNode = new HierarchicalSignalMD { Name = groupName };
            if (hasInternalGroups)
            {
                hierarchicalNode.Children = new List<HierarchicalSignalMD>();
            }
            else
            {
                hierarchicalNode.Children = new List<SignalSetup>();
            }

            hierarchicalNode.ChildrenCollectionView = CollectionViewSource.GetDefaultView(hierarchicalNode.Children);
            hierarchicalNode.ChildrenCollectionView.Filter = FilterSignals;
            hierarchicalList.Add(hierarchicalNode);

            return hierarchicalNode;
        }

        private void AddSignalsGroupNode(SignalSetup signal)
        {
            HierarchicalSignalMD groupNode = GetGroupNode(signal.MetaData.NameGroup, _signalMetaDataList);
            groupNode.Children.Add(signal);
        }

        /// <summary>
        /// The Global node here holds only a DELAY trigger, and its view gets no filter, so search
        /// and the extended-list toggle do not hide it. Selecting that trigger applies the GMAS
        /// DELAY flags before the axis nodes are added.
        /// </summary>
        private void AddSignalsGmas()
        {
            if (_model.GmasAxes == null)
            {
                return;
            }
            HierarchicalSignalMD global = new HierarchicalSignalMD { Name = Properties.Resources.TreeGlobal };
            global.Children = new List<object>();
            _signalMetaDataList.Add(global);
            global.Children.Add(new TriggerSetup(this.Model.ToolModel.SelectedTarget, TriggerSetupType.DELAY));
            global.ChildrenCollectionView = CollectionViewSource.GetDefaultView(global.Children);
            this.SignalMetaDataSelected = global.Children[0];

            // Each GmasAxes entry passes its value as the node description and its key as the
            // second argument of AddGmasSignalsNode.
            foreach (var axis in this._model.GmasAxes)
            {
                this.AddGmasSignalsNode(axis.Value, axis.Key);
            }
        }


        /// <summary>
        /// Reuses a top-level node whose name equals desc.Name, or creates one. Targets that are
        /// not Maestro and not micro SimpleIQ get a Global sub-node holding a LEVEL trigger.
        /// Category sub-nodes follow in recording order, then the PI nodes, and finally the node's
        /// filtered view is created.
        /// </summary>
        private void AddGmasCategoriesNode(GmasNodeDescription desc, TargetModel target)
        {
            HierarchicalSignalMD node = _signalMetaDataList.FirstOrDefault(item => item.Name.Equals(desc.Name));
            if (node == null)
            {
                node = new HierarchicalSignalMD();
                node.Children = new List<HierarchicalSignalMD>();
                node.Name = desc.Name;
                SignalMetaDataList.Add(node);
            }
            if (!target.IsMaestro())
            {
                if (target.TargetType != TargetType.GMAS_MICRO_SIMPLIQ_DRIVE)
                {
                    TriggerSetup setup = new TriggerSetup(target, TriggerSetupType.LEVEL);
                    // This Global sub-node's view wraps a separate list built with the same
                    // trigger, and no filter is set on it.
                    node.Children.Add(new HierarchicalSignalMD { Name = Properties.Resources.TreeGlobal, Children = new List<TriggerSetup> { setup }, ChildrenCollectionView = CollectionViewSource.GetDefaultView(new List<TriggerSetup> { setup }) });
                }
            }
            int index = 1;
            int numIterations = 0;
            var util = new SignalsUtils();
            // Walks integer keys 1, 2, 3 and so on until it has found as many keys as
            // GmasRecOrderList holds. For example, keys {1, 2, 4} are visited at 1, 2, 3 and 4,
            // and the loop stops after the third hit.
            while (numIterations < _model.GmasRecOrderList.Count)
            {
                if (_model.GmasRecOrderList.ContainsKey(index))
                {
                    numIterations++;
                    string subCategory = _model.GmasRecOrderList[index];
                    // Sub-category names missing from GmasCategoriesList, and categories that
                    // yield no signals, add no sub-node.
                    if (_model.GmasCategoriesList.ContainsKey(subCategory))
                    {
                        List<SignalSetup> signals = GetSignalsByCategory(_model.GmasCategoriesList[subCategory], desc);
                        if (signals.Count > 0)
                        {
                            foreach (var signal in signals)
                            {
                                if (!string.IsNullOrEmpty(signal.MetaData.NameUser))
                                {
                                    // A single signal with a user name is enough to show the
                                    // extended-signals option, which in turn turns on the
                                    // user-signal filtering in FilterSignals.
                                    this.IsExtendedSignalsOptionVisible = true;
                                }
                                if (signal.Target is GMASNetworkTargetModel)
                                {
                                    util.UpdateSignalNameByUU(signal, false);
                                }
                            }

                            HierarchicalSignalMD subNode = new HierarchicalSignalMD { Name = subCategory, Children = signals, ChildrenCollectionView = CollectionViewSource.GetDefaultView(signals) };
                            subNode.ChildrenCollectionView.Filter = FilterSignals;
                            node.Children.Add(subNode);
                        }
                    }
                }
                index++;
            }
            AddPiCategories(node, desc);

            // Created after all children are added. When the node already existed, its previous
            // view is replaced.
            node.ChildrenCollectionView = CollectionViewSource.GetDefaultView(node.Children);
            node.ChildrenCollectionView.Filter = FilterSignals;
        }

        /// <summary>
        /// Collects the description's PI signals by direction, excluding data types "7", "8", "11"
        /// and "12". It adds an "Input PI" and an "Output PI" node under the axis, and only for
        /// directions that have signals.
        /// </summary>
        private void AddPiCategories(HierarchicalSignalMD parentAxis, GmasNodeDescription desc)
        {
            var inputPI = desc.SignalSetups.Where(s => s.PIData != null && s.PIData.InOutType == InOutputTypeEnum.Input &&
                s.PIData.DataType != "7" && s.PIData.DataType != "8" && s.PIData.DataType != "11" && s.PIData.DataType != "12");

            HierarchicalSignalMD inputGeneralSetups = new HierarchicalSignalMD { Name = "Input PI", Children = inputPI != null ? inputPI.ToList() : null, ChildrenCollectionView = inputPI != null ? CollectionViewSource.GetDefaultView(inputPI.ToList()) : null };
            inputGeneralSetups.ChildrenCollectionView.Filter = FilterSignals;
            var outputPI = desc.SignalSetups.Where(s => s.PIData != null && s.PIData.InOutType == InOutputTypeEnum.Output &&
                s.PIData.DataType != "7" && s.PIData.DataType != "8" && s.PIData.DataType != "11" && s.PIData.DataType != "12");
            HierarchicalSignalMD outputGeneralSetups = new HierarchicalSignalMD { Name = "Output PI", Children = outputPI != null ? outputPI.ToList() : null, ChildrenCollectionView = inputPI != null ? CollectionViewSource.GetDefaultView(outputPI.ToList()) : null };
            outputGeneralSetups.ChildrenCollectionView.Filter = FilterSignals;

            if (((inputPI != null && inputPI.Count() > 0) || (outputPI != null && outputPI.Count() > 0)))
            {
                if (inputGeneralSetups.Children != null && inputGeneralSetups.Children.Count > 0)
                {
                    parentAxis.Children.Add(inputGeneralSetups);
                }
                if (outputGeneralSetups.Children != null && outputGeneralSetups.Children.Count > 0)
                {
                    parentAxis.Children.Add(outputGeneralSetups);
                }
            }
        }

        /// <summary>
        /// Selects the signals whose metadata category equals cat. Signals without metadata are
        /// skipped.
        /// </summary>
        private List<SignalSetup> GetSignalsByCategory(int cat, GmasNodeDescription nodeDescription)
        {
            var signals = nodeDescription.SignalSetups.Where(s => s.MetaData != null && s.MetaData.Cat == cat);
            if (signals == null)
            {
                return null;
            }
            return signals.ToList();
        }


        /// <summary>
        /// Reads the metadata through the model's dictionary by key, not through data. Non-extended
        /// metadata passes for every node type. GeneralMasters accepts only signals outside axes,
        /// IO and groups, while Axes, IOs and Groups each require their own flag. Other node types
        /// pass everything.
        /// </summary>
        private bool CheckNodeType(int number, GmasNodeDescription desc, SignalSetup data)
        {
            var mData = this._model.SignalMetaDataList[(SignalKey)number].MetaData as SignalMetaDataEx;
            if (mData != null)
            {
                switch (desc.NodeType)
                {
                    case GmasNodeType.GeneralMasters:
                        if (mData.InAxes || mData.InIO || mData.InGroup)
                        {
                            return false;
                        }
                        break;
                    case GmasNodeType.Axes:
                        if (!mData.InAxes)
                        {
                            return false;
                        }
                        break;
                    case GmasNodeType.IOs:
                        if (!mData.InIO)
                        {
                            return false;
                        }
                        break;
                    case GmasNodeType.Groups:
                        if (!mData.InGroup)
                        {
                            return false;
                        }
                        break;
                }

            }

            return true;
        }

        /// <summary>
        /// With a recording order, the categorised tree is built. Without one, a flat group holds
        /// all signals that are allowed for the node type.
        /// </summary>
        private void AddGmasSignalsNode(GmasNodeDescription desc, TargetModel target)
        {
            if (_model.GmasRecOrderList.Count > 0)
            {
                AddGmasCategoriesNode(desc, target);
            }
            else {
                AddVectorsNode(desc);
            }
            
        }
        /// <summary>
        /// Fills the flat group before creating its filtered view, so no refresh is needed
        /// afterwards.
        /// </summary>
        private void AddVectorsNode(GmasNodeDescription desc)
        {
            HierarchicalSignalMD group = new HierarchicalSignalMD();
            group.Name = desc.Name;
            group.Children = new List<SignalSetup>();
            AddGmasSignalsNode(desc, group);
            group.ChildrenCollectionView = CollectionViewSource.GetDefaultView(group.Children);
            group.ChildrenCollectionView.Filter = FilterSignals;
            _signalMetaDataList.Add(group);
        }



        /// <summary>
        /// Sets the drive flag table. DELAY disables everything, LEVEL and BUILT_IN enable only the
        /// delay, DIGITAL adds the HIGH and LOW buttons, and SIGNAL enables everything including
        /// level and UNION. NOSELECT leaves the flags as they were.
        /// </summary>
        private void TriggerSourceSelect(TriggerSetupType triggerSetupType)
        {
            switch (triggerSetupType)
            {
                case TriggerSetupType.NOSELECT:
                    break;
                case TriggerSetupType.DELAY:
                    this.DelayEnabled = false;
                    LevelEnabled = false;
                    BtnUnionEnabled = false;
                    BtnLowEnabled = false;
                    BtnHighEnabled = false;
                    break;
                case TriggerSetupType.LEVEL:
                    DelayEnabled = true;
                    LevelEnabled = false;
                    BtnUnionEnabled = false;
                    BtnLowEnabled = false;
                    BtnHighEnabled = false;
                    break;
                case TriggerSetupType.DIGITAL:
                    DelayEnabled = true;
                    LevelEnabled = false;
                    BtnLowEnabled = true;
                    BtnHighEnabled = true;
                    BtnUnionEnabled = false;
                    break;
                case TriggerSetupType.SIGNAL:
                    DelayEnabled = true;
                    LevelEnabled = true;
                    BtnUnionEnabled = true;
                    BtnLowEnabled = true;
                    BtnHighEnabled = true;
                    break;
                case TriggerSetupType.BUILT_IN:
                    DelayEnabled = true;
                    LevelEnabled = false;
                    BtnUnionEnabled = false;
                    BtnLowEnabled = false;
                    BtnHighEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// HIGH and LOW use the single SlopeLevel field instead of the High and Low pair.
        /// _isSlopeLevelHigh records which pair value it replaces when saving.
        /// </summary>
        private void SetHigh()
        {
            this.HighEnabled = false;
            LowEnabled = false;
            this.SlopeLevelEnabled = true;
            _isSlopeLevelHigh = true;
            SlopeType = TriggerSlope.HIGH;
        }

        private void SetLow()
        {
            this.HighEnabled = false;
            LowEnabled = false;
            this.SlopeLevelEnabled = true;
            _isSlopeLevelHigh = false;
            SlopeType = TriggerSlope.LOW;
        }

        /// <summary>
        /// UNION edits High and Low separately. The SlopeLevel field is disabled, so GetHighValue
        /// and GetLowValue read the pair.
        /// </summary>
        private void SetUnion()
        {
            this.HighEnabled = true;
            LowEnabled = true;
            this.SlopeLevelEnabled = false;
            SlopeType = TriggerSlope.UNION;
        }

        /// <summary>
        /// Sets the GMAS flag table. DIGITAL and SIGNAL enable the slope selector, and the other
        /// handled sources disable it, which also clears HighEnabled and LowEnabled through the
        /// GmasSlopeEnabled setter.
        /// </summary>
        private void TrigerSourceSelectGmas(TriggerSetupType triggerSetupType)
        {
            switch (triggerSetupType)
            {
                case TriggerSetupType.NOSELECT:
                    break;
                case TriggerSetupType.DELAY:
                    DelayEnabled = false;
                    GmasSlopeEnabled = false;
                    break;
                case TriggerSetupType.LEVEL:
                    DelayEnabled = true;
                    GmasSlopeEnabled = false;
                    break;
                case TriggerSetupType.DIGITAL:
                    DelayEnabled = true;
                    GmasSlopeEnabled = true;
                    break;
                case TriggerSetupType.SIGNAL:
                    DelayEnabled = true;
                    GmasSlopeEnabled = true;
                    break;
                case TriggerSetupType.BUILT_IN:
                    DelayEnabled = true;
                    GmasSlopeEnabled = false;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Creates the group and its filtered view before filling it, which is why the view is
        /// refreshed at the end. Each key found in the model is wrapped in a TriggerSetup that
        /// carries the signal, and keys the model lacks are skipped silently.
        /// </summary>
        public void AddVectorsNode(string groupName, int[] list)
        {
            HierarchicalSignalMD group = new HierarchicalSignalMD { Name = groupName };
            group.Children = new List<TriggerSetup>();
            group.ChildrenCollectionView = CollectionViewSource.GetDefaultView(group.Children);
            group.ChildrenCollectionView.Filter = FilterSignals;
            _signalMetaDataList.Add(group);

            for (int i = 0; i < list.Length; i++)
            {
                if (_model.SignalMetaDataList.ContainsKey((SignalKey)list[i]))
                {
                    SignalSetup data = _model.SignalMetaDataList[(SignalKey)list[i]];
                    group.Children.Add(new TriggerSetup() { TriggerSignal = data });
                }
            }
            group.ChildrenCollectionView.Refresh();
        }

        /// <summary>
        /// Scales levels only for a non-zero value on a GMAS target whose selected signal name
        /// contains the given text. Values from the model are divided by 1000 and values going to
        /// the model are multiplied. For example, 2500 is shown as 2.5, and 2.5 is saved as 2500.
        /// </summary>
        private double ValueConversionIfNeeded(double value, bool IsFromModel)
        {
            if (value != 0 && Model.ToolModel.IsGmas && SignalMetaDataSelected is SignalSetup &&
                ((SignalSetup)SignalMetaDataSelected).Name.Contains("Actual Current (0x6077)"))
            {
                if (IsFromModel)
                {
                    return value / 1000;
                }
                return value * 1000;
            }
            return value;
        }

        #region SetSlopeTypeCommand

        /// <summary>
        /// Bound to the drive slope buttons. The constructor also executes it to replay the stored
        /// slope.
        /// </summary>
        public ICommand SetSlopeTypeCommand{ get; set; }

        /// <summary>
        /// A trigger source without its own signal has no level to compare against, so all level
        /// inputs are disabled and the slope is left unchanged. Otherwise LevelEnabled is set and
        /// the slope chooses between the High/Low pair and the single SlopeLevel field.
        /// </summary>
        private void SetSlopeTypeExecute(TriggerSlope slopeType)
        {
            if (_signalMetaDataSelected is TriggerSetup && (_signalMetaDataSelected as TriggerSetup).TriggerSignal == null)
            {
                LevelEnabled = false;
                HighEnabled = false;
                LowEnabled = false;
                SlopeLevelEnabled = false;
                _isSlopeLevelHigh = false;
                return;
            }

            this.LevelEnabled = true;

            switch (slopeType)
            {
                case TriggerSlope.UNION:
                    if (!BtnUnionEnabled)
                    {
                        // A source that disables the UNION button falls back to HIGH. For example,
                        // a DIGITAL source asked for UNION ends with SlopeType HIGH and SlopeLevel
                        // editable.
                        SetSlopeTypeExecute(TriggerSlope.HIGH);
                        return;
                    }
                    SetUnion();
                    break;
                case TriggerSlope.HIGH:
                    SetHigh();
                    break;
                case TriggerSlope.LOW:
                    SetLow();
                    break;
                default:
                    break;
            }

            RefreshControlsForValidation();
        }

        #endregion

        /// <summary>
        /// Bound to the GMAS slope selector. The constructor and the selection setter also execute
        /// it.
        /// </summary>
        public ICommand SetSlopeTypeGmasCommand { get; set; }
        /// <summary>
        /// Same early exit for signal-less triggers as the drive executor, except that the slope is
        /// not stored. Otherwise each slope maps to which levels it needs: EITHER variants need the
        /// high level, NEGATIVE and the HYST_NEG forms need the low level, BOTH variants need both,
        /// and EXPRESSION and NEWTRIGG need none.
        /// </summary>
        private void SetSlopeTypeGmasExecute(TriggerSlopeGmas slopeTypeG)
        {
            if (_signalMetaDataSelected is TriggerSetup && (_signalMetaDataSelected as TriggerSetup).TriggerSignal == null)
            {
                GmasSlopeEnabled = false;
                HighEnabled = false;
                LowEnabled = false;
                SlopeLevelEnabled = false;
                return;
            }
            SlopeTypeGmas = slopeTypeG;
            this.LevelEnabled = true;
            this.GmasSlopeEnabled = true;

            switch (slopeTypeG)
            {
                case TriggerSlopeGmas.EITHER:
                    SetLevel(true, false);
                    break;
                case TriggerSlopeGmas.EITHER_HYT_POS:
                    SetLevel(true, false);
                    break;
                case TriggerSlopeGmas.NEGATIVE:
                    SetLevel(false, true);
                    break;
                case TriggerSlopeGmas.EITHER_HYT_NEG:
                    SetLevel(false, true);
                    break;
                case TriggerSlopeGmas.BOTH:
                    SetLevel(true, true);
                    break;
                case TriggerSlopeGmas.BOTH_HYST_POS:
                    SetLevel(true, true);
                    break;
                case TriggerSlopeGmas.BOTH_HYST_NEG:
                    SetLevel(true, true);
                    break;
                case TriggerSlopeGmas.BOTH_HYST_NEG_POS:
                    SetLevel(true, true);
                    break;
                case TriggerSlopeGmas.EXPRESSION:
                    SetLevel(false, false);
                    break;
                case TriggerSlopeGmas.NEWTRIGG:
                    SetLevel(false, false);
                    break;
                case TriggerSlopeGmas.HYST_NEG:
                    SetLevel(false, true);
                    break;
                case TriggerSlopeGmas.HYST_NEG_POS:
                    SetLevel(false, true);
                    break;
                default:
                    break;
            }

            RefreshControlsForValidation();
        }


        /// <summary>
        /// Announces High and Low so their validation re-runs under the new enable flags.
        /// </summary>
        private void RefreshControlsForValidation()
        {
            OnPropertyChanged("High");
            OnPropertyChanged("Low");
        }

        /// <summary>
        /// When both levels are needed, the High and Low pair is editable. When one is needed, the
        /// single SlopeLevel field is used, and bHigh records which side it feeds. When none is
        /// needed, every level input is disabled.
        /// </summary>
        private void SetLevel(bool bHigh, bool bLow)
        {
            if (bHigh && bLow)
            {
                this.HighEnabled = this.LowEnabled = true;
                this.SlopeLevelEnabled = false;
            }
            else if (bHigh || bLow)
            {
                this.HighEnabled = this.LowEnabled = false;
                this.SlopeLevelEnabled = true;
                _isSlopeLevelHigh = bHigh;
            }
            else
            {
                this.HighEnabled = this.LowEnabled = false;
                this.SlopeLevelEnabled = false;
            }
        }

        public ICommand SaveTriggersCommand { get; set; }
        /// <summary>
        /// Edits the selected TriggerSetup in place, or wraps a selected signal in a new SIGNAL
        /// trigger. With no usable selection it returns without closing the dialog.
        /// </summary>
        private void SaveTriggersExecute()
        {
            TriggerSetup trgrSetup = null;
            if (SignalMetaDataSelected is TriggerSetup)
            {
                trgrSetup = SignalMetaDataSelected as TriggerSetup;
            }
            else if (MetaDataSelected != null)
            {
                trgrSetup = new TriggerSetup(MetaDataSelected, TriggerSetupType.SIGNAL);
            }

            if (trgrSetup == null)
            {
                return;
            }

            var trgrDelay = 0;
            // The percent sign is removed before parsing. For example, "30 %" becomes "30 ", which
            // parses to 30, and text that cannot be parsed leaves the delay at 0.
            Int32.TryParse(Delay.Replace("%", ""), out trgrDelay);
            trgrSetup.Delay = trgrDelay;
            // Disabled level fields are saved as 0, and the kept values are converted back to
            // model units.
            trgrSetup.Low = ValueConversionIfNeeded(GetLowValue(), false);
            trgrSetup.High = ValueConversionIfNeeded(GetHighValue(), false);
            trgrSetup.SlopeType = this.SlopeType;
            trgrSetup.SlopeTypeGmas = this.SlopeTypeGmas;
            // The trigger mode is carried over from the current setup and defaults to Single when
            // there is none. Both slope families are always saved.
            trgrSetup.TrigMode = Model.ToolModel.RecordingSetups[Model.ToolModel.SelectedTarget].TriggerSetup != null ? Model.ToolModel.RecordingSetups[Model.ToolModel.SelectedTarget].TriggerSetup.TrigMode : TriggerMode.Single;
            // Replaces the trigger in the selected target's recording setup with the edited or
            // newly built one.
            Model.ToolModel.RecordingSetups[Model.ToolModel.SelectedTarget].TriggerSetup = trgrSetup;

            IsCloseDialog = true;
        }

        /// <summary>
        /// High is taken from the High field when it is editable, from SlopeLevel when the single
        /// field stands for the high side, and is 0 otherwise. For example, EITHER with SlopeLevel
        /// 5 saves High 5 and Low 0.
        /// </summary>
        private double GetHighValue()
        {
            if (HighEnabled)
            {
                return this.High;
            }
            else if (LowEnabled)
            {
                return 0;
            }
            else if (SlopeLevelEnabled)
            {
                if (_isSlopeLevelHigh)
                {
                    return this.SlopeLevel;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Mirror of GetHighValue. Low is taken from the Low field, or from SlopeLevel when the
        /// single field stands for the low side, and is 0 otherwise.
        /// </summary>
        private double GetLowValue()
        {
            if (LowEnabled)
            {
                return this.Low;
            }
            else if (HighEnabled)
            {
                return 0;
            }
            else if (SlopeLevelEnabled)
            {
                if (_isSlopeLevelHigh)
                {
                    return 0;
                }
                else
                {
                    return this.SlopeLevel;
                }
            }
            else
            {
                return 0;
            }
        }

        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// Only closes the dialog. The model's trigger is replaced in SaveTriggersExecute and
        /// nowhere else.
        /// </summary>
        private void CancelExecute()
        {
            IsCloseDialog = true;
        }

        #region IHelpService

        /// <summary>
        /// GMAS, GMASCAN, PMAS and PMASCAN targets get the GMAS help key. Every other target type,
        /// including those not listed, gets the drive key.
        /// </summary>
        public string HelpKey
        {
            get
            {
                switch (Model.ToolModel.SelectedTarget.TargetType)
                {
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        return "TriggersEditDialog_Gmas";
                    case TargetType.DriveSimpleIQ:
                    case TargetType.DriveSimpleIQGMASHost:
                    case TargetType.EASSERVO_SIMPLIQ_DRIVE:
                    default:
                        return "TriggersEditDialog_Drive";
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as string literals, so renaming a property means updating the
        /// matching strings throughout this class.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
