/*
 * Exposes the display-unit settings of a page, stored in the inherited DisplayUnitsModel, and
 * reports each edit as a named drive parameter through ParameterChanged. Each setter writes the
 * model, raises OnPropertyChanged with true, and then calls OnParameterChanged. The double factors
 * are split into two Int32 values by UU_Utils.DoubleToInt32 and reported as two parameters.
 * Property changes from the inherited DS402 units model are forwarded as DS402FactorChanged for
 * the two factors and UseDS402Units.
 */
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;
using System;
using System.ComponentModel;

namespace SyreLio.Tuner.Model.UserUnits
{
    public class DisplayUserUnitsPageModel : BaseWithUserUnitsPageModel
    {
        public event ParameterChangedEventHandler ParameterChanged;

        public event EventHandler DS402FactorChanged;

        public DisplayUserUnitsPageModel()
            : base()
        {
        }

        /// <summary>
        /// The getter returns whatever DisplayUnitsModel holds.
        /// </summary>
        public PositionDisplayUnits? PositionDisplayUnits
        {
            get
            {
                return DisplayUnitsModel.PositionUnits;
            }
            set
            {
                // A null value, or one equal to the current unit, is ignored, with no notification
                // and no parameter report.
                if (value.HasValue && DisplayUnitsModel.PositionUnits != value)
                {
                    DisplayUnitsModel.PositionUnits = value.Value;

                    OnPropertyChanged("PositionDisplayUnits", true);

                    // The enum is reported as its integer value.
                    OnParameterChanged("ZI[3]", (int)DisplayUnitsModel.PositionUnits);
                }
            }
        }

        public const string PositionUnitFactor_PARAM = "PositionUnitFactor";
        /// <summary>
        /// The two attribute names match the two parameters the setter reports.
        /// </summary>
        [Param("ZI[21]", ParamName2 = "ZI[22]")]
        public double PositionUnitFactor
        {
            get
            {
                return DisplayUnitsModel.PositionUnitsFactor;
            }
            set
            {
                if (DisplayUnitsModel.PositionUnitsFactor != value)
                {
                    DisplayUnitsModel.PositionUnitsFactor = value;

                    OnPropertyChanged(PositionUnitFactor_PARAM, true);

                    Int32 valueInt1, valueInt2;
                    // Example: a changed factor yields two Int32 halves, reported as ZI[21] first
                    // and then ZI[22]. A listener gets two separate calls and must combine them
                    // itself.
                    UU_Utils.DoubleToInt32(DisplayUnitsModel.PositionUnitsFactor, out valueInt1, out valueInt2);
                    OnParameterChanged("ZI[21]", valueInt1);
                    OnParameterChanged("ZI[22]", valueInt2);
                }
            }
        }

        public VelocityDisplayUnits? VelocityDisplayUnits
        {
            get
            {
                return DisplayUnitsModel.VelocityUnits;
            }
            set
            {
                if (value.HasValue && DisplayUnitsModel.VelocityUnits != value)
                {
                    DisplayUnitsModel.VelocityUnits = value.Value;
                    OnPropertyChanged("VelocityDisplayUnits", true);

                    // Same pattern as position: the enum as an integer under ZI[4].
                    OnParameterChanged("ZI[4]", (int)DisplayUnitsModel.VelocityUnits);
                }
            }
        }

        public const string VelocityUnitFactor_PARAM = "VelocityUnitFactor";
        [Param("ZI[23]", ParamName2 = "ZI[24]")]
        public double VelocityUnitFactor
        {
            get
            {
                return DisplayUnitsModel.VelocityUnitsFactor;
            }
            set
            {
                if (DisplayUnitsModel.VelocityUnitsFactor != value)
                {
                    DisplayUnitsModel.VelocityUnitsFactor = value;

                    OnPropertyChanged(VelocityUnitFactor_PARAM, true);

                    Int32 valueInt1, valueInt2;
                    UU_Utils.DoubleToInt32(DisplayUnitsModel.VelocityUnitsFactor, out valueInt1, out valueInt2);
                    // Same split as the position factor, reported under ZI[23] and then ZI[24].
                    OnParameterChanged("ZI[23]", valueInt1);
                    OnParameterChanged("ZI[24]", valueInt2);
                }
            }
        }

        private bool _unitCalculationOnLoad;
        public bool UnitCalculationOnLoad
        {
            get
            {
                return _unitCalculationOnLoad;
            }
            set
            {
                if (_unitCalculationOnLoad != value)
                {
                    _unitCalculationOnLoad = value;

                    OnPropertyChanged("UnitCalculationOnLoad", true);

                    // Reported as a boxed bool, not an integer.
                    OnParameterChanged("TT[5]", _unitCalculationOnLoad);
                }
            }
        }

        private void OnParameterChanged(string paramName, object value)
        {
            // With no subscriber, the edit stays in the model only.
            ParameterChanged?.Invoke(paramName, value);
        }

        protected override void DS402UnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first. Property names other than the three listed raise no
            // DS402FactorChanged.
            base.DS402UnitsModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "PositionUnitsFactor":
                case "VelocityUnitsFactor":
                case "UseDS402Units":
                    DS402FactorChanged?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}
