/*
 * Models one axis's user-unit settings: position and velocity display units, the conversion
 * ratios, and their limits, editability and background colours. Setters raise change notices, and
 * the unit and ratio setters also raise ParameterAxesChanged with the axis label, a parameter name
 * and the new value. Choosing a position unit also sets the matching velocity unit. Choosing no
 * conversion forces the ratio to 1 and locks it. SetValue, SetMinMaxValue and SetBackground let
 * callers write device parameters by name: a caller-supplied map gives the property name, and
 * reflection sets it, so loading values runs the same setters and fires the same events as user
 * edits.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
namespace SyreLio.GmasConfigurator.Model
{
    public enum PositionDisplayUnits
    {
        /// <summary>
        /// The first six members line up by number with VelocityDisplayUnits, which
        /// PositionUnitsIndex relies on when it copies a position unit to velocity.
        /// </summary>
        NoConversion,
        Micrometers,
        Millimeters,
        Inches,
        Degrees,
        Radians,
        Other,
        Undefined
    }

    public enum VelocityDisplayUnits
    {
        NoConversion,
        MicrometersPerSec,
        MillimetersPerSec,
        InchesPerSec,
        DegreesPerSec,
        RadiansPerSec,
        RoundsPerMinute,
        RoundsPerSec,
        Other,
        Undefined
    }

    public class ItemModelUnits : ObservableObject
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (ItemModelUnits));
        public delegate void ParameterChangedEventHandler(string axesName, string changedParamName, object value);

        private string _label;

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }

        private double _positionUnitsRatio;
        private double _positionUnitsRatioMinValue;
        private double _positionUnitsRatioMaxValue;
        private bool _positionUnitsRatioEnabled;
        private string _positionUnitsRatioBackground;

        /// <summary>
        /// Decides which parameter name VelocityUnitsRatio reports changes under.
        /// </summary>
        public MaestroPIModes PIModes { get; set; }
        public double PositionUnitsRatio
        {
            get { return _positionUnitsRatio; }
            set
            {
                _positionUnitsRatio = value;
                RaisePropertyChanged("PositionUnitsRatio");
                // The event fires on every set, even when the value is unchanged.
                OnParameterChanged(Label, "USER_UNITS_POSITION", _positionUnitsRatio);
            }
        }

        public double PositionUnitsRatioMinValue
        {
            get { return _positionUnitsRatioMinValue; }
            set
            {
                _positionUnitsRatioMinValue = value;
                RaisePropertyChanged("PositionUnitsRatioMinValue");
            }
        }

        public double PositionUnitsRatioMaxValue
        {
            get { return _positionUnitsRatioMaxValue; }
            set
            {
                _positionUnitsRatioMaxValue = value;
                RaisePropertyChanged("PositionUnitsRatioMaxValue");
            }
        }

        public bool PositionUnitsRatioEnabled
        {
            get { return _positionUnitsRatioEnabled; }
            set
            {
                _positionUnitsRatioEnabled = value;
                RaisePropertyChanged("PositionUnitsRatioEnabled");
                // Locking the ratio also switches its background away from white, so the two
                // always agree.
                PositionUnitsRatioBackground = _positionUnitsRatioEnabled ? "White" : "#FFFDFAB7";
            }
        }

        public string PositionUnitsRatioBackground
        {
            get { return _positionUnitsRatioBackground; }
            set
            {
                _positionUnitsRatioBackground = value;
                RaisePropertyChanged("PositionUnitsRatioBackground");
            }
        }
        private double _velocityUnitsRatio;
        private double _velocityUnitsRatioMinValue;
        private double _velocityUnitsRatioMaxValue;
        private bool _velocityUnitsRatioEnabled;
        private string _velocityUnitsRatioBackground;

        public double VelocityUnitsRatio
        {
            get { return _velocityUnitsRatio; }
            set
            {
                _velocityUnitsRatio = value;
                RaisePropertyChanged("VelocityUnitsRatio");
                // The same ratio goes out as USER_UNITS_VELOCITY under PI manager 2 or 3 (the
                // firmware that names it so) and as USER_UNITS_KINEMATICS under any other mode.
                if (PIModes == MaestroPIModes.PI_Manager2 || PIModes == MaestroPIModes.PI_Manager3)
                    OnParameterChanged(Label, "USER_UNITS_VELOCITY", _velocityUnitsRatio);
                else OnParameterChanged(Label, "USER_UNITS_KINEMATICS", _velocityUnitsRatio);
            }
        }

        public double VelocityUnitsRatioMinValue
        {
            get { return _velocityUnitsRatioMinValue; }
            set
            {
                _velocityUnitsRatioMinValue = value;
                RaisePropertyChanged("VelocityUnitsRatioMinValue");
            }
        }

        public double VelocityUnitsRatioMaxValue
        {
            get { return _velocityUnitsRatioMaxValue; }
            set
            {
                _velocityUnitsRatioMaxValue = value;
                RaisePropertyChanged("VelocityUnitsRatioMaxValue");
            }
        }

        public bool VelocityUnitsRatioEnabled
        {
            get { return _velocityUnitsRatioEnabled; }
            set
            {
                _velocityUnitsRatioEnabled = value;
                RaisePropertyChanged("VelocityUnitsRatioEnabled");
                VelocityUnitsRatioBackground = _velocityUnitsRatioEnabled ? "White" : "#FFFDFAB7";
            }
        }

        public string VelocityUnitsRatioBackground
        {
            get { return _velocityUnitsRatioBackground; }
            set
            {
                _velocityUnitsRatioBackground = value;
                RaisePropertyChanged("VelocityUnitsRatioBackground");
            }
        }
        private PositionDisplayUnits _positionUnitsIndex;
        public PositionDisplayUnits PositionUnitsIndex
        {
            get { return _positionUnitsIndex; }
            set
            {
                // The equality guard means reassigning the current unit raises no notice and no
                // event.
                if (_positionUnitsIndex != value)
                {
                    _positionUnitsIndex = value;
                    RaisePropertyChanged("PositionUnitsIndex");
                    // Only units up to Radians have a velocity counterpart with the same number,
                    // for example Millimeters (2) becomes MillimetersPerSec (2). Other and
                    // Undefined would map onto unrelated velocity members, so they leave the
                    // velocity unit alone. Because of this order, the UU_ENUM_VEL event fires
                    // before UU_ENUM_POS.
                    if (_positionUnitsIndex <= PositionDisplayUnits.Radians)
                        VelocityUnitsIndex = (VelocityDisplayUnits)_positionUnitsIndex;

                    OnParameterChanged(Label, "UU_ENUM_POS", _positionUnitsIndex);
                    if (_positionUnitsIndex == PositionDisplayUnits.NoConversion)
                    {
                        // With no conversion, the ratio is reset to 1, which also sends a
                        // USER_UNITS_POSITION event, and then locked against editing.
                        PositionUnitsRatio = 1;
                        PositionUnitsRatioEnabled = false;
                    }
                    else
                    {
                        PositionUnitsRatioEnabled = true;
                    }
                }
            }
        }

        private VelocityDisplayUnits _velocityUnitsIndex;
        public VelocityDisplayUnits VelocityUnitsIndex
        {
            get { return _velocityUnitsIndex; }
            set
            {
                if (_velocityUnitsIndex != value)
                {
                    _velocityUnitsIndex = value;
                    RaisePropertyChanged("VelocityUnitsIndex");
                    OnParameterChanged(Label, "UU_ENUM_VEL", _velocityUnitsIndex);
                    if (_velocityUnitsIndex == VelocityDisplayUnits.NoConversion)
                    {
                        // As with position, no conversion resets the ratio to 1, sending the
                        // matching velocity-ratio event, and locks it.
                        VelocityUnitsRatio = 1;
                        VelocityUnitsRatioEnabled = false;
                    }
                    else
                    {
                        VelocityUnitsRatioEnabled = true;
                    }
                }
            }
        }

        private ObservableCollection<ComboObject> _velocityUnitsName;
        public ObservableCollection<ComboObject> VelocityUnitsName
        {
            get { return _velocityUnitsName; }
            set
            {
                if (_velocityUnitsName != value)
                {
                    _velocityUnitsName = value;
                    RaisePropertyChanged("VelocityUnitsName");
                }
            }
        }

        private ObservableCollection<ComboObject> _positionUnitsName;
        public ObservableCollection<ComboObject> PositionUnitsName
        {
            get { return _positionUnitsName; }
            set
            {
                if (_positionUnitsName != value)
                {
                    _positionUnitsName = value;
                    RaisePropertyChanged("PositionUnitsName");
                }
            }
        }

        public event ParameterChangedEventHandler ParameterAxesChanged;
        /// <summary>
        /// Reports the row's Label as the axis name, so listeners tell axes apart by label.
        /// </summary>
        protected void OnParameterChanged(string axesName, string paramName, object value)
        {
            if (ParameterAxesChanged != null)
                ParameterAxesChanged(axesName, paramName, value);
        }

        /// <summary>
        /// Looks up the property name mapped to the parameter and sets its MinValue and MaxValue
        /// siblings. For example, a map entry giving PositionUnitsRatio sets
        /// PositionUnitsRatioMinValue and PositionUnitsRatioMaxValue. An unmapped parameter is
        /// logged and ignored, and any exception is logged and swallowed.
        /// </summary>
        public void SetMinMaxValue(string nameEnum, double min, double max, System.Collections.Generic.Dictionary<string, string> paramPropertyNames)
        {
            try
            {
                if (!paramPropertyNames.ContainsKey(nameEnum))
                {
                   Log.Error("SetValue: didn't key-" + nameEnum);
                   return;
                }
                string propeort = paramPropertyNames[nameEnum];
                var property = GetType().GetProperty(propeort + "MinValue");
                // A missing MinValue property is skipped, and the MaxValue property is still
                // tried.
                if (property != null)
                {
                    var propertyType = property.PropertyType;
                    if (propertyType.BaseType != null && propertyType.BaseType.Name.Equals("Enum"))
                    {
                        // An enum-typed MinValue property ends the call here, so the maximum is
                        // not set either.
                        return;
                    }
                    property.SetValue(this, Convert.ChangeType(min, property.PropertyType), null);
                }
                property = GetType().GetProperty(propeort + "MaxValue");
                if (property != null)
                {
                    var propertyType = property.PropertyType;
                    if (propertyType.BaseType != null && propertyType.BaseType.Name.Equals("Enum"))
                    {
                        return;
                    }
                    property.SetValue(this, Convert.ChangeType(max, property.PropertyType), null);
                }
            }
            catch (Exception ey)
            {
                Log.Error("SetMinMaxValue ex-", ey);
            }
        }
        /// <summary>
        /// Writes a device value into the property mapped to the parameter name, converting it to
        /// that property's type. Assigning through the property runs its setter, so this can fire
        /// ParameterAxesChanged and the unit side effects just as a user edit would. Unmapped names
        /// and names with no matching property are ignored; conversion errors are logged and
        /// swallowed.
        /// </summary>
        public void SetValue(string sparam, Object value, System.Collections.Generic.Dictionary<string, string> paramPropertyNames)
        {
            try
            {
                if (!paramPropertyNames.ContainsKey(sparam))
                {
                    Log.Error("SetValue: didn't key-" + sparam);
                    return;
                }
                string propeort = paramPropertyNames[sparam];
                var property = GetType().GetProperty(propeort);
                if (property != null)
                {
                    var propertyType = property.PropertyType;
                    if (propertyType.BaseType != null && propertyType.BaseType.Name.Equals("Enum"))
                    {
                        // Enum properties take the value as an unsigned number, so a value of 2
                        // written to PositionUnitsIndex becomes Millimeters. Converting a string
                        // that is not a number throws, and the exception is logged.
                        var enumValue = Enum.ToObject(propertyType, Convert.ToUInt32(value));

                        property.SetValue(this, enumValue, null);
                        return;
                    }
                    // Only FAST_REFERENCE strings are given special handling: text containing 0x
                    // is parsed as hex by the helper, and any other text is read as a decimal
                    // unsigned number.
                    if (sparam.Equals("FAST_REFERENCE") && (value is string))
                    {
                        if ((value as string).Contains("0x"))
                        {
                            int hexValue;
                            StringHelper.TryParseHexInt32(value as string, out hexValue);
                            value = (uint)hexValue;
                        }
                        else value = Convert.ToUInt32(value);
                    }

                    property.SetValue(this, Convert.ChangeType(value, property.PropertyType), null);
                }
            }
            catch (Exception ey)
            {
                Log.Error("SetValue Exception -", ey);
            }

        }
        /// <summary>
        /// Sets the Background property paired with the mapped name; for example,
        /// PositionUnitsRatio leads to PositionUnitsRatioBackground. It is virtual so derived rows
        /// can handle colours their own way. Unmapped names are logged, missing properties are
        /// skipped, and exceptions are logged and swallowed.
        /// </summary>
        public virtual void SetBackground(string sparam, Object color, System.Collections.Generic.Dictionary<string, string> paramPropertyNames)
        {
            try
            {
                if (!paramPropertyNames.ContainsKey(sparam))
                {
                    Log.Error("SetBackground: didn't key-" + sparam);
                    return;
                }
                string propeort = paramPropertyNames[sparam];
                var property = GetType().GetProperty(propeort + "Background");
                if (property != null)
                {
                    var propertyType = property.PropertyType;
                    if (propertyType.BaseType != null && propertyType.BaseType.Name.Equals("Enum"))
                    {
                        return;
                    }
                    property.SetValue(this, Convert.ChangeType(color, property.PropertyType), null);
                }
            }
            catch (Exception ey)
            {
                Log.Error("SetBackground ex-", ey);
            }

        }
    }
}
