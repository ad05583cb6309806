/*
 * Builds the homing section of an axis parameter grid from an AxisMotionToolModel and keeps its
 * visible fields in step with the chosen homing method. Execute reads the drive's DS402 and
 * display unit settings, or falls back to counts with factors of 1 when no drive is selected. It
 * then clears ParametersModel and refills it with one item per homing value, each seeded from the
 * tool model's current property. The homing-method combo box carries a HomingMethodChangedHandler.
 * When its value changes, the handler shows the block-detection fields for negative methods and
 * the high-speed field otherwise, then asks for a refresh. Drives reported as SimpliQ get the
 * section hidden and nothing rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Target.Model;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Action run with the axis tool model as its parameter. Only the overload taking the model
    /// does any work; the parameterless one throws.
    /// </summary>
    public class ConfigureAxisHomingDS402ParametersAction : IActionBaseExt<Model.Drive.AxisMotionToolModel>
    {
        /// <summary>
        /// Format for the outer unit mask. With the star masks below, string.Format(outerMask,
        /// positionMask) yields "[*]", which is passed to UU_Utils.GetUnitNameText together with
        /// the bare "*".
        /// </summary>
        private const string outerMask = "[{0}]";
        private const string positionMask = "*";
        private const string velocityMask = "*";

        /// <summary>
        /// Holds the model from the last Execute call and is overwritten by each call. It is
        /// assigned even when the argument is null, so after that early return it is null.
        /// </summary>
        private Model.Drive.AxisMotionToolModel _toolModel;

        #region IActionBaseExt<AxisMotionToolModel> Members

        /// <summary>
        /// Rebuilds the homing items in a fixed order: offset, method, acceleration, distance
        /// limit, torque limit, low speed, high speed, time limit, detection velocity limit,
        /// detection time limit. Offset, distance limit, acceleration and the three speed values
        /// are unit-aware UUPropItems sharing the factors chosen below. Torque and the two time
        /// values are plain PropItems with fixed UNIT_AMPERE_LABEL or UNIT_MESC_LABEL suffixes. The
        /// torque item's MaxValue is Math.Min(PL1, CurrentLimitParameter1 * 50) with ValidateRange
        /// on, so a PL1 of 10 and a CurrentLimitParameter1 of 0.1 cap it at min(10, 5) = 5.
        /// </summary>
        public void Execute(Model.Drive.AxisMotionToolModel param)
        {
            _toolModel = param;
            // A null model leaves everything untouched, including the parameters model's homing
            // visibility.
            if(_toolModel == null) return;

            // Visibility is switched on first so that a false left by an earlier SimpliQ run is
            // undone; the SimpliQ branch below may turn it back off.
            _toolModel.ParametersModel.IsHomingVisible = true;
            
            //If SIMPLIQ then homing parameters are NOT VISIBLE:

            if (!_toolModel.IsNotSimpliQ)
            {
                // Returning before ClearHomingParameters leaves any items from an earlier run in
                // the list, only hidden.
                _toolModel.ParametersModel.IsHomingVisible = false;
                return;
            }

            // Clearing first means each call starts the list from empty rather than appending to
            // the items of an earlier run.
            _toolModel.ParametersModel.ClearHomingParameters();
            

            //get dispaly and drive ds402 units:

            string secondDescriptionPosition;
            string secondDescriptionVelocity;
            string acceleraationSecondDescription;
            PositionDisplayUnits positionDispalyUnits;
            VelocityDisplayUnits velocityDisplayUnits;
            bool isUseDS402Units;
            double positionDS402UnitsFactor;
            double velocityDS402UnitsFactor;
            double accelerationDS402UnitsFactor;
            double positionDisplayUnitsFactor;
            double velocityDisplayUnitsFactor;
            double accelerationDisplayUnitsFactor;

            // Without a selected drive there are no unit models to read. Values are therefore
            // labelled in counts, DS402 units are off, and every DS402 and display factor is 1.
            if (_toolModel.SelectedDrive == null)
            {
                isUseDS402Units = false;
                positionDispalyUnits = PositionDisplayUnits.Counts;
                velocityDisplayUnits = VelocityDisplayUnits.Counts;

                accelerationDS402UnitsFactor = positionDS402UnitsFactor = velocityDS402UnitsFactor = 1;
                accelerationDisplayUnitsFactor = positionDisplayUnitsFactor = velocityDisplayUnitsFactor = 1;
            }
            else
            {
                // Both unit models are dereferenced without a null check, so a selected drive must
                // supply them.
                var ds402UnitsModel = _toolModel.SelectedDrive.DS402UnitsModel;
                var displayUnitsModel = _toolModel.SelectedDrive.DisplayUnitsModel;

                // The DS402 flag and the three DS402 factors go to every unit-aware item. The
                // display factors are kept separate and passed on as DisplayUnitsFactor.
                isUseDS402Units = ds402UnitsModel.UseDS402Units;
                positionDispalyUnits = displayUnitsModel.PositionUnits;
                velocityDisplayUnits = displayUnitsModel.VelocityUnits;
                
                positionDS402UnitsFactor = ds402UnitsModel.PositionUnitsFactor;
                velocityDS402UnitsFactor = ds402UnitsModel.VelocityUnitsFactor;
                accelerationDS402UnitsFactor = ds402UnitsModel.AccelerationUnitsFactor;
                
                positionDisplayUnitsFactor = displayUnitsModel.PositionUnitsFactor;
                velocityDisplayUnitsFactor = displayUnitsModel.VelocityUnitsFactor;
                accelerationDisplayUnitsFactor = displayUnitsModel.AccelerationUnitsFactor;
            }
            
            // The three unit captions are computed once and reused by every item of the same kind.
            // The position caption serves offset and distance limit, and the velocity caption
            // serves low, high and detection-velocity speeds.
            secondDescriptionPosition = UU_Utils.GetUnitNameText(positionDispalyUnits, DispalyUnitsType.Displacement, string.Format(outerMask, positionMask), positionMask, isUseDS402Units);
            secondDescriptionVelocity = UU_Utils.GetUnitNameText(velocityDisplayUnits, DispalyUnitsType.Speed, string.Format(outerMask, velocityMask), velocityMask, isUseDS402Units);
            // The acceleration caption is built from the velocity display-unit selection and the
            // velocity mask, using DispalyUnitsType.Acceleration. The acceleration item below
            // likewise pairs velocityDisplayUnits with the acceleration factors.
            acceleraationSecondDescription = UU_Utils.GetUnitNameText(velocityDisplayUnits, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask, isUseDS402Units);
            
            // Offset
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<int>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,                                        
                                                                  DisplayName = Properties.Resource.PARAM_HOMING_OFSET_LABLE,
                                                                  Name = "HomingOffset",
                                                                  Value = _toolModel.HomingOffset,
                                                                  SecondDescription = secondDescriptionPosition,
                                                                  IsSecondDescOnRight = true,                                
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = positionDS402UnitsFactor,
                                                                  SelectedDisplayUnits = positionDispalyUnits,
                                                                  DisplayUnitsFactor = positionDisplayUnitsFactor,
                                                                  ExponentZeroNumber = 6,
                                                                  AllowSetErrorText = true,
                                                              }, false);


            // Collects homing methods by firmware level. It stays empty unless a drive is selected
            // and connected. It is then handed to GetBrowsableMethods, together with the
            // IsZENTETOR_Drive flag, to produce the combo box entries.
            var hmList = new List<HomingMethodEnum>();

            //Older firmware versions do not support some negative homing methods
            if (_toolModel.SelectedDrive != null && _toolModel.SelectedDrive.Connected)
            {
                // The two version checks are independent. Firmware below both constants adds all
                // four values, -1 to -4. Firmware at or above LorvolinIncrementalFirmwareVersion
                // but below Homing_3_4Supported adds only -3 and -4.
                if (_toolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.LorvolinIncrementalFirmwareVersion)
                {
                    hmList.Add((HomingMethodEnum)(-1));
                    hmList.Add((HomingMethodEnum)(-2));
                }
                if (_toolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.Homing_3_4Supported)
                {
                    hmList.Add((HomingMethodEnum)(-3));
                    hmList.Add((HomingMethodEnum)(-4));
                }
            }


            // Homing Method
            var homingMethods = _toolModel.ParametersModel.GetBrowsableMethods(hmList, _toolModel.IsZENTETOR_Drive);
            // This is the only item added with true as the second argument and the only one given
            // a change handler. Its Value is the entry that GetValueFromList matches to the tool
            // model's current HomingMethod. The match is looked up in the same list the box
            // displays.
            _toolModel.ParametersModel.AddHomingParameter(new PropItem<ListItemModel>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,
                                                                  DisplayName = Properties.Resource.PARAM_PROFILE_GMAS_HOMING_METHOD_LABEL,
                                                                  Name = "HomingMethod",
                                                                  Type = EPropertyType.Combobox,
                                                                  ValuesList = homingMethods,
                                                                  Value = _toolModel.ParametersModel.GetValueFromList(homingMethods, _toolModel.HomingMethod),
                                                                  Description = Properties.Resource.PARAM_PROFILE_GMAS_HOMING_METHOD_DESCRIPTION,
                                                                  IsDescriptionVisible = true,
                                                                  //**** properties for NumericPropItem ****
                                                                  AllowSetErrorText = true,
                                                                  //**** properties for ComboboxItem ****
                                                                  PropItemChangedHandler = new HomingMethodChangedHandler()
                                                              }, true);
            // Mirrors the current method into HomingMethodView once the combo item has been added.
            _toolModel.ParametersModel.HomingMethodView = _toolModel.HomingMethod;


            // Acceleration
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<uint>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,
                                                                  DisplayName = Properties.Resource.PARAM_HOMING_ACCELERATION_LABLE,
                                                                  Name = "HomingAcceleration",
                                                                  Value = _toolModel.HomingAcceleration,
                                                                  MinValue = 0.001f,
                                                                  ExponentZeroNumber = 6,
                                                                  Description = Properties.Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                                                                  SecondDescription = acceleraationSecondDescription,
                                                                  IsSecondDescOnRight = true,
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = accelerationDS402UnitsFactor,
                                                                  SelectedDisplayUnits = velocityDisplayUnits,
                                                                  DisplayUnitsFactor = accelerationDisplayUnitsFactor,
                                                                  //**** properties for NumericPropItem ****
                                                                  IsDescriptionVisible = true,
                                                                  AllowSetErrorText = true
                                                              }, false);


            // Distance limit
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<int>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,                                        
                                                                  DisplayName = Properties.Resource.PARAM_DISTANCE_LIMIT_LABLE,
                                                                  Name = "HomingPositionLimit",
                                                                  Value = _toolModel.HomingPositionLimit,
                                                                  SecondDescription = secondDescriptionPosition,
                                                                  IsSecondDescOnRight = true,                                
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = positionDS402UnitsFactor,
                                                                  SelectedDisplayUnits = positionDispalyUnits,
                                                                  DisplayUnitsFactor = positionDisplayUnitsFactor,
                                                                  ExponentZeroNumber = 6,
                                                                  AllowSetErrorText = true,
                                                              }, false);


            //Torque limit
            _toolModel.ParametersModel.AddHomingParameter(
                new PropItem<float>
                    {
                        Category = Resources.MiscCategory,
                        DisplayName = Properties.Resource.PARAM_PROFILE_GMAS_TORQUE_LIMIT_LABEL,
                        Name = "HomingTorqueLimit",
                        Type = EPropertyType.Numeric,
                        ExponentZeroNumber = 6,
                        Value = _toolModel.HomingTorqueLimit,
                        MaxValue = Math.Min(_toolModel.PL1, _toolModel.CurrentLimitParameter1 * 50),
                        ValidateRange = true,
                        AllowSetErrorText = true,
                        AllowSetErrorValue = true,
                        Description = Properties.Resource.PARAM_PROFILE_GMAS_TORQUE_LIMIT_DESC,
                        SecondDescription = Properties.Resource.UNIT_AMPERE_LABEL,
                        IsSecondDescOnRight = true,
                        IsDescriptionVisible = true,
                    }, false);


            // Low Speed
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<uint>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,                                        
                                                                  DisplayName = Properties.Resource.PARAM_LOW_SPEED_LABLE,
                                                                  Name = "LowSpeed",
                                                                  Value = _toolModel.LowSpeed,
                                                                  MinValue = 0.001f,
                                                                  ExponentZeroNumber = 6,
                                                                  SecondDescription = secondDescriptionVelocity,
                                                                  IsSecondDescOnRight = true,                                
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = velocityDS402UnitsFactor,
                                                                  SelectedDisplayUnits = velocityDisplayUnits,
                                                                  DisplayUnitsFactor = velocityDisplayUnitsFactor,
                                                                  AllowSetErrorText = true,
                                                              }, false);


            // High Speed
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<uint>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,                                        
                                                                  DisplayName = Properties.Resource.PARAM_HIGH_SPEED_LABLE,
                                                                  Name = "HighSpeed",
                                                                  Value = _toolModel.HighSpeed,
                                                                  MinValue = 0.001f,
                                                                  SecondDescription = secondDescriptionVelocity,
                                                                  IsSecondDescOnRight = true,                                
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = velocityDS402UnitsFactor,
                                                                  SelectedDisplayUnits = velocityDisplayUnits,
                                                                  DisplayUnitsFactor = velocityDisplayUnitsFactor,
                                                                  ExponentZeroNumber = 6,
                                                                  AllowSetErrorText = true,
                                                              }, false);


            // Timeout limit
            _toolModel.ParametersModel.AddHomingParameter(
                new PropItem<int>
                    {
                        Category = Resources.MiscCategory,
                        DisplayName = Properties.Resource.PARAM_PROFILE_GMAS_TIME_LIMIT_LABEL,
                        Name = "HomingTimeLimit",
                        Type = EPropertyType.Numeric,
                        Value = _toolModel.HomingTimeLimit,
                        ExponentZeroNumber = 6,
                        Description = Properties.Resource.PARAM_PROFILE_GMAS_TIME_LIMIT_DESC,
                        SecondDescription = Properties.Resource.UNIT_MESC_LABEL,
                        IsSecondDescOnRight = true,
                        IsDescriptionVisible = true,
                        AllowSetErrorText = true,
                    }, false);


            // velocity detection limit
            _toolModel.ParametersModel.AddHomingParameter(new UUPropItem<float>
                                                              {
                                                                  //**** General properties for PropItem ****
                                                                  Category = Resources.MiscCategory,                                        
                                                                  DisplayName = Properties.Resource.PARAM_DETECTION_VELOCITY_LIMIT_LABLE,
                                                                  Name = "DetectionVelocityLimit",
                                                                  Value = _toolModel.DetectionVelocityLimit,                                
                                                                  SecondDescription = secondDescriptionVelocity,
                                                                  IsSecondDescOnRight = true,                                
                                                                  //**** properties for UUPropItem ****
                                                                  UseDS402Units = isUseDS402Units,
                                                                  DS402UnitsFactor = velocityDS402UnitsFactor,
                                                                  SelectedDisplayUnits = velocityDisplayUnits,
                                                                  DisplayUnitsFactor = velocityDisplayUnitsFactor,
                                                                  ExponentZeroNumber = 6,
                                                                  AllowSetErrorText = true,
                                                              }, false);


            // Detection time limit
            _toolModel.ParametersModel.AddHomingParameter(new PropItem<int>
                                                              {
                                                                  Category = Resources.MiscCategory,
                                                                  DisplayName = Properties.Resource.PARAM_DETECTION_TIME_LIMIT_LABLE,
                                                                  Name = "DetectionTimeLimit",
                                                                  Value = _toolModel.DetectionTimeLimit,
                                                                  SecondDescription = Properties.Resource.UNIT_MESC_LABEL,
                                                                  IsSecondDescOnRight = true,
                                                                  Type = EPropertyType.Numeric,
                                                                  ExponentZeroNumber = 6,
                                                                  AllowSetErrorText = true,
                                                              }, false);
        }

        /// <summary>
        /// Parameterless form belonging to the interface. It has no tool model to work on, so any
        /// call throws NotSupportedException.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Reacts to changes of the HomingMethod combo item by toggling which homing fields are
        /// visible in the same property list.
        /// </summary>
        public class HomingMethodChangedHandler : IPropItemChangedHandler
        {
            /// <summary>
            /// Names shown only for negative (home-on-block) methods. They must match the Name
            /// strings given to the items in Execute; otherwise the lookup below silently skips
            /// them.
            /// </summary>
            private readonly string[] propertiesToVisibleOnlyOnHomeOnBlock = new string[]
                                                                                 {
                                                                                     "DetectionTimeLimit", "DetectionVelocityLimit", 
                                                                                     "HomingPositionLimit", 
                                                                                     "HomingTorqueLimit", 
                                                                                     "HomingTimeLimit"
                                                                                 };

            /// <summary>
            /// Shown only for non-negative methods, the inverse of the list above. LowSpeed,
            /// HomingOffset, HomingAcceleration and HomingMethod are not touched by this handler.
            /// </summary>
            private readonly string[] propertiesToVisibleOnlyOnNotHomeOnBlock = new string[]
                                                                                    {
                                                                                        "HighSpeed"
                                                                                    };
            #region IPropItemChangedHandler Members

            /// <summary>
            /// Assumes changedProperty is the PropItem&lt;ListItemModel&gt; built for HomingMethod;
            /// any other item type makes the cast throw.
            /// </summary>
            public void Execute(IPropItem changedProperty, System.Collections.ObjectModel.Collection<IPropItem> propertyList, out bool refresh)
            {
                // Assigned first because the out parameter must be set on every normal return
                // path.
                refresh = false;
                // The selected entry's inner Value is turned into text and parsed back as
                // HomingMethodEnum. Enum.Parse accepts a member name or a numeric string and
                // throws on text that is neither.
                var hmValue = (HomingMethodEnum)
                              Enum.Parse(typeof(HomingMethodEnum), ((PropItem<ListItemModel>)changedProperty).Value.Value.ToString());

                // The sign alone decides the mode. A method of -1 gives true, so the five
                // block-detection fields appear and HighSpeed is hidden; 0 or any positive method
                // gives the opposite.
                bool isHomeOnBlock = (int)hmValue < 0;
                IPropItem property;

                // Each name is looked up on its own, so the order of the array does not matter.
                foreach (string propName in propertiesToVisibleOnlyOnHomeOnBlock)
                {

                    // FirstOrDefault takes the first item with that name. A name absent from the
                    // list, for example on a grid not built by Execute, is ignored rather than
                    // failing.
                    property = propertyList.FirstOrDefault(x => x.Name == propName);
                    if (property != null)
                        property.IsPropertyVisible = isHomeOnBlock;
                }

                foreach (string propName in propertiesToVisibleOnlyOnNotHomeOnBlock)
                {

                    property = propertyList.FirstOrDefault(x => x.Name == propName);
                    if (property != null)
                    {
                        // HighSpeed gets the negation of the flag, so it is never visible at the
                        // same time as the block-detection fields.
                        property.IsPropertyVisible = !isHomeOnBlock;

                    }
                }
                // Set only after both loops finish, telling the caller to redraw the grid with the
                // new visibility.
                refresh = true;
            }

            #endregion
        }


    }
}
