/*
 * Lets the user pick the units in which position and velocity are displayed, offers only the units
 * that fit the electromechanical setup, and derives the unit factors stored in the page model.
 * Config-model events and drive reads (GetDriveData) drive the flow: they set Enabled, rebuild the
 * selectable lists and recompute the factors. A factor starts as a per-sensor value from
 * GetFactor, is scaled to the chosen unit, is adjusted by the transmission in GetGearFactor and is
 * finally inverted. Edits made on the page go through Model_ParameterChanged, which writes them to
 * the drive and pairs the velocity unit with the position unit. Values arriving from elsewhere go
 * through ParamUpdated, which sets _paramUpdating so that this pairing is skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Parameters;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.ViewModel.Properties;
using System.Windows;

namespace SyreLio.Tuner.ViewModel
{
    public class DisplayUserUnitsPageVM : TunerBaseVM
    {
        /// <summary>
        /// Unknown is what UnitsRotaryOrLinear returns for units found in neither the linear nor
        /// the rotary lists, such as NoConversion, EncoderIncrements and Counts.
        /// </summary>
        private enum RotaryOrLinear
        {
            Rotary,
            Linear,
            Unknown
        }

        /// <summary>
        /// Selects which display unit of the model (velocity or position) and which pair of unit
        /// lists a helper consults.
        /// </summary>
        private enum VelocityOrPosition
        {
            Velocity,
            Position
        }

        private delegate void VoidDelegate();

        /// <summary>
        /// Backing field of Model; it is swapped only through the Model setter so that event
        /// subscriptions follow the instance.
        /// </summary>
        private DisplayUserUnitsPageModel model;

        /// <summary>
        /// Template groups of linear and rotary units. The same ComboObject instances are inserted
        /// into and removed from the possible-unit collections, so the membership checks find them
        /// again.
        /// </summary>
        private List<ComboObject> _linearVelocityDisplayUnits;
        private List<ComboObject> _rotaryVelocityDisplayUnits;
        /// <summary>
        /// Appended to the velocity list only while DS402 units are in use with a factor other than
        /// 1 (see CheckCountsItem); VelocityText also falls back to it.
        /// </summary>
        private ComboObject _velocityCountsItem;
        private string _velocityText;
        /// <summary>
        /// Bound list of selectable velocity units; NoConversion and EncoderIncrements are always
        /// present, and the linear, rotary and counts entries come and go.
        /// </summary>
        private ObservableCollection<ComboObject> _possibleVelocityDisplayUnits;

        private List<ComboObject> _linearPositionDisplayUnits;
        private List<ComboObject> _rotaryPositionDisplayUnits;
        private ComboObject _positionCountsItem;
        private string _positionText;
        private ObservableCollection<ComboObject> _possiblePositionDisplayUnits;

        /// <summary>
        /// Set only through UnitCalculationEnabled, whose value CheckUnitCalculationEnabled
        /// decides.
        /// </summary>
        private bool _unitCalculationEnabled;

        /// <summary>
        /// set to true on parameter updated in order to avoid updating the indication of another parameter if
        /// it's being done in parallel
        /// </summary>
        private bool _paramUpdating;

        /// <summary>
        /// Detaches the handlers from the old model before replacing it and attaches them to the
        /// new one; assigning the same instance again does nothing, so handlers are never attached
        /// twice.
        /// </summary>
        public DisplayUserUnitsPageModel Model
        {
            get { return model; }
            set
            {
                if (model != value)
                {
                    if (model != null)
                    {
                        UnRegisterModelEvents();
                    }

                    model = value;

                    if (model != null)
                    {
                        RegisterModelEvents();
                    }
                }
            }
        }

        public string VelocityText
        {
            get
            {
                // Shows the text of the list entry that matches the model's velocity unit; when
                // that unit is not offered (for example Counts after the counts item was removed),
                // the counts item's text is shown instead.
                ComboObject item = _possibleVelocityDisplayUnits.FirstOrDefault(x => (VelocityDisplayUnits)x.EnumValue == model.VelocityDisplayUnits);
                if (item == null)
                {
                    item = _velocityCountsItem;
                }

                _velocityText = item.DisplayText;
                return _velocityText;
            }

            set
            {
                // The incoming value is not stored. Raising the notification makes bindings read
                // the getter again, which recomputes the text from the model.
                if (_velocityText != value)
                {
                    RaisePropertyChanged("VelocityText");
                }
            }
        }

        public ObservableCollection<ComboObject> PossibleVelocityDisplayUnits
        {
            get { return _possibleVelocityDisplayUnits; }
            set
            {
                if (_possibleVelocityDisplayUnits != value)
                {
                    _possibleVelocityDisplayUnits = value;
                    RaisePropertyChanged("PossibleVelocityDisplayUnits");
                }
            }
        }

        public string PositionText
        {
            get
            {
                // Same lookup as VelocityText, for the position unit, with the position counts
                // item as the fallback.
                ComboObject item = _possiblePositionDisplayUnits.FirstOrDefault(x => (PositionDisplayUnits)x.EnumValue == model.PositionDisplayUnits);
                if (item == null)
                {
                    item = _positionCountsItem;
                }

                _positionText = item.DisplayText;
                return _positionText;
            }

            set
            {
                if (_positionText != value)
                {
                    RaisePropertyChanged("PositionText");
                }
            }
        }

        public ObservableCollection<ComboObject> PossiblePositionDisplayUnits
        {
            get { return _possiblePositionDisplayUnits; }
            set
            {
                if (_possiblePositionDisplayUnits != value)
                {
                    _possiblePositionDisplayUnits = value;
                    RaisePropertyChanged("PossiblePositionDisplayUnits");
                }
            }
        }

        /// <summary>
        /// Property to update the enable state of the calculate checkbox.
        /// </summary>
        public bool UnitCalculationEnabled
        {
            get { return _unitCalculationEnabled; }
            set
            {
                if (_unitCalculationEnabled != value)
                {
                    _unitCalculationEnabled = value;
                    RaisePropertyChanged("UnitCalculationEnabled");
                }
            }
        }

        #region CTOR

        public DisplayUserUnitsPageVM()
            : base()
        {
            // The groups and counts items must exist before Model is assigned and
            // InitDisplayUnitsLists runs, because both paths use them.
            _linearVelocityDisplayUnits = new List<ComboObject>();
            _rotaryVelocityDisplayUnits = new List<ComboObject>();
            _velocityCountsItem = new ComboObject(VelocityDisplayUnits.Counts, Resources.ResourceManager);
            _possibleVelocityDisplayUnits = new ObservableCollection<ComboObject>();

            _linearPositionDisplayUnits = new List<ComboObject>();
            _rotaryPositionDisplayUnits = new List<ComboObject>();
            _positionCountsItem = new ComboObject(PositionDisplayUnits.Counts, Resources.ResourceManager);
            _possiblePositionDisplayUnits = new ObservableCollection<ComboObject>();

            // Assigning through the property attaches the model handlers. The linear and rotary
            // entries appear only later, when LoadPossibleDisplayUnits runs on a config change or
            // a drive read.
            Model = new DisplayUserUnitsPageModel();
            TunerPageID = TunerPageModelID.DispalyUserUnits;
            PropertyNames = new List<string>() { "PositionUnitFactor", "VelocityUnitFactor" };

            InitDisplayUnitsLists();
        }

        #endregion

        #region Config Model update

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            // The unsubscribe method must mirror these five subscriptions exactly, or handlers
            // stay attached to an old config model.
            base.RegisterConfigModelEvents(configModel);
            configModel.ElectroMechanicalConfigChangedEvent += ElectroMechanicalConfigChanged;
            configModel.FeedbackConfigChangedEvent += FeedbackConfigChanged;
            configModel.TransmissinParamChangedEvent += TransmissionParamChanged;
            configModel.OperationModeConfigChangedEvent += OperationModeConfigChanged;
            configModel.AxisControlConfigChangedEvent += configModel_AxisControlConfigChangedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.ElectroMechanicalConfigChangedEvent -= ElectroMechanicalConfigChanged;
            configModel.FeedbackConfigChangedEvent -= FeedbackConfigChanged;
            configModel.TransmissinParamChangedEvent -= TransmissionParamChanged;
            configModel.OperationModeConfigChangedEvent -= OperationModeConfigChanged;
            configModel.AxisControlConfigChangedEvent -= configModel_AxisControlConfigChangedEvent;
        }

        /// <summary>
        /// The operation mode changes both Enabled and which feedback parameters GetFactor reads,
        /// so both factors are recomputed.
        /// </summary>
        private void OperationModeConfigChanged(object sender, EventArgs e)
        {
            CheckDisplayUnitsEnabled();
            CalculateFactors();
        }

        private void TransmissionParamChanged(object sender, EventArgs e)
        {
            // Only the factors depend on the transmission here; the enabled state and the lists
            // are unchanged.
            CalculateFactors();
        }

        private void ElectroMechanicalConfigChanged(object sender, EventArgs args)
        {
            // Order matters: the factor calculations read Enabled, and reloading the lists may
            // reset the model units to NoConversion before the checkbox state and the factors are
            // evaluated.
            CheckDisplayUnitsEnabled();
            LoadPossibleDisplayUnits();
            CheckUnitCalculationEnabled();
            CalculateFactors();
        }

        private void FeedbackConfigChanged(object sender, EventArgs args)
        {
            CheckDisplayUnitsEnabled();
            CheckUnitCalculationEnabled();
            CalculateFactors();
        }

        private void configModel_AxisControlConfigChangedEvent(object sender, EventArgs e)
        {
            // Axis control affects only whether the separate UserUnits page is enabled, not this
            // page's lists or factors.
            CheckUserUnitsEnabled();
        }

        /// <summary>
        /// Enabled whenever there is feedback. Without feedback it is enabled only in Velocity mode
        /// and only for configurations other than LinearMotorLinearLoad and Vertical_Load. Example:
        /// NoFeedback, Velocity mode and RotaryMotorRotaryLoad gives true; the same with
        /// Vertical_Load gives false. While disabled, both factors calculate to 1.
        /// </summary>
        void CheckDisplayUnitsEnabled()
        {
            // in case of ESTIMATION_ONLY and VELOCITY loop type the Feedback config page will be disabled so we check what we got from param[40]
            if ((ConfigModel.FeedbackConfig != FeedbackEnum.NoFeedback) ||
                ((ConfigModel.OperationModeConfig == OperationModeEnum.Velocity) &&
                (ConfigModel.ElectroMechanicalConfig != ElectroMechanicalEnum.LinearMotorLinearLoad) &&
                (ConfigModel.ElectroMechanicalConfig != ElectroMechanicalEnum.Vertical_Load)))
            {
                Enabled = true;
            }
            else
            {
                Enabled = false;
            }
        }

        void CheckUserUnitsEnabled()
        {
            // Looks up another page model by the name "UserUnits" and toggles that page, not this
            // one.
            TunerPageModel userUnitPage = ToolModel.GetPageModel("UserUnits") as TunerPageModel;

            // need to disable user units for SinCos feedback. when returning to init the model bypass parameters recalculation. 
            // need to disable this page not fo lose the recalculated  params we loaded in drive page    
            if ((_configModel != null) && (_configModel.AxisControlConfig == AxisControlEnum.SinCos))
            {
                // The SinCos check reads the _configModel field and guards against it being null,
                // unlike the other checks, which use ConfigModel.
                userUnitPage.Enabled = false;
            }
            else
            {
                userUnitPage.Enabled = true;
            }
        }

        /// <summary>
        /// The checkbox is enabled only with Dual feedback on Backdrive or Vertical_Load, and only
        /// while at least one of the two units is something other than NoConversion. Example: Dual,
        /// Backdrive, position Degrees and velocity NoConversion gives true; both units
        /// NoConversion gives false.
        /// </summary>
        private void CheckUnitCalculationEnabled()
        {
            // if both display units are the default ones, disable the calculation checkbox.
            if (model.PositionDisplayUnits == PositionDisplayUnits.NoConversion && model.VelocityDisplayUnits == VelocityDisplayUnits.NoConversion)
            {
                UnitCalculationEnabled = false;
            }
            else if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual &&
                     (ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.Backdrive ||
                      ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.Vertical_Load))
            {
                UnitCalculationEnabled = true;
            }
            else
            {
                UnitCalculationEnabled = false;
            }
        }

        #endregion

        #region Auxiliaries

        /// <summary>
        /// Fills the base entries: NoConversion at index 0 and EncoderIncrements at index 1. Groups
        /// inserted later start at index 1, so they sit between these two, and EncoderIncrements is
        /// pushed towards the end.
        /// </summary>
        private void InitDisplayUnitsLists()
        {
            // cannot use EnumComboObject because it doesn't support inserting to a specific place in the list

            // Velocity Display Units
            PossibleVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.NoConversion, Resources.ResourceManager));
            PossibleVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.EncoderIncrements, Resources.ResourceManager));

            // The linear and rotary groups are held aside here and moved into the bound lists by
            // LoadPossibleDisplayUnits.
            _linearVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.MillimetersPerSec, Resources.ResourceManager));
            _linearVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.M_sec, Resources.ResourceManager));
            _linearVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.InchesPerSec, Resources.ResourceManager));

            _rotaryVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.DegreesPerSec, Resources.ResourceManager));
            _rotaryVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.RadiansPerSec, Resources.ResourceManager));
            _rotaryVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.RoundsPerMinute, Resources.ResourceManager));
            _rotaryVelocityDisplayUnits.Add(new ComboObject(VelocityDisplayUnits.RoundsPerSec, Resources.ResourceManager));

            // Position Display Units
            PossiblePositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.NoConversion, Resources.ResourceManager));
            PossiblePositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.EncoderIncrements, Resources.ResourceManager));

            _linearPositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.Millimeters, Resources.ResourceManager));
            _linearPositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.M, Resources.ResourceManager));
            _linearPositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.Inches, Resources.ResourceManager));

            _rotaryPositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.Degrees, Resources.ResourceManager));
            _rotaryPositionDisplayUnits.Add(new ComboObject(PositionDisplayUnits.Radians, Resources.ResourceManager));
        }

        /// <summary>
        /// load the possible units for the selected motor type (linear, rotary, counts)
        /// </summary>
        private void LoadPossibleDisplayUnits()
        {
            // Rotary setups drop the linear units, linear setups drop the rotary units, and
            // rotary-motor linear-load setups offer both. Any other configuration leaves the lists
            // as they are. Before a group is removed, a model unit taken from that group is reset
            // to NoConversion, so the model never holds a unit that is no longer offered.
            switch (ConfigModel.ElectroMechanicalConfig)
            {
                case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                case ElectroMechanicalEnum.Backdrive:
                    if (_linearVelocityDisplayUnits.Any(x => (VelocityDisplayUnits)x.EnumValue == model.VelocityDisplayUnits))
                    {
                        model.VelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
                    }
                    RemoveListValues(PossibleVelocityDisplayUnits, _linearVelocityDisplayUnits);
                    AddListValues(PossibleVelocityDisplayUnits, _rotaryVelocityDisplayUnits, 1);

                    if (_linearPositionDisplayUnits.Any(x => (PositionDisplayUnits)x.EnumValue == model.PositionDisplayUnits))
                    {
                        model.PositionDisplayUnits = PositionDisplayUnits.NoConversion;
                    }
                    RemoveListValues(PossiblePositionDisplayUnits, _linearPositionDisplayUnits);
                    AddListValues(PossiblePositionDisplayUnits, _rotaryPositionDisplayUnits, 1);

                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                    // Each group is inserted only if it is absent. The linear group starts at
                    // index 1, and the rotary group starts at the index equal to the count of
                    // linear velocity items, which is 3.
                    AddListValues(PossibleVelocityDisplayUnits, _linearVelocityDisplayUnits, 1);
                    AddListValues(PossibleVelocityDisplayUnits, _rotaryVelocityDisplayUnits, _linearVelocityDisplayUnits.Count);

                    AddListValues(PossiblePositionDisplayUnits, _linearPositionDisplayUnits, 1);
                    AddListValues(PossiblePositionDisplayUnits, _rotaryPositionDisplayUnits, _linearVelocityDisplayUnits.Count);

                    break;
                case ElectroMechanicalEnum.LinearMotorLinearLoad:
                case ElectroMechanicalEnum.Vertical_Load:
                    if (_rotaryVelocityDisplayUnits.Any(x => (VelocityDisplayUnits)x.EnumValue == model.VelocityDisplayUnits))
                    {
                        model.VelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
                    }
                    RemoveListValues(PossibleVelocityDisplayUnits, _rotaryVelocityDisplayUnits);
                    AddListValues(PossibleVelocityDisplayUnits, _linearVelocityDisplayUnits, 1);

                    if (_rotaryPositionDisplayUnits.Any(x => (PositionDisplayUnits)x.EnumValue == model.PositionDisplayUnits))
                    {
                        model.PositionDisplayUnits = PositionDisplayUnits.NoConversion;
                    }
                    RemoveListValues(PossiblePositionDisplayUnits, _rotaryPositionDisplayUnits);
                    AddListValues(PossiblePositionDisplayUnits, _linearPositionDisplayUnits, 1);

                    break;
            }

            // Runs after the groups are placed, so the counts items, when offered, go to the end
            // of the lists.
            CheckCountsItem();
        }

        /// <summary>
        /// Only the first item is checked, because groups are always added and removed whole.
        /// valuesToRemove must not be empty.
        /// </summary>
        private void RemoveListValues(ObservableCollection<ComboObject> list, List<ComboObject> valuesToRemove)
        {
            if (list.Contains(valuesToRemove[0]))
            {
                foreach (ComboObject currValue in valuesToRemove)
                {
                    list.Remove(currValue);
                }
            }
        }

        /// <summary>
        /// Inserts the group at consecutive indices from index, keeping its order. Nothing happens
        /// if the group's first item is already present. index must not exceed list.Count, or
        /// Insert throws.
        /// </summary>
        private void AddListValues(ObservableCollection<ComboObject> list, List<ComboObject> valuesToAdd, int index)
        {
            if (!list.Contains(valuesToAdd[0]))
            {
                foreach (ComboObject currValue in valuesToAdd)
                {
                    list.Insert(index++, currValue);
                }
            }
        }

        private void CheckCountsItem()
        {
            // Runs synchronously on the UI thread, because the lists are bound to the UI and this
            // method is also reached from Model_DS402FactorChanged. Application.Current must
            // exist.
            Application.Current.Dispatcher.Invoke(delegate
            {
                // Without a DS402 units model, the counts entries are left as they are.
                if (model.DS402UnitsModel == null)
                {
                    return;
                }

                // Counts is offered only when DS402 units are in use and the position factor
                // differs from 1. Example: with a factor of 1 the item is removed, and with 2 it
                // is appended.
                if (model.DS402UnitsModel.UseDS402Units && model.DS402UnitsModel.PositionUnitsFactor != 1)
                {
                    if (!PossiblePositionDisplayUnits.Contains(_positionCountsItem))
                    {
                        PossiblePositionDisplayUnits.Insert(PossiblePositionDisplayUnits.Count, _positionCountsItem);
                        // If the model already held Counts before the item existed, its change is
                        // raised again so that listeners see a selection that can now be matched.
                        if (model.PositionDisplayUnits == PositionDisplayUnits.Counts)
                        {
                            model.OnPropertyChanged("PositionDisplayUnits", true);
                        }
                    }
                }
                else
                {
                    // Removing an item that is absent does nothing. PositionText is re-raised
                    // because its getter may now fall back to the counts text.
                    PossiblePositionDisplayUnits.Remove(_positionCountsItem);
                    RaisePropertyChanged("PositionText");
                }

                // Same rule for velocity, using the DS402 velocity factor.
                if (model.DS402UnitsModel.UseDS402Units && model.DS402UnitsModel.VelocityUnitsFactor != 1)
                {
                    if (!PossibleVelocityDisplayUnits.Contains(_velocityCountsItem))
                    {
                        PossibleVelocityDisplayUnits.Insert(PossibleVelocityDisplayUnits.Count, _velocityCountsItem);
                        if (model.VelocityDisplayUnits == VelocityDisplayUnits.Counts)
                        {
                            model.OnPropertyChanged("VelocityDisplayUnits", true);
                        }
                    }
                }
                else
                {
                    PossibleVelocityDisplayUnits.Remove(_velocityCountsItem);
                    RaisePropertyChanged("VelocityText");
                }
            });
        }

        #endregion

        #region Overrides

        protected override void OnConnectedChanged()
        {
            base.OnConnectedChanged();

            // A connection change can change both the feedback view and the axis control, so both
            // enabled states are checked again.
            CheckDisplayUnitsEnabled();
            CheckUserUnitsEnabled();
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Handlers are detached while drive values are loaded, so the notifications these
            // assignments raise are not handled here and the pairing in Model_ParameterChanged
            // does not run.
            UnRegisterModelEvents();

            // update what units are availables
            LoadPossibleDisplayUnits();

            // update display units parameters
            model.PositionDisplayUnits = (PositionDisplayUnits)ToolModel.GetBestParamValueAsInteger("ZI[3]");
            // Each factor is built from a pair of integer parameters (ZI[21]/ZI[22] for position,
            // ZI[23]/ZI[24] for velocity) by UU_Utils.Int32ToDouble.
            model.PositionUnitFactor = UU_Utils.Int32ToDouble(ToolModel.GetBestParamValueAsInteger("ZI[21]"), ToolModel.GetBestParamValueAsInteger("ZI[22]"));
            model.VelocityDisplayUnits = (VelocityDisplayUnits)ToolModel.GetBestParamValueAsInteger("ZI[4]");
            model.VelocityUnitFactor = UU_Utils.Int32ToDouble(ToolModel.GetBestParamValueAsInteger("ZI[23]"), ToolModel.GetBestParamValueAsInteger("ZI[24]"));
            // Only the value 1 counts as true; any other value of TT[5] gives false.
            model.UnitCalculationOnLoad = ToolModel.GetBestParamValueAsInteger("TT[5]") == 1;

            CheckUnitCalculationEnabled();

            // Handlers are attached again before the corrections below, so the changes those
            // corrections make are processed by Model_ParameterChanged.
            RegisterModelEvents();

            // A unit read from the drive that is not offered is replaced by NoConversion, except
            // Counts, which is kept and only has its text refreshed. Example: a rotary setup whose
            // drive reports Millimeters falls back to NoConversion.
            if (!PossiblePositionDisplayUnits.Any(x => x.EnumValue.Equals(model.PositionDisplayUnits)))
            {
                if (model.PositionDisplayUnits == PositionDisplayUnits.Counts)
                {
                    RaisePropertyChanged("PositionUnitsText");
                }
                else
                {
                    model.PositionDisplayUnits = PositionDisplayUnits.NoConversion;
                }
            }

            // the drive unit was counts although product support is not user units
            if (!PossibleVelocityDisplayUnits.Any(x => x.EnumValue.Equals(model.VelocityDisplayUnits)))
            {
                if (model.VelocityDisplayUnits == VelocityDisplayUnits.Counts)
                {
                    RaisePropertyChanged("VelocityUnitsText");
                }
                else
                {
                    model.VelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
                }
            }

            // Recomputes both factors from the loaded units, replacing the factors just read from
            // the drive unless a unit is EncoderIncrements.
            CalculateFactors();
        }

        /// <summary>
        /// Must stay paired with UnRegisterModelEvents; the Model setter and GetDriveData rely on
        /// the two being symmetric.
        /// </summary>
        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
            model.PropertyChanged += Model_PropertyChanged;
            model.DS402FactorChanged += Model_DS402FactorChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
            model.PropertyChanged -= Model_PropertyChanged;
            model.DS402FactorChanged -= Model_DS402FactorChanged;
        }

        /// <summary>
        /// A changed DS402 factor can change whether the counts entries are offered.
        /// </summary>
        private void Model_DS402FactorChanged(object sender, EventArgs e)
        {
            CheckCountsItem();
        }

        /// <summary>
        /// Update parameters on message sent only if model is in display mode
        /// </summary>
        /// <param name="ChangedParamName"></param>
        /// <param name="value"></param>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // The change is written to the parameter first, and then the page reacts to it.
            SafelyUpdateParamByFullName(ChangedParamName, value);

            switch (ChangedParamName)
            {
                // Changing the position unit selects the matching velocity unit; Counts pairs with
                // Counts. This is skipped while _paramUpdating is set, so values that arrive from
                // the drive are not overwritten by the pairing.
                case "ZI[3]":   // PositionDisplayUnits
                    CheckUnitCalculationEnabled();
                    CalculatePositionFactor();
                    if (!_paramUpdating)
                    {
                        switch (model.PositionDisplayUnits)
                        {
                            case PositionDisplayUnits.NoConversion:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
                                break;
                            case PositionDisplayUnits.Millimeters:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.MillimetersPerSec;
                                break;
                            case PositionDisplayUnits.M:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.M_sec;
                                break;
                            case PositionDisplayUnits.Inches:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.InchesPerSec;
                                break;
                            case PositionDisplayUnits.Degrees:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.DegreesPerSec;
                                break;
                            case PositionDisplayUnits.Radians:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.RadiansPerSec;
                                break;
                            // CalculatePositionFactor returns early for EncoderIncrements, so the
                            // factor is set to 1 here explicitly.
                            case PositionDisplayUnits.EncoderIncrements:
                                model.PositionUnitFactor = 1;
                                model.VelocityDisplayUnits = VelocityDisplayUnits.EncoderIncrements;
                                break;
                            case PositionDisplayUnits.Counts:
                                model.VelocityDisplayUnits = VelocityDisplayUnits.Counts;
                                break;
                        }
                    }
                    break;
                case "ZI[4]":   // VelocityDisplayUnits
                    CheckUnitCalculationEnabled();
                    CalculateVelocityFactor();
                    // Same rule for velocity: EncoderIncrements is skipped by
                    // CalculateVelocityFactor, so its factor is forced to 1, but only for changes
                    // made on this page.
                    if (!_paramUpdating)
                    {
                        if (model.VelocityDisplayUnits == VelocityDisplayUnits.EncoderIncrements)
                        {
                            model.VelocityUnitFactor = 1;
                        }
                    }
                    break;
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // GetGearFactor branches on UnitCalculationOnLoad, so a change to it recomputes
                // both factors.
                case "UnitCalculationOnLoad":
                    CalculateFactors();
                    break;
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            // The page model receives the tool model before the VisibleChanged handler is moved
            // from the old tool model to the new one.
            Model.ToolModel = TunerToolModel;

            if (oldValue != null)
            {
                oldValue.VisibleChanged -= new EventHandler(ToolModel_VisibleChanged_UserUnitsEnabled);
            }
            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += new EventHandler(ToolModel_VisibleChanged_UserUnitsEnabled);
            }
        }

        private void ToolModel_VisibleChanged_UserUnitsEnabled(object sender, EventArgs e)
        {
            // The UserUnits page is rechecked only when the tool becomes both visible and enabled.
            if (ToolModel.Visible && ToolModel.IsEnabled)
            {
                CheckUserUnitsEnabled();
            }
        }

        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);

            // #694
            if (!IsCurrentPage && args.NewValue != null)
            {
                // While this page is not current, parameter changes with a non-null value are
                // routed to ParamUpdated, so the page stays in sync in the background.
                ParamUpdated(args);
            }
        }

        /// <summary>
        /// Applies a drive parameter change to the model. The flag _paramUpdating is set for the
        /// whole switch, so that model changes raised here do not trigger the unit pairing in
        /// Model_ParameterChanged. It is cleared at the end.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // the following are axess parameters that determines the user units for the page
            if (IsCurrentPage && ToolModel.ParamChangingByTool ||
                ToolModel.SelectedDrive == null || ToolModel.SelectedDrive.UnitsInProgress)
            {
                // Ignored while the tool itself is writing from the current page, when there is no
                // selected drive, or while the drive's units are in progress.
                return;
            }

            // set to true in order to avoid calculating factor more than once
            _paramUpdating = true;

            switch (args.Name)
            {
                case "ZI":

                    switch (args.Index)
                    {
                        case 3:     // PositionDisplayUnits
                            // NewValue is unboxed to the enum, so it must hold a value compatible
                            // with that enum's underlying type.
                            model.PositionDisplayUnits = (PositionDisplayUnits)args.NewValue;
                            CheckUnitCalculationEnabled();
                            break;
                        case 4:     // VelocityDisplayUnits
                            model.VelocityDisplayUnits = (VelocityDisplayUnits)args.NewValue;
                            CheckUnitCalculationEnabled();
                            break;
                        case 18:    // UnitCalculationOnLoad
                            // A change to ZI[18] makes the page read TT[5] again rather than
                            // ZI[18] itself.
                            model.UnitCalculationOnLoad = ToolModel.GetBestParamValueAsInteger("TT[5]") == 1;
                            break;
                        case 21:    // PositionUnitFactor
                        case 22:    // PositionUnitFactor
                            // A change to either half of the pair rebuilds the factor from both
                            // parameters.
                            model.PositionUnitFactor = UU_Utils.Int32ToDouble(ToolModel.GetBestParamValueAsInteger("ZI[21]"), ToolModel.GetBestParamValueAsInteger("ZI[22]"));
                            break;
                        case 23:    // VelocityUnitFactor
                        case 24:    // VelocityUnitFactor
                            model.VelocityUnitFactor = UU_Utils.Int32ToDouble(ToolModel.GetBestParamValueAsInteger("ZI[23]"), ToolModel.GetBestParamValueAsInteger("ZI[24]"));
                            break;
                    }

                    break;

                // CA[19], CA[31] and CA[41] through CA[47] are all read by GetFactor, so a change
                // to any of them recomputes the factors.
                case "CA":
                    // these parameters requires recalculation of the factors in case the unit are linear
                    if ((args.Index == 19) || (args.Index == 31) ||
                        ((args.Index >= 41) && (args.Index <= 47)))
                    {
                        CalculateFactors();
                    }
                    break;

                // ZF[5], ZF[6] and ZF[7] are the coupler conversions GetFactor chooses between.
                case "ZF":
                    // these parameters requires recalculation of the factors in case the unit are rotary
                    if ((args.Index == 5) || (args.Index == 6) || (args.Index == 7))
                    {
                        CalculateFactors();
                    }
                    break;
            }

            // The flag is cleared only here, after the switch has finished.
            _paramUpdating = false;
        }

        #endregion

        #region Calculations

        /// <summary>
        /// The two factors are computed independently, but the position pass runs first because it
        /// may update UnitCalculationOnLoad, which the velocity pass then reads in GetGearFactor.
        /// </summary>
        private void CalculateFactors()
        {
            CalculatePositionFactor();
            CalculateVelocityFactor();
        }

        private void CalculatePositionFactor()
        {
            // EncoderIncrements leaves the stored factor untouched; Model_ParameterChanged sets it
            // to 1.
            if (model.PositionDisplayUnits == PositionDisplayUnits.EncoderIncrements)
            {
                return;
            }

            // Stays 1 when the page is disabled or the units are neither linear nor rotary, and 1
            // inverts to 1.
            double positionFactor = 1;

            if (Enabled)
            {
                bool unitConversion = false;

                // The sensor type can differ from the unit type: in rotary-motor linear-load
                // setups it comes from the feedback arrangement.
                var positionSensorType = GetSensorType(VelocityOrPosition.Position);

                if (UnitsRotaryOrLinear(VelocityOrPosition.Position) == RotaryOrLinear.Linear)
                {
                    unitConversion = true;

                    // With a linear sensor, the value is scaled for M and Inches, and Millimeters
                    // is left as it is. With a rotary sensor no unit scaling happens here;
                    // GetGearFactor applies it through GetMTL.
                    positionFactor = GetFactor(positionSensorType);
                    if (positionSensorType == RotaryOrLinear.Linear)
                    {
                        // linear no calculation - the factor is in meters
                        switch (model.PositionDisplayUnits)
                        {
                            case PositionDisplayUnits.M:
                                positionFactor = positionFactor / 1000.0;
                                break;
                            case PositionDisplayUnits.Inches:
                                positionFactor = positionFactor / 25400.0;
                                break;
                        }
                    }
                }
                else if (UnitsRotaryOrLinear(VelocityOrPosition.Position) == RotaryOrLinear.Rotary)
                {
                    // Example: an incremental rotary sensor with a coupler conversion of 1000
                    // gives 1/4000. Degrees multiplies that by 360, giving 0.09, and the final
                    // inversion stores about 11.11.
                    positionFactor = GetFactor(positionSensorType);

                    // rotary no calculation - the factor is in revolutions
                    if (positionSensorType == RotaryOrLinear.Linear)
                    {
                        // A linear sensor's value is divided by 1000 before it is scaled to rotary
                        // units.
                        positionFactor = positionFactor / 1000.0;
                    }
                    switch (model.PositionDisplayUnits)
                    {
                        case PositionDisplayUnits.Degrees:
                            positionFactor = positionFactor * 360.0;
                            break;
                        case PositionDisplayUnits.Radians:
                            positionFactor = positionFactor * (2.0 * Math.PI);
                            break;
                    }
                }

                // Must run before GetGearFactor, which reads UnitCalculationOnLoad. unitConversion
                // is true only for linear position units.
                SetUnitCalculationOnLoad(unitConversion);

                // NoConversion skips the transmission adjustment.
                if (model.PositionDisplayUnits != PositionDisplayUnits.NoConversion)
                {
                    positionFactor = GetGearFactor(positionFactor, VelocityOrPosition.Position, unitConversion);
                }
            }

            // GetFactor returns 0 when the coupler conversion is 0; the guard then stores 0
            // instead of infinity.
            if (positionFactor != 0)
            {
                positionFactor = 1 / positionFactor;
            }

            model.PositionUnitFactor = positionFactor;
        }

        /// <summary>
        /// Mirrors CalculatePositionFactor for velocity. It adds RoundsPerMinute (×60), and
        /// RoundsPerSec keeps the revolution value. It does not call SetUnitCalculationOnLoad, so
        /// it uses the value the position pass left.
        /// </summary>
        private void CalculateVelocityFactor()
        {
            if (model.VelocityDisplayUnits == VelocityDisplayUnits.EncoderIncrements)
            {
                return;
            }

            double velocityFactor = 1;

            if (Enabled)
            {
                bool unitConversion = false;
                var velocitySensorType = GetSensorType(VelocityOrPosition.Velocity);

                if (UnitsRotaryOrLinear(VelocityOrPosition.Velocity) == RotaryOrLinear.Linear)
                {
                    unitConversion = true;

                    velocityFactor = GetFactor(velocitySensorType);
                    if (velocitySensorType == RotaryOrLinear.Linear)
                    {
                        // linear no calculation - the factor is in meters
                        switch (model.VelocityDisplayUnits)
                        {
                            case VelocityDisplayUnits.M_sec:
                                velocityFactor = velocityFactor / 1000.0;
                                break;
                            case VelocityDisplayUnits.InchesPerSec:
                                velocityFactor = velocityFactor / 25400.0;
                                break;
                        }
                    }
                }
                else if (UnitsRotaryOrLinear(VelocityOrPosition.Velocity) == RotaryOrLinear.Rotary)
                {
                    velocityFactor = GetFactor(velocitySensorType);

                    // rotary no calculation - the factor is in revolutions
                    if (velocitySensorType == RotaryOrLinear.Linear)
                    {
                        velocityFactor = velocityFactor / 1000.0;
                    }
                    switch (model.VelocityDisplayUnits)
                    {
                        case VelocityDisplayUnits.DegreesPerSec:
                            velocityFactor = velocityFactor * 360.0;
                            break;
                        case VelocityDisplayUnits.RadiansPerSec:
                            velocityFactor = velocityFactor * 2.0 * Math.PI;
                            break;
                        // Example: a sensor value of 0.25 revolutions becomes 15 for
                        // RoundsPerMinute, and the inversion stores about 0.0667.
                        case VelocityDisplayUnits.RoundsPerMinute:
                            velocityFactor = velocityFactor * 60.0;
                            break;
                    }
                }

                if (model.VelocityDisplayUnits != VelocityDisplayUnits.NoConversion)
                {
                    velocityFactor = GetGearFactor(velocityFactor, VelocityOrPosition.Velocity, unitConversion);
                }
            }

            if (velocityFactor != 0)
            {
                velocityFactor = 1 / velocityFactor;
            }

            model.VelocityUnitFactor = velocityFactor;
        }

        /// <summary>
        /// In rotary-motor linear-load setups, Motor_only feedback or Dual_Motor_side gives Linear
        /// and anything else gives Rotary. In all other setups the type follows the display unit,
        /// so NoConversion or Counts gives Unknown.
        /// </summary>
        private RotaryOrLinear GetSensorType(VelocityOrPosition unitsType)
        {
            RotaryOrLinear rotaryOrLin = RotaryOrLinear.Unknown;

            if (ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.RotaryMotorLinearLoadScrew ||
                ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion)
            {
                // first get trough what type of motor the calculations are done
                if (ConfigModel.FeedbackConfig == FeedbackEnum.Motor_only ||
                    ConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.Dual_Motor_side)
                {
                    rotaryOrLin = RotaryOrLinear.Linear;
                }
                else
                {
                    rotaryOrLin = RotaryOrLinear.Rotary;
                }
            }
            else
            {
                rotaryOrLin = UnitsRotaryOrLinear(unitsType);
            }

            return rotaryOrLin;
        }

        private RotaryOrLinear UnitsRotaryOrLinear(VelocityOrPosition unitsType)
        {
            // for position check the position display units and for velocity check the velocity display units
            switch (unitsType)
            {
                case VelocityOrPosition.Velocity:
                    if (_linearVelocityDisplayUnits.Any(x => x.EnumValue.Equals(model.VelocityDisplayUnits)))
                    {
                        return RotaryOrLinear.Linear;
                    }
                    else if (_rotaryVelocityDisplayUnits.Any(x => x.EnumValue.Equals(model.VelocityDisplayUnits)))
                    {
                        return RotaryOrLinear.Rotary;
                    }
                    break;

                case VelocityOrPosition.Position:
                // Any value other than Velocity is treated as Position.
                default:
                    if (_linearPositionDisplayUnits.Any(x => x.EnumValue.Equals(model.PositionDisplayUnits)))
                    {
                        return RotaryOrLinear.Linear;
                    }
                    else if (_rotaryPositionDisplayUnits.Any(x => x.EnumValue.Equals(model.PositionDisplayUnits)))
                    {
                        return RotaryOrLinear.Rotary;
                    }
                    break;
            }

            return RotaryOrLinear.Unknown;
        }

        /// <summary>
        /// Returns the per-sensor base value used by both factor calculations. Unknown is treated
        /// like Linear, because only Rotary sets isRotary.
        /// </summary>
        private double GetFactor(RotaryOrLinear rotaryOrLinear)
        {
            bool isRotary = (rotaryOrLinear == RotaryOrLinear.Rotary);
            double factor;
            double couplerConversion = 0;

            // Without feedback, the value is a fixed constant times CA[19] while the page is
            // enabled, and 1 otherwise.
            if (ConfigModel.FeedbackConfig == FeedbackEnum.NoFeedback)
            {
                if (Enabled)
                {
                    return (0.001953125 * ToolModel.GetBestParamValueAsInteger("CA[19]"));
                }
                else
                {
                    return 1;
                }
            }

            // get sensor type
            // Look at PL or DS according to activated sensor and axisObj
            int activeFeedbackNum = 0;
            // The active sensor is searched in order, and each step is tried only while none has
            // been found yet. CA[45] with ZF[7] is tried in OPEN_LOOP or Velocity mode. Next,
            // CA[46] with ZF[6] is tried outside Current mode. Finally, CA[47] with ZF[5] is tried
            // unless CA[28] marks a DC motor.
            SensorID activeFeedback = SensorID.Undefined;
            if ((ConfigModel.OperationModeConfig == OperationModeEnum.OPEN_LOOP) ||
                 (ConfigModel.OperationModeConfig == OperationModeEnum.Velocity))
            {
                activeFeedbackNum = ToolModel.GetBestParamValueAsInteger("CA[45]");
                if (activeFeedbackNum > 0)
                {
                    // The sensor id comes from a parameter whose index is "4" followed by the
                    // number read. Example: CA[45] = 2 reads CA[42]. A number of 0 or less leaves
                    // the sensor undefined.
                    activeFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + activeFeedbackNum + "]");
                }
            }
            if (activeFeedback != SensorID.Undefined)
            {
                couplerConversion = ToolModel.GetBestParamValueAsDouble("ZF[7]");
            }
            else
            {
                if (ConfigModel.OperationModeConfig != OperationModeEnum.Current)
                {
                    activeFeedbackNum = ToolModel.GetBestParamValueAsInteger("CA[46]");
                    if (activeFeedbackNum > 0)
                    {
                        activeFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + activeFeedbackNum + "]");
                    }
                }
                if (activeFeedback != SensorID.Undefined)
                {
                    couplerConversion = ToolModel.GetBestParamValueAsDouble("ZF[6]");
                }
                else if (!MotorTypeHelper.IsDCMotor(ToolModel.GetBestParamValueAsInteger("CA[28]")))                     // DC Brush and Brushless DC have no fb3
                {
                    // This step is reached even in Current mode, because the Current check guards
                    // only the CA[46] step.
                    activeFeedbackNum = ToolModel.GetBestParamValueAsInteger("CA[47]");
                    if (activeFeedbackNum > 0)
                    {
                        activeFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + activeFeedbackNum + "]");
                    }
                    if (activeFeedback != SensorID.Undefined)
                    {
                        couplerConversion = ToolModel.GetBestParamValueAsDouble("ZF[5]");
                    }
                }
            }


            // A zero or missing coupler conversion returns 0, which the callers leave uninverted.
            if (couplerConversion == 0)        //avoid dividing by zero
            {
                return 0;
            }

            bool isTrigonometric;

            // Three sensor ids take the power-of-two path below, including ABZ_Default and
            // Sinus_Cosine.
            if ((activeFeedback == SensorID.ABZ_Default) ||
                (activeFeedback == SensorID.Resolver_based_DC_Brush_Encoder_Gallerex))
            {
                isTrigonometric = true;
            }
            else
            {
                isTrigonometric = (activeFeedback == SensorID.Sinus_Cosine);
            }

            // The value of CA[31] is used as a power-of-two exponent for the trigonometric
            // sensors.
            double numOfRevs = ToolModel.GetBestParamValueAsInteger("CA[31]");
            // Example for a linear sensor: a coupler of 1024 with CA[31] = 2 gives 256 for a
            // trigonometric sensor and 1024 for any other.
            if (!isRotary)
            {
                if (isTrigonometric)
                {
                    factor = couplerConversion / (Math.Pow(2, numOfRevs));
                }
                else
                {
                    factor = couplerConversion;
                }
            }
            else if (isTrigonometric || activeFeedback == SensorID.Hall_using_single_channel_encoder_Gallerex)
            {
                // Example for a rotary sensor: a coupler of 1024 with CA[31] = 2 gives 1/4096.
                factor = 1 / (couplerConversion * Math.Pow(2, numOfRevs));
            }
            else if (activeFeedback == SensorID.Incremental_AB 
            || activeFeedback == SensorID.Incremental_ABI 
            || activeFeedback == SensorID.Biss_C_Unidirectional)
            {
                // Incremental AB, ABI and BiSS-C unidirectional sensors use four times the
                // coupler. Example: 1000 gives 1/4000.
                factor = 1 / (couplerConversion * 4);
            }
            else
            {
                factor = 1 / (couplerConversion);
            }
            return factor;
        }

        /// <summary>
        /// Update the calculation according to the position and top of proper configuration
        /// Specifically get the MTL value from electro mechanical configuration and update the calculation accordingly.
        /// </summary>
        /// <param name="factor"></param>
        /// <param name="velOrPos"></param>
        /// <param name="isLinearUnit"></param>
        /// <returns></returns>
        private double GetGearFactor(double factor, VelocityOrPosition velOrPos, bool isLinearUnit)
        {
            // Direct configurations return the factor unchanged. In the other cases the factor is
            // multiplied by the transmission ratio when the calculation is on the load and no
            // motor-side feedback applies, and it is divided by the ratio when the calculation is
            // not on the load and the feedback is Motor_only or motor-side single feedback.
            if ((ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.RotaryMotorRotaryLoad) ||
                 (ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.LinearMotorLinearLoad))
            {
                return factor;
            }

            bool multiply = false;
            if (model.UnitCalculationOnLoad)
            {
                if ((ConfigModel.FeedbackConfig == FeedbackEnum.Motor_only) ||
                     (ConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.Motor_side) ||
                     (ConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.Dual_Motor_side))
                {
                    return factor;
                }
                multiply = true;
            }
            else
            {
                if (ConfigModel.FeedbackConfig != FeedbackEnum.Motor_only)
                {
                    if ((ConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.NotSelected) ||
                         (ConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.Load_side))
                    {
                        return factor;
                    }
                }
            }

            // A zero numerator or denominator is treated as 1, so the ratio is never zero and
            // never divides by zero.
            double gearNumerator = ConfigModel.GearRatioNumerator;
            if (gearNumerator == 0)
            {
                gearNumerator = 1;
            }

            double gearDenominator = ConfigModel.GearRatioDenominator;
            if (gearDenominator == 0)
            {
                gearDenominator = 1;
            }

            double gearRatio = gearNumerator / gearDenominator;

            switch (ConfigModel.ElectroMechanicalConfig)
            {
                // Screw: the ratio is multiplied by the pitch and by GetMTL. Example: 10/1 with a
                // pitch of 5 and Millimeters gives 10 × 5 × 1000 = 50000, and dividing by it turns
                // 0.25 into 0.000005.
                case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                    if (ConfigModel.ScrewPitch != 0)
                    {
                        gearRatio = gearRatio * double.Parse(ConfigModel.ScrewPitch.ToString()) * GetMTL(velOrPos);
                    }
                    break;

                // Belt or rack and pinion: the ratio is multiplied by the circumference 2π·radius
                // and by GetMTL. A zero radius leaves the plain gear ratio.
                case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                    if (ConfigModel.BeltRadius != 0)
                    {
                        gearRatio = gearRatio * double.Parse(ConfigModel.BeltRadius.ToString()) * 2 * Math.PI * GetMTL(velOrPos);
                    }
                    break;

                // Vertical load uses the wedge ratio without GetMTL; a zero wedge ratio leaves the
                // plain gear ratio.
                case ElectroMechanicalEnum.Vertical_Load:
                    if (ConfigModel.WedgeRatio != 0)
                    {
                        gearRatio = gearRatio * double.Parse(ConfigModel.WedgeRatio.ToString());
                    }
                    break;
            }

            if (multiply)
            {
                factor = factor * gearRatio;
            }
            else
            {
                factor = factor / gearRatio;
            }

            return factor;
        }

        /// <summary>
        /// This function returns a factor of 1 if the unit is not linear.
        /// If the unit is in mm, it returns 1000
        /// If the unit is in inch, it returns 0.03937007874
        /// </summary>
        /// <param name="velOrPos"></param>
        /// <returns></returns>
        private double GetMTL(VelocityOrPosition velOrPos)
        {
            // Only MillimetersPerSec or InchesPerSec for velocity, and Millimeters or Inches for
            // position, change the factor; M and every non-linear unit keep 1.
            double factor = 1.0;

            if (velOrPos == VelocityOrPosition.Velocity)
            {
                if (model.VelocityDisplayUnits == VelocityDisplayUnits.MillimetersPerSec)
                {
                    factor = 1 / 1E-3;
                }
                else if (model.VelocityDisplayUnits == VelocityDisplayUnits.InchesPerSec)
                {
                    factor = 1 / 25.4;
                }
            }
            else
            {
                if (model.PositionDisplayUnits == PositionDisplayUnits.Millimeters)
                {
                    factor = 1 / 1E-3;
                }
                else if (model.PositionDisplayUnits == PositionDisplayUnits.Inches)
                {
                    factor = 1 / 25.4;
                }
            }

            return factor;
        }

        /// <summary>
        /// The value is updated only when rotary by USB, Smile & WinScope.
        /// When linear it is always false, and will be calculated in OnLoad
        /// </summary>
        private void SetUnitCalculationOnLoad(bool useLinearUnit)
        {
            // Direct configurations set the flag to true only with Motor_only feedback. Screw and
            // belt setups take the flag from whether the position units are linear. Any other
            // configuration sets it to true with Motor_only feedback and otherwise leaves it
            // unchanged.
            switch (ConfigModel.ElectroMechanicalConfig)
            {
                case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                case ElectroMechanicalEnum.LinearMotorLinearLoad:
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Motor_only)
                    {
                        // Once load the user units use the on load calculation.  
                        model.UnitCalculationOnLoad = true;
                    }
                    else
                    {
                        model.UnitCalculationOnLoad = false;
                    }
                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                    model.UnitCalculationOnLoad = useLinearUnit;
                    break;
                default:
                    // rotary - update according to feedback configuration
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Motor_only)
                    {
                        model.UnitCalculationOnLoad = true;
                    }
                    break;
            }
        }

        #endregion
    }
}
