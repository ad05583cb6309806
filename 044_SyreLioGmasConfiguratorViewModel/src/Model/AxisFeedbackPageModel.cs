using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.GmasConfigurator.Model;
using SyreLio.Target.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
	/// <summary>
	/// Axis feedback page: unit choices and scaling ratios, each pushed to the controller as a
	/// parameter when it changes.
	/// </summary>
	public class AxisFeedbackPageModel : GmasConfiguratorPageModel
	{

		#region fields
		private double _positionUnitsRatio;
		private double _positionUnitsRatioMinValue;
		private double _positionUnitsRatioMaxValue;
		private bool _positionUnitsRatioEnabled;
		private string _positionUnitsRatioBackground;

		private double _velocityUnitsRatio;
		private double _velocityUnitsRatioMinValue;
		private double _velocityUnitsRatioMaxValue;
		private bool _velocityUnitsRatioEnabled;
		private string _velocityUnitsRatioBackground;

		private PositionDisplayUnits _positionUnitsIndex;
		private VelocityDisplayUnits _velocityUnitsIndex;

		#endregion
		
		public AxisFeedbackPageModel()
		{
			// identify this page
			ID = GmasConfiguratorPageModelID.AxisFeedbackModel;
			// Ratios start at 1 so the display matches raw counts until the controller supplies
			// values.
			_positionUnitsRatio = 1;
			_velocityUnitsRatio = 1;
		}

		#region UI Properties

		public double PositionUnitsRatio
		{
			get => _positionUnitsRatio;
			// No equality check: every assignment, including the forced 1 for NoConversion (raw counts),
			// sends USER_UNITS_POSITION again.
			set
			{
				_positionUnitsRatio = value;
				OnPropertyChanged(nameof(PositionUnitsRatio));
				OnParameterChanged("USER_UNITS_POSITION", _positionUnitsRatio);
			}
		}

		public double PositionUnitsRatioMinValue
		{
			get => _positionUnitsRatioMinValue;
			set
			{
				_positionUnitsRatioMinValue = value;
				OnPropertyChanged(nameof(PositionUnitsRatioMinValue));
			}
		}

		public double PositionUnitsRatioMaxValue
		{
			get => _positionUnitsRatioMaxValue;
			set
			{
				_positionUnitsRatioMaxValue = value;
				OnPropertyChanged(nameof(PositionUnitsRatioMaxValue));
			}
		}

		public bool PositionUnitsRatioEnabled
		{
			get => _positionUnitsRatioEnabled;
			set
			{
				_positionUnitsRatioEnabled = value;
				OnPropertyChanged(nameof(PositionUnitsRatioEnabled));
			}
		}

		public string PositionUnitsRatioBackground
		{
			get => _positionUnitsRatioBackground;
			set
			{
				_positionUnitsRatioBackground = value;
				OnPropertyChanged(nameof(PositionUnitsRatioBackground));
			}
		}

		public double VelocityUnitsRatio
		{
			get => _velocityUnitsRatio;
			set
			{
				_velocityUnitsRatio = value;
				OnPropertyChanged(nameof(VelocityUnitsRatio));
				// Targets with the PI_MANAGER2 feature take USER_UNITS_VELOCITY; all others take
				// USER_UNITS_KINEMATICS.
				OnParameterChanged(ToolModel.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2)? "USER_UNITS_VELOCITY" : "USER_UNITS_KINEMATICS", _velocityUnitsRatio);
			}
		}

		public double VelocityUnitsRatioMinValue
		{
			get => _velocityUnitsRatioMinValue;
			set
			{
				_velocityUnitsRatioMinValue = value;
				OnPropertyChanged(nameof(VelocityUnitsRatioMinValue));
			}
		}

		public double VelocityUnitsRatioMaxValue
		{
			get => _velocityUnitsRatioMaxValue;
			set
			{
				_velocityUnitsRatioMaxValue = value;
				OnPropertyChanged(nameof(VelocityUnitsRatioMaxValue));
			}
		}

		public bool VelocityUnitsRatioEnabled
		{
			get => _velocityUnitsRatioEnabled;
			set
			{
				_velocityUnitsRatioEnabled = value;
				OnPropertyChanged(nameof(VelocityUnitsRatioEnabled));
			}
		}

		public string VelocityUnitsRatioBackground
		{
			get => _velocityUnitsRatioBackground;
			set
			{
				_velocityUnitsRatioBackground = value;
				OnPropertyChanged(nameof(VelocityUnitsRatioBackground));
			}
		}

		public PositionDisplayUnits PositionUnitsIndex
		{
			get => _positionUnitsIndex;
			set
			{
				if (_positionUnitsIndex != value)
				{
					_positionUnitsIndex = value;
					OnPropertyChanged(nameof(PositionUnitsIndex));
					OnParameterChanged("UU_ENUM_POS", _positionUnitsIndex);
					ToolModel.PositionUnitsIndex = _positionUnitsIndex;

					// Position values up to Radians map one to one onto velocity values, so the
					// cast keeps both units in the same family; with values above Radians the
					// velocity unit stays as it is.
					if (_positionUnitsIndex <= PositionDisplayUnits.Radians)
					{ // change velocity units according to position, motor can't be position in encoder increments and velocity in pulse/prime mapper units
							// Setting the property, not the field, sends UU_ENUM_VEL and applies
							// the NoConversion ratio lock as well.
							VelocityUnitsIndex = (VelocityDisplayUnits) _positionUnitsIndex;
					}

					// Raw counts (NoConversion) need no scaling, so the ratio is forced to 1 and locked;
					// any other unit unlocks it without restoring the old ratio.
					if (_positionUnitsIndex == PositionDisplayUnits.NoConversion)
					{
						PositionUnitsRatio = 1; PositionUnitsRatioEnabled = false;
					}
					else
					{
						PositionUnitsRatioEnabled = true;
					}
				}
			}
		}

		public VelocityDisplayUnits VelocityUnitsIndex
		{
			get => _velocityUnitsIndex;
			set
			{
				if (_velocityUnitsIndex != value)
				{
					_velocityUnitsIndex = value;
					OnPropertyChanged(nameof(VelocityUnitsIndex));
					OnParameterChanged("UU_ENUM_VEL", _velocityUnitsIndex);
					ToolModel.VelocityUnitsIndex = _velocityUnitsIndex;

					// Same lock for velocity: NoConversion (counts per second) keeps a ratio of 1.
					if (_velocityUnitsIndex == VelocityDisplayUnits.NoConversion)
					{
						VelocityUnitsRatio = 1; VelocityUnitsRatioEnabled = false;
					}
					else
					{
						VelocityUnitsRatioEnabled = true;
					}
				}
			}
		}
		#endregion

		protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
		{
			// Unhook from the previous tool model first, so a target change there no longer
			// reloads this page's ranges.
			if (oldModel != null)
			{
				oldModel.SelectedTargetChanged -= TargetChanged;
			}

			if (ToolModel != null)
			{
				ToolModel.SelectedTargetChanged += TargetChanged;
			}

			base.OnToolModelChange(oldModel);
		}

		private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
		{
			GetRangeParameter();
		}

		public override void UpdatePage(UpdateSource source)
		{
			OnUpdatePage(source);

		}
	}
}
