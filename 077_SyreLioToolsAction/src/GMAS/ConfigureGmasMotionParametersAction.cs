/*
 * Builds the list of editable motion-parameter items for one GMAS axis tool model, and chooses
 * which items to show from the model's selected motion mode. Execute stores the model in
 * _toolModel, resets flags on its ParametersModel and sends control to one of five builders.
 * Homing mode has no builder of its own and goes by the previously used mode instead. Each builder
 * reads current values from MotionParameters and unit text from the selected network target, wraps
 * them in PropItem objects and appends them through AddMotionParameter in a fixed sequence. Three
 * builders end with AddProfilerModeParameter, which may query a connected drive before adding its
 * own item.
 */
using System.Windows;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using TDM = SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Core.Base.Strings;
using SyreLio.Tools.Action.Properties;
using MTD = SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Action.GMAS
{
    /// <summary>
    /// Only the overload that takes a GmasAxisCommandsModel does any work. Each call overwrites
    /// _toolModel, and every private builder reads that field rather than taking a parameter. The
    /// builders therefore always work on whichever model the most recent Execute stored. The class
    /// holds no other per-call state.
    /// </summary>
    public class ConfigureGmasMotionParametersAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        /// <summary>
        /// Used only in AddProfilerModeParameter, to record an exception raised while checking for
        /// the profiler feature or reading the profiler type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ConfigureGmasMotionParametersAction));
        /// <summary>
        /// Composite format that wraps a marker in square brackets. For example,
        /// string.Format(outerMask, positionMask) gives "[*]". The velocity form gives the same
        /// "[*]", because both markers hold "*".
        /// </summary>
        private const string outerMask = "[{0}]";
        /// <summary>
        /// Passed to UU_Utils.GetUnitNameText twice for position suffixes: once inside the
        /// bracketed template and once on its own.
        /// </summary>
        private const string positionMask = "*";
        /// <summary>
        /// Used for the velocity, acceleration and jerk suffixes. It holds the same "*" as
        /// positionMask, so every unit-text call receives identical template and marker strings.
        /// The calls differ only in the display-units value and the DispalyUnitsType argument.
        /// </summary>
        private const string velocityMask = "*";

        /// <summary>
        /// Holds the model from the last Execute call. The builders read its ParametersModel,
        /// MotionParameters, SelectedTarget, GmasTarget and IsInGSM. They assume it is non-null,
        /// and Execute guarantees this by returning before any builder runs when the argument is
        /// null.
        /// </summary>
        private GmasAxisCommandsModel _toolModel;

        /// <summary>
        /// Fills the parameters panel for param. MotionMode selects the builder. A mode missing
        /// from the switch gets the flag settings and the reset below, but no motion items.
        /// Example: MotionMode = OPM402_HOMING_MODE with LastMotionMode =
        /// OPM402_PROFILE_POSITION_MODE goes through InitializeLastParameters to
        /// InitializeParametersForProfilePosition, which adds the position items followed by the
        /// profiler item.
        /// </summary>
        public void Execute(GmasAxisCommandsModel param)
        {
            // The assignment comes before the null test, so a null param also replaces the earlier
            // model with null. That leaves the field null until the next non-null call.
            _toolModel = param;

            // On null input the method returns before touching any ParametersModel flag or adding
            // any item.
            if (_toolModel == null)
                return;

            // These three flags and the reset below are applied identically on every non-null
            // call, before the motion mode is even read.
            _toolModel.ParametersModel.IsMotionVisible = true;
            _toolModel.ParametersModel.IsHomingSelectedFirst = false;
            _toolModel.ParametersModel.IsNotGroup = true;
            // Must stay ahead of the switch. Every builder only appends through AddMotionParameter
            // and never removes anything, so any resetting wanted for a new mode has to happen
            // here first.
            _toolModel.ParametersModel.ClearMotionParameters();

            // Read once into a local. The switch tests only this value, so LastMotionMode matters
            // only in the homing case.
            OPM402 selectedMotionMode = _toolModel.MotionMode;

            // Each branch calls exactly one builder and then breaks. The builders never call each
            // other, apart from the shared AddProfilerModeParameter tail.
            switch (selectedMotionMode)
            {
                // Profile position builds the position items without a dwell-time item.
                case OPM402.OPM402_PROFILE_POSITION_MODE:
                    InitializeParametersForProfilePosition();
                    break;
                // Profile velocity and cyclic sync velocity share one builder below, so both modes
                // produce the same items in the same order.
                case OPM402.OPM402_PROFILE_VELOCITY_MODE:
                    InitializeParametersForProfileCyclicVelocity();
                    break;
                // LastMotionMode decides what appears here. If LastMotionMode is homing or cyclic
                // sync torque, the default branch of InitializeLastParameters picks one of the
                // position builders instead.
                case OPM402.OPM402_HOMING_MODE:
                    InitializeLastParameters(_toolModel.LastMotionMode);
                    break;
                // Cyclic sync position gets the full position set, including dwell time with a
                // unit suffix and the profiler item.
                case OPM402.OPM402_CYCLIC_SYNC_POSITION_MODE:
                    InitializeParametersForCyclicPosition();
                    break;
                // Same builder as profile velocity, see above.
                case OPM402.OPM402_CYCLIC_SYNC_VELOCITY_MODE:
                    InitializeParametersForProfileCyclicVelocity();
                    break;
                // Interpolated position gets the position set with dwell time but with no profiler
                // item.
                case OPM402.OPM402_INTERPOLATED_POSITION_MODE:
                    InitializeParametersForInterpolatedPosition();
                    break;
                // This is the only way to reach the torque builder. Homing cannot lead here,
                // because InitializeLastParameters has no torque case.
                case OPM402.OPM402_CYCLIC_SYNC_TORQUE_MODE:
                    InitializeParametersForCyclicTorque();
                    break;
            }
        }

        /// <summary>
        /// The body is empty, so calling this overload adds no items, changes no flags and leaves
        /// _toolModel as it was.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Chooses the builder for homing from the mode used before homing. The listed cases match
        /// Execute's, except that torque and homing are absent, so both reach the default branch.
        /// Example: lastMotionMode = OPM402_CYCLIC_SYNC_TORQUE_MODE on a target whose
        /// IsCanMaestro() returns true builds the interpolated position items. The same value with
        /// a null GmasTarget builds the cyclic sync position items.
        /// </summary>
        private void InitializeLastParameters(OPM402 lastMotionMode)
        {
            // Unlike Execute's switch, this one has a default branch, so some builder always runs
            // for any lastMotionMode value.
            switch (lastMotionMode)
            {
                // The listed cases dispatch exactly as Execute would for the same mode.
                case OPM402.OPM402_PROFILE_POSITION_MODE:
                    InitializeParametersForProfilePosition();
                    break;
                case OPM402.OPM402_PROFILE_VELOCITY_MODE:
                    InitializeParametersForProfileCyclicVelocity();
                    break;
                case OPM402.OPM402_CYCLIC_SYNC_POSITION_MODE:
                    InitializeParametersForCyclicPosition();
                    break;
                // Again shares the velocity builder with profile velocity.
                case OPM402.OPM402_CYCLIC_SYNC_VELOCITY_MODE:
                    InitializeParametersForProfileCyclicVelocity();
                    break;
                case OPM402.OPM402_INTERPOLATED_POSITION_MODE:
                    InitializeParametersForInterpolatedPosition();
                    break;
                // The default also catches any enumeration value not listed above. GmasTarget is
                // tested for null first, so IsCanMaestro is never called on null. A null target
                // leads to the cyclic sync position items.
                default:
                    // PHD Mode is not supported when MAESTRO is in EtherCAT Mode (CANopen Mode)
                    if (_toolModel.GmasTarget != null && _toolModel.GmasTarget.IsCanMaestro())
                                InitializeParametersForInterpolatedPosition();
                    else
                        InitializeParametersForCyclicPosition();
                    break;
            }
            
        }

        /// <summary>
        /// Builds the interpolated position set. It covers two absolute positions, an optional
        /// relative position, speed, acceleration, deceleration, stop deceleration, jerk, dwell
        /// time, direction and buffered mode. Unlike the other position builders, it adds no
        /// profiler item, and its dwell time has no unit suffix. It requires SelectedTarget to be a
        /// GMASNetworkTargetModel and MotionParameters to be a GmasAxisMotionModel. Otherwise the
        /// first access throws, before any item is added.
        /// </summary>
        private void InitializeParametersForInterpolatedPosition()
        {
            // Computed once and reused for both absolute positions and the relative position. It
            // takes PositionDisplayUnits, whereas the speed, acceleration and jerk suffixes below
            // take VelocityDisplayUnits.
            string additionalEditorText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).PositionDisplayUnits, DispalyUnitsType.Position, string.Format(outerMask, positionMask), positionMask);

            // Absolute 1
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_LABEL,
                Name = "AbsolutePosition1",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition1,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true
            });

            // Absolute 2
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_LABEL,
                Name = "AbsolutePosition2",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition2,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true
            });

            // Relative
            if (!_toolModel.IsInGSM)
            {
                // Added only when IsInGSM is false; otherwise the list goes straight from the
                // second absolute position to speed. It is the only item in this set with
                // ValidateRange set, alongside its MinValue of 0.0. The absolute positions carry
                // no minimum.
                _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
                {
                    Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_LABEL,
                    Name = "RelativePosition",
                    Type = EPropertyType.Double,
                    Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).RelativePosition,
                    Description = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_DESC,
                    MinValue = 0.0f,
                    ValidateRange = true,
                    SecondDescription = additionalEditorText,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowExponent = false,
                    AllowSetErrorText = true
                });
            }

            // Speed
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_VELOCITY_LABEL,
                Name = "Speed",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Speed,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_VELOCITY_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Velocity, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // One suffix string shared by acceleration, deceleration and stop deceleration. Jerk
            // builds its own with DispalyUnitsType.Jerk. All four are based on the target's
            // VelocityDisplayUnits, not its position units.
            string accelerationAdditionalDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask);

            // Acceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ACCELERATION_LABEL,
                Name = "Acceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Deceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DECELERATION_LABEL,
                Name = "Deceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // StopDeceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Jerk
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_JERK_LABEL,
                Name = "Jerk",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Jerk,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_JERK_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Jerk, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Dwell TIme
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<uint>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DWELL_TIME_LABEL,
                Name = "DwellTime",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.DwellTime,
                MinValue = 0.0f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DWELL_TIME_DESC,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Direction
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_DIRECTION_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DIRECTION_LABEL,
                Name = "Direction",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.Direction,
                Description = Resource.PARAM_PROFILE_GMAS_DIRECTION_DESC,
                IsDescriptionVisible = true,
            });

            // Buffered Mode
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                Name = "BufferedMode",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.BufferedMode,
                Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                IsDescriptionVisible = true
            });
        }

        /// <summary>
        /// Builds the cyclic sync position set. It matches the interpolated position set item for
        /// item, with two differences. Dwell time carries Resource.UNIT_MESC_LABEL as its
        /// right-hand suffix. AddProfilerModeParameter runs last and may append a profiler item.
        /// InitializeLastParameters also picks this builder when GmasTarget is null or
        /// IsCanMaestro() is false.
        /// </summary>
        private void InitializeParametersForCyclicPosition()
        {
            // Throws before any item is added if SelectedTarget is not a GMASNetworkTargetModel,
            // because the as-conversion then yields null.
            string additionalEditorText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).PositionDisplayUnits, DispalyUnitsType.Position, string.Format(outerMask, positionMask), positionMask);

            // Absolute 1
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_LABEL,
                Name = "AbsolutePosition1",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition1,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true,
            });

            // Absolute 2
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_LABEL,
                Name = "AbsolutePosition2",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition2,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true,
            });

            // Relative
            if (!_toolModel.IsInGSM)
            {
                // Skipped when IsInGSM is true, as in the other position builders. When present,
                // it is range-checked against a minimum of 0.0 and shares the position suffix
                // computed above.
                _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
                {
                    Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_LABEL,
                    Name = "RelativePosition",
                    Type = EPropertyType.Double,
                    Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).RelativePosition,
                    Description = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_DESC,
                    SecondDescription = additionalEditorText,
                    ValidateRange = true,
                    MinValue = 0.0f,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowExponent = false,
                    AllowSetErrorText = true,
                });
            }

            // Speed
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_VELOCITY_LABEL,
                Name = "Speed",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Speed,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_VELOCITY_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Velocity, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });
            
            // Shared suffix for the three acceleration-type items, so changing the unit type here
            // relabels all three at once.
            string accelerationAdditionalDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask);

            // Acceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ACCELERATION_LABEL,
                Name = "Acceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Deceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DECELERATION_LABEL,
                Name = "Deceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // StopDeceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Jerk
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_JERK_LABEL,
                Name = "Jerk",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Jerk,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_JERK_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Jerk, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Dwell TIme
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<uint>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DWELL_TIME_LABEL,
                Name = "DwellTime",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.DwellTime,
                MinValue = 0.0f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DWELL_TIME_DESC,
                IsDescriptionVisible = true,
                SecondDescription = Resource.UNIT_MESC_LABEL,
                IsSecondDescOnRight = true,
                AllowSetErrorText = true,
            });

            // Direction
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_DIRECTION_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DIRECTION_LABEL,
                Name = "Direction",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.Direction,
                Description = Resource.PARAM_PROFILE_GMAS_DIRECTION_DESC,
                IsDescriptionVisible = true,
            });

            // Buffered Mode
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                Name = "BufferedMode",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.BufferedMode,
                Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                IsDescriptionVisible = true
            });

            // Profiler Mode
            AddProfilerModeParameter();
        }

        /// <summary>
        /// Builds the profile position set: the same items as the cyclic sync position set but
        /// without a dwell-time item. It ends with AddProfilerModeParameter. If the profiler read
        /// fails, an error is shown, while the position and motion items already appended stay in
        /// the list.
        /// </summary>
        private void InitializeParametersForProfilePosition()
        {
            // Shared by both absolute positions and the relative position. Its call also fixes the
            // SelectedTarget type requirement before the first item.
            string additionalEditorText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).PositionDisplayUnits, DispalyUnitsType.Position, string.Format(outerMask, positionMask), positionMask);

            // Absolute 1
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_LABEL,
                Name = "AbsolutePosition1",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition1,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true
            });

            // Absolute 2
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_LABEL,
                Name = "AbsolutePosition2",
                Type = EPropertyType.Double,
                Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).AbsolutePosition2,
                Description = Resource.PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_DESC,
                SecondDescription = additionalEditorText,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowExponent = false,
                AllowSetErrorText = true
            });

            // Relative
            if (!_toolModel.IsInGSM)
            {
                // Present only outside GSM, with ValidateRange and a minimum of 0.0, as in the
                // other position builders.
                _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
                {
                    Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                    DisplayName = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_LABEL,
                    Name = "RelativePosition",
                    Type = EPropertyType.Double,
                    Value = ((GmasAxisMotionModel)_toolModel.MotionParameters).RelativePosition,
                    Description = Resource.PARAM_PROFILE_GMAS_RELATIVE_POSITION_DESC,
                    SecondDescription = additionalEditorText,
                    ValidateRange = true,
                    MinValue = 0.0f,
                    IsSecondDescOnRight = true,
                    IsDescriptionVisible = true,
                    AllowExponent = false,
                    AllowSetErrorText = true,
                });
            }

            // Speed
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_VELOCITY_LABEL,
                Name = "Speed",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Speed,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_VELOCITY_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Velocity, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Reused for acceleration, deceleration and stop deceleration; jerk computes its own
            // suffix.
            string accelerationAdditionalDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask);

            // Acceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ACCELERATION_LABEL,
                Name = "Acceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Deceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DECELERATION_LABEL,
                Name = "Deceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // StopDeceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Jerk
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_JERK_LABEL,
                Name = "Jerk",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Jerk,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_JERK_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Jerk, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Direction
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_DIRECTION_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DIRECTION_LABEL,
                Name = "Direction",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.Direction,
                Description = Resource.PARAM_PROFILE_GMAS_DIRECTION_DESC,
                IsDescriptionVisible = true,
            });

            // Buffered Mode
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                Name = "BufferedMode",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.BufferedMode,
                Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                IsDescriptionVisible = true
            });

            // Profiler Mode
            AddProfilerModeParameter();
        }

        /// <summary>
        /// Builds the set shared by profile velocity and cyclic sync velocity. The set is speed,
        /// acceleration, deceleration, stop deceleration, jerk, direction and buffered mode, then
        /// the profiler item. It has no position or dwell items. It reads only members reachable
        /// without casting MotionParameters to GmasAxisMotionModel. Its only type requirement is
        /// that SelectedTarget be a GMASNetworkTargetModel, which the unit suffixes need.
        /// </summary>
        private void InitializeParametersForProfileCyclicVelocity()
        {
            // Speed
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_VELOCITY_LABEL,
                Name = "Speed",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Speed,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_VELOCITY_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Velocity, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Same shared acceleration suffix as in the position builders; jerk still gets its own
            // DispalyUnitsType.Jerk text.
            string accelerationAdditionalDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask);

            // Acceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_ACCELERATION_LABEL,
                Name = "Acceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_ACCELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Deceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DECELERATION_LABEL,
                Name = "Deceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // StopDeceleration
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC,
                SecondDescription = accelerationAdditionalDescription,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Jerk
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_JERK_LABEL,
                Name = "Jerk",
                Type = EPropertyType.Double,
                Value = _toolModel.MotionParameters.Jerk,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_JERK_DESC,
                SecondDescription = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASNetworkTargetModel).VelocityDisplayUnits, DispalyUnitsType.Jerk, string.Format(outerMask, velocityMask), velocityMask),
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Direction
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_DIRECTION_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_DIRECTION_LABEL,
                Name = "Direction",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.Direction,
                Description = Resource.PARAM_PROFILE_GMAS_DIRECTION_DESC,
                IsDescriptionVisible = true,
            });

            // Buffered Mode
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                Name = "BufferedMode",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.BufferedMode,
                Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                IsDescriptionVisible = true
            });

            // Profiler Mode
            AddProfilerModeParameter();
        }

        /// <summary>
        /// Builds the cyclic sync torque set: three torque commands, torque velocity, torque
        /// acceleration and buffered mode. Its suffixes are fixed resource labels rather than unit
        /// text from the target, so it never reads SelectedTarget. It adds neither direction nor
        /// profiler mode.
        /// </summary>
        private void InitializeParametersForCyclicTorque()
        {
            // Cast once into a local for the torque-only members. If MotionParameters is another
            // type, this throws InvalidCastException before any item is added.
            var model = (GmasAxisMotionModel)_toolModel.MotionParameters;

            // The three torque commands set no MinValue, unlike the torque velocity and
            // acceleration below. All three share one description resource and differ only in
            // label, Name and source member.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND1_LABEL,
                Name = "TorqueCommand1",
                Type = EPropertyType.Double,
                Value = model.TorqueCommand1,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND_DESC,
                SecondDescription = Resource.UNIT_MAMPERE_LABEL,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Second command, set up like the first apart from label, Name and the member its
            // Value is read from.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND2_LABEL,
                Name = "TorqueCommand2",
                Type = EPropertyType.Double,
                Value = model.TorqueCommand2,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND_DESC,
                SecondDescription = Resource.UNIT_MAMPERE_LABEL,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Third command, set up the same way. Its Name again matches the model member read for
            // Value.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND3_LABEL,
                Name = "TorqueCommand3",
                Type = EPropertyType.Double,
                Value = model.TorqueCommand3,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_TORQUE_COMMAND_DESC,
                SecondDescription = Resource.UNIT_MAMPERE_LABEL,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Torque velocity and torque acceleration each set a minimum of 0.001.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_VELOCITY_LABEL,
                Name = "TorqueVelocity",
                Type = EPropertyType.Double,
                Value = model.TorqueVelocity,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_TORQUE_VELOCITY_DESC,
                SecondDescription = Resource.VELOCITY_UNIT_MAMPERE_LABEL,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Its suffix is the acceleration unit resource, paired with the velocity one above.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<double>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_LABEL,
                Name = "TorqueAcceleration",
                Type = EPropertyType.Double,
                Value = model.TorqueAcceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_DESC,
                SecondDescription = Resource.ACCELERATION_UNIT_MAMPERE_LABEL,
                IsSecondDescOnRight = true,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
            });

            // Buffered mode is read through MotionParameters rather than the local. It is the
            // final torque item, because this builder does not call AddProfilerModeParameter.
            _toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
            {
                Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                DisplayName = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL,
                Name = "BufferedMode",
                Type = EPropertyType.Combobox,
                Value = _toolModel.MotionParameters.BufferedMode,
                Description = Resource.PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC,
                IsDescriptionVisible = true
            });
        }

        /// <summary>
        /// Appends a profiler item only when the target reports the profiler feature. If the target
        /// is also connected, the method first reads the current value from the drive into
        /// MotionParameters.ProfilerMode and offers an editable combobox. When disconnected, it
        /// offers a read-only placeholder. Any exception during the feature check or the drive read
        /// is logged and reported, and the method returns without adding an item.
        /// </summary>
        private void AddProfilerModeParameter()
        {
            // Starts false so there is a defined value before the try. Because the catch returns,
            // the check after the try only ever sees a value set by IsContainsFeature.
            bool isMMIVersionContainsProfilerFeature = false;

            // Wraps both the feature lookup and the drive read. A null GmasTarget, a
            // SelectedTarget that is not a GMASNetworkTargetModel, or an axis that is not an
            // MMCSingleAxis on a connected target all end up in the catch.
            try
            {
                // Profiler Mode - To know whether PHD/Extended or PHD/Standard to read/write to drive
                isMMIVersionContainsProfilerFeature = _toolModel.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PROFILER_TYPE);

                // The drive is queried only when the feature exists and the target is connected.
                // Otherwise MotionParameters.ProfilerMode keeps whatever value it already held.
                if (isMMIVersionContainsProfilerFeature && _toolModel.GmasTarget.Connected)
                {
                    // The axis object must be an MMCSingleAxis, or the cast throws into the catch.
                    // The numeric arguments are passed exactly as written.
                    var tempProfilerType = ((MMCSingleAxis)((_toolModel.SelectedTarget as GMASNetworkTargetModel).MmcAxis)).GetBoolParameter(230, -1);
                    // Converted straight to PROFILER_TYPE and written into the model before any
                    // item is built. The connected combobox below therefore starts from the value
                    // just read.
                    _toolModel.MotionParameters.ProfilerMode = (PROFILER_TYPE)tempProfilerType;
                }
            }
            catch (System.Exception ex)
            {
                // Logged first, so the exception is recorded even though the user sees only the
                // message below.
                log.Error(ex);
                // Reports the failure as a runtime error under the key "ReadingProfilerType".
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.RunTimeError, true, "ReadingProfilerType");
                // Returning here skips the profiler item entirely, even when the feature check
                // succeeded and only the drive read failed. Items added earlier by the calling
                // builder remain.
                return;
            }
            
            // Without the feature, no profiler item is added, whether or not the target is
            // connected.
            if (isMMIVersionContainsProfilerFeature)
            {
                // Declared as the interface type because the two branches build PropItem objects
                // of different generic types.
                IPropItem profilerModeProperty = null;

                // Connected is read again here rather than reused from the try block, so the
                // item's form follows the connection state at this point.
                if (!_toolModel.GmasTarget.Connected)
                {
                    // The disconnected placeholder is a read-only BoolList item holding a
                    // ListItemModel with Value 0 and a not-available text instead of the model's
                    // ProfilerMode. It still gets a new ProfilerTypeChangedHandler, like the
                    // connected item.
                    profilerModeProperty = new PropItem<ListItemModel>()
                    {
                        Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_PROFILER_MODE_LABEL,
                        Name = "ProfilerMode",
                        Type = EPropertyType.BoolList,
                        Value = new ListItemModel { Value = 0, DisplayName = Resource.PARAM_PROFILE_GMAS_NOT_AVAILABLE_WHEN_DISCONNECTED },
                        Description = Resource.PARAM_PROFILE_GMAS_PROFILER_MODE_DESC,
                        IsDescriptionVisible = true,
                        IsReadOnly = true,
                        PropItemChangedHandler = new ProfilerTypeChangedHandler()
                    };
                    // Appended as the last item of the calling builder's set.
                    _toolModel.ParametersModel.AddMotionParameter(profilerModeProperty);
                }
                else
                {
                    // The connected form is an editable combobox of PROFILER_TYPE, initialised
                    // from MotionParameters.ProfilerMode after the drive read above. Each call
                    // creates a fresh ProfilerTypeChangedHandler for the new item.
                    profilerModeProperty = new PropItem<PROFILER_TYPE>()
                    {
                        Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
                        DisplayName = Resource.PARAM_PROFILE_GMAS_PROFILER_MODE_LABEL,
                        Name = "ProfilerMode",
                        Type = EPropertyType.Combobox,
                        Value = _toolModel.MotionParameters.ProfilerMode,
                        Description = Resource.PARAM_PROFILE_GMAS_PROFILER_MODE_DESC,
                        IsDescriptionVisible = true,
                        PropItemChangedHandler = new ProfilerTypeChangedHandler()
                    };
                    // Both branches use the same Name, "ProfilerMode", and exactly one of them
                    // runs. A single call therefore adds at most one profiler item.
                    _toolModel.ParametersModel.AddMotionParameter(profilerModeProperty);
                }
            }
        }
    }
}
