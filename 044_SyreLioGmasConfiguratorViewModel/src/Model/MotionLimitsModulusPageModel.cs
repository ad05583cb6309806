/*
 * Holds the values shown on the motion limits modulo page: the modulo mode, the low and high
 * modulo bounds, and the low and high software position limits. Each numeric value has a min/max
 * range and a background string for the view. Setting a value raises PropertyChanged for binding
 * and, when the value really changes, calls OnParameterChanged with the parameter name written in
 * that setter. Choosing a modulo mode also sets a group of flag and visibility properties that
 * show or hide parts of the page. When a tool model is attached, the page subscribes to its
 * SelectedTargetChanged event, and each new target reloads the parameter ranges through
 * GetRangeParameter.
 */
using System;
using System.Linq;
using System.Windows;
using SyreLio.Target.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    public class MotionLimitsModulusPageModel : GmasConfiguratorPageModel
    {
        /// <summary>
        /// Current modulo mode. Its setter keeps IsModulo, IsNoModulo, IsModuloGMASAndDrive and the
        /// two visibility strings consistent with it.
        /// </summary>
        private ModulooptionsEnum _moduloOptionsUnitsIndex;
        private bool _isModulo;
        private bool _isNoModulo;
        private bool _isModuloGMASAndDrive;
        /// <summary>
        /// Visibility is stored as the name of a System.Windows.Visibility member, such as
        /// "Collapsed" or "Visible", not as the enum itself.
        /// </summary>
        private string _moduloGMASAndDriveVisibility;
        private string _messageBottomVisibility;

        private double _lowmodulo;
        private double _lowmoduloMinValue;
        private double _lowmoduloMaxValue;
        private string _lowmoduloBackground;

        private double _himodulo;
        private double _himoduloMinValue;
        private double _himoduloMaxValue;
        private string _himoduloBackground;

        private double _positionLimitLow;
        private double _positionLimitLowMinValue;
        private double _positionLimitLowMaxValue;
        private string _positionLimitLowBackground;

        private double _positionLimitHigh;
        private double _positionLimitHighMinValue;
        private double _positionLimitHighMaxValue;
        private string _positionLimitHighBackground;

        public MotionLimitsModulusPageModel()
        {
            ID = GmasConfiguratorPageModelID.MotionLimitsModulus;
           // Sets the no-modulo state directly instead of going through ModuloOptionsUnitsIndex,
           // so construction raises no MODULO_AXIS change. MessageBottomVisibility stays null and
           // IsModuloGMASAndDrive stays false until a mode is chosen.
           IsModulo = false;
           IsNoModulo = true;
           ModuloGMASAndDriveVisibility = nameof(Visibility.Collapsed);
        }

        #region Page Fields
        /// <summary>
        /// Get/Set Modulo options Type
        /// </summary>
        public ModulooptionsEnum ModuloOptionsUnitsIndex
        {
            get { return _moduloOptionsUnitsIndex; }

            set
            {
                // There is no equality check here, unlike the numeric setters. Assigning the same
                // mode again still raises PropertyChanged, reapplies the flags and sends
                // MODULO_AXIS again.
                _moduloOptionsUnitsIndex = value;
                OnPropertyChanged(nameof(ModuloOptionsUnitsIndex));

                // Each handled mode sets all five dependent properties. A value outside the three
                // handled members matches no case, leaves the flags as they were, and still
                // reaches the MODULO_AXIS notification below.
                switch (_moduloOptionsUnitsIndex)
                {
                    // default
                    case ModulooptionsEnum.NoModulo:
                        IsModulo = false;
                        IsNoModulo = true;
                        IsModuloGMASAndDrive = false;
                        ModuloGMASAndDriveVisibility = nameof(Visibility.Collapsed);
                        MessageBottomVisibility = nameof(Visibility.Collapsed);
                        break;

                    // Modulo GMAS 
                    case ModulooptionsEnum.ModuloGMASOnly:
                        IsModulo = true;
                        IsNoModulo = false;
                        IsModuloGMASAndDrive = false;
                        ModuloGMASAndDriveVisibility = nameof(Visibility.Collapsed);
                        MessageBottomVisibility = nameof(Visibility.Visible);
                        break;

                    // Modulo GMAS & Drive Command
                    case ModulooptionsEnum.ModuloGMASAndDrive:
                        IsModulo = true;
                        IsNoModulo = false;
                        IsModuloGMASAndDrive = true;
                        ModuloGMASAndDriveVisibility = nameof(Visibility.Visible);
                        MessageBottomVisibility = nameof(Visibility.Collapsed);
                        break;
                }

                // The enum value itself is sent as the MODULO_AXIS value. Because this runs after
                // the flags are set, anything handling the change sees the page already in its new
                // state.
                OnParameterChanged("MODULO_AXIS", _moduloOptionsUnitsIndex);
            }
        }

        /// <summary>
        /// Get/set is in Modulo
        /// </summary>
        public bool IsModulo
        {
            get { return _isModulo; }

            set
            {
                _isModulo = value;
                OnPropertyChanged(nameof(IsModulo));
            }
        }

        /// <summary>
        /// Get/set is no Modulo
        /// </summary>
        public bool IsNoModulo
        {
            get { return _isNoModulo; }

            set
            {
                _isNoModulo = value;
                OnPropertyChanged(nameof(IsNoModulo));
            }
        }

        /// <summary>
        /// Get/set the Modulo GMAS and Drive Command
        /// </summary>
        public bool IsModuloGMASAndDrive
        {
            get { return _isModuloGMASAndDrive; }

            set
            {
                _isModuloGMASAndDrive = value;
                OnPropertyChanged(nameof(IsModuloGMASAndDrive));
            }
        }

        public string ModuloGMASAndDriveVisibility
        {
            get
            {
                return _moduloGMASAndDriveVisibility;
            }

            set
            {
                _moduloGMASAndDriveVisibility = value;
                OnPropertyChanged(nameof(ModuloGMASAndDriveVisibility));
            }
        }

        public string MessageBottomVisibility
        {
            get
            {
                return _messageBottomVisibility;
            }

            set
            {
                _messageBottomVisibility = value;
                OnPropertyChanged(nameof(MessageBottomVisibility));
            }
        }

        /// <summary>
        /// Get/set "MODULO_LOW" parameter.
        /// </summary>
        public double Lowmodulo
        {
            get { return _lowmodulo; }

            set
            {
                // Changes no larger than Epsilon are ignored, so writing back the stored value, or
                // one that differs only by rounding noise, raises neither PropertyChanged nor
                // MODULO_LOW.
                if (Math.Abs(_lowmodulo - value) > Epsilon)
                {
                    _lowmodulo = value;
                    OnPropertyChanged(nameof(Lowmodulo));

                    OnParameterChanged("MODULO_LOW", _lowmodulo);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "MODULO_LOW" parameter.
        /// </summary>
        public double LowmoduloMinValue
        {
            // Only the range bound is stored. Setting it does not clamp Lowmodulo, check it again
            // or send a parameter.
            get { return _lowmoduloMinValue; }

            set
            {
                _lowmoduloMinValue = value;
                OnPropertyChanged(nameof(LowmoduloMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "MODULO_LOW" parameter.
        /// </summary>
        public double LowmoduloMaxValue
        {
            get { return _lowmoduloMaxValue; }

            set
            {
                _lowmoduloMaxValue = value;
                OnPropertyChanged(nameof(LowmoduloMaxValue));
            }
        }

        /// <summary>
        /// Background string for the MODULO_LOW field. Nothing in this class assigns it, so it
        /// stays null unless set from outside.
        /// </summary>
        public string LowmoduloBackground
        {
            get { return _lowmoduloBackground; }

            set
            {
                _lowmoduloBackground = value;
                OnPropertyChanged(nameof(LowmoduloBackground));
            }
        }

        /// <summary>
        /// Get/set "MODULO_HIGH" parameter.
        /// </summary>
        public double Himodulo
        {
            get { return _himodulo; }

            set
            {
                // Same rule as Lowmodulo: only a change larger than Epsilon stores the value and
                // reports MODULO_HIGH.
                if (Math.Abs(_himodulo - value) > Epsilon)
                {
                    _himodulo = value;
                    OnPropertyChanged(nameof(Himodulo));
                    OnParameterChanged("MODULO_HIGH", _himodulo);
                }

            }
        }

        public double HimoduloMinValue
        {
            get { return _himoduloMinValue; }

            set
            {
                _himoduloMinValue = value;
                OnPropertyChanged(nameof(HimoduloMinValue));
            }
        }

        public double HimoduloMaxValue
        {
            get { return _himoduloMaxValue; }

            set
            {
                _himoduloMaxValue = value;
                OnPropertyChanged(nameof(HimoduloMaxValue));
            }
        }

        public string HimoduloBackground
        {
            get { return _himoduloBackground; }

            set
            {
                _himoduloBackground = value;
                OnPropertyChanged(nameof(HimoduloBackground));
            }
        }

        /// <summary>
        /// Get/set "SW_LIM_LOW" parameter.
        /// </summary>
        public double PositionLimitLow
        {
            get { return _positionLimitLow; }

            set
            {
                // Reports under SW_LIM_LOW, a parameter name that differs from the property name.
                if (Math.Abs(_positionLimitLow - value) > Epsilon)
                {
                    _positionLimitLow = value;
                    OnPropertyChanged(nameof(PositionLimitLow));

                    OnParameterChanged("SW_LIM_LOW", _positionLimitLow);
                }
            }
        }

        public double PositionLimitLowMinValue
        {
            get { return _positionLimitLowMinValue; }

            set
            {
                _positionLimitLowMinValue = value;
                OnPropertyChanged(nameof(PositionLimitLowMinValue));
            }
        }

        public double PositionLimitLowMaxValue
        {
            get { return _positionLimitLowMaxValue; }

            set
            {
                _positionLimitLowMaxValue = value;
                OnPropertyChanged(nameof(PositionLimitLowMaxValue));
            }
        }

        public string PositionLimitLowBackground
        {
            get { return _positionLimitLowBackground; }

            set
            {
                _positionLimitLowBackground = value;
                OnPropertyChanged(nameof(PositionLimitLowBackground));
            }
        }

        /// <summary>
        /// Get/set "SW_LIM_HIGH" parameter.
        /// </summary>
        public double PositionLimitHigh
        {
            get { return _positionLimitHigh; }

            set
            {
                // Reports under SW_LIM_HIGH, after the field and the bound view have been updated.
                if (Math.Abs(_positionLimitHigh - value) > Epsilon)
                {
                    _positionLimitHigh = value;
                    OnPropertyChanged(nameof(PositionLimitHigh));

                    OnParameterChanged("SW_LIM_HIGH", _positionLimitHigh);
                }
            }
        }

        public double PositionLimitHighMinValue
        {
            get { return _positionLimitHighMinValue; }

            set
            {
                _positionLimitHighMinValue = value;
                OnPropertyChanged(nameof(PositionLimitHighMinValue));
            }
        }

        public double PositionLimitHighMaxValue
        {
            get { return _positionLimitHighMaxValue; }

            set
            {
                _positionLimitHighMaxValue = value;
                OnPropertyChanged(nameof(PositionLimitHighMaxValue));
            }
        }

        public string PositionLimitHighBackground
        {
            get { return _positionLimitHighBackground; }

            set
            {
                _positionLimitHighBackground = value;
                OnPropertyChanged(nameof(PositionLimitHighBackground));
            }
        }
        #endregion

        #region Override methods

        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
        // Detaches from the previous tool model before attaching to the new one, so target changes
        // from a replaced tool model no longer reach this page.
        if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if(ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }

            // The base implementation runs only after the new subscription is in place.
            base.OnToolModelChange(oldModel);
        }
        #endregion

        /// <summary>
        /// Reloads the min/max ranges whenever the selected target changes. This handler does not
        /// read current values.
        /// </summary>
        private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            GetRangeParameter();
        }

        /// <summary>
        /// Passes the refresh for the given UpdateSource straight to the base OnUpdatePage.
        /// </summary>
        public override void UpdatePage(UpdateSource source)
        {
            OnUpdatePage(source);
        }
    }
}
