using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.Resources;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AG;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model
{
	public class TunerParamsModel
	{
		/// <summary>
		/// Gets or sets the VH2Resolution
		/// </summary>
		/// <value>The VH2Resolution</value>
        public float VH2Resolution { get; set; }

		/// <summary>
		/// Gets or sets the velocity filter control plants.
		/// </summary>
		/// <value>
		/// The <see cref="List{VelocityPlantIdentWrapper}"/>.
		/// </value>
		public List<VelocityPlantIdentWrapper> VelocityPlantIdents
		{
			// Setting this replaces the list of the current target only; other targets keep their
			// own lists.
			get { return _currentTargetPlants.VelocityPlantIdents; }
			set { _currentTargetPlants.VelocityPlantIdents = value; }
		}

		/// <summary>
		/// Gets or sets the current plants.
		/// </summary>
		/// <value>
		/// The <see cref="List{CurrentPlantIdentWrapper}"/>.
		/// </value>
		public List<CurrentPlantIdentWrapper> CurrentPlantIdents
		{
			get { return _currentTargetPlants.CurrentPlantIdents; }
			set { _currentTargetPlants.CurrentPlantIdents = value; }
		}

		/// <summary>
		/// Loads the plants for target.
		/// </summary>
		/// <param name="target">The target.</param>
		public void LoadPlantsForTarget(SingleAxisTargetModel target)
		{
			// Targets are matched by reference, so each target object keeps its own plant lists
			// across calls, and switching back to a target restores the plants it had.
			var targetParams = _plantsPerTargets.FirstOrDefault(p => p.Target == target);
			if (targetParams == null)
			{
				targetParams = new TunerTargetParamsModel(target);
				_plantsPerTargets.Add(targetParams);
			}
			// Every plant property and query below reads from this entry until the next call.
			_currentTargetPlants = targetParams;
		}

		/// <summary>
		/// Clones the selected current plants.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="plantTypes">The plants of the operation types to clone.</param>
		/// <returns></returns>
		public int CloneSelectedCurrentPlants(out List<CurrentPlantIdentWrapper> plants, CurrentPlantIdentType[] plantTypes)
		{
			// The capacity is only a hint; the loop applies the same Checked and type filter, so
			// the count returned equals the number reported by GetSelectedCurrentPlantsNumber.
			plants = new List<CurrentPlantIdentWrapper>(GetSelectedCurrentPlantsNumber(plantTypes));
			var count = 0;
			// The copies are ordered by name, whereas GetSelectedCurrentPlants keeps list order.
			foreach (var currentPlantIdentWrapper in CurrentPlantIdents.OrderBy(x => x.Name))
			{
				if (currentPlantIdentWrapper.Checked && plantTypes.Contains(currentPlantIdentWrapper.Data.IdentType))
				{
					// Only Data is cloned, so editing a returned plant leaves the stored one
					// untouched; the wrapper is rebuilt with the same name and Checked flag.
					plants.Add(new CurrentPlantIdentWrapper(currentPlantIdentWrapper.Name, (CurrentPlantIdentClass)currentPlantIdentWrapper.Data.Clone(), currentPlantIdentWrapper.Checked));
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Gets the selected current plants.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="plantType">Type of the plant.</param>
		/// <returns></returns>
		public int GetSelectedCurrentPlants(out List<CurrentPlantIdentClass> plants, CurrentPlantIdentType plantType)
		{
			plants = new List<CurrentPlantIdentClass>(GetSelectedCurrentPlantsNumber(new[] { plantType }));
			foreach (var currentPlantIdentWrapper in CurrentPlantIdents)
			{
				if (currentPlantIdentWrapper.Checked && (currentPlantIdentWrapper.Data.IdentType == plantType))
				{
					// Returns the stored instances, not copies, so changes made by the caller
					// affect the kept plants.
					plants.Add(currentPlantIdentWrapper.Data);
				}
			}
			return plants.Count;
		}
		/// <summary>
		/// Gets selected current plants number.
		/// </summary>
		public int GetSelectedCurrentPlantsNumber(params CurrentPlantIdentType[] plantTypes)
		{
			// An empty plantTypes array gives 0; a null array throws.
			return CurrentPlantIdents.Count(wrapper => wrapper.Checked && plantTypes.Contains(wrapper.Data.IdentType));
		}

		/// <summary>
		/// Gets the velocity plants.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="tables">The tables.</param>
		/// <returns></returns>
		public int GetVelocityPlants(out List<VelocityPlantIdentClass> plants, out List<VelocityPlantFrequencyTableClass> tables)
		{
			// Plants and tables are filled in step, so index i of both lists belongs to the same
			// wrapper; the Checked flag is ignored here.
			plants = new List<VelocityPlantIdentClass>(VelocityPlantIdents.Count);
			tables = new List<VelocityPlantFrequencyTableClass>(VelocityPlantIdents.Count);
			var count = 0;
			foreach (var velocityPlantIdentWrapper in VelocityPlantIdents)
			{
				plants.Add(velocityPlantIdentWrapper.Data);
				tables.Add(velocityPlantIdentWrapper.FrequencyTable);
				count++;
			}
			return count;
		}

		/// <summary>
		/// Gets the velocity plants passed from Gallerex Plant Identification.
		/// </summary>
		/// <param name="isGantry">if Gantry</param>
		public IEnumerable<VelocityPlantIdentWrapper> GetVelocityPlants(bool isGantry)
		{
			var plantTypes = GetIdentificationPlantTypes(isGantry);
			// Each Data must be a VelPosBasePlantIdentClass; any other type throws
			// InvalidCastException when the sequence is enumerated. The query is deferred, so it
			// reflects the list as it is when enumerated.
			return VelocityPlantIdents.Where(wrapper => plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType));
		}

		/// <summary>
		/// Clones the velocity plants passed from Gallerex Plant Identification.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="isGantry">if gantry</param>
		/// <returns></returns>
		public int CloneVelocityPlants(out List<VelocityPlantIdentClass> plants, bool isGantry)
		{
			var gantries = GetVelocityPlants(isGantry);
			// With no matching plant, the out list is null rather than empty, so callers must
			// check the returned count before using it.
			var count = gantries == null ? 0 : gantries.Count();
			if (count > 0)
			{
				plants = new List<VelocityPlantIdentClass>(count);
				foreach (var gantry in gantries)
				{
					plants.Add((VelocityPlantIdentClass)gantry.Data.Clone());
				}
			}
			else
			{
				plants = null;
			}
			return count;
		}

		/// <summary>
		/// Clones the selected velocity plants passed from Gallerex Plant Identification.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="isGantry">if gantry</param>
		/// <returns></returns>
		public int CloneSelectedVelocityPlants(out List<VelocityPlantIdentClass> plants, bool isGantry)
		{
			var identTypes = GetIdentificationPlantTypes(isGantry);
			var selectedGantries = GetSelectedVelocityPlants(identTypes);
			// The selection is already materialised as an array, so the count and the loop see the
			// same items, and the second filter inside the loop never drops one.
			var count = selectedGantries == null ? 0 : selectedGantries.Count();
			if (count > 0)
			{
				plants = new List<VelocityPlantIdentClass>(count);
				foreach (var gantry in selectedGantries)
				{
					if (gantry.Checked && identTypes.Contains(((VelPosBasePlantIdentClass)gantry.Data).IdentType))
					{
						plants.Add((VelocityPlantIdentClass)gantry.Data.Clone());
					}
				}
			}
			else
			{
				plants = null;
			}
			return count;
		}

		private IEnumerable<VelocityPlantIdentWrapper> GetSelectedVelocityPlants(VelocityPlantIdentType[] plantTypes)
		{
			// ToArray takes a snapshot, so later changes to VelocityPlantIdents do not alter the
			// returned selection.
			return VelocityPlantIdents.Where(wrapper => wrapper.Checked && plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType)).ToArray();
		}

		private int GetSelectedVelocityPlants(out List<VelocityPlantIdentClass> plants, VelocityPlantIdentType[] plantTypes)
		{
			int numOfPlants;
			// Counting first lets an empty selection return a null list instead of an empty one.
			if ((numOfPlants = GetSelectedVelocityPlantsNumber(plantTypes)) > 0)
			{
				plants = new List<VelocityPlantIdentClass>(numOfPlants);
				var list = VelocityPlantIdents;
				foreach (var velocityPlantIdentWrapper in list.Where(wrapper => wrapper.Checked && plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType)))
				{
					// Adds the stored instances, not clones.
					plants.Add(velocityPlantIdentWrapper.Data);
				}
			}
			else
			{
				plants = null;
			}
			return numOfPlants;
		}
		public int GetSelectedVelocityPlants(out List<VelocityPlantIdentWrapper> plants, VelocityPlantIdentType[] plantTypes)
		{
			// Unlike the private overload, this one always returns a list, empty when nothing is
			// selected.
			plants = GetSelectedVelocityPlants(plantTypes).ToList();
			return plants.Count;
		}

		/// <summary>
		/// Gets the selected velocity plants for Gallerex Plant Identification.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="isGantry">if Gantry</param>
		/// <returns></returns>
		public int GetSelectedVelocityIdentificationPlants(out VelocityPlantIdentWrapper[] plants, bool isGantry)
		{
			// The wrappers are the stored ones, not copies.
			plants = GetSelectedVelocityPlants(GetIdentificationPlantTypes(isGantry)).ToArray();
			return plants.Length;
		}

		public int GetSelectedVelocityIdentificationPlants(out List<VelocityPlantIdentClass> plants, bool isGantry)
		{
			var plantTypes = GetIdentificationPlantTypes(isGantry);
			return GetSelectedVelocityPlants(out plants, plantTypes);
		}

		VelocityPlantIdentType[] GetIdentificationPlantTypes(bool isGantry)
		{
			// Gantry setups select Gantry and UpperBody plants; single-axis setups select
			// SingleAxis and SingleAxisCompliance plants. A new array is built on each call.
			return isGantry ? new[] { VelocityPlantIdentType.Gantry, VelocityPlantIdentType.UpperBody } : new[] { VelocityPlantIdentType.SingleAxis, VelocityPlantIdentType.SingleAxisCompliance };
		}

		/// <summary>
		/// Gets selected velocity plants number.
		/// </summary>
		/// <param name="plantTypes">The plant types of cloning operation.</param>
		public int GetSelectedVelocityPlantsNumber(params VelocityPlantIdentType[] plantTypes)
		{
			return VelocityPlantIdents.Count(wrapper => wrapper.Checked && plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType));
		}

		/// <summary>
		/// Clones the selected velocity plants.
		/// </summary>
		/// <param name="plants">The plants.</param>
		/// <param name="plantTypes">The plants of the operation types to clone.</param>
		/// <returns></returns>
		public int CloneSelectedVelocityPlants(out List<VelocityPlantIdentClass> plants, VelocityPlantIdentType[] plantTypes)
		{
			int numOfPlants;
			if ((numOfPlants = GetSelectedVelocityPlantsNumber(plantTypes)) > 0)
			{
				plants = new List<VelocityPlantIdentClass>(numOfPlants);
				var list = VelocityPlantIdents;
				foreach (var velocityPlantIdentWrapper in list.Where(wrapper => wrapper.Checked && plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType)))
				{
					plants.Add((VelocityPlantIdentClass)velocityPlantIdentWrapper.Data.Clone());
				}
			}
			else
			{
				plants = null;
			}
			return numOfPlants;
		}

		/// <summary>
		/// This overload returns new wrappers ordered by name; only Data is cloned, while
		/// FrequencyTable and Color are passed on as they are.
		/// </summary>
		public int CloneSelectedVelocityPlants(out List<VelocityPlantIdentWrapper> plants, VelocityPlantIdentType[] plantTypes)
		{
			int numOfPlants;
			if ((numOfPlants = GetSelectedVelocityPlantsNumber(plantTypes)) > 0)
			{
				plants = new List<VelocityPlantIdentWrapper>(numOfPlants);
				var list = VelocityPlantIdents;
				foreach (var velocityPlantIdentWrapper in list.Where(wrapper => wrapper.Checked && plantTypes.Contains(((VelPosBasePlantIdentClass)wrapper.Data).IdentType)).OrderBy(x => x.Name))
				{
					plants.Add(new VelocityPlantIdentWrapper(velocityPlantIdentWrapper.Name, (VelocityPlantIdentClass)velocityPlantIdentWrapper.Data.Clone(), velocityPlantIdentWrapper.FrequencyTable, velocityPlantIdentWrapper.Color, velocityPlantIdentWrapper.Checked));
				}
			}
			else
			{
				plants = null;
			}
			return numOfPlants;
		}

		/// <summary>
		/// Gets the sample time.
		/// (notice that if we fail to retrieve the drive' sample time, we return the default value of 50 for the Loop.Current,Loop.Gantry and 100 for the Loop.Velocity,Loop.Position)
		/// </summary>
		/// <param name="loop">The loop.</param>
		/// <param name="target">The target.</param>
		/// <returns>the <see cref="loop"/>'s sample time</returns>
		public static int GetSampleTime(Loop loop, SingleAxisTargetModel target)
		{
			object sampleTime;
			switch (loop)
			{
				case Loop.Current:
					// The drive is queried only when a target is given and connected; a null
					// parameter value also falls back to the default, so this method never throws
					// for a missing or offline drive.
					if (target != null && target.Connected && (sampleTime = target.GetBestValueOfParamByFullName("TS")) != null)
					{
						// Convert.ChangeType accepts any IConvertible value the drive returns (for
						// example a double 50.0 becomes 50); a value that cannot be converted to
						// int throws here rather than falling back.
						return (int)Convert.ChangeType(sampleTime, typeof(int));
					}
					return 50;
				case Loop.Velocity:
					if (target != null && target.Connected && (sampleTime = target.GetBestValueOfParamByFullName("WS[28]")) != null)
					{
						return (int)Convert.ChangeType(sampleTime, typeof(int));
					}
					return 100;
				case Loop.Position:
					if (target != null && target.Connected && (sampleTime = target.GetBestValueOfParamByFullName("WS[55]")) != null)
					{
						return (int)Convert.ChangeType(sampleTime, typeof(int));
					}
					return 100;
				case Loop.Gantry:
					if (target != null && target.Connected && (sampleTime = target.GetBestValueOfParamByFullName("WS[31]")) != null)
					{
						return (int)Convert.ChangeType(sampleTime, typeof(int));
					}
					return 50;
				// Any loop not listed above gets the same default of 50 as the current and gantry
				// loops.
				default:
					return 50;
			}
		}

		List<TunerTargetParamsModel> _plantsPerTargets = new List<TunerTargetParamsModel>();
		/// <summary>
		/// Starts as a placeholder with no target and empty lists, so the plant properties can be
		/// read before any target is loaded; the placeholder is never added to _plantsPerTargets.
		/// </summary>
		TunerTargetParamsModel _currentTargetPlants = new TunerTargetParamsModel(null);
	}
	/// <summary>
	/// Defines the parameters that tuner requires per target
	/// </summary>
	public class TunerTargetParamsModel
	{
		SingleAxisTargetModel _target;
		/// <summary>
		/// Gets or sets the Target
		/// </summary>
		/// <value>The Target</value>
		public SingleAxisTargetModel Target
		{
			get { return _target; }
			set { _target = value; }
		}
		/// <summary>
		/// Gets or sets the VelocityPlantIdents
		/// </summary>
		/// <value>The VelocityPlantIdents</value>
		public List<VelocityPlantIdentWrapper> VelocityPlantIdents
		{
			get { return _velocityPlantIdents; }
			set { _velocityPlantIdents = value; }
		}
		/// <summary>
		/// Gets or sets the CurrentPlantIdents
		/// </summary>
		/// <value>The CurrentPlantIdents</value>
		public List<CurrentPlantIdentWrapper> CurrentPlantIdents
		{
			get { return _currentPlantIdents; }
			set { _currentPlantIdents = value; }
		}

		List<VelocityPlantIdentWrapper> _velocityPlantIdents = new List<VelocityPlantIdentWrapper>();
		List<CurrentPlantIdentWrapper> _currentPlantIdents = new List<CurrentPlantIdentWrapper>();

		/// <summary>
		/// A null target is allowed and is used for the placeholder entry.
		/// </summary>
		public TunerTargetParamsModel(SingleAxisTargetModel target)
		{
			_target = target;
		}
	}
}
