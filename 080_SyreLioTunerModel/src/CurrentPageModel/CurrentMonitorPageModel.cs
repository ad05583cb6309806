/*
 * Keeps a monitor's current window, given as CurrentMin and CurrentMax, and a single Offset scaled
 * to MONITOR_FULL_SCALE in step with each other. Editing either bound recomputes Offset; editing
 * Offset rebuilds both bounds around a fixed half-width of MC times 1000, halved when CFM is set.
 * Each direction writes the other side's backing fields directly, so the two setters never call
 * back into each other, and both end by raising UpdateMonitorEvent.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using System;

namespace SyreLio.Tuner.Model.CurrentPageModel
{
	public class CurrentMonitorPageModel : ValidationViewModelBase
	{
		#region Fields
		public const float MONITOR_FULL_SCALE = 3.9f;

		private int _currentMin;
		public const string CurrentMin_PROP = "CurrentMin";
		private int _currentMax;
		public const string CurrentMax_PROP = "CurrentMax";
		private float _offset;
		public const string Offset_PROP = "Offset";
		#endregion

		public CurrentMonitorPageModel()
		{
		}

		#region Properties

		[Validation.Param("EA[14]")]
		public int CurrentMin
		{
			get
			{
				return _currentMin;
			}
			set
			{
				if (value != _currentMin)
				{
					_currentMin = value;

					CalculateOffsetValue();

					OnPropertyChanged(CurrentMin_PROP);

					OnUpdateMonitor();
				}
			}
		}

		[Validation.Param("EA[15]")]
		public int CurrentMax
		{
			get
			{
				return _currentMax;
			}
			set
			{
				if (value != _currentMax)
				{
					_currentMax = value;

					CalculateOffsetValue();

					OnPropertyChanged(CurrentMax_PROP);

					OnUpdateMonitor();
				}
			}
		}

		public float Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				// AlmostEqual keeps tiny float differences from rebuilding the bounds.
				if (!MathUtils.AlmostEqual(value, _offset))
				{
					_offset = value;

					CalculateCurrentByOffset();

					OnPropertyChanged(Offset_PROP);
				}
			}
		}

		private float _minOffset = -MONITOR_FULL_SCALE;

		public float MinOffset
		{
			get { return _minOffset; }
			set
			{
				if (!MathUtils.AlmostEqual(value, _minOffset))
				{
					_minOffset = value;
					OnPropertyChanged("MinOffset");
					// Offset is also announced so its binding is re-checked against the new limit.
					OnPropertyChanged(Offset_PROP);
				}
			}
		}

		private float _maxOffset = MONITOR_FULL_SCALE;

		public float MaxOffset
		{
			get { return _maxOffset; }
			set
			{
				if (!MathUtils.AlmostEqual(value, _maxOffset))
				{
					_maxOffset = value;
					OnPropertyChanged("MaxOffset");
					OnPropertyChanged(Offset_PROP);
				}
			}
		}

		private float _mc = 1f;
		/// <summary>
		/// Motor Current in Amps
		/// </summary>
		public float MC
		{
			get { return _mc; }
			set
			{
				if (value != _mc)
				{
					_mc = value;
					CalculateOffsetValue();
				}
			}
		}

		private bool _cfm;
		public bool CFM
		{
			get
			{
				return _cfm;
			}
			set
			{
				if (value != _cfm)
				{
					_cfm = value;

				}
			}
		} 
		#endregion

		#region Methods
		public void CalculateOffsetValue()
		{
			// With MC 1 and CFM off, a minimum of 0 and a maximum of 2000 give -(2000)·3.9/2000 =
			// -3.9. The arithmetic is float, so an MC of zero yields an infinite or NaN offset
			// instead of an exception.
			_offset = (-(_currentMin + _currentMax) * MONITOR_FULL_SCALE * (CFM ? 2 : 1)) / (2 * 1000 * MC);

			OnPropertyChanged(Offset_PROP);
		}

		public void CalculateCurrentByOffset()
		{
			float Ma = CFM ? MC / 2 : MC;
			// Inverse of the formula above: an offset of -3.9 with MC 1 gives a centre of 1000,
			// then bounds 0 and 2000. The width is always rebuilt from MC, so a previous window of
			// 0 to 500 becomes 2000 wide.
			int Mc = (int)Math.Round(-(1000 * Offset * Ma / MONITOR_FULL_SCALE));
			_currentMin = -(int)Math.Round(Ma * 1000) + Mc;
			_currentMax = (int)Math.Round(Ma * 1000) + Mc;

			OnPropertyChanged(CurrentMin_PROP);
			OnPropertyChanged(CurrentMax_PROP);

			OnUpdateMonitor();
		}

		#endregion Methods

		/// <summary>
		/// Event will be sent to update monitor if the model changes
		/// </summary>
		public event EventHandler UpdateMonitorEvent;

		public void OnUpdateMonitor()
		{
			if (UpdateMonitorEvent != null)
			{
				UpdateMonitorEvent(this, new EventArgs());
			}
		}
	}
}
