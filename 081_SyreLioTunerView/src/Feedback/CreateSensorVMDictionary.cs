/*
 * Maps each SensorID to a PropertyGridVM, with one entry per supported sensor plus an empty entry
 * for Undefined. Every sensor block follows the same steps. It creates a new sensor model, gives
 * it its conflicting SensorIDs through SetUnMatchSensors, sets it as the view model's Model, fills
 * a new ObservableCollection of property items in display order, attaches a list of
 * IModelPropertyChangedHandler objects and stores the view model under its key. Shared rows come
 * from the Add helpers and the GetModelBindingPropItem and GetRangePropItem factories.
 * Sensor-specific combo boxes get their ValuesList built inline. Models, items and view models are
 * created anew on each call.
 */
namespace SyreLio.Tuner.View.Feedback
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SyreLio.Core.PropertyGrid;
    using SyreLio.Core.PropertyGrid.PropertyGridModels;
    using SyreLio.Tuner.Model.Feedback;
    using SyreLio.Tuner.Model.Feedback.Analog;
    using SyreLio.Tuner.Model.Feedback.EncoderQuad;
    using SyreLio.Tuner.Model.Feedback.Gantry;
    using SyreLio.Tuner.Model.Feedback.Handlers;
    using SyreLio.Tuner.Model.Feedback.Miscellaneous;
    using SyreLio.Tuner.Model.Feedback.PulseAndDirection;
    using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
    using SyreLio.Tuner.ViewModel.Properties;

    /// <summary>
    /// Class to create dictionary between Sensor models and their ViewModels
    /// </summary>
    public static partial class CreateSensorVMDictionary
    {
        /// <summary>
        /// Gets  sensor models to ViewModels dictionary
        /// </summary>
        /// <returns>Sensor models to ViewModels dictionary</returns>
        public static Dictionary<SensorID, PropertyGridVM> GetSensorVM()
        {
            // The dictionary is built from scratch on every call and returned at the end.
            // Dictionary.Add throws ArgumentException when a key is already present, so each
            // SensorID may be stored by only one block. A second block for the same key would make
            // the whole call fail rather than replace the earlier entry.
            Dictionary<SensorID, PropertyGridVM> dictionaryTemp = new Dictionary<SensorID, PropertyGridVM>();
            // propertyVM is a scratch reference that every block reassigns. The dictionary holds
            // the earlier instances themselves, so pointing the variable at a new PropertyGridVM
            // does not change any view model already stored.
            PropertyGridVM propertyVM = null;
            // Typed as SensorBaseModel so that each block can assign a different concrete model
            // and call SetUnMatchSensors through the common base type.
            SensorBaseModel sensorModel = null;
            // Left unassigned because it is only read after a
            // GetModelBindingPropItem<ListItemModel> call assigns it. It is reused for every
            // inline combo box, such as multiplication factor, resolver frequency, hardware
            // resolution, clock frequency and feedback position. Each reuse is safe only because
            // the previous item has already been added to its property list, which keeps its own
            // reference.
            ModelBindingPropItem<ListItemModel> resolutionComboBox;

            // AxisFeedback
            dictionaryTemp.Add(SensorID.Undefined, new PropertyGridVM());

            // AnalogInputNumber1
            propertyVM = new PropertyGridVM();
            // Analog input block. Its unmatched list holds only its own ID. CopyMainProfile,
            // FastReference, GantryMaster, HallsOnlyPortA, SerialExclusive, SocketProfiler and
            // StepperClosedLoop use the same single-entry pattern.
            sensorModel = new AnalogInputNumber1SensorModel();
            // The conflict list is given to the model before the model is attached to the view
            // model, so the model already carries it when Model is assigned.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.AnalogInputNumber1,
                });
            // Every block sets Model before building its property list. The Add helpers receive
            // only the list and never the model, with AddEncoderMaintenance as the exception, and
            // it reads the model back from propertyVM.Model.
            propertyVM.Model = sensorModel;
            // A new ObservableCollection per block. Items sit in the order of the Add calls that
            // follow, so moving a call moves its row.
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            // Every sensor block opens with name, type and control function. Most continue with
            // digital halls and direction. CopyMainProfile, FastReference, GantryMaster,
            // HallsOnlyPortA, SerialExclusive, SocketProfiler, StepperClosedLoop and
            // PWMDutyCyclePortA stop after control function.
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            // This block attaches UseDigitalHallsVisibilityHandler in its inline handler list. The
            // blocks whose inline handler lists omit that handler, namely Panasoni incremental,
            // Yaskawa, SerialExclusive2 and PWM, also skip this row.
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Direction is the last of the shared leading rows. The analog-specific rows that
            // follow are added directly through GetModelBindingPropItem and GetRangePropItem
            // rather than through helpers.
            AddSensorDirection(propertyVM.PropertiesList);

            // Signal Type
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<AnalogInputSignalType>(
                    "SignalType",
                    "SignalType",
                    FeedbackResources.SignalTypeDisplayName,
                    EPropertyType.ComboBox,
                    FeedbackResources.SensorParametersCategory,
                    false));

            // Analog Offset
            propertyVM.PropertiesList.Add(
                GetRangePropItem<float>("AnalogOffset", "AnalogOffset", FeedbackResources.AnalogOffsetDisplayName, FeedbackResources.SensorParametersCategory, -10, 10));

            // Negative Dead Band
            propertyVM.PropertiesList.Add(
                GetRangePropItem<float>("NegativeDeadBand", "NegativeDeadBand", FeedbackResources.NegativeDeadBandDisplayName, FeedbackResources.SensorParametersCategory, -10));

            // Positive Dead Band
            propertyVM.PropertiesList.Add(
                GetRangePropItem<float>("PositiveDeadBand", "PositiveDeadBand", FeedbackResources.PositiveDeadBandDisplayName, FeedbackResources.SensorParametersCategory, -10, 10));

            // Analog Input Gain
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<float>("Gain", "Gain", string.Empty, EPropertyType.Label, FeedbackResources.SensorParametersCategory, false));

            // Third Function Filter
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Input Filter Type
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<InputFilterType>(
                    "InputFilterType",
                    "InputFilterType",
                    FeedbackResources.InputFilterTypeDisplayName,
                    EPropertyType.ComboBox,
                    FeedbackResources.AnalogInputFilterCategory,
                    false));

            // Frequency
            AddInputFilterFrequency(propertyVM.PropertiesList, FeedbackResources.AnalogInputFilterCategory);

            // Damping
            AddInputFilterDamping(propertyVM.PropertiesList, FeedbackResources.AnalogInputFilterCategory);

            // Magnitude
            propertyVM.PropertiesList.Add(
                GetRangePropItem<float>(
                    "InputFilterThirdParam", "InputFilterThirdParam", FeedbackResources.InputFilterMagnitudeDisplayName, FeedbackResources.AnalogInputFilterCategory, 0, 40));

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>
                                          {
                                               new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new InputFilterVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new AnalogInputGainDisplayNameHandler(), new NegativeDeadBandMaxValueHandler(), new InputFilterFrequencyMaxValueHandler()
                                          };
            // Stored under AnalogInputNumber1. In the rows above, AnalogOffset and
            // PositiveDeadBand span -10 to 10, NegativeDeadBand is given only the lower bound -10,
            // and the magnitude spans 0 to 40. The Gain label passes string.Empty as its display
            // name. The handler list for this block includes AnalogInputGainDisplayNameHandler,
            // NegativeDeadBandMaxValueHandler and InputFilterFrequencyMaxValueHandler, which no
            // other block here attaches.
            dictionaryTemp.Add(SensorID.AnalogInputNumber1, propertyVM);

            // PortB
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new AnalogSinCosPortBSensorModel();
            // The Port B sensors, which are this analog sin/cos entry and the EncoderQuad,
            // PulseAndDirection and Resolver Port B entries, all take GetUnMatchSensors_1.
            // Changing what that method returns changes the conflict list of all four.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_1());
            // Model and conflict list are fixed before any property row is created, matching the
            // order every other block uses.
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // The rows after direction use the analog glitch filter helper and an absolute
            // position offset. The Hiperface block later uses the same pair.
            AddSensorDirection(propertyVM.PropertiesList);

            // Multiplication Factor
            AddMultiplicationFactor(propertyVM.PropertiesList);

            // Glitch Filter
            AddAnalogGlitchFilter(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third Function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Cycles Per Revolution
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("CyclesPerRevolution", "CyclesPerRevolution", FeedbackResources.CyclesPerRevolutionDisplayName, FeedbackResources.ResolutionCategory, 0));

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Cycle
            AddMicronsPerCycle(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under AnalogSinCosPortB. Cycles per revolution here is an editable range with
            // only a lower bound of 0. Resolver, Hiperface and Gurley use
            // AddDisabledCyclesPerRevolution instead. This block pairs it with disabled counts per
            // revolution and with microns per cycle rather than microns per count.
            dictionaryTemp.Add(SensorID.AnalogSinCosPortB, propertyVM);

            // MainProfiler
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new CopyMainProfileSensorModel();
            // The copied main profile conflicts only with itself, so it gets a one-element list.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.CopyMainProfile
                });
            // The profile block takes no direction, digital-halls or glitch rows.
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            // Between control function and the three scaling rows, this block adds only the FIR
            // filter window. FastReference and SocketProfiler repeat exactly this layout.
            AddControlFunction(propertyVM.PropertiesList);

            // Third Function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // Stored under CopyMainProfile with GetHandlers1. FastReference, GantryMaster,
            // SerialExclusive, SocketProfiler, StepperClosedLoop and VirtualAbsoluteGurleyPortB
            // use the same helper.
            dictionaryTemp.Add(SensorID.CopyMainProfile, propertyVM);

            // Port A 
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new EncoderQuadPortASensorModel();
            // The Port A incremental entries, EncoderQuadPortA, PulseAndDirectionPortA and
            // EncoderQuadPortARestricted, all use GetUnMatchSensors_2.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_2());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // The quadrature blocks add a lines-per-revolution row before counts per revolution.
            // The pulse-and-direction blocks have no such row.
            AddSensorDirection(propertyVM.PropertiesList);

            // Glitch Filter
            AddEncoderQuadGlitchFilter(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Lines Per Revolution
            AddLinesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under EncoderQuadPortA. The Port A and Port B quadrature blocks add the same
            // rows in the same order and use the same handler helper. They differ only in the
            // model type and the unmatched set.
            dictionaryTemp.Add(SensorID.EncoderQuadPortA, propertyVM);

            // Port B 
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new EncoderQuadPortBSensorModel();
            // Port B quadrature shares GetUnMatchSensors_1 with the other Port B entries.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_1());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // Glitch Filter
            AddEncoderQuadGlitchFilter(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Lines Per Revolution
            AddLinesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under EncoderQuadPortB with GetHandlers2. The analog sin/cos Port B entry,
            // both quadrature ports, both pulse-and-direction ports and the restricted Port A
            // encoder use the same helper.
            dictionaryTemp.Add(SensorID.EncoderQuadPortB, propertyVM);

            // FastReference
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new FastReferenceSensorModel();
            // This model's unmatched list names FastReference, the key it is stored under.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.FastReference
                });
            // The rows that follow repeat the CopyMainProfile layout: the three leading rows, the
            // FIR window, then editable counts per revolution, microns per count and counts per
            // mm.
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // FastReferenceSensorModel is registered under FastReference. Lookups must use that ID.
            dictionaryTemp.Add(SensorID.FastReference, propertyVM);

            // Gantry Master
            propertyVM = new PropertyGridVM();

            // Sensor Model
            sensorModel = new GantryMasterSensorModel();
            // Gantry master conflicts only with itself.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.GantryMaster
                });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            // After control function come two SocketEnum combo boxes, slave then master. Disabled
            // counts per revolution and disabled microns per count follow. This is the only block
            // that calls AddDisabledMicronsPerCount. It is one of two sensor blocks, with
            // SerialExclusive2, that add no FIR filter window row.
            AddControlFunction(propertyVM.PropertiesList);

            // Slave Feedback
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<SocketEnum>(
                    "SlaveFeedback", "SlaveFeedback", FeedbackResources.SlaveFeedbackDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));

            // Master Feedback
            propertyVM.PropertiesList.Add(GetModelBindingPropItem<SocketEnum>(
                    "MasterFeedback", "MasterFeedback", FeedbackResources.MasterFeedbackDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddDisabledMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // Stored under GantryMaster with GetHandlers1.
            dictionaryTemp.Add(SensorID.GantryMaster, propertyVM);

            // Halls Only
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new HallsOnlyPortASensorModel();
            // Halls Only conflicts only with itself.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.HallsOnlyPortA
                });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            // This block has the fewest rows of any sensor block. It adds the three leading rows,
            // the FIR window and a disabled counts-per-revolution row, and no microns or
            // counts-per-mm rows.
            AddFIRFilterWindow(propertyVM.PropertiesList);
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);
            // Stored without assigning Handlers, unlike every other block except Undefined. The
            // view model keeps whatever Handlers value a new PropertyGridVM starts with.
            dictionaryTemp.Add(SensorID.HallsOnlyPortA, propertyVM);

            // PortA PulseAndDirection
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new PulseAndDirectionPortASensorModel();
            // Pulse-and-direction Port A uses GetUnMatchSensors_2, like the Port A quadrature
            // entries.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_2());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Leading rows match the quadrature blocks. AddPulseAndDirectionGlitchFilter then
            // takes the place of AddEncoderQuadGlitchFilter.
            AddSensorDirection(propertyVM.PropertiesList);

            // Glitch Filter
            AddPulseAndDirectionGlitchFilter(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under PulseAndDirectionPortA with GetHandlers2. After the glitch filter the
            // rows go straight to FIR window and the three editable scaling rows.
            dictionaryTemp.Add(SensorID.PulseAndDirectionPortA, propertyVM);

            // PortB PulseAndDirection
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new PulseAndDirectionPortBSensorModel();
            // Pulse-and-direction Port B uses GetUnMatchSensors_1 with the other Port B entries.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_1());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // Glitch Filter
            AddPulseAndDirectionGlitchFilter(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under PulseAndDirectionPortB. The rows and handler helper match the Port A
            // pulse-and-direction block; only the model and unmatched set differ.
            dictionaryTemp.Add(SensorID.PulseAndDirectionPortB, propertyVM);

            // Resolver PortB
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new ResolverPortBSensorModel();
            // Resolver Port B shares GetUnMatchSensors_1 with the other Port B entries.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_1());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // After the leading rows the resolver adds pole pairs, whose range has only a lower
            // bound of 0. Two combo boxes are then built inline through resolutionComboBox.
            AddSensorDirection(propertyVM.PropertiesList);

            // Resolver Pole Pairs
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>(
                    "ResolverPolePairs", "ResolverPolePairs", FeedbackResources.ResolverPolePairsDisplayName, FeedbackResources.SensorParametersCategory, 0));

            // Multiplication Factor
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                    "MultiplicationFactor",
                    "MultiplicationFactor",
                    FeedbackResources.MultiplicationFactorDisplayName,
                    EPropertyType.Value,
                    FeedbackResources.SensorParametersCategory,
                    false);
            // A new list filled by the loop below. i runs 2, 3 and so on up to 16 inclusive,
            // giving 15 entries. Each Value is the int and each DisplayName is its decimal text,
            // so Value 8 shows as "8".
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            // The bound is inclusive. With < instead of <= the list would end at 15 and hold 14
            // entries.
            for (int i = 2; i <= 16; i++)
            {
                // Value holds an int here. Other lists in this method put bool, ClockFrequency,
                // PWMSignals or InputFilterType values into the same property, so whatever reads
                // Value must expect the type chosen for that item.
                resolutionComboBox.ValuesList.Add(
                        new ListItemModel { Value = i, DisplayName = i.ToString() });
            }
            // The property list now keeps this item. Reassigning resolutionComboBox on the next
            // line leaves it untouched.
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Resolver Frequency
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "ResolverFrequencyIndex",
                "ResolverFrequencyIndex",
                FeedbackResources.ResolverFrequencyIndexDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // Four fixed entries with Values 0, 1, 2 and 4. This block's handler list adds
            // ResolverFrequencyValuesHandler, which no other block attaches.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                    new ListItemModel { Value = 0, DisplayName = "0" },
                    new ListItemModel { Value = 1, DisplayName = "0" },
                    new ListItemModel { Value = 2, DisplayName = "0" },
                    new ListItemModel { Value = 4, DisplayName = "0" },
            };
            // The resolver finishes like the analog sin/cos entry: position offset, FIR window,
            // disabled cycles and counts per revolution, microns per cycle and counts per mm. Its
            // handlers are built inline instead of coming from GetHandlers2.
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Cycles Per Revolution
            AddDisabledCyclesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Cycle
            AddMicronsPerCycle(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>
                                          {
                                               new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new ResolverFrequencyValuesHandler(), 
                                          };
            // The resolver block is stored under ResolverPortB.
            dictionaryTemp.Add(SensorID.ResolverPortB, propertyVM);

            // Serial Exclusive
            propertyVM = new PropertyGridVM();

            // Sensor Model
            sensorModel = new SerialExclusiveSensorModel();
            // Serial exclusive conflicts only with itself.
            sensorModel.SetUnMatchSensors(
                new List<SensorID>
                {
                        SensorID.SerialExclusive
                });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            // There are no digital halls or direction rows. The socket-category rows that follow
            // mix model-bound combo boxes with fixed read-only PropItem<int> labels.
            AddControlFunction(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Glitch Filter
            propertyVM.PropertiesList.Add(
                new PropItem<int> { Name = "GlitchFilter", DisplayName = FeedbackResources.GlitchFilterNanosecDisplayName, Value = 53, Type = EPropertyType.Label, Category = FeedbackResources.SocketParametersCategory, IsReadOnly = true });

            // Drive Designation
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<DriveDesignationType>(
                    "DriveDesignation", "DriveDesignation", FeedbackResources.DriveDesignationDisplayName, EPropertyType.ComboBox, FeedbackResources.SocketParametersCategory, false));

            // Command Frequency
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<SerialCommunicationFrequency>(
                    "SerialCommunicationFrequency", "SerialCommunicationFrequency", FeedbackResources.SerialCommunicationFrequencyDisplayName, EPropertyType.ComboBox, FeedbackResources.SocketParametersCategory, false));

            // PWM Synchronization
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<PWMSynchronization>(
                    "PWMSynchronization", "PWMSynchronization", FeedbackResources.PWMSynchronizationDisplayName, EPropertyType.ComboBox, FeedbackResources.SocketParametersCategory, false));

            // Connected Port
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<DrivePort>(
                    "ConnectedPort", "ConnectedPort", FeedbackResources.ConnectedPortDisplayName, EPropertyType.ComboBox, FeedbackResources.SocketParametersCategory, false));

            // External Reference
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<SocketEnumEx>(
                    "ExternalReference", "ExternalReference", FeedbackResources.ExternalReferenceDisplayName, EPropertyType.ComboBox, FeedbackResources.SocketParametersCategory, false));

            // Port C Common Frequency
            propertyVM.PropertiesList.Add(
                new PropItem<int> { Name = "DataSettingIndex", DisplayName = FeedbackResources.DataSettingIndexDisplayName, Value = 6, Type = EPropertyType.Label, Category = FeedbackResources.PortCSettingCategory, IsReadOnly = true });

            // Port C Common Logic
            propertyVM.PropertiesList.Add(
                new PropItem<int> { Name = "DataLogicIndex", DisplayName = FeedbackResources.DataLogicIndexDisplayName, Value = 1, Type = EPropertyType.Label, Category = FeedbackResources.PortCSettingCategory, IsReadOnly = true });

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // GetHandlers1 supplies the base set and
            // SerialCommunicationFrequencyErrorMessageHandler is appended to whatever list it
            // returns. In the rows above, GlitchFilter 53, DataSettingIndex 6 and DataLogicIndex 1
            // are plain PropItem<int> objects with a literal Value and IsReadOnly set, not items
            // made by GetModelBindingPropItem.
            propertyVM.Handlers.Add(new SerialCommunicationFrequencyErrorMessageHandler());
            // Stored under SerialExclusive.
            dictionaryTemp.Add(SensorID.SerialExclusive, propertyVM);

            // PortA IncrementalLorvolin
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new IncrementalLorvolinPortASensorModel();
            // Every serial absolute entry except Hiperface uses GetUnMatchSensors_3, from this
            // Panasoni incremental block through Tamagawa.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            // Model is assigned here because AddEncoderMaintenance later reads it back with an
            // as-cast to SerialAbsoluteSensorModel. If the model were not of that type, the cast
            // would yield null and the helper would receive null.
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            // Panasoni incremental has no digital halls row. The rows go straight from direction
            // to the hardware resolution helper.
            AddSensorDirection(propertyVM.PropertiesList);

            // Incremental Lorvolin HW Resolution
            AddIncrementalPanaHwResolution(propertyVM.PropertiesList);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // ClockFrequency
            AddDisabledClockFrequency(propertyVM.PropertiesList);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, false, false, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>
                                          {
                                               new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new SwSensorResolutionValuesHandler(),
                                          };
            // A VersionDependentPropertiesHandler configured with two resolution lists.
            // PanaIncNewHwResValues holds four entries (13, 14, 17, 20) and PanaIncOldHwResValues
            // holds two (13, 17). The new list is a superset of the old. Value 14 is the only
            // entry whose DisplayName has text beyond the number.
            var versionDependentHandler = new VersionDependentPropertiesHandler();
            versionDependentHandler.PanaIncNewHwResValues = new BetterObservableCollection<ListItemModel>()
            {
                        new ListItemModel { Value = 13, DisplayName = "13" },
                        new ListItemModel { Value = 14, DisplayName = "14 - 10000 Resolution" },
                        new ListItemModel { Value = 17, DisplayName = "17" },
                        new ListItemModel { Value = 20, DisplayName = "20" },
            };
            versionDependentHandler.PanaIncOldHwResValues = new BetterObservableCollection<ListItemModel>()
            {
                        new ListItemModel { Value = 13, DisplayName = "13" },
                        new ListItemModel { Value = 17, DisplayName = "17" },
            };
            // Appended after the three handlers in the initializer, which makes it the fourth
            // entry in Handlers.
            propertyVM.Handlers.Add(versionDependentHandler);

            // Stored under SerialPanasoniIncremental.
            dictionaryTemp.Add(SensorID.SerialPanasoniIncremental, propertyVM);

            // PortA SerialYaskawa
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteYaskawaPortASensorModel();
            // Yaskawa uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            // There is no digital halls row. An EncoderType combo comes first, then two resolution
            // rows: the incremental helper and an 8 to 20 range item named
            // HwSensorResolutionRange.
            AddSensorDirection(propertyVM.PropertiesList);

            // EncoderType
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<YaskawaEncoderType>("EncoderType", "EncoderType", FeedbackResources.EncoderTypeDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));

            // Yaskawa New Sigma Encoder HW Resolution
            AddIncrementalHwResolution(propertyVM.PropertiesList);

            // Yaskawa new Sigma Encoder Absolute HW Resolution
            propertyVM.PropertiesList.Add(GetRangePropItem<int>("HwSensorResolutionRange", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, FeedbackResources.SensorParametersCategory, 8, 20));

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolutionCombo(propertyVM.PropertiesList);

            // Communication Frequency
            propertyVM.PropertiesList.Add(
                new PropItem<ClockFrequency> { Name = "ClockFrequency", DisplayName = FeedbackResources.ClockFrequencyDisplayName, Value = ClockFrequency.F4000, Type = EPropertyType.ComboBox, Category = FeedbackResources.SensorParametersCategory, IsReadOnly = true });

            // Input Glitch Filter
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "InputGlitchFilter53",
                "InputFilter",
                FeedbackResources.InputGlitchFilterDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // Marked read-only after construction, and its single-entry list offers only 53. The
            // first argument, InputGlitchFilter53, differs from the second, InputFilter. The Sanyo
            // InputGlitchFilter120 item also passes InputFilter as its second argument.
            resolutionComboBox.IsReadOnly = true;
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = 53, DisplayName = "53" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, false, false, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler()
                                        };

            // YaskawaHwResolutionValuesHandler receives two lists: IncrementalValues holds 13, 17
            // and 19, and AbsoluteValues holds 16, 17 and 20. The value 17 appears in both as
            // separate ListItemModel instances.
            var yaskawaHwResolutionValuesHandler = new YaskawaHwResolutionValuesHandler();
            yaskawaHwResolutionValuesHandler.IncrementalValues = new BetterObservableCollection<ListItemModel>()
            {
                new ListItemModel { Value = 13, DisplayName = "13" },
                new ListItemModel { Value = 17, DisplayName = "17" },
                new ListItemModel { Value = 19, DisplayName = "19" }
            };
            yaskawaHwResolutionValuesHandler.AbsoluteValues = new BetterObservableCollection<ListItemModel>()
            {
                new ListItemModel { Value = 16, DisplayName = "16" },
                new ListItemModel { Value = 17, DisplayName = "17" },
                new ListItemModel { Value = 20, DisplayName = "20" },
            };
            // Added after the four initializer handlers. A value-less
            // VersionDependentPropertiesHandler and the high-bits-mask handler follow it.
            propertyVM.Handlers.Add(yaskawaHwResolutionValuesHandler);
            // Unlike the Lorvolin incremental block, this VersionDependentPropertiesHandler is
            // added without value lists.
            propertyVM.Handlers.Add(new VersionDependentPropertiesHandler());

            // Yaskawa
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            // Stored under SerialAbsoluteYaskawaPortA. The clock frequency row in this block is a
            // read-only PropItem<ClockFrequency> fixed at F4000, built directly rather than
            // through GetModelBindingPropItem.
            dictionaryTemp.Add(SensorID.SerialAbsoluteYaskawaPortA, propertyVM);

            // PortA BissGeneral
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteBiSSGeneralPortASensorModel();
            // BiSS general uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // After the leading rows come ResolutionType and BissMode enum combos. The handler
            // list includes BiSSGeneralPropertiesVisibilityHandler, which no other block attaches.
            AddSensorDirection(propertyVM.PropertiesList);

            // ResolutionType
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<GenBissResolutionType>(
                    "ResolutionType", "ResolutionType", FeedbackResources.ResolutionTypeDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));

            // BissMode
            propertyVM.PropertiesList.Add(GetModelBindingPropItem<GenBissMode>("BissMode", "BissMode", FeedbackResources.BissModeDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));

            // HW Resolution
            AddHwSensorResolution(propertyVM.PropertiesList);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Communication Frequency
            AddClockFrequency(propertyVM.PropertiesList);

            // Glitch Filter
            AddInputGlitchFilter160(propertyVM.PropertiesList);
            // Three glitch-filter helpers in the order 160, 360, 680, matched by
            // InputGlitchFilterValuesHandler in the handler list. BiSS also adds all three. EnDat
            // adds 360 and 680, EnDat 2.2 adds 360 then 160, and Solnera, Lorvolin, Tamagawa,
            // Panasoni and Sanyo add only 360.
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            // The protocol bits range that follows is 8 to 64 and the position LSB number range is
            // 0 to 56, so the LSB's upper bound sits 8 below the protocol's. SSI keeps the same
            // gap with 44 and 36, and SerialExclusive3 with 24 and 16.
            AddInputGlitchFilter680(propertyVM.PropertiesList);

            // Protocol Bits
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("ProtocolBits", "ProtocolBits", FeedbackResources.ProtocolBitsDisplayName, FeedbackResources.SensorParametersCategory, 8, 64));

            // Position LSB Number
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("PositionLSBNumber", "PositionLSBNumber", FeedbackResources.PositionLSBNumberDisplayName, FeedbackResources.SensorParametersCategory, 0, 56));

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bit Number
            AddErrorBitNumber(propertyVM.PropertiesList);

            // Error Bit Logic
            AddErrorBitLogic(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler(), new InputGlitchFilterValuesHandler(), new ErrorBitNumberValuesHandler(),
                                            new ErrorBitLogicVisibilityHandler(), new BiSSGeneralPropertiesVisibilityHandler(), new VersionDependentPropertiesHandler()
                                        };

            // Biss general
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            // Stored under SerialAbsoluteBiSSGeneralPortA.
            dictionaryTemp.Add(SensorID.SerialAbsoluteBiSSGeneralPortA, propertyVM);

            // PortA Biss
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteBiSSPortASensorModel();
            // Plain BiSS uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Plain BiSS builds its HwSensorResolution combo inline instead of calling
            // AddHwSensorResolution. It adds no multi-turn row and no multi-turn visibility
            // handler.
            AddSensorDirection(propertyVM.PropertiesList);

            // HW Resolution
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "HwSensorResolution",
                "HwSensorResolution",
                FeedbackResources.HwSensorResolutionDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // Three fixed hardware resolutions: 18, 26 and 32. These match the RotaryValues given
            // to BiSSHwResolutionValuesHandler below, whose LinearValues are 26, 32 and 36.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = 18, DisplayName = "18" },
                        new ListItemModel { Value = 26, DisplayName = "26" },
                        new ListItemModel { Value = 32, DisplayName = "32" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Temperature Support
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "TemperatureSupport",
                "TemperatureSupport",
                FeedbackResources.TemperatureSupportDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // TemperatureSupport stores the bool Values false and true with literal display names,
            // so it offers exactly two choices.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = false, DisplayName = "False" },
                        new ListItemModel { Value = true, DisplayName = "True" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Communication Frequency
            AddClockFrequency(propertyVM.PropertiesList);

            // Glitch Filter
            AddInputGlitchFilter160(propertyVM.PropertiesList);
            // All three glitch filter helpers, in the same 160, 360, 680 order as BiSS general.
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            AddInputGlitchFilter680(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new SwSensorResolutionValuesHandler()
                                        };

            // BiSSHwResolutionValuesHandler gets its own new lists rather than the ValuesList
            // built for the HwSensorResolution item. The two hold separate ListItemModel instances
            // even where the values match.
            var bissHwResolutionValuesHandler = new BiSSHwResolutionValuesHandler();
            bissHwResolutionValuesHandler.RotaryValues = new BetterObservableCollection<ListItemModel>()
            {
                        new ListItemModel { Value = 18, DisplayName = "18" },
                        new ListItemModel { Value = 26, DisplayName = "26" },
                        new ListItemModel { Value = 32, DisplayName = "32" },
            };
            bissHwResolutionValuesHandler.LinearValues = new BetterObservableCollection<ListItemModel>()
            {
                        new ListItemModel { Value = 26, DisplayName = "26" },
                        new ListItemModel { Value = 32, DisplayName = "32" },
                        new ListItemModel { Value = 36, DisplayName = "36" },
            };
            // Appended after the four initializer handlers, followed by the glitch filter,
            // high-bits-mask visibility and version handlers. BiSS general puts its equivalents
            // into the initializer instead.
            propertyVM.Handlers.Add(bissHwResolutionValuesHandler);
            propertyVM.Handlers.Add(new InputGlitchFilterValuesHandler());
            propertyVM.Handlers.Add(new HighBitsMaskVisibilityHandler());
            propertyVM.Handlers.Add(new VersionDependentPropertiesHandler());

            // AddHighBitsMaskValuesHandler takes the Handlers list itself, so it must run after
            // Handlers is assigned. Calling it earlier would act on a list that the assignment
            // then replaces.
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            // Stored under SerialAbsoluteBiSSPortA.
            dictionaryTemp.Add(SensorID.SerialAbsoluteBiSSPortA, propertyVM);

            // PortA EnDat
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteEnDatPortASensorModel();
            // EnDat uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // EnDat uses the AddHwSensorResolution and AddRotaryMultiturnResolution helpers, as
            // BiSS general, SSI and EnDat 2.2 do.
            AddSensorDirection(propertyVM.PropertiesList);

            // HW Resolution
            AddHwSensorResolution(propertyVM.PropertiesList);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Communication Frequency
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "ClockFrequency",
                "ClockFrequency",
                FeedbackResources.ClockFrequencyDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // EnDat offers two clock choices, F1250 and F2500. EnDat 2.2 offers F2500 and F5000,
            // Sanyo offers F2500 and F4000, and SSI offers four values from F0312 to F2500.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = ClockFrequency.F1250, DisplayName = "1.250" },
                        new ListItemModel { Value = ClockFrequency.F2500, DisplayName = "2.500" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            // EnDat adds only the 360 and 680 glitch rows and has no encoder maintenance row.
            AddInputGlitchFilter680(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsolute_Handlers();
            // Stored under SerialAbsoluteEnDatPortA.
            dictionaryTemp.Add(SensorID.SerialAbsoluteEnDatPortA, propertyVM);

            // PortA EnDat_2_2
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteEnDat22SensorModel();
            // EnDat 2.2 uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // EnDat 2.2 differs from EnDat in its clock values and glitch filters. It calls
            // AddErrorBitwiseMask where EnDat calls AddErrorBitMask, and it adds an encoder
            // maintenance row with all three flags true.
            AddSensorDirection(propertyVM.PropertiesList);

            // HW Resolution
            AddHwSensorResolution(propertyVM.PropertiesList);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Communication Frequency
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "ClockFrequency",
                "ClockFrequency",
                FeedbackResources.ClockFrequencyDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // Shares F2500 with plain EnDat but replaces F1250 with F5000. Each ListItemModel is a
            // new instance even where the enum value matches an earlier list.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = ClockFrequency.F2500, DisplayName = "2.500" },
                        new ListItemModel { Value = ClockFrequency.F5000, DisplayName = "5.000" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            // The glitch rows are added 360 then 160, the reverse of the BiSS blocks, so they
            // appear in that order in the list.
            AddInputGlitchFilter160(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, true, true, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsolute_Handlers();
            // Stored under SerialAbsoluteEnDat22, with the same handler helper as plain EnDat.
            dictionaryTemp.Add(SensorID.SerialAbsoluteEnDat22, propertyVM);

            // PortA Hiperface
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteHiperfaceSensorModel();
            // The as-cast returns the same object typed as SerialAbsoluteHiperfaceSensorModel. It
            // cannot be null here because sensorModel was just assigned a new instance of that
            // type.
            var hiperfaceSensorModel = sensorModel as SerialAbsoluteHiperfaceSensorModel;
            // Hiperface lists its conflicts explicitly. They cover the PortA and PortB
            // incremental, analog, resolver and serial absolute sensors, including
            // SerialAbsoluteHiperface itself.
            hiperfaceSensorModel.SetUnMatchSensors(new List<SensorID>()
            {
                SensorID.EncoderQuadPortB,
                SensorID.EncoderQuadPortA,
                SensorID.EncoderQuadPortARestricted,
                SensorID.AnalogSinCosPortB,
                SensorID.SerialAbsoluteBiSSPortA,
                SensorID.SerialAbsoluteLorvolinPortA,
                SensorID.SerialAbsoluteMitutoyoPortA,
                SensorID.SerialAbsoluteEnDatPortA,
                SensorID.SerialAbsoluteTamagawaPortA,
                SensorID.PulseAndDirectionPortB,
                SensorID.PulseAndDirectionPortA,
                SensorID.VirtualAbsoluteGurleyPortB,
                SensorID.SerialAbsoluteSSIPortA,
                SensorID.SerialAbsoluteYaskawaPortA,
                SensorID.ResolverPortB,
                SensorID.SerialAbsoluteSolneraPortA,
                SensorID.SerialAbsoluteBiSSGeneralPortA,
                SensorID.SerialAbsoluteSanyoPortA,
                SensorID.SerialAbsoluteHiperface,
                SensorID.SerialAbsoluteEnDat22,
                SensorID.SerialPanasoniIncremental
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Hiperface keeps the digital halls and direction rows. Later it uses the analog
            // glitch filter helper and disabled cycles per revolution, as the analog sin/cos entry
            // does.
            AddSensorDirection(propertyVM.PropertiesList);
            // Resolution is an editable 8 to 32 range bound under the name SensorResolution, not
            // one of the HwSensorResolution helpers used by most serial absolute blocks.
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("SensorResolution", "SensorResolution", FeedbackResources.HwSensorResolutionDisplayName, FeedbackResources.SensorParametersCategory, 8, 32));
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Multiplication Factor
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                  "MultiplicationFactor",
                  "MultiplicationFactor",
                  FeedbackResources.MultiplicationFactorDisplayName,
                  EPropertyType.Value,
                  FeedbackResources.SensorParametersCategory,
                  false);
            // The loop fills 5 to 14 inclusive, which is 10 entries. That is fewer than the
            // resolver's 2 to 16 list, and it starts higher.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            for (int i = 5; i <= 14; i++)
            {
                resolutionComboBox.ValuesList.Add(
                        new ListItemModel { Value = i, DisplayName = i.ToString() });
            }

            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Glitch Filter
            AddAnalogGlitchFilter(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Cycles Per Revolution
            AddDisabledCyclesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Cycle
            AddMicronsPerCycle(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler()
                                        };

            // Handlers
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            // Stored under SerialAbsoluteHiperface.
            dictionaryTemp.Add(SensorID.SerialAbsoluteHiperface, propertyVM);

            // Solnera
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteSolneraPortASensorModel();
            // Solnera shares the third unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            // Solnera shows the hardware resolution through the disabled variant.
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Solnera's clock frequency row is a read-only PropItem<string> fixed at the text
            // "1.000". Lorvolin and Tamagawa use AddDisabledClockFrequency at the same position.
            AddSensorDirection(propertyVM.PropertiesList);

            // hw resolution
            AddDisabledHwSensorResolution(propertyVM.PropertiesList);

            // SW Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolutionCombo(propertyVM.PropertiesList);

            // Communication Frequency
            propertyVM.PropertiesList.Add(new PropItem<string>
            { Name = "ClockFrequency", DisplayName = FeedbackResources.ClockFrequencyDisplayName, Value = "1.000", Type = EPropertyType.Text, Category = FeedbackResources.SensorParametersCategory, IsReadOnly = true });

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);
            
            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsoluteConstantFreq_Handlers();
            // Stored under SerialAbsoluteSolneraPortA, with the constant-frequency handler set.
            dictionaryTemp.Add(SensorID.SerialAbsoluteSolneraPortA, propertyVM);

            // PortA - Lorvolin
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteLorvolinPortASensorModel();
            // Lorvolin absolute shares the third unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Lorvolin follows the Solnera layout except for its clock frequency row and an added
            // encoder maintenance row with all three flags true.
            AddSensorDirection(propertyVM.PropertiesList);

            // hw resolution
            AddDisabledHwSensorResolution(propertyVM.PropertiesList);

            // SW Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolutionCombo(propertyVM.PropertiesList);

            // Communication Frequency
            AddDisabledClockFrequency(propertyVM.PropertiesList);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);
            
            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, true, true, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsoluteConstantFreq_Handlers();
            // Stored under SerialAbsoluteLorvolinPortA.
            dictionaryTemp.Add(SensorID.SerialAbsoluteLorvolinPortA, propertyVM);

            // PortA Sanyo
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialAbsoluteSanyoPortASensorModel();
            // Sanyo uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            // Sanyo has two glitch rows: AddInputGlitchFilter360 and the inline
            // InputGlitchFilter120 combo built below.
            AddSensorDirection(propertyVM.PropertiesList);

            // HW resolution
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
              "HwSensorResolution",
              "HwSensorResolution",
              FeedbackResources.HwSensorResolutionDisplayName,
              EPropertyType.Value,
              FeedbackResources.SensorParametersCategory,
              false);
            // Sanyo's hardware resolution is a fixed two-item list of 17 and 20.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = 17, DisplayName = "17" },
                        new ListItemModel { Value = 20, DisplayName = "20" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // SW Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolutionCombo(propertyVM.PropertiesList);

            // Communication Frequency
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "ClockFrequency",
                "ClockFrequency",
                FeedbackResources.ClockFrequencyDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                        new ListItemModel { Value = ClockFrequency.F2500, DisplayName = "2.500" },
                        new ListItemModel { Value = ClockFrequency.F4000, DisplayName = "4.000" }
            };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);

            // Input Glitch Filter120
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "InputGlitchFilter120",
                "InputFilter",
                FeedbackResources.InputGlitchFilterDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // The loop runs i = 40, 80, 120, giving three entries. The next step, 160, fails the
            // <= 120 test.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            for (int i = 40; i <= 120; i += 40)
            {
                resolutionComboBox.ValuesList.Add(
                        new ListItemModel { Value = i, DisplayName = i.ToString() });
            }
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);
            
            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, true, true, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsolute_Handlers();
            // Stored under SerialAbsoluteSanyoPortA with GetSerialAbsolute_Handlers, the same
            // helper as both EnDat entries.
            dictionaryTemp.Add(SensorID.SerialAbsoluteSanyoPortA, propertyVM);

            // PortA SSI
            propertyVM = new PropertyGridVM();

            // Sensor Model
            sensorModel = new SerialAbsoluteSSIPortASensorModel();
            // SSI uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // HW Resolution
            AddHwSensorResolution(propertyVM.PropertiesList);

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Communication Frequency
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
              "ClockFrequency",
              "ClockFrequency",
              FeedbackResources.ClockFrequencyDisplayName,
              EPropertyType.Value,
              FeedbackResources.SensorParametersCategory,
              false);
            // clock312 is kept in a local so that one instance goes both into ValuesList and into
            // SSIClockFrequencyValuesHandler.ClockFrequency312 below. A second ListItemModel with
            // the same values would be a different object from the one in the list.
            var clock312 = new ListItemModel { Value = ClockFrequency.F0312, DisplayName = "0.312" };
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>
             {
                  clock312,
                         new ListItemModel { Value = ClockFrequency.F0625, DisplayName = "0.625" },
                        new ListItemModel { Value = ClockFrequency.F1250, DisplayName = "1.250" },
                        new ListItemModel { Value = ClockFrequency.F2500, DisplayName = "2.500" }
             };
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            AddInputGlitchFilter680(propertyVM.PropertiesList);
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("ProtocolBits", "ProtocolBits", FeedbackResources.ProtocolBitsDisplayName, FeedbackResources.SensorParametersCategory, 8, 44));
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("PositionLSBNumber", "PositionLSBNumber", FeedbackResources.PositionLSBNumberDisplayName, FeedbackResources.SensorParametersCategory, 0, 36));
            // SensorDataPresentation appears in SSI and SerialExclusive3. FirstClockDelay appears
            // in those two and in SerialExclusive2, each of which also attaches
            // FirstClockDelayValuesHandler.
            AddSensorDataPresentation(propertyVM.PropertiesList);
            AddFirstClockDelay(propertyVM.PropertiesList);
            // SSI adds data polling before all its error rows. SerialExclusive3 adds it between
            // error bit mask and error bit number.
            AddDataPolling(propertyVM.PropertiesList);
            
            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);
            AddErrorBitNumber(propertyVM.PropertiesList);
            AddErrorBitLogic(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler(), new InputGlitchFilterValuesHandler(), new ErrorBitNumberValuesHandler(),
                                            new ErrorBitLogicVisibilityHandler(), new FirstClockDelayValuesHandler(), new VersionDependentPropertiesHandler()
                                        };
            // The object initializer sets ClockFrequency312 to the clock312 instance already
            // placed in the clock ValuesList.
            var ssiClockFrequencyValuesHandler = new SSIClockFrequencyValuesHandler { ClockFrequency312 = clock312 };

            // Appended after the ten initializer handlers and before the high-bits-mask handler.
            propertyVM.Handlers.Add(ssiClockFrequencyValuesHandler);
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            dictionaryTemp.Add(SensorID.SerialAbsoluteSSIPortA, propertyVM);

            // PortA UseAsTamagawa
            propertyVM = new PropertyGridVM();

            // Tamagawa
            sensorModel = new SerialAbsoluteTamagawaPortASensorModel();
            // Tamagawa uses the shared serial absolute unmatched set.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_3());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            // The Tamagawa block follows the Lorvolin absolute layout item for item.
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // hw resolution
            AddDisabledHwSensorResolution(propertyVM.PropertiesList);

            // SW Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolutionCombo(propertyVM.PropertiesList);

            // Communication Frequency
            AddDisabledClockFrequency(propertyVM.PropertiesList);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);

            // Data Polling
            AddDataPolling(propertyVM.PropertiesList);
            
            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);

            // Error Bitwise Mask
            AddErrorBitwiseMask(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Encoder Maintenance
            AddEncoderMaintenance(propertyVM.PropertiesList, propertyVM.Model as SerialAbsoluteSensorModel, true, true, true);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetSerialAbsoluteConstantFreq_Handlers();
            // Stored under SerialAbsoluteTamagawaPortA with
            // GetSerialAbsoluteConstantFreq_Handlers, the helper shared with Solnera and Lorvolin.
            dictionaryTemp.Add(SensorID.SerialAbsoluteTamagawaPortA, propertyVM);

            // Serial Exclusive 2
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialExclusive2SensorModel();
            // SerialExclusive2 conflicts with itself and with SerialExclusive3. SerialExclusive3's
            // own list also names both.
            sensorModel.SetUnMatchSensors(new List<SensorID>
            {
                SensorID.SerialExclusive2,
                SensorID.SerialExclusive3
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            // There is no digital halls row. A DataBits range of 9 to 24 follows.
            AddSensorDirection(propertyVM.PropertiesList);

            // DataBits
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("DataBits", "DataBits", FeedbackResources.DataBitsDisplayName, FeedbackResources.SensorParametersCategory, 9, 24));

            // Comm Freq
            AddSerialExclusiveClockFrequency(propertyVM.PropertiesList);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            // Two glitch rows, 360 and 680. The dead zone range that follows is 0 to 8196, and the
            // multiplier has only a lower bound of 1.
            AddInputGlitchFilter680(propertyVM.PropertiesList);

            // First Clock Delay
            AddFirstClockDelay(propertyVM.PropertiesList);

            // Dead Zone
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("DeadZone", "DeadZone", FeedbackResources.DeadZoneDisplayName, FeedbackResources.SensorParametersCategory, 0, 8196));

            // Multiplier
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("Multiplier", "Multiplier", FeedbackResources.MultiplierDisplayName, FeedbackResources.SensorParametersCategory, 1));

            // Use As AutoFocus
            ModelBindingPropItem<UseAsAutoFocusEnum> useAsAutoFocusComboBox = GetModelBindingPropItem<UseAsAutoFocusEnum>(
                "UseAsAutoFocus", "UseAsAutoFocus", FeedbackResources.UseAsAutoFocusDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false);
            
            // IsReadOnly is set on the item after it is built and before it is added to the list.
            useAsAutoFocusComboBox.IsReadOnly = true;

            propertyVM.PropertiesList.Add(useAsAutoFocusComboBox);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new InputGlitchFilterValuesHandler(), new FirstClockDelayValuesHandler()
                                        };
            // Stored under SerialExclusive2.
            dictionaryTemp.Add(SensorID.SerialExclusive2, propertyVM);

            // Serial Exclusive 3
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SerialExclusive3SensorModel();
            // SerialExclusive3 lists 15 conflicts: every serial absolute ID except Hiperface, plus
            // the virtual Gurley, the Panasoni incremental and both serial exclusive entries.
            sensorModel.SetUnMatchSensors(new List<SensorID>
            {
                SensorID.SerialAbsoluteBiSSPortA,
                SensorID.SerialAbsoluteLorvolinPortA,
                SensorID.SerialAbsoluteMitutoyoPortA,
                SensorID.SerialAbsoluteEnDatPortA,
                SensorID.SerialAbsoluteTamagawaPortA,
                SensorID.VirtualAbsoluteGurleyPortB,
                SensorID.SerialAbsoluteSSIPortA,
                SensorID.SerialAbsoluteYaskawaPortA,
                SensorID.SerialAbsoluteSolneraPortA,
                SensorID.SerialAbsoluteBiSSGeneralPortA,
                SensorID.SerialAbsoluteSanyoPortA,
                SensorID.SerialAbsoluteEnDat22,
                SensorID.SerialPanasoniIncremental,
                SensorID.SerialExclusive2,
                SensorID.SerialExclusive3
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // HW Resolution
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("HwSensorResolution", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, FeedbackResources.SensorParametersCategory, 8, 24));

            // Software Resolution
            AddSwSensorResolution(propertyVM.PropertiesList);

            // High Bits Mask
            AddHighBitsMask(propertyVM.PropertiesList);

            // Multi-turn bits
            AddRotaryMultiturnResolution(propertyVM.PropertiesList);

            // Communication Frequency
            AddSerialExclusiveClockFrequency(propertyVM.PropertiesList);

            // Input Glitch Filter
            AddInputGlitchFilter360(propertyVM.PropertiesList);
            AddInputGlitchFilter680(propertyVM.PropertiesList);

            // Protocol Bits
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("ProtocolBits", "ProtocolBits", FeedbackResources.ProtocolBitsDisplayName, FeedbackResources.SensorParametersCategory, 8, 24));

            // Position LSB Number
            propertyVM.PropertiesList.Add(
                GetRangePropItem<int>("PositionLSBNumber", "PositionLSBNumber", FeedbackResources.PositionLSBNumberDisplayName, FeedbackResources.SensorParametersCategory, 0, 16));
            AddSensorDataPresentation(propertyVM.PropertiesList);

            // First Clock Delay
            AddFirstClockDelay(propertyVM.PropertiesList);

            // Error Bit Mask
            AddErrorBitMask(propertyVM.PropertiesList);
            AddDataPolling(propertyVM.PropertiesList);
            
            AddErrorBitNumber(propertyVM.PropertiesList);
            AddErrorBitLogic(propertyVM.PropertiesList);

            // Communication Time
            AddCommunicationTime(propertyVM.PropertiesList);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler(), new InputGlitchFilterValuesHandler(), new ErrorBitNumberValuesHandler(),
                                            new ErrorBitLogicVisibilityHandler(), new FirstClockDelayValuesHandler(), new VersionDependentPropertiesHandler()
                                        };
            // Called after Handlers is assigned, as in every block that uses it.
            AddHighBitsMaskValuesHandler(propertyVM.Handlers);
            // Stored under SerialExclusive3.
            dictionaryTemp.Add(SensorID.SerialExclusive3, propertyVM);

            // SocketProfiler
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new SocketProfilerSensorModel();
            // Socket profiler conflicts only with itself.
            sensorModel.SetUnMatchSensors(new List<SensorID> { SensorID.SocketProfiler });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to Distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // Stored under SocketProfiler with GetHandlers1.
            dictionaryTemp.Add(SensorID.SocketProfiler, propertyVM);

            // Stepper Closed Loop
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new StepperClosedLoopSensorModel();
            // Stepper closed loop conflicts only with itself.
            sensorModel.SetUnMatchSensors(new List<SensorID>
            {
                    SensorID.StepperClosedLoop
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            // TargetPositionSource and StepperAngleSource both come from
            // AddSocketListWithMainProfiler. The feedback position combo and a ConversionFactor
            // label sit between them.
            AddControlFunction(propertyVM.PropertiesList);

            // Target Position Source
            AddSocketListWithMainProfiler(propertyVM.PropertiesList, "TargetPositionSource", "TargetPositionSource", FeedbackResources.TargetPositionSourceDisplayName);

            // Feedback Position
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                  "FeedbackPosition", "FeedbackPosition", FeedbackResources.FeedbackPositionDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false);
            // FeedbackPosition gets five entries. Value 0 is shown with the DisabledItem resource,
            // then 1 to 4 are each passed to string.Format with the SocketItem resource. For i =
            // 3, the {0} placeholder in that resource becomes 3.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            resolutionComboBox.ValuesList.Add(new ListItemModel { Value = 0, DisplayName = FeedbackResources.DisabledItem });
            for (int i = 1; i <= 4; i++)
            {
                resolutionComboBox.ValuesList.Add(
                        new ListItemModel { Value = i, DisplayName = string.Format(FeedbackResources.SocketItem, i) });
            }
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Conversion Factor
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<float>(
                    "ConversionFactor", "ConversionFactor", FeedbackResources.ConversionFactorDisplayName, EPropertyType.Label, FeedbackResources.SensorParametersCategory, false));

            // Stepper Angle Source
            AddSocketListWithMainProfiler(
                propertyVM.PropertiesList, "StepperAngleSource", "StepperAngleSource", FeedbackResources.StepperAngleSourceDisplayName);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // Stored under StepperClosedLoop with GetHandlers1.
            dictionaryTemp.Add(SensorID.StepperClosedLoop, propertyVM);

            // Virtual Gurley PortB
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new VirtualAbsoluteGurleyPortBSensorModel();
            // Virtual Gurley lists 19 conflicts: the Port B incremental, analog and resolver IDs,
            // every serial absolute ID, Panasoni incremental, SerialExclusive3 and its own ID.
            // Unlike Hiperface, it names none of the Port A encoder or pulse-and-direction IDs.
            sensorModel.SetUnMatchSensors(new List<SensorID>
            {
                SensorID.EncoderQuadPortB,
                SensorID.AnalogSinCosPortB,
                SensorID.SerialAbsoluteBiSSPortA,
                SensorID.SerialAbsoluteLorvolinPortA,
                SensorID.SerialAbsoluteMitutoyoPortA,
                SensorID.SerialAbsoluteEnDatPortA,
                SensorID.SerialAbsoluteTamagawaPortA,
                SensorID.PulseAndDirectionPortB,
                SensorID.VirtualAbsoluteGurleyPortB,
                SensorID.SerialAbsoluteSSIPortA,
                SensorID.SerialAbsoluteYaskawaPortA,
                SensorID.ResolverPortB,
                SensorID.SerialAbsoluteSolneraPortA,
                SensorID.SerialAbsoluteBiSSGeneralPortA,
                SensorID.SerialAbsoluteSanyoPortA,
                SensorID.SerialAbsoluteHiperface,
                SensorID.SerialAbsoluteEnDat22,
                SensorID.SerialPanasoniIncremental,
                SensorID.SerialExclusive3
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // hw resolution
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
              "SensorResolution",
              "SensorResolution",
              FeedbackResources.HwSensorResolutionDisplayName,
              EPropertyType.Value,
              FeedbackResources.SensorParametersCategory,
              false);
            // The loop adds 10, 11 and 12, giving three resolution choices bound under
            // SensorResolution.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            for (int i = 10; i <= 12; i++)
            {
                resolutionComboBox.ValuesList.Add(
                new ListItemModel { Value = i, DisplayName = i.ToString() });
            }
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Multiplication Factor
            AddMultiplicationFactor(propertyVM.PropertiesList);

            // GlitchFilter
            propertyVM.PropertiesList.Add(
                GetModelBindingPropItem<int>(
                    "GlitchFilter", "GlitchFilter", FeedbackResources.GlitchFilterQuadDisplayName, EPropertyType.Label, FeedbackResources.SensorParametersCategory, false));

            // Input Glitch Filter
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                "InputFilter",
                "InputFilter",
                FeedbackResources.InputGlitchFilterDisplayName,
                EPropertyType.Value,
                FeedbackResources.SensorParametersCategory,
                false);
            // The loop adds 1200, 1600, 2000, 2400, 2800 and 3200, giving six entries. 3200 still
            // passes <= and the next step, 3600, does not.
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            for (int i = 1200; i <= 3200; i += 400)
            {
                resolutionComboBox.ValuesList.Add(
                        new ListItemModel { Value = i, DisplayName = i.ToString() });
            }
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Position Offset
            AddAbsolutePositionOffset(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Cycles Per Revolution
            AddDisabledCyclesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddDisabledCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Cycle
            AddMicronsPerCycle(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers1();
            // Stored under VirtualAbsoluteGurleyPortB with GetHandlers1.
            dictionaryTemp.Add(SensorID.VirtualAbsoluteGurleyPortB, propertyVM);

            // PWM PortA
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new PWMDutyCyclePortASensorModel();
            // PWM conflicts with the three Port A incremental IDs and with itself.
            sensorModel.SetUnMatchSensors(new List<SensorID>
            {
                SensorID.EncoderQuadPortA,
                SensorID.EncoderQuadPortARestricted,
                SensorID.PulseAndDirectionPortA,
                SensorID.PWMDutyCyclePortA
            });
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            propertyVM.PropertiesList.Add(
                    GetModelBindingPropItem<PWMReferenceUnits>(
                    "ReferenceUnits", "ReferenceUnits", FeedbackResources.ReferenceUnitsDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));
            // PWMSignals is a read-only combo with the single entry PWM_Only.
            resolutionComboBox = GetModelBindingPropItem<ListItemModel>(
                    "PWMSignals", "PWMSignals", FeedbackResources.PWMSignalsDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false);
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            resolutionComboBox.ValuesList.Add(new ListItemModel { Value = PWMSignals.PWM_Only, DisplayName = FeedbackResources.PWMSignals_PWM_Only });
            resolutionComboBox.IsReadOnly = true;
            propertyVM.PropertiesList.Add(resolutionComboBox);
            propertyVM.PropertiesList.Add(
                    GetModelBindingPropItem<ListItemModel>("PWMPin", "PWMPin", FeedbackResources.PWMPinDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
            // Minimum and maximum duty cycle are both bounded 0 to 100. The float items in this
            // block pass a trailing 3 that the int items leave out.
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                    "MinimumDutyCycle", "MinimumDutyCycle", FeedbackResources.MinimumDutyCycleDisplayName, FeedbackResources.SensorParametersCategory, 0, 100, 3));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                    "MaximumDutyCycle", "MaximumDutyCycle", FeedbackResources.MaximumDutyCycleDisplayName, FeedbackResources.SensorParametersCategory, 0, 100, 3));
            // Both bound arguments are null for these current and velocity values. The order is
            // min current, min velocity, max current, max velocity.
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                        "MinimumDutyCycleValueCurrent", 
                        "MinimumDutyCycleValueCurrent", 
                        FeedbackResources.MinimumDutyCycleValueCurrentDisplayName, 
                        FeedbackResources.SensorParametersCategory, 
                        null,
                        null,
                        3));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<int>(
                        "MinimumDutyCycleValueVelocity", 
                        "MinimumDutyCycleValueVelocity", 
                        FeedbackResources.MinimumDutyCycleValueVelocityDisplayName, 
                        FeedbackResources.SensorParametersCategory,
                        null,
                        null));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                        "MaximumDutyCycleValueCurrent", 
                        "MaximumDutyCycleValueCurrent", 
                        FeedbackResources.MaximumDutyCycleValueCurrentDisplayName, 
                        FeedbackResources.SensorParametersCategory,
                        null,
                        null,
                        3));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<int>(
                        "MaximumDutyCycleValueVelocity", 
                        "MaximumDutyCycleValueVelocity", 
                        FeedbackResources.MaximumDutyCycleValueVelocityDisplayName, 
                        FeedbackResources.SensorParametersCategory,
                        null,
                        null));
            // The dead band rows pass 0 as the first bound and null as the second.
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                        "DeadBandCurrent", 
                        "DeadBandCurrent", 
                        FeedbackResources.DeadBandCurrentDisplayName, 
                        FeedbackResources.SensorParametersCategory, 
                        0,
                        null,
                        3));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<int>(
                        "DeadBandVelocity", 
                        "DeadBandVelocity", 
                        FeedbackResources.DeadBandVelocityDisplayName, 
                        FeedbackResources.SensorParametersCategory, 
                        0,
                        null));
            // The invalid-frequency values pass null for both bounds.
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<float>(
                        "ValueAtInvalidFrequencyCurrent", 
                        "ValueAtInvalidFrequencyCurrent", 
                        FeedbackResources.ValueAtInvalidFrequencyCurrentDisplayName, 
                        FeedbackResources.SensorParametersCategory,
                        null,
                        null,
                        3));
            propertyVM.PropertiesList.Add(
                    GetRangePropItem<int>(
                        "ValueAtInvalidFrequencyVelocity", 
                        "ValueAtInvalidFrequencyVelocity", 
                        FeedbackResources.ValueAtInvalidFrequencyVelocityDisplayName, 
                        FeedbackResources.SensorParametersCategory,
                        null,
                        null));
            // FrequencyLimit is given only a lower bound of 1.
            propertyVM.PropertiesList.Add(
                   GetRangePropItem<int>(
                        "FrequencyLimit", 
                        "FrequencyLimit", 
                        FeedbackResources.FrequencyLimitDisplayName, 
                        FeedbackResources.SensorParametersCategory, 1));
            // The PWM block reuses the pulse-and-direction glitch filter helper.
            AddPulseAndDirectionGlitchFilter(propertyVM.PropertiesList);
            // InputFilterType here is an inline combo offering only Disabled and LowPassFilter
            // under LowPassInputFilterCategory. The analog block builds it from the
            // InputFilterType enum as a ComboBox under AnalogInputFilterCategory.
            resolutionComboBox =
                 GetModelBindingPropItem<ListItemModel>("InputFilterType", "InputFilterType", FeedbackResources.InputFilterTypeDisplayName, EPropertyType.Value, FeedbackResources.LowPassInputFilterCategory, false);
            resolutionComboBox.ValuesList = new BetterObservableCollection<ListItemModel>();
            resolutionComboBox.ValuesList.Add(new ListItemModel { Value = InputFilterType.Disabled, DisplayName = FeedbackResources.InputFilterType_Disabled });
            resolutionComboBox.ValuesList.Add(new ListItemModel { Value = InputFilterType.LowPassFilter, DisplayName = FeedbackResources.InputFilterType_LowPassFilter });
            propertyVM.PropertiesList.Add(resolutionComboBox);

            // Frequency
            AddInputFilterFrequency(propertyVM.PropertiesList, FeedbackResources.LowPassInputFilterCategory);

            // Damping
            AddInputFilterDamping(propertyVM.PropertiesList, FeedbackResources.LowPassInputFilterCategory);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // These scaling rows use the editable counts-per-revolution variant, as the analog and
            // incremental encoder blocks do.
            AddCountsPerRevolution(propertyVM.PropertiesList);
            AddMicronsPerCount(propertyVM.PropertiesList);
            AddCountsPerMM(propertyVM.PropertiesList);
            // Six handlers in the initializer. The pin selection handler is appended after them.
            propertyVM.Handlers = new List<IModelPropertyChangedHandler>()
                                        {
                                            new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new InputFilterVisibilityHandler(), new InputFilterFrequencyMaxValueHandler(),
                                            new PWMDirectionPinVisibilityHandler(), new PWMVisibiltyByReferenceUnitsHandler()
                                        };
            // The pin list is a plain ObservableCollection rather than a
            // BetterObservableCollection. It goes to the handler's PinSelectionValues, not to an
            // item's ValuesList.
            var pwmPinSelectionValuesHandler = new PWMPinSelectionValuesHandler();
            var pinSelectionValues = new ObservableCollection<ListItemModel>();
            pinSelectionValues.Add(new ListItemModel { Value = PinSelection.APin, DisplayName = FeedbackResources.PinSelection_APin });
            pinSelectionValues.Add(new ListItemModel { Value = PinSelection.BPin, DisplayName = FeedbackResources.PinSelection_BPin });
            pinSelectionValues.Add(new ListItemModel { Value = PinSelection.IPin, DisplayName = FeedbackResources.PinSelection_IPin });
            pwmPinSelectionValuesHandler.PinSelectionValues = pinSelectionValues;
            propertyVM.Handlers.Add(pwmPinSelectionValuesHandler);
            // Stored under PWMDutyCyclePortA.
            dictionaryTemp.Add(SensorID.PWMDutyCyclePortA, propertyVM);

            // RCM EQ PortA
            propertyVM = new PropertyGridVM();

            // Sensor Models
            sensorModel = new EncoderQuadPortARestrictedSensorModel();
            // The restricted Port A encoder uses GetUnMatchSensors_2 with the other Port A
            // incremental entries.
            sensorModel.SetUnMatchSensors(GetUnMatchSensors_2());
            propertyVM.Model = sensorModel;

            // Properties List
            propertyVM.PropertiesList = new ObservableCollection<IPropItem>();
            AddSensorName(propertyVM.PropertiesList);
            AddSensorType(propertyVM.PropertiesList);
            AddControlFunction(propertyVM.PropertiesList);
            AddUseDigitalHalls(propertyVM.PropertiesList);
            AddSensorDirection(propertyVM.PropertiesList);

            // Glitch Filter
            AddEncoderQuadRestrictedGlitchFilter(propertyVM.PropertiesList);

            // Third function
            AddFIRFilterWindow(propertyVM.PropertiesList);

            // Lines Per Revolution
            AddLinesPerRevolution(propertyVM.PropertiesList);

            // Counts Per Revolution & to distance Homing
            AddCountsPerRevolution(propertyVM.PropertiesList);

            // Microns Per Count
            AddMicronsPerCount(propertyVM.PropertiesList);

            // Counts Per mm
            AddCountsPerMM(propertyVM.PropertiesList);

            // Handlers
            propertyVM.Handlers = GetHandlers2();
            // Stored under EncoderQuadPortARestricted. Its rows match EncoderQuadPortA except for
            // AddEncoderQuadRestrictedGlitchFilter.
            dictionaryTemp.Add(SensorID.EncoderQuadPortARestricted, propertyVM);

            // Hands the filled dictionary to the caller. The method keeps no reference of its own
            // to it.
            return dictionaryTemp;
        }
    }
}
