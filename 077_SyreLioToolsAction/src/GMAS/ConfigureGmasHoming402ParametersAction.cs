/*
 * Builds the homing section of a property grid for a GMAS axis from the model passed to Execute.
 * Execute stores the model, makes the homing section visible and clears it, then adds one PropItem
 * per homing setting, each seeded from the model's MotionParameters. Rows appear in the order of
 * the AddHomingParameter calls. Position and velocity unit captions come from the selected
 * target's display units. Two checks shape the list: a GmasTarget feature check decides whether
 * the home-on-block methods are offered, and IsVersionSupportHomeExParams swaps the single
 * velocity row for low and high velocities and adds two detection limits.
 */
namespace SyreLio.Tools.Action.GMAS
{
    #region Using

    using System.Collections.Generic;

    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.PropertyGrid.PropertyGridModels;
    using SyreLio.Core.UI.WPF.UserUnits;
    using SyreLio.Controller.Action;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model.MultiAxesMotion;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    #endregion Using

    /// <summary>
    /// Rebuilds the homing rows in the model's ParametersModel each time it runs. The only state it
    /// keeps is the last model passed in.
    /// </summary>
    public class ConfigureGmasHoming402ParametersAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        #region Fields

        /// <summary>
        /// Wraps a unit placeholder in brackets: string.Format(outerMask, positionMask) gives
        /// "[*]", which is passed to GetUnitNameText together with the bare placeholder.
        /// </summary>
        private const string outerMask = "[{0}]";
        /// <summary>
        /// Position and velocity use the same placeholder, so the same "[*]" text is built for both
        /// kinds of unit caption.
        /// </summary>
        private const string positionMask = "*";
        private const string velocityMask = "*";
        /// <summary>
        /// Set by each Execute call and left in place afterwards; it holds null after a call with a
        /// null model.
        /// </summary>
        private GmasAxisCommandsModel _toolModel;

        #endregion Fields

        #region IActionBaseExt<GmasAxisCommandsModel> Members

        /// <summary>
        /// Precondition: SelectedTarget must be a GMASNetworkTargetModel. Each as-cast below is
        /// dereferenced at once, so any other target type gives null and throws
        /// NullReferenceException.
        /// </summary>
        public void Execute(GmasAxisCommandsModel param)
        {
            this._toolModel = param;

            // A null model makes the call a no-op, and nothing is shown or cleared.
            if (this._toolModel == null)
            {
                return;
            }

            // The section is made visible and emptied before any row is added, so a repeated call
            // starts from no rows instead of adding to the earlier call's rows.
            this._toolModel.ParametersModel.IsHomingVisible = true;
            this._toolModel.ParametersModel.ClearHomingParameters();
            // Both captions are computed once and shared. unitNamePos labels HomePosition and
            // DistanceLimit, and unitNameVel labels every velocity row and DetectionVelocityLimit.
            string unitNamePos = UU_Utils.GetUnitNameText(
                (this._toolModel.SelectedTarget as GMASNetworkTargetModel).PositionDisplayUnits,
                DispalyUnitsType.Position,
                string.Format(outerMask, positionMask),
                              positionMask);
            string unitNameVel = UU_Utils.GetUnitNameText(
                (this._toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits,
                DispalyUnitsType.Velocity,
                string.Format(outerMask, velocityMask),
                              velocityMask);

            // Each row's Name matches the MotionParameters property that seeds its Value, and the
            // category is the same for every row.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<double>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_HOME_POSITION_LABEL,
                        Name = "HomePosition",
                        Type = EPropertyType.DoubleSpin,
                        Value = this._toolModel.MotionParameters.HomePosition,
                        Description = Resource.PARAM_PROFILE_GMAS_HOME_POSITION_DESC,
                        SecondDescription = unitNamePos,
                        IsSecondDescOnRight = true,
                        IsDescriptionVisible = true,
                        AllowSetErrorText = true
                    });

            // Stays null when the target has the home-on-block feature, so no list of methods to
            // hide is passed. Without the feature, HomingOnBlock1 and HomingOnBlock2 are passed
            // for hiding.
            List<HomingMethodEnum> homingMethodsToHide = null;
            var hasHomeOnBlock = this._toolModel.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_HOME_ON_BLOCK_EXT);

            if (!hasHomeOnBlock)
            {
                homingMethodsToHide = new List<HomingMethodEnum>
                                          {
                                              HomingMethodEnum.HomingOnBlock1,
                                              HomingMethodEnum.HomingOnBlock2
                                          };
            }

            // The same methodsList supplies the combo's choices and the source for
            // GetValueFromList, so the preselected value is looked up among the entries the combo
            // offers.
            BetterObservableCollection<ListItemModel> methodsList =
                this._toolModel.ParametersModel.GetBrowsableMethods(homingMethodsToHide, false);
            // The method row gets its own HomingMethodChangedHandler, created anew on every
            // Execute call.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<ListItemModel>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_HOMING_METHOD_LABEL,
                        Name = "HomingMethod",
                        Type = EPropertyType.ComboBox,
                        ValuesList = methodsList,
                        Value =
                            this._toolModel.ParametersModel.GetValueFromList(
                                methodsList,
                                this._toolModel.MotionParameters.HomingMethod),
                        Description = Resource.PARAM_PROFILE_GMAS_HOMING_METHOD_DESCRIPTION,
                        IsDescriptionVisible = true,
                        PropItemChangedHandler = new HomingMethodChangedHandler()
                    },
                true);

            // Set after the combo row exists, to the same current method the combo's value was
            // looked up from.
            this._toolModel.ParametersModel.HomingMethodView = this._toolModel.MotionParameters.HomingMethod;

            // Acceleration builds its caption from the velocity display units with the
            // VelocityRate type, not from a separate acceleration unit. Its MinValue is 0.001.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<float>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_ACCELERATION_LABEL,
                        Name = "HomeAcceleration",
                        Type = EPropertyType.DoubleSpin,
                        Value = this._toolModel.MotionParameters.HomeAcceleration,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        Description = Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                        SecondDescription =
                            UU_Utils.GetUnitNameText(
                                (this._toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits,
                                DispalyUnitsType.VelocityRate,
                                string.Format(outerMask, positionMask),
                                              positionMask),
                        IsSecondDescOnRight = true,
                        IsDescriptionVisible = true,
                        AllowSetErrorText = true
                    });

            // DistanceLimit and TorqueLimit set MinValue to 0, while the acceleration, velocity,
            // time and detection rows set 0.001.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<int>
                {
                    Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_DISTANCE_LIMIT_LABEL,
                    Name = "DistanceLimit",
                    Type = EPropertyType.DoubleSpin,
                    Value = _toolModel.MotionParameters.DistanceLimit,
                    MinValue = 0,
                    ExponentZeroNumber = 6,
                    Description = Resource.PARAM_PROFILE_GMAS_DISTANCE_LIMIT_DESC,
                    SecondDescription = unitNamePos,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowSetErrorText = true
                });

            // Torque uses a fixed UNIT_AMPERE_LABEL caption instead of a caption derived from the
            // target's display units.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<float>
                {
                    Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_LIMIT_LABEL,
                    Name = "TorqueLimit",
                    Type = EPropertyType.DoubleSpin,
                    Value = _toolModel.MotionParameters.TorqueLimit,
                    MinValue = 0,
                    ExponentZeroNumber = 6,
                    Description = Resource.PARAM_PROFILE_GMAS_TORQUE_LIMIT_DESC,
                    SecondDescription = Resource.UNIT_AMPERE_LABEL,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowSetErrorText = true
                });

            // The version check picks the velocity layout. With extended parameters, VelocityLow
            // and VelocityHigh become rows 6 and 7. Without them, a single HomeVelocity row is row
            // 6. TimeLimit follows on both paths.
            if (_toolModel.IsVersionSupportHomeExParams)
            {
                this._toolModel.ParametersModel.AddHomingParameter(
                    new PropItem<uint>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_LOW_SPEED_LABLE,
                        Name = "VelocityLow",
                        Value = _toolModel.MotionParameters.VelocityLow,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        Type = EPropertyType.DoubleSpin,
                        SecondDescription = unitNameVel,
                        IsSecondDescOnRight = true,
                        AllowSetErrorText = true
                    });

                this._toolModel.ParametersModel.AddHomingParameter(
                    new PropItem<uint>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_HIGH_SPEED_LABLE,
                        Name = "VelocityHigh",
                        Value = _toolModel.MotionParameters.VelocityHigh,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        Type = EPropertyType.DoubleSpin,
                        SecondDescription = unitNameVel,
                        IsSecondDescOnRight = true,
                        AllowSetErrorText = true
                    });
            }
            else
            {
                // This is the only path that shows HomeVelocity; with extended parameters that
                // property gets no row.
                this._toolModel.ParametersModel.AddHomingParameter(
                    new PropItem<float>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_VELOCITY_LABEL,
                        Name = "HomeVelocity",
                        Type = EPropertyType.DoubleSpin,
                        Value = this._toolModel.MotionParameters.HomeVelocity,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        Description = Resource.PARAM_PROFILE_GMAS_VELOCITY_DESC,
                        SecondDescription = unitNameVel,
                        IsSecondDescOnRight = true,
                        IsDescriptionVisible = true,
                        AllowSetErrorText = true
                    });
            }

            // TimeLimit is added on both paths. It sits between the velocity rows and the
            // detection rows and shares the UNIT_MESC_LABEL caption with DetectionTimeLimit.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<int>
                {
                    Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_TIME_LIMIT_LABEL,
                    Name = "TimeLimit",
                    Type = EPropertyType.DoubleSpin,
                    Value = _toolModel.MotionParameters.TimeLimit,
                    MinValue = 0.001f,
                    ExponentZeroNumber = 6,
                    Description = Resource.PARAM_PROFILE_GMAS_TIME_LIMIT_DESC,
                    SecondDescription = Resource.UNIT_MESC_LABEL,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowSetErrorText = true
                });

            // The same version check is applied a second time. The detection limits appear only
            // with extended parameters, which gives eleven rows in all instead of eight.
            if (_toolModel.IsVersionSupportHomeExParams)
            {
                this._toolModel.ParametersModel.AddHomingParameter(
                    new PropItem<double>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_DETECTION_VELOCITY_LIMIT_LABLE,
                        Name = "DetectionVelocityLimit",
                        Value = _toolModel.MotionParameters.DetectionVelocityLimit,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        Type = EPropertyType.DoubleSpin,
                        SecondDescription = unitNameVel,
                        IsSecondDescOnRight = true,
                        AllowSetErrorText = true
                    });

                this._toolModel.ParametersModel.AddHomingParameter(
                    new PropItem<int>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_DETECTION_TIME_LIMIT_LABLE,
                        Name = "DetectionTimeLimit",
                        Value = _toolModel.MotionParameters.DetectionTimeLimit,
                        MinValue = 0.001f,
                        ExponentZeroNumber = 6,
                        SecondDescription = Resource.UNIT_MESC_LABEL,
                        IsSecondDescOnRight = true,
                        Type = EPropertyType.DoubleSpin,
                        AllowSetErrorText = true
                    });
            }

            // Buffered mode is always the last row. It is shown as an EnumComboBox of
            // MC_FILTER_BUFFERED_MODE_ENUM, seeded from HomeBufferedMode.
            this._toolModel.ParametersModel.AddHomingParameter(
                new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>
                    {
                        Category = this._toolModel.ParametersModel.HOMING_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                        Name = "HomeBufferedMode",
                        Type = EPropertyType.EnumComboBox,
                        Value = _toolModel.MotionParameters.HomeBufferedMode,
                        Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                        IsDescriptionVisible = true
                    });
        }

        /// <summary>
        /// Present to satisfy the interface; only the typed overload builds rows, and calling this
        /// one throws NotSupportedException.
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
