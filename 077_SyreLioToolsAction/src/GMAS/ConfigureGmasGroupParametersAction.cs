/*
 * Fills a tool's parameter grid with editable motion settings for a GMAS axis group.
 * Execute(param) stores the tool model, sets the grid's section flags and clears earlier motion
 * rows. It then checks whether the target reports the profiler-type feature and, if connected,
 * reads the current profiler mode from the group. Finally it calls InitializeParametersForGroup,
 * which builds unit labels from the selected group's display units and adds property items in a
 * fixed order, each seeded from the model's current values. The _toolModel and
 * _PROFILER_TYPE_supported fields carry state from Execute into that method, so it is only valid
 * after Execute has set them.
 */
#region

using System;
using System.ComponentModel;
using System.Linq;
using Common.Logging;
using SyreLio.ErrorProcessing;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Strings;

#endregion

namespace SyreLio.Tools.Action.GMAS
{
	/// <summary>
	/// Only the overload that takes a model does any work; the parameterless Execute is empty.
	/// </summary>
	public class ConfigureGmasGroupParametersAction : IActionBaseExt<GmasGroupCommandsToolModel>
	{
		#region Fields

		private static readonly ILog log = LogManager.GetLogger(typeof(ConfigureGmasGroupParametersAction));

		/// <summary>
		/// Wraps a unit placeholder in square brackets, so string.Format(outerMask, "*") gives
		/// "[*]", which is passed to UU_Utils.GetUnitNameText together with the bare mask.
		/// </summary>
		private const string outerMask = "[{0}]";

		/// <summary>
		/// Position and velocity use the same "*" token; the velocity mask is also reused for the
		/// acceleration and jerk labels.
		/// </summary>
		private const string positionMask = "*";
		private const string velocityMask = "*";

		/// <summary>
		/// Recomputed on every Execute from the target's feature list and forced to false if
		/// reading the profiler type fails; it decides whether a ProfilerMode row is added at all.
		/// </summary>
		private bool _PROFILER_TYPE_supported;

		/// <summary>
		/// Kept between calls so InitializeParametersForGroup can read it, and replaced on each
		/// Execute.
		/// </summary>
		private GmasGroupCommandsToolModel _toolModel;
		#endregion

		public void Execute(GmasGroupCommandsToolModel param)
		{
			_toolModel = param;

			// A null model returns before any grid state is touched, so the previous rows stay as
			// they were.
			if (_toolModel == null)
			{
				return;
			}

			// parameters
			_toolModel.ParametersModel.IsMotionVisible = true;
			// Motion section shown, homing hidden and not selected first, and IsNotGroup cleared,
			// all set before the rows are rebuilt.
			_toolModel.ParametersModel.IsHomingSelectedFirst = false;
			_toolModel.ParametersModel.IsNotGroup = false;
			_toolModel.ParametersModel.IsHomingVisible = false;

			// Clearing first means each Execute starts from an empty list instead of appending to
			// the rows of an earlier call.
			_toolModel.ParametersModel.ClearMotionParameters();

			_PROFILER_TYPE_supported = _toolModel.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PROFILER_TYPE);

			// The device read needs both the feature and a live connection; otherwise ProfilerMode
			// keeps whatever value the model already holds.
			if(_PROFILER_TYPE_supported && _toolModel.GmasTarget.Connected)
			{
				try
				{
					// The 'as' cast yields null when SelectedTarget is not a GMASGroupTargetModel,
					// and the resulting exception lands in the catch below. The uint returned is
					// cast to int and then to the PROFILER_TYPE enum.
					uint profilerType = (_toolModel.SelectedTarget as GMASGroupTargetModel).MmcGroup.GetBoolParameter(230u, -1);
					_toolModel.MotionParameters.ProfilerMode = (PROFILER_TYPE)(int)profilerType;
				}
				catch(Exception ex)
				{
					// On failure the error is logged and shown, and the flag is cleared. As a
					// result, a connected target that fails this read gets no ProfilerMode row,
					// not even the disconnected placeholder.
					log.Error(ex);
					ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.RequestedDataCanNotBeRetrivedFormDeviceException, true, "ReadingProfilerType");
					_PROFILER_TYPE_supported = false;
				}
			}

			// Must run after the flag and ProfilerMode have been settled above, because the last
			// rows depend on both.
			InitializeParametersForGroup();
		}

		/// <summary>
		/// Does nothing; the grid can only be built from a supplied model.
		/// </summary>
		public void Execute()
		{
		}

		private void InitializeParametersForGroup()
		{
			#region Units
			// Position labels come from PositionDisplayUnits with user units only. Velocity,
			// acceleration and jerk labels all come from VelocityDisplayUnits, with per-second,
			// per-second-power and per-second-power3 unit types respectively.
			var postionUnitsText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASGroupTargetModel).PositionDisplayUnits,
				DispalyUnitsType.UserUnitsOnly, string.Format(outerMask, positionMask), positionMask);
			var velocityUnitsText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASGroupTargetModel).VelocityDisplayUnits,
			DispalyUnitsType.UserPerSecUnits, string.Format(outerMask, velocityMask), velocityMask);
			var accelerationUnitsText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASGroupTargetModel).VelocityDisplayUnits,
			DispalyUnitsType.UserPerSecPowerUnits, string.Format(outerMask, velocityMask), velocityMask);
			var jerkUnitsText = UU_Utils.GetUnitNameText((_toolModel.SelectedTarget as GMASGroupTargetModel).VelocityDisplayUnits,
			DispalyUnitsType.UserPerSecPower3Units, string.Format(outerMask, velocityMask), velocityMask);
			#endregion

			// position1 parameters
			_toolModel.ParametersModel.AddMotionParameter(new ArrayPropItem<double>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,

				DisplayName = Properties.Resource.PARAM_GROUP_POSITION1_LABLE,
				Name = "Position1",
				Type = EPropertyType.ALL_Array,
				Value = _toolModel.ParametersModel.GetValuesArray(_toolModel.Position1),
				IndexesDesc = _toolModel.ParametersModel.GetValuesArrayIndexesDescription(_toolModel.Position1),
				IsShowIndexesDesc = true,
				SecondDescription = postionUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_POSITION_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			// position2 parameters
			_toolModel.ParametersModel.AddMotionParameter(new ArrayPropItem<double>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,

				DisplayName = Properties.Resource.PARAM_GROUP_POSITION2_LABLE,
				Name = "Position2",
				Type = EPropertyType.ALL_Array,
				Value = _toolModel.ParametersModel.GetValuesArray(_toolModel.Position2),
				IndexesDesc = _toolModel.ParametersModel.GetValuesArrayIndexesDescription(_toolModel.Position2),
				IsShowIndexesDesc = true,
				SecondDescription = postionUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_POSITION_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			// Speed and the four rate rows after it share MinValue 1e-3f, so 0.001 is the smallest
			// accepted entry. The grid gets ExponentZeroNumber 6, noted in the code as 10^6.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_VELOCITY_LABLE,
				Name = "Speed",
				Type = EPropertyType.Single,
				ExponentZeroNumber = 6, // 10^6
				Value = _toolModel.MotionParameters.Speed,
				MinValue = 1e-3f,
				SecondDescription = velocityUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_VELOCITY_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			// Acceleration, Deceleration and StopDeceleration all use the same per-second-power
			// unit label.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_ACCELERATION_LABLE,
				Name = "Acceleration",
				Type = EPropertyType.Single,
				Value = _toolModel.MotionParameters.Acceleration,
				MinValue = 1e-3f,
				ExponentZeroNumber = 6, // 10^6
				SecondDescription = accelerationUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_ACCELERATION_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_DECELRATION_LABLE,
				Name = "Deceleration",
				Type = EPropertyType.Single,
				Value = _toolModel.MotionParameters.Deceleration,
				MinValue = 1e-3f,
				ExponentZeroNumber = 6, // 10^6
				SecondDescription = accelerationUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_DECELRATION_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_STOP_DECELRATION_LABLE,
				Name = "StopDeceleration",
				Type = EPropertyType.Single,
				Value = _toolModel.MotionParameters.StopDeceleration,
				MinValue = 1e-3f,
				ExponentZeroNumber = 6, // 10^6
				SecondDescription = accelerationUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			// Jerk is the only row that uses the per-second-power3 label.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<float>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_JERK_LABLE,
				Name = "Jerk",
				Type = EPropertyType.Single,
				Value = _toolModel.MotionParameters.Jerk,
				MinValue = 1e-3f,
				ExponentZeroNumber = 6, // 10^6
				SecondDescription = jerkUnitsText,
				IsSecondDescOnRight = true,
				Description = Properties.Resource.PARAM_GROUP_JERK_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			// Read-only. Its value is read through a cast to GmasGroupMotionModel, so a motion
			// model of another type makes this line throw a NullReferenceException.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_COORD_SYSTEM_ENUM>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_COORDSYSTEM_LABLE,
				Name = "CoordSystem",
				Type = EPropertyType.Enum,
				Value = (_toolModel.MotionParameters as GmasGroupMotionModel).CoordSystem,
				Description = Properties.Resource.PARAM_GROUP_COORDSYSTEM_DESC,
				IsDescriptionVisible = true,
				IsReadOnly = true
			});

			// Editable, and read straight from MotionParameters without the group-model cast that
			// CoordSystem and TransitionMode need.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<MC_FILTER_BUFFERED_MODE_ENUM>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_BUFFEREDMODE_LABLE,
				Name = "BufferedMode",
				Type = EPropertyType.Enum,
				Value = _toolModel.MotionParameters.BufferedMode,
				Description = Properties.Resource.PARAM_GROUP_BUFFEREDMODE_DESC,
				IsDescriptionVisible = true
			});

			// Read-only like CoordSystem, and read through the same GmasGroupMotionModel cast.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<NC_TRANSITION_MODE_ENUM>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_TRANSITIONMODE_LABLE,
				Name = "TransitionMode",
				Type = EPropertyType.Enum,
				Value = (_toolModel.MotionParameters as GmasGroupMotionModel).TransitionMode,
				Description = Properties.Resource.PARAM_GROUP_TRANSITIONMODE_DESC,
				IsDescriptionVisible = true,
				IsReadOnly = true
			});

			// Superimposed and Execute are byte values shown with EPropertyType.Single; only
			// Superimposed also sets ExponentZeroNumber.
			_toolModel.ParametersModel.AddMotionParameter(new PropItem<byte>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_SUPERIMPOSED_LABLE,
				Name = "Superimposed",
				Type = EPropertyType.Single,
				Value = _toolModel.Superimposed,
				ExponentZeroNumber = 6, // 10^6
				Description = Properties.Resource.PARAM_GROUP_SUPERIMPOSED_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});

			_toolModel.ParametersModel.AddMotionParameter(new PropItem<byte>()
			{
				Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
				DisplayName = Properties.Resource.PARAM_GROUP_EXECUTE_LABLE,
				Name = "Execute",
				Type = EPropertyType.Single,
				Value = _toolModel.Execute,
				Description = Properties.Resource.PARAM_GROUP_EXECUTE_DESC,
				IsDescriptionVisible = true,
				AllowSetErrorText = true
			});
			
			// Distance is added only when the model is not IsInGSM. Its MinValue 0 with
			// ValidateRange true rejects negative entries, whereas the position arrays have no
			// bound.
			if(!_toolModel.IsInGSM)
			{
				_toolModel.ParametersModel.AddMotionParameter(new ArrayPropItem<double>()
				{
					Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,

					DisplayName = Properties.Resource.PARAM_GROUP_DISTANCE_LABLE,
					Name = "Distance",
					Type = EPropertyType.ALL_Array,
					Value = _toolModel.ParametersModel.GetValuesArray(_toolModel.Distance),
					IndexesDesc = _toolModel.ParametersModel.GetValuesArrayIndexesDescription(_toolModel.Distance),
					MinValue = 0,
					ValidateRange = true,
					IsShowIndexesDesc = true,
					SecondDescription = postionUnitsText,
					IsSecondDescOnRight = true,
					Description = Properties.Resource.PARAM_GROUP_DISTANCE_DESC,
					IsDescriptionVisible = true,
					AllowSetErrorText = true
				});
			}

			// When the feature is absent, or the read in Execute failed, the grid has no
			// ProfilerMode row.
			if(_PROFILER_TYPE_supported)
			{
				// Change to disabled combo until connection is establish
				if(!_toolModel.GmasTarget.Connected)
				{
					// Disconnected case: a read-only selector holding a single placeholder item
					// with value 0 and the not-available text, in place of the enum editor.
					_toolModel.ParametersModel.AddMotionParameter(new PropItem<ListItemModel>()
					{
						Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
						DisplayName = Properties.Resource.PARAM_GROUP_PROFILER_MODE_LABEL,
						Name = "ProfilerMode",
						Type = EPropertyType.PropertyGridSelector,
						Value = new ListItemModel() { Value = 0, DisplayName = Properties.Resource.PARAM_PROFILE_GMAS_NOT_AVAILABLE_WHEN_DISCONNECTED },
						Description = Properties.Resource.PARAM_GROUP_PROFILER_MODE_DESC,
						IsDescriptionVisible = true,
						IsReadOnly = true,
						PropItemChangedHandler = new ProfilerTypeChangedHandler(),
					});
				}
				else
				{
					// Connected case: an editable enum seeded with the mode read in Execute. Both
					// branches attach a new ProfilerTypeChangedHandler to the row.
					_toolModel.ParametersModel.AddMotionParameter(new PropItem<PROFILER_TYPE>()
					{
						Category = _toolModel.ParametersModel.MOTION_PAREMETERS_CATEGORY_NAME,
						DisplayName = Properties.Resource.PARAM_GROUP_PROFILER_MODE_LABEL,
						Name = "ProfilerMode",
						Type = EPropertyType.Enum,
						Value = _toolModel.MotionParameters.ProfilerMode,
						Description = Properties.Resource.PARAM_GROUP_PROFILER_MODE_DESC,
						IsDescriptionVisible = true,
						PropItemChangedHandler = new ProfilerTypeChangedHandler(),
					});
				}
			}
		}
	}
}
