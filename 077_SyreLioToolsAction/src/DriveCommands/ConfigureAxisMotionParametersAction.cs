/*
 * Builds the tool model's list of editable motion-profile entries for the current drive, choosing
 * the set of entries from the model's UnitMode. The parameterised Execute stores the model. The
 * parameterless Execute then sets display flags, clears the old entries and dispatches to one of
 * three private builders. Each builder reads the current values from the model, gets unit label
 * text from the selected drive, and reads scaling factors from the selected target cast to
 * SingleAxisTargetModel. It then appends the entries in a fixed order. The stepper builder also
 * reads two drive parameters at call time and uses them as upper bounds for torque entries.
 * _toolModel is the only state, shared by every method after it is assigned.
 */
using System;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using ToolModelResources = SyreLio.Tools.Model.Properties.Resources;
using SyreLio.Workspace.Action;

namespace SyreLio.Tools.Action.DriveCommands
{
	/// <summary>
	/// The instance keeps only the last model passed to Execute(param). Running it again with
	/// another model replaces that reference, and the new model's parameter list is rebuilt from
	/// scratch.
	/// </summary>
	public class ConfigureAxisMotionParametersAction : IActionBaseExt<AxisMotionToolModel>
	{
		#region Const

		/// <summary>
		/// Wraps an inner mask in brackets for unit label text, so string.Format(outerMask,
		/// positionMask) yields "[*]" and string.Format(outerMask, velocityMask) yields the same
		/// "[*]".
		/// </summary>
		private const string outerMask = "[{0}]";
		/// <summary>
		/// Passed to GetUnitNameText both on its own and inside outerMask, so position labels
		/// receive the pair "[*]" and "*".
		/// </summary>
		private const string positionMask = "*";
		/// <summary>
		/// Has the same value as positionMask, so velocity and acceleration labels receive the same
		/// mask pair as position labels.
		/// </summary>
		private const string velocityMask = "*";
		#endregion

		#region Var

		/// <summary>
		/// Assigned only in Execute(param) and dereferenced by every other method. Calling the
		/// parameterless Execute first on a new instance throws NullReferenceException at the first
		/// flag assignment.
		/// </summary>
		private AxisMotionToolModel _toolModel;

		#endregion

		#region Function Members

		/// <summary>
		/// Execute
		/// </summary>
		public void Execute(AxisMotionToolModel param)
		{
            // Stored in the field so the private builders can read the model, its drive and its
            // target without parameters being passed down.
            _toolModel = param;
            Execute();
		}

		/// <summary>
		/// Execute
		/// </summary>
		public void Execute()
		{
			#region init

			// These flags and the clear run before the switch, so every UnitMode, including one
			// with no matching case, leaves the flags set the same way and the old entries
			// removed.
			_toolModel.ParametersModel.IsMotionVisible = true;
			_toolModel.ParametersModel.IsNotGroup = true;
			_toolModel.ParametersModel.IsHomingSelectedFirst = false;
			// Clearing first makes the builders below the only source of motion entries after this
			// call. Without it, a repeated Execute would presumably add a second copy of each
			// named entry.
			_toolModel.ParametersModel.ClearMotionParameters();

			#endregion

			// The switch has no default branch. Any UnitMode other than PositionLoop, VelocityLoop
			// or StepperApp leaves an emptied parameter list with the flags above already set.
			switch (_toolModel.UnitMode)
			{
				case UnitMode.PositionLoop:
					InitializeParametersForPosition();
					break;
				case UnitMode.VelocityLoop:
					InitializeParametersForVelocity();
					break;
				case UnitMode.StepperApp:
					InitializeParametersForStepperApp();
					break;
			}
		}

		/// <summary>
		///  Initialize parameters for position unit mode
		/// </summary>
		private void InitializeParametersForPosition()
		{
			// Computed once and shared by the three position entries. The unit comes from the
			// selected drive's display units and the DS402 flag from the drive's DS402 model,
			// while each entry's scaling factors below come from SelectedTarget.
			var positionUnitName =
				UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.PositionUnits,
					DispalyUnitsType.Position,
					string.Format(outerMask, positionMask),
					positionMask,
                    _toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units);

			// This local refers to the same object as _toolModel.ParametersModel. Entries added
			// through either name, such as SmoothFactor below, land in one list in call order.
			var positioningProfileParamModel = _toolModel.ParametersModel;

			#region AbsolutePosition1

			// No MinValue is set, so negative absolute positions are accepted, and AllowExponent
			// false keeps the value out of exponent notation. SelectedTarget must be a
			// SingleAxisTargetModel, or the explicit cast throws InvalidCastException before the
			// entry is added.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ABSOLUTE_POSITION1_LABEL,
				Name = "AbsolutePosition1",
				Value = _toolModel.AbsolutePosition1,
				Description = Resource.PARAM_PROFILE_ABSOLUTE_POSITION1_DESC,
				SecondDescription = positionUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true,
			});

			#endregion

			#region AbsolutePosition2

			// Built the same way as AbsolutePosition1 and differs only in label, name, description
			// and the model value it shows. It shares the position unit label and position
			// factors.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ABSOLUTE_POSITION2_LABEL,
				Name = "AbsolutePosition2",
				Value = _toolModel.AbsolutePosition2,
				Description = Resource.PARAM_PROFILE_ABSOLUTE_POSITION2_DESC,
				SecondDescription = positionUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true,
			});

			#endregion

			#region RelativePosition

			// Unlike the two absolute positions, this entry has MinValue 0.0f, so a relative
			// distance below zero is rejected while zero itself is allowed.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_RELATIVE_POSITION_LABEL,
				Name = "RelativePosition",
				Value = _toolModel.RelativePosition,
				MinValue = 0.0f,
				Description = Resource.PARAM_PROFILE_RELATIVE_POSITION_DESC,
				SecondDescription = positionUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true
			});

			#endregion

			#region Speed

			// MinValue 0.001f excludes zero and negative speeds. AllowExponent is not set here,
			// unlike the position entries. The label uses the Velocity unit type, and scaling uses
			// the target's velocity factors.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SPEED_LABEL,
				Name = "Speed",
				Value = _toolModel.Speed,
				MinValue = 0.001f,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SPEED_DESC,
				SecondDescription =
				   UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
				   DispalyUnitsType.Velocity,
				 string.Format(outerMask, velocityMask),
				 velocityMask,
                    _toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units),
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.VelocityUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
            });

			// Computed once for the three acceleration-type entries below. It passes the drive's
			// VelocityUnits with DispalyUnitsType.Acceleration, so the acceleration label is
			// derived from the velocity unit selection.
			var accelerationUnitName =
				UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
				DispalyUnitsType.Acceleration,
				string.Format(outerMask, velocityMask),
				velocityMask,
				_toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units);

            #endregion

            #region Acceleration

            // DS402UnitsFactor and DisplayUnitsFactor use the acceleration factors, while
            // SelectedDisplayUnits stays the velocity units. This matches the unit source used for
            // accelerationUnitName.
            positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ACCELERATION_LABEL,
				Name = "Acceleration",
				Value = _toolModel.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_ACCELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region Deceleration

			// Same bounds, unit label and factors as Acceleration. Only the name, texts and model
			// value differ.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_PROFILE_DECELERATION_LABEL,
                Name = "Deceleration",
                Value = _toolModel.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_DECELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

            #region StopDeceleration

            // Shares the 0.001f lower bound and acceleration scaling with Acceleration and
            // Deceleration, so all three are edited in the same units.
            positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_PROFILE_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Value = _toolModel.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_STOP_DECELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region SmoothFactor

			// An integer entry with no unit label and no DS402 or display factors, so its value is
			// shown as stored, without unit scaling. MinValue 0 allows zero.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<int>()
			{
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SMOOTH_LABEL,
				Name = "SmoothFactor",
				Type = EPropertyType.Integer,
				Value = _toolModel.SmoothFactor,
				MinValue = 0,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SMOOTH_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region DwellTime

			// Marked as an integer type but built as a MotionPropItem with a float minimum of 0.
			// No SecondDescription or unit factors are set, so no unit text or scaling applies.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_DWELL_TIME_LABEL,
				Name = "DwellTime",
				Type = EPropertyType.Integer,
				ExponentZeroNumber = 6,
				Value = _toolModel.DwellTime,
				MinValue = 0.0F,
				Description = Resource.PARAM_PROFILE_DWELL_TIME_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion
		}

		/// <summary>
		/// Initialize parameters for velocity unit mode
		/// </summary>
		private void InitializeParametersForVelocity()
		{
            // The velocity builder adds a subset of the position builder's entries: Speed, the
            // three acceleration-type entries and SmoothFactor. It adds no position entries and no
            // DwellTime.
            var positioningProfileParamModel = _toolModel.ParametersModel;

            #region Speed

            // Identical to the Speed entry of the position builder, with the label computed inline
            // from the drive's velocity units.
            positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SPEED_LABEL,
				Name = "Speed",
				Value = _toolModel.Speed,
				MinValue = 0.001f,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SPEED_DESC,
				SecondDescription =
				   UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
                   DispalyUnitsType.Velocity,
				 string.Format(outerMask, velocityMask),
				 velocityMask,
                    _toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units),
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.VelocityUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
            });

			// Derived exactly as in the position builder and shared by Acceleration, Deceleration
			// and StopDeceleration below.
			var accelerationUnitName =
				UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
				DispalyUnitsType.Acceleration,
				string.Format(outerMask, velocityMask),
				velocityMask,
				_toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units);

      #endregion

			#region Acceleration

			// Lower bound 0.001f and acceleration factors, with the velocity units as the selected
			// display units.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
			{
				Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ACCELERATION_LABEL,
				Name = "Acceleration",
				Value = _toolModel.Acceleration,
				MinValue = 0.001f,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_ACCELERATION_DESC,
				SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region Deceleration

			// Same configuration as Acceleration apart from name, texts and model value.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
			{
				Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_DECELERATION_LABEL,
				Name = "Deceleration",
				Value = _toolModel.Deceleration,
				MinValue = 0.001f,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_DECELERATION_DESC,
				SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region StopDeceleration

			// Same configuration as the other two acceleration-type entries.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
			{
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Value = _toolModel.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_STOP_DECELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region SmoothFactor

			// Integer entry without unit scaling, added as the last entry of the velocity builder.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<int>()
			{
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SMOOTH_LABEL,
				Name = "SmoothFactor",
				Type = EPropertyType.Integer,
				Value = _toolModel.SmoothFactor,
				MinValue = 0,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SMOOTH_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

            #endregion
        }

		/// <summary>
		/// Initialize parameters for stepper application unit modes 
		/// </summary>
		private void InitializeParametersForStepperApp()
		{
            // The stepper builder starts with the same sequence as the position builder, from
            // AbsolutePosition1 through DwellTime. It then appends five torque and feed-forward
            // entries whose bounds come from drive parameters or fixed literals.
            string positionUnitName =
                        UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.PositionUnits,
                                                DispalyUnitsType.Position,
                                                string.Format(outerMask, positionMask),
                                                positionMask,
                                                _toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units);

            // Alias for the same list object as _toolModel.ParametersModel, used by most additions
            // below.
            var positioningProfileParamModel = _toolModel.ParametersModel;

            #region AbsolutePosition1

            // No lower bound and exponent notation disabled, the same as the position builder's
            // first entry.
            positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_PROFILE_ABSOLUTE_POSITION1_LABEL,
                Name = "AbsolutePosition1",
                Value = _toolModel.AbsolutePosition1,
                Description = Resource.PARAM_PROFILE_ABSOLUTE_POSITION1_DESC,
                SecondDescription = positionUnitName,
                IsSecondDescOnRight = true,
                UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
                DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
                SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
                DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true,
			});

			#endregion

			#region AbsolutePosition2

			// Same shape as AbsolutePosition1, sharing positionUnitName and the target's position
			// factors.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ABSOLUTE_POSITION2_LABEL,
				Name = "AbsolutePosition2",
				Value = _toolModel.AbsolutePosition2,
				Description = Resource.PARAM_PROFILE_ABSOLUTE_POSITION2_DESC,
				SecondDescription = positionUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true,
			});

			#endregion

			#region RelativePosition

			// MinValue 0.0f: zero is accepted, negative relative distances are not.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_RELATIVE_POSITION_LABEL,
				Name = "RelativePosition",
				Value = _toolModel.RelativePosition,
				MinValue = 0.0f,
				Description = Resource.PARAM_PROFILE_RELATIVE_POSITION_DESC,
				SecondDescription = positionUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.PositionUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.PositionUnitsFactor,
				IsDescriptionVisible = true,
				AllowExponent = false,
				AllowSetErrorText = true
			});

			#endregion

			#region Speed

			// Lower bound 0.001f, label computed inline from the drive's velocity units, with
			// velocity scaling factors from the target.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SPEED_LABEL,
				Name = "Speed",
				Value = _toolModel.Speed,
				MinValue = 0.001f,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SPEED_DESC,
				SecondDescription =
				   UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
				   DispalyUnitsType.Velocity,
				 string.Format(outerMask, velocityMask),
				 velocityMask,
                    _toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units),
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.VelocityUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
            });

            // Uses the velocity unit selection with the Acceleration unit type, shared by the next
            // three entries.
            var accelerationUnitName =
				UU_Utils.GetUnitNameText(_toolModel.SelectedDrive.DisplayUnitsModel.VelocityUnits,
				DispalyUnitsType.Acceleration,
				string.Format(outerMask, velocityMask),
				velocityMask,
				_toolModel.SelectedDrive.DS402UnitsModel.UseDS402Units);

            #endregion

            #region Acceleration

			// Acceleration factors with the velocity units selected, as in the other builders.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_ACCELERATION_LABEL,
				Name = "Acceleration",
				Value = _toolModel.Acceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_ACCELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region Deceleration

			// Same bounds, label and factors as Acceleration.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_PROFILE_DECELERATION_LABEL,
                Name = "Deceleration",
                Value = _toolModel.Deceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_DECELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region StopDeceleration

			// Same bounds, label and factors as Acceleration.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_PROFILE_STOP_DECELERATION_LABEL,
                Name = "StopDeceleration",
                Value = _toolModel.StopDeceleration,
                MinValue = 0.001f,
                ExponentZeroNumber = 6,
                Description = Resource.PARAM_PROFILE_STOP_DECELERATION_DESC,
                SecondDescription = accelerationUnitName,
				IsSecondDescOnRight = true,
				UseDS402Units = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.UseDS402Units,
				DS402UnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DS402UnitsModel.AccelerationUnitsFactor,
				SelectedDisplayUnits = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.VelocityUnits,
				DisplayUnitsFactor = ((SingleAxisTargetModel)_toolModel.SelectedTarget).DisplayUnitsModel.AccelerationUnitsFactor,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});
			#endregion

			#region SmoothFactor

			// Integer entry without unit label or scaling, MinValue 0.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<int>()
			{
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_SMOOTH_LABEL,
				Name = "SmoothFactor",
				Type = EPropertyType.Integer,
				Value = _toolModel.SmoothFactor,
				MinValue = 0,
				ExponentZeroNumber = 6,
				Description = Resource.PARAM_PROFILE_SMOOTH_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region DwellTime

			// Integer-typed entry with a float minimum of 0 and no unit text or factors.
			positioningProfileParamModel.AddMotionParameter(new MotionPropItem()
            {
                Category = ToolModelResources.MiscCategory,
				DisplayName = Resource.PARAM_PROFILE_DWELL_TIME_LABEL,
				Name = "DwellTime",
				Type = EPropertyType.Integer,
				ExponentZeroNumber = 6,
				Value = _toolModel.DwellTime,
				MinValue = 0.0F,
				Description = Resource.PARAM_PROFILE_DWELL_TIME_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			#endregion

			#region HoldingTorqueInStandStill

			// The value is read from the drive once per Execute and cast to float. A later change
			// to that drive parameter does not move the bounds of the two entries that use it
			// until Execute runs again.
			float CL1 = (float)_toolModel.SelectedDrive.GetBestValueOfParamByFullName("CL[1]");

			// The allowed range is 0 to CL1 inclusive as read above. For example, if the read
			// returns 3.5 then 3.5 is allowed and 3.6 is not. No Description or
			// IsDescriptionVisible is set, unlike the motion entries.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_HOLDING_TORQUE_IN_STAND_STILL_LABLE,
                Name = "HoldingTorqueInStandStill",
                Type = EPropertyType.Integer,
                Value = _toolModel.HoldingTorqueInStandStill,
                MinValue = 0.0f,
                MaxValue = CL1,
                ExponentZeroNumber = 6,
				AllowSetErrorText = true
			});

			#endregion

			#region TorqueWhileInConstantSpeed

			// Shares the CL1 upper bound with HoldingTorqueInStandStill. Unlike its neighbours, it
			// sets no ExponentZeroNumber.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED_LABLE,
                Name = "TorqueWhileInConstantSpeed",
                Type = EPropertyType.Integer,
                Value = _toolModel.TorqueWhileInConstantSpeed,
                MinValue = 0.0f,
				MaxValue = CL1,
				AllowSetErrorText = true
			});

			#endregion

			#region TorqueWhileAccelerating

			// Read separately from CL1 and used only as the upper bound for
			// TorqueWhileAccelerating.
			float PL1 = (float)_toolModel.SelectedDrive.GetBestValueOfParamByFullName("PL[1]");

			// The range is 0 to PL1. It is a float entry marked with the Integer property type,
			// like the other torque entries.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_TORQUE_WHILE_ACCELERATING_LABLE,
                Name = "TorqueWhileAccelerating",
                Type = EPropertyType.Integer,
                Value = _toolModel.TorqueWhileAccelerating,
                MinValue = 0.0f,
                MaxValue = PL1,
                ExponentZeroNumber = 6,
				AllowSetErrorText = true
			});

			#endregion

			#region AccelerationCurrentFeedForward

			// The upper bound is the fixed literal 2000 rather than a value read from the drive,
			// so it does not follow drive parameter changes.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_ACCELERATION_CURRENT_FEED_FORWARD_LABLE,
                Name = "AccelerationCurrentFeedForward",
                Type = EPropertyType.Integer,
                Value = _toolModel.AccelerationCurrentFeedForward,
                MinValue = 0.0f,
                MaxValue = 2000, 
                ExponentZeroNumber = 6,
				AllowSetErrorText = true
			});

			#endregion

			#region VelocityCurrentFeedForward

			// The upper bound is the fixed literal 200. This is the last entry added, so it
			// appears after all other stepper entries in list order.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
            {
                Category = ToolModelResources.MiscCategory,
                DisplayName = Resource.PARAM_VELOCITY_CURRENT_FEED_FORWARD_LABLE,
                Name = "VelocityCurrentFeedForward",
                Type = EPropertyType.Integer,
                Value = _toolModel.VelocityCurrentFeedForward,
                MinValue = 0.0f,
                MaxValue = 200,
                ExponentZeroNumber = 6,
				AllowSetErrorText = true
			});

			#endregion
		}
		#endregion
	}
}
