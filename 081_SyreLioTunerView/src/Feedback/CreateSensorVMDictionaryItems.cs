namespace SyreLio.Tuner.View.Feedback
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interactivity;
    using SyreLio.Core.PropertyGrid.PropertyGridModels;
    using SyreLio.Tuner.Model.Feedback;
    using SyreLio.Tuner.Model.Feedback.Handlers;
    using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
    using SyreLio.Tuner.View.Behaviors;
    using SyreLio.Tuner.View.Converters.Feedback;
    using SyreLio.Tuner.ViewModel.Properties;

    /// <summary>
    /// The property items and handler sets that several sensors share. Each item's Name is what the
    /// feedback handlers look it up by; its PropertyName is the sensor model property it binds to.
    /// </summary>
    public static partial class CreateSensorVMDictionary
    {
        #region Item factories

        private static ModelBindingPropItem<T> GetModelBindingPropItem<T>(string name, string propertyName, string displayName, EPropertyType type, string category, bool isReadOnly)
        {
            ModelBindingPropItem<T> pi = new ModelBindingPropItem<T>();
            pi.Name = name;
            pi.PropertyName = propertyName;
            pi.DisplayName = displayName;
            pi.Type = type;
            pi.IsReadOnly = isReadOnly;
            pi.Category = category;

            return pi;
        }

        /// <summary>
        /// A numeric item checked against its limits; a null limit leaves that side open.
        /// </summary>
        private static ModelBindingPropItem<T> GetRangePropItem<T>(string name, string propertyName, string displayName, string category, float? minValue, float? maxValue = null, int? fractionalDigits = null)
        {
            ModelBindingPropItem<T> pi = GetModelBindingPropItem<T>(name, propertyName, displayName, EPropertyType.Range, category, false);
            pi.MinValue = minValue;
            pi.MaxValue = maxValue;
            pi.ValidateRange = true;
            if (fractionalDigits.HasValue)
            {
                pi.FractionalDigits = fractionalDigits.Value;
            }

            return pi;
        }

        /// <summary>
        /// A choice among the given integers, shown as their numbers.
        /// </summary>
        private static ModelBindingPropItem<ListItemModel> GetIntListPropItem(string name, string propertyName, string displayName, int first, int last, int step)
        {
            ModelBindingPropItem<ListItemModel> pi = GetModelBindingPropItem<ListItemModel>(name, propertyName, displayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false);
            pi.ValuesList = new BetterObservableCollection<ListItemModel>();
            for (int i = first; i <= last; i += step)
            {
                pi.ValuesList.Add(new ListItemModel { Value = i, DisplayName = i.ToString() });
            }

            return pi;
        }

        #endregion

        #region General items

        private static void AddSensorName(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<string>("Name", "Name", FeedbackResources.SensorNameDisplayName, EPropertyType.Label, FeedbackResources.GeneralCategory, true));
        }

        private static void AddSensorType(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<SensorTypeEnum>(ConstFeedback.SensorTypePropertyName, ConstFeedback.SensorTypePropertyName, FeedbackResources.SensorTypeDisplayName, EPropertyType.ComboBox, FeedbackResources.GeneralCategory, false));
        }

        /// <summary>
        /// The control function flags are shown as text, for example "Position + Velocity".
        /// </summary>
        private static void AddControlFunction(ObservableCollection<IPropItem> propertiesList)
        {
            ModelBindingPropItem<int> pi = GetModelBindingPropItem<int>(ConstFeedback.ControlFunctionsPropertyName, ConstFeedback.ControlFunctionsPropertyName, FeedbackResources.FeedbackControlFunctionDisplayName, EPropertyType.Label, FeedbackResources.GeneralCategory, true);
            pi.ValueConverter = new ControlFunctionsToStringConverter();
            propertiesList.Add(pi);
        }

        private static void AddUseDigitalHalls(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<HallsRegularEnum>("UseDigitalHalls", "DigitalHalls", FeedbackResources.UseDigitalHallsDisplayName, EPropertyType.ComboBox, FeedbackResources.GeneralCategory, false));
        }

        private static void AddSensorDirection(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<DirectionEnum>("Direction", "Direction", FeedbackResources.DirectionDisplayName, EPropertyType.ComboBox, FeedbackResources.GeneralCategory, false));
        }

        #endregion

        #region Resolution items

        private static void AddCountsPerRevolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetRangePropItem<int>(ConstFeedback.CountsPerRevolutionPropertyName, ConstFeedback.CountsPerRevolutionPropertyName, FeedbackResources.CountsPerRevolutionDisplayName, FeedbackResources.ResolutionCategory, 0));
        }

        private static void AddDisabledCountsPerRevolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>(ConstFeedback.CountsPerRevolutionPropertyName, ConstFeedback.CountsPerRevolutionPropertyName, FeedbackResources.CountsPerRevolutionDisplayName, EPropertyType.Number, FeedbackResources.ResolutionCategory, true));
        }

        private static void AddDisabledCyclesPerRevolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>(ConstFeedback.CyclesPerRevolutionPropertyName, ConstFeedback.CyclesPerRevolutionPropertyName, FeedbackResources.CyclesPerRevolutionDisplayName, EPropertyType.Number, FeedbackResources.ResolutionCategory, true));
        }

        /// <summary>
        /// Lines are the counts per revolution over 4 (quadrature).
        /// </summary>
        private static void AddLinesPerRevolution(ObservableCollection<IPropItem> propertiesList)
        {
            ModelBindingPropItem<int> pi = GetModelBindingPropItem<int>(ConstFeedback.LinesPerRevolutionPropertyName, ConstFeedback.CountsPerRevolutionPropertyName, FeedbackResources.LinesPerRevolutionDisplayName, EPropertyType.Number, FeedbackResources.ResolutionCategory, false);
            pi.ValueConverter = new LinesPerRevolutionConverter();
            propertiesList.Add(pi);
        }

        /// <summary>
        /// Microns per count are 1000 over the counts per mm.
        /// </summary>
        private static void AddMicronsPerCount(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetMicronsPerCount(false));
        }

        private static void AddDisabledMicronsPerCount(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetMicronsPerCount(true));
        }

        private static ModelBindingPropItem<float> GetMicronsPerCount(bool isReadOnly)
        {
            ModelBindingPropItem<float> pi = GetModelBindingPropItem<float>(ConstFeedback.MicronsPerCountPropertyName, ConstFeedback.CountsPerMMPropertyName, FeedbackResources.MicronsPerCountDisplayName, EPropertyType.Number, FeedbackResources.ResolutionCategory, isReadOnly);
            pi.ValueConverter = new MicronsPerCountConverter();
            return pi;
        }

        private static void AddCountsPerMM(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetRangePropItem<float>(ConstFeedback.CountsPerMMPropertyName, ConstFeedback.CountsPerMMPropertyName, FeedbackResources.CountsPerMMDisplayName, FeedbackResources.ResolutionCategory, 0));
        }

        private static void AddMicronsPerCycle(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetRangePropItem<float>(ConstFeedback.MicronsPerCyclePropertyName, ConstFeedback.MicronsPerCyclePropertyName, FeedbackResources.MicronsPerCycleDisplayName, FeedbackResources.ResolutionCategory, 0));
        }

        #endregion

        #region Sensor parameter items

        private static void AddFIRFilterWindow(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<SocketFilterWindowSize>("FIRFilterWindow", "FIRFilterWindowSize", FeedbackResources.FIRFilterWindowDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// InputFilterFrequencyMaxValueHandler sets the upper limit from the sampling time.
        /// </summary>
        private static void AddInputFilterFrequency(ObservableCollection<IPropItem> propertiesList, string category)
        {
            propertiesList.Add(GetRangePropItem<float>(ConstFeedback.InputFilterFrequencyPropertyName, ConstFeedback.InputFilterFrequencyPropertyName, FeedbackResources.InputFilterFrequencyDisplayName, category, 0));
        }

        /// <summary>
        /// The low pass damping ratio, 0.3 to 0.95; InputFilterVisibilityHandler changes the limits
        /// of the analog input's item with its filter type.
        /// </summary>
        private static void AddInputFilterDamping(ObservableCollection<IPropItem> propertiesList, string category)
        {
            propertiesList.Add(GetRangePropItem<float>(ConstFeedback.InputFilterSecondParamPropertyName, ConstFeedback.InputFilterSecondParamPropertyName, FeedbackResources.InputFilterDampingDisplayName, category, 0.3f, 0.95f));
        }

        private static void AddMultiplicationFactor(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("MultiplicationFactor", "MultiplicationFactor", FeedbackResources.MultiplicationFactorDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddAnalogGlitchFilter(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("GlitchFilter", "GlitchFilter", FeedbackResources.GlitchFilterDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddEncoderQuadGlitchFilter(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("GlitchFilter", "GlitchFilter", FeedbackResources.GlitchFilterQuadDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddEncoderQuadRestrictedGlitchFilter(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("GlitchFilter", "GlitchFilter", FeedbackResources.GlitchFilterQuadDisplayName, EPropertyType.Label, FeedbackResources.SensorParametersCategory, true));
        }

        private static void AddPulseAndDirectionGlitchFilter(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<double>("GlitchFilter", "GlitchFilter", FeedbackResources.GlitchFilterCyclesDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddAbsolutePositionOffset(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("AbsolutePositionOffset", "AbsolutePositionOffset", FeedbackResources.AbsolutePositionOffsetDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// 8 to 32 bits, the span SwSensorResolutionValuesHandler derives the software resolution
        /// from.
        /// </summary>
        private static void AddHwSensorResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetRangePropItem<int>("HwSensorResolution", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, FeedbackResources.SensorParametersCategory, 8, 32));
        }

        private static void AddDisabledHwSensorResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("HwSensorResolution", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, true));
        }

        /// <summary>
        /// YaskawaHwResolutionValuesHandler fills the choices from the encoder type.
        /// </summary>
        private static void AddIncrementalHwResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ListItemModel>("HwSensorResolution", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// VersionDependentPropertiesHandler fills the choices from the drive version.
        /// </summary>
        private static void AddIncrementalPanaHwResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ListItemModel>("HwSensorResolution", "HwSensorResolution", FeedbackResources.HwSensorResolutionDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// SwSensorResolutionValuesHandler fills the choices from the hardware resolution.
        /// </summary>
        private static void AddSwSensorResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ListItemModel>("SwSensorResolution", "SwSensorResolution", FeedbackResources.SwSensorResolutionDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// HighBitsMaskValuesHandler fills the choices, so every sensor with this item adds that
        /// handler through AddHighBitsMaskValuesHandler.
        /// </summary>
        private static void AddHighBitsMask(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ListItemModel>(ConstFeedback.HighBitsMaskPropertyName, ConstFeedback.HighBitsMaskPropertyName, FeedbackResources.HighBitsMaskDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddRotaryMultiturnResolution(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetRangePropItem<int>(ConstFeedback.RotaryMultiturnResolutionPropertyName, ConstFeedback.RotaryMultiturnResolutionPropertyName, FeedbackResources.RotaryMultiturnResolutionDisplayName, FeedbackResources.SensorParametersCategory, 0, 32));
        }

        private static void AddRotaryMultiturnResolutionCombo(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetIntListPropItem(ConstFeedback.RotaryMultiturnResolutionPropertyName, ConstFeedback.RotaryMultiturnResolutionPropertyName, FeedbackResources.RotaryMultiturnResolutionDisplayName, 0, 32, 1));
        }

        private static void AddClockFrequency(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ClockFrequency>(ConstFeedback.ClockFrequencyPropertyName, ConstFeedback.ClockFrequencyPropertyName, FeedbackResources.ClockFrequencyDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddDisabledClockFrequency(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ClockFrequency>(ConstFeedback.ClockFrequencyPropertyName, ConstFeedback.ClockFrequencyPropertyName, FeedbackResources.ClockFrequencyDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, true));
        }

        private static void AddSerialExclusiveClockFrequency(ObservableCollection<IPropItem> propertiesList)
        {
            AddClockFrequency(propertiesList);
        }

        /// <summary>
        /// The input glitch filters, in steps of 40 up to the maximum their name carries (as the
        /// 120 one is); InputGlitchFilterValuesHandler shows the one that fits the clock frequency.
        /// </summary>
        private static void AddInputGlitchFilter160(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetIntListPropItem(ConstFeedback.InputGlitchFilter160PropertyName, "InputFilter", FeedbackResources.InputGlitchFilterDisplayName, 40, 160, 40));
        }

        private static void AddInputGlitchFilter360(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetIntListPropItem(ConstFeedback.InputGlitchFilter360PropertyName, "InputFilter", FeedbackResources.InputGlitchFilterDisplayName, 40, 360, 40));
        }

        private static void AddInputGlitchFilter680(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetIntListPropItem(ConstFeedback.InputGlitchFilter680PropertyName, "InputFilter", FeedbackResources.InputGlitchFilterDisplayName, 40, 680, 40));
        }

        private static void AddDataPolling(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<SerialDataPolling>("DataPolling", "DataPolling", FeedbackResources.DataPollingDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// VersionDependentPropertiesHandler shows either this item or the bitwise mask.
        /// </summary>
        private static void AddErrorBitMask(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("ErrorBitMask", "ErrorBitMask", FeedbackResources.ErrorBitMaskDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddErrorBitwiseMask(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("ErrorBitwiseMask", "ErrorBitMask", FeedbackResources.ErrorBitwiseMaskDisplayName, EPropertyType.HexNumber, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// ErrorBitNumberValuesHandler extends the choices from the last one up to the protocol bits.
        /// </summary>
        private static void AddErrorBitNumber(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetIntListPropItem("ErrorBitNumber", "ErrorBitNumber", FeedbackResources.ErrorBitNumberDisplayName, 0, 0, 1));
        }

        private static void AddErrorBitLogic(ObservableCollection<IPropItem> propertiesList)
        {
            ModelBindingPropItem<ListItemModel> pi = GetModelBindingPropItem<ListItemModel>("ErrorBitLogic", "ErrorBitLogic", FeedbackResources.ErrorBitLogicDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false);
            pi.ValuesList = new BetterObservableCollection<ListItemModel>
            {
                new ListItemModel { Value = ErrorBitLogicEnum.High, DisplayName = FeedbackResources.ErrorBitLogic_ActiveHigh },
                new ListItemModel { Value = ErrorBitLogicEnum.Low, DisplayName = FeedbackResources.ErrorBitLogic_ActiveLow }
            };
            propertiesList.Add(pi);
        }

        /// <summary>
        /// VersionDependentPropertiesHandler makes it read-only where the drive does not poll.
        /// </summary>
        private static void AddCommunicationTime(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<int>("CommunicationTime", "CommunicationTime", FeedbackResources.CommunicationTimeDisplayName, EPropertyType.Number, FeedbackResources.SensorParametersCategory, false));
        }

        private static void AddSensorDataPresentation(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<DataPresentation>("SensorDataPresentation", "SensorDataPresentation", FeedbackResources.SensorDataPresentationDisplayName, EPropertyType.ComboBox, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// FirstClockDelayValuesHandler fills the choices from the clock frequency.
        /// </summary>
        private static void AddFirstClockDelay(ObservableCollection<IPropItem> propertiesList)
        {
            propertiesList.Add(GetModelBindingPropItem<ListItemModel>("FirstClockDelay", "FirstClockDelay", FeedbackResources.FirstClockDelayDisplayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false));
        }

        /// <summary>
        /// 0 is the main profiler, 1 to 4 the sockets.
        /// </summary>
        private static void AddSocketListWithMainProfiler(ObservableCollection<IPropItem> propertiesList, string name, string propertyName, string displayName)
        {
            ModelBindingPropItem<ListItemModel> pi = GetModelBindingPropItem<ListItemModel>(name, propertyName, displayName, EPropertyType.Value, FeedbackResources.SensorParametersCategory, false);
            pi.ValuesList = new BetterObservableCollection<ListItemModel>();
            pi.ValuesList.Add(new ListItemModel { Value = 0, DisplayName = FeedbackResources.MainProfilerItem });
            for (int i = 1; i <= 4; i++)
            {
                pi.ValuesList.Add(new ListItemModel { Value = i, DisplayName = string.Format(FeedbackResources.SocketItem, i) });
            }
            propertiesList.Add(pi);
        }

        /// <summary>
        /// A button row that opens the encoder maintenance dialog for the sensor; it is shown when
        /// the sensor offers any of the resets.
        /// </summary>
        private static void AddEncoderMaintenance(ObservableCollection<IPropItem> propertiesList, SerialAbsoluteSensorModel sensorModel, bool resetSingleturn, bool resetMultiturn, bool resetErrors)
        {
            Button button = new Button { Content = FeedbackResources.EncoderMaintenanceButtonText };
            OpenEncoderMaintenanceBehavior behavior = new OpenEncoderMaintenanceBehavior { Sensor = sensorModel };
            BindingOperations.SetBinding(behavior, OpenEncoderMaintenanceBehavior.DriveVersionProperty, new Binding("DriveVersion") { Source = sensorModel });
            Interaction.GetBehaviors(button).Add(behavior);

            propertiesList.Add(new ButtonPropItem
            {
                Name = "EncoderMaintenance",
                DisplayName = FeedbackResources.EncoderMaintenanceDisplayName,
                ButtonText = FeedbackResources.EncoderMaintenanceButtonText,
                Category = FeedbackResources.SensorParametersCategory,
                Value = button,
                IsPropertyVisible = resetSingleturn || resetMultiturn || resetErrors
            });
        }

        #endregion

        #region Handlers

        /// <summary>
        /// HighBitsMaskValuesHandler picks its choices from 0 to 8 bits.
        /// </summary>
        private static void AddHighBitsMaskValuesHandler(List<IModelPropertyChangedHandler> handlers)
        {
            ObservableCollection<ListItemModel> values = new ObservableCollection<ListItemModel>();
            for (int i = 0; i <= 8; i++)
            {
                values.Add(new ListItemModel { Value = (HighBitsMask)i, DisplayName = i.ToString() });
            }
            handlers.Add(new HighBitsMaskValuesHandler { HighBitsMaskValues = values });
        }

        /// <summary>
        /// Sensors without the digital halls item. Each call gives a new list, since some sensors
        /// add to it.
        /// </summary>
        private static List<IModelPropertyChangedHandler> GetHandlers1()
        {
            return new List<IModelPropertyChangedHandler> { new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler() };
        }

        private static List<IModelPropertyChangedHandler> GetHandlers2()
        {
            return new List<IModelPropertyChangedHandler> { new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler() };
        }

        private static List<IModelPropertyChangedHandler> GetSerialAbsolute_Handlers()
        {
            List<IModelPropertyChangedHandler> handlers = new List<IModelPropertyChangedHandler>
            {
                new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler(), new InputGlitchFilterValuesHandler(), new VersionDependentPropertiesHandler()
            };
            AddHighBitsMaskValuesHandler(handlers);
            return handlers;
        }

        /// <summary>
        /// Serial absolute sensors with a fixed clock frequency, so no glitch filter follows it.
        /// </summary>
        private static List<IModelPropertyChangedHandler> GetSerialAbsoluteConstantFreq_Handlers()
        {
            List<IModelPropertyChangedHandler> handlers = new List<IModelPropertyChangedHandler>
            {
                new ResolutionVisibilityHandler(), new SensorTypeVisibilityHandler(), new UseDigitalHallsVisibilityHandler(), new RotaryMultiturnResolutionVisibilityHandler(), new SwSensorResolutionValuesHandler(), new VersionDependentPropertiesHandler()
            };
            AddHighBitsMaskValuesHandler(handlers);
            return handlers;
        }

        #endregion

        #region Unmatched sensors

        /// <summary>
        /// Port B sensors: the other port B sensors and the sensors that also take port B.
        /// </summary>
        private static List<SensorID> GetUnMatchSensors_1()
        {
            return new List<SensorID>
            {
                SensorID.EncoderQuadPortB,
                SensorID.AnalogSinCosPortB,
                SensorID.PulseAndDirectionPortB,
                SensorID.VirtualAbsoluteGurleyPortB,
                SensorID.ResolverPortB,
                SensorID.SerialAbsoluteHiperface
            };
        }

        /// <summary>
        /// Port A incremental sensors: the other port A incremental sensors, the PWM duty cycle and
        /// Hiperface.
        /// </summary>
        private static List<SensorID> GetUnMatchSensors_2()
        {
            return new List<SensorID>
            {
                SensorID.EncoderQuadPortA,
                SensorID.EncoderQuadPortARestricted,
                SensorID.PulseAndDirectionPortA,
                SensorID.PWMDutyCyclePortA,
                SensorID.SerialAbsoluteHiperface
            };
        }

        /// <summary>
        /// Port A serial absolute sensors: every serial absolute sensor, the Gurley virtual sensor
        /// and serial exclusive 3.
        /// </summary>
        private static List<SensorID> GetUnMatchSensors_3()
        {
            return new List<SensorID>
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
                SensorID.SerialAbsoluteHiperface,
                SensorID.SerialAbsoluteEnDat22,
                SensorID.SerialPanasoniIncremental,
                SensorID.SerialExclusive3
            };
        }

        #endregion
    }
}
