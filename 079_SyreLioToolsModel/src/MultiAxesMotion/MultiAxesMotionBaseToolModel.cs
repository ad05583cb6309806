/*
 * Base tool model that shows several axis-motion columns side by side. DesignList holds one
 * AxisMotionBaseToolModel per column, and AxesList holds the axes that can be linked. When a
 * column is added without an axis, it is linked to the first real axis no other column uses.
 * Adding, removing or clearing columns marks the selected target's bulk read for reconfiguration.
 * Through IBulkReadDesigner it exposes the bulk read parameters for the selected Maestro's mode
 * and the distinct axes linked in the columns. Subclasses create the columns through
 * AddAxisMotionTool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Properties;
using TargetModel = SyreLio.Target.Model.TargetModel;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
	/// <summary>
	/// "None" is ordered after every other name and the rest use string CompareTo. For example,
	/// {"B", "None", "A"} sorts to A, B, None.
	/// </summary>
	internal class AvailableTargetsComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			if (x == y)
			{
				return 0;
			}
			if ("None".Equals(x))
			{
				return 1;
			}
			if ("None".Equals(y))
			{
				return -1;
			}

			return x.CompareTo(y);
		}
	}

	public abstract class MultiAxesMotionBaseToolModel : ToolModel, IBulkReadDesigner
	{
        /// <summary>
        /// While this is true, axisMotionToolModel_RemovedEvent leaves CurrentNumOfColumns
        /// unchanged. RemoveAxisMotionTool sets it around RemoveTool.
        /// </summary>
        public bool _suppressCurrentNumOfColumnsChanging = false;
	    private ObservableCollection<TargetModel> _axesList = new ObservableCollectionEx<TargetModel>();

        /// <summary>
        /// -1 means no column count has been set yet.
        /// </summary>
        private int _currentNumOfColumns = -1;
		private int _startFromAxis = 1;
        public abstract void AddAxisMotionTool(TargetModel target = null, bool reconfigBulkRead = true);
	    private List<BulkReadParam> _bulkReadParams;

        static private readonly ILog log = LogManager.GetLogger(typeof(MultiAxesMotionBaseToolModel));
		
        /// <summary>
        /// initialize class fields
        /// </summary>
		public MultiAxesMotionBaseToolModel()
		{
			DesignList = new ObservableCollectionEx<AxisMotionBaseToolModel>();
			IsRestrictToMaxSize = true;
			IsExpendToMaxSize = true;
			MaxSizeInParent = new System.Drawing.SizeF(0.6f, 1.0f);
		}

		/// <summary>
		/// Number of axis tool models currently in the design list
		/// </summary>
		public int PreviousNumOfColumns
		{
            // This is the live column count, which can be compared with CurrentNumOfColumns to see
            // whether columns must be added or removed.
            get { return DesignList.Count; }
		}

		/// <summary>
		/// Holds the axis tool models currently shown
		/// </summary>
		public ObservableCollection<AxisMotionBaseToolModel> DesignList { get; set; }
		
		/// <summary>
		/// Holds all axes which are exist in selected MCI
		/// </summary>
		public ObservableCollection<TargetModel> AxesList
		{
			get { return _axesList; }
			set
			{
				_axesList = value;
				NotifyPropertyChanged("AxesList");
			}
		}

		/// <summary>
		/// Hold current number of columns
		/// </summary>
		public int CurrentNumOfColumns
		{
			get { return _currentNumOfColumns; }
			set
			{
			    if (_currentNumOfColumns != value)
			    {
			        _currentNumOfColumns = value;
			        NotifyPropertyChanged("CurrentNumOfColumns");
			    }
			}
		}

		/// <summary>
		/// Holds index of axes which is available to control
		/// </summary>
		public int StartFromAxis
		{
			get
			{
				return _startFromAxis;
			}
			set
			{
			    if (_startFromAxis != value)
			    {
			        _startFromAxis = value;
			        NotifyPropertyChanged("StartFromAxis");
			    }
			}
		}

	    private void SetIsRemoveEnable()
	    {
	        // The only column cannot be removed. The assignment in the lambda returns true, so All
	        // visits and enables every column.
	        if(DesignList.Count == 1)
	            DesignList[0].IsRemoveEnable = false;
	        else
                DesignList.All(d => d.IsRemoveEnable = true);
	    }

        /// <summary>
        /// set base ToolModel parametes
        /// </summary>
        /// <param name="axisMotion"></param>
		public virtual void SetParameters(AxisMotionBaseToolModel axisMotion)
		{
			axisMotion.SelectedTarget = SelectedTarget;
			axisMotion.SelectedTargets = SelectedTargets;
			axisMotion.RemovedEvent += axisMotionToolModel_RemovedEvent;
		}

        /// <summary>
        /// Remove last added ToolModel from collection
        /// </summary>
        public void RemoveAxisMotionTool(bool reconfigBulkRead = true)
        {
            // This needs at least one column, because DesignList[Count - 1] throws on an empty
            // list.
            _suppressCurrentNumOfColumnsChanging = true;
            var lastModel = DesignList[DesignList.Count - 1];
            lastModel.RemoveTool();
            _suppressCurrentNumOfColumnsChanging = false;
            if (reconfigBulkRead)
            {
                var target = SelectedTarget as IBulkReadClient;
                if (target != null)
                {
                    target.IsBulkReadNeedBeConfigured = true;
                }
            }

            SetIsRemoveEnable();
        }

        /// <summary>
        /// Add new ToolModel to collection and link it to selected Target, if it's possible
        /// </summary>
        /// <param name="axisMotion"></param>
		/// <param name="target"></param>
		/// <param name="reconfigBulkRead"></param>
		public virtual void AddAxisToList(AxisMotionBaseToolModel axisMotion, TargetModel target = null, bool reconfigBulkRead = true)
		{
            if (target == null)
            {
                // The given target wins. Without one, the next unlinked axis is used, and if that
                // is also null the column keeps its current target.
                target = GetNextTarget();
            }

            if (target != null)
            {
                axisMotion.SelectedTarget = target;
            }

			DesignList.Add(axisMotion);
			if (reconfigBulkRead)
			{
				var target1 = SelectedTarget as IBulkReadClient;
				if (target1 != null)
				{
					target1.IsBulkReadNeedBeConfigured = true;
				}
			}

		    SetIsRemoveEnable();
		}

        private TargetModel GetNextTarget()
        {
            // The default is the first axis, which is used again if every real axis is already
            // linked. For example, with AxesList [A, B, None] and a column linked to A, the result
            // is B. If A and B are both linked, the result is A.
            var newTarget = AxesList.Count == 0 ? null : AxesList[0];
            foreach (var axis in AxesList)
            {
                if (axis.Name != Resources.NoneName)
                {
                    // Columns without a selected target are skipped.
                    bool isAxisLinkAlreadyExist = DesignList.Where(a => a.SelectedTarget != null && a.SelectedTarget.Name == axis.Name).FirstOrDefault() != null;
                    if (!isAxisLinkAlreadyExist)
                    {
                        newTarget = axis;
                        break;
                    }
                }
            }

            return newTarget;
        }

        public bool IsClearDesingList { get; set; }
	    public void ClearDesingList()
	    {
            // IsClearDesingList is true only while the columns are deactivated and cleared.
            IsClearDesingList = true;
            foreach (var model in DesignList)
            {
                if (model != null)
                {
                    DeactivateAxisMotionTool(model);
                }
            }
            DesignList.Clear();
            IsClearDesingList = false;

            var target = SelectedTarget as IBulkReadClient;
            if (target != null)
            {
                target.IsBulkReadNeedBeConfigured = true;
            }
	    }
        /// <summary>
        /// Clean view
        /// </summary>
        /// <param name="baseModel"></param>
        protected virtual void DeactivateAxisMotionTool(AxisMotionBaseToolModel baseModel)
        {
            baseModel.SelectedTarget = null;
        }

        /// <summary>
        /// Remove model view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		public virtual void axisMotionToolModel_RemovedEvent(object sender, EventArgs e)
		{
			var removed = sender as AxisMotionBaseToolModel;
			if (removed == null)
			{
				return;
			}
			// The handler is unsubscribed so that a column removed from the list no longer calls
			// back into this model.
			removed.RemovedEvent -= axisMotionToolModel_RemovedEvent;
            DesignList.Remove(removed);
			var target = SelectedTarget as IBulkReadClient;
			if (target != null)
			{
				target.IsBulkReadNeedBeConfigured = true;
			}

            SetIsRemoveEnable();
		    var gmasAxisMotionToolModel = sender as GmasAxisMotionToolModel;
            if (gmasAxisMotionToolModel != null && gmasAxisMotionToolModel.StatusToolModel != null)
            { //So status code will be clean before "EnableButtonText" changed from "Disable".
                gmasAxisMotionToolModel.StatusToolModel.SelectedTarget = null; 
                
            }
            
            // Only removals started by the column itself lower the count. Removals through
            // RemoveAxisMotionTool keep it.
            if(!this._suppressCurrentNumOfColumnsChanging)
			    CurrentNumOfColumns--;
		}

		/// <summary>
		/// Holds configuration for Bulk Read
		/// </summary>
		public List<BulkReadParam> BulkReadParams
		{
			// Only the two-buffer (extended cyclic PDO) bulk read mode has parameters; every other mode, or a
			// non-Maestro target, gives null.
			get
			{
				var target = SelectedTarget as MaestroTargetModel;
				if (target == null || (target.GMASBulkReadWorkingMode != GmasBulkReadModes.TwoBuffers))
				{
					return null;
				}
				if (_bulkReadParams == null)
				{
					// The parameters are created once and cached. Creating them marks the bulk
					// read for reconfiguration.
					_bulkReadParams = BulkReadClientHelper.CreateParams(target.GMASBulkReadWorkingMode);
					target.IsBulkReadNeedBeConfigured = true;
				}
			
				return _bulkReadParams;
			}

			set {}
		}

		/// <summary>
		/// Holds axis links for Bulk read
		/// </summary>
		public List<TargetModel> BulkReadConfig
		{
			get
			{
				// With no columns the result is null rather than an empty list.
				if (DesignList == null || DesignList.Count == 0)
				{
					return null;
				}
				var result = new List<TargetModel>();
			    foreach (var designView in DesignList)
			    {
                    TargetModel axis = designView.SelectedTarget;
			        // Columns without an IGmasNodeModel axis, including those with no target, are
			        // skipped, and each AxisReference appears once. For example, two columns
			        // linked to the same axis add one entry.
			        if ((axis is IGmasNodeModel) && !BulkReadClientHelper.Contains(result, ((IGmasNodeModel)axis).AxisReference))
			        {
			            result.Add(axis);
			        }
			    }

			    return result;
			}

		    set {}
		}
	}
}
