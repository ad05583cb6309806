using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.Model;
using System;

namespace SyreLio.Tuner.CurrentPageModel.Model
{
    /// <summary>
    /// Holds plot options shared by current-loop pages; PlotChangedEvent is raised only when
    /// OnPlotChanged is called, not by the BodeChart or PlotType setters.
    /// </summary>
    public class CurrentBasePageModel : BaseWithRecorderPageModel
    {
		public event EventHandler PlotChangedEvent;

		#region Fields

		/// <summary>
		/// Defaults to the bode view, so a new page shows frequency response rather than a time
		/// chart.
		/// </summary>
		private bool _bodeChart = true;

		private SyreLio.Tuner.Model.CurrentPageModel.CurrentPlotType _plotType =
			SyreLio.Tuner.Model.CurrentPageModel.CurrentPlotType.Plant;

		private TunerGenericModel _genericModel;

		#endregion

		public CurrentBasePageModel()
		{
		}

		#region Properties

		/// <summary>
		/// Generic tuner model.
		/// </summary>
		public TunerGenericModel GenericModel
		{
			get { return _genericModel; }
			set { _genericModel = value; }
		}

		/// <summary>
		/// If checked, plot the experiment as a bode chart. If unchecked, plot as a time chart.
		/// </summary>
		public bool BodeChart
		{
			get { return _bodeChart; }
			set
			{
				if (_bodeChart != value)
				{
					_bodeChart = value;
					OnPropertyChanged("BodeChart");
				}
			}
		}
		
		/// <summary>
		/// Settings one of the plot types should be shown
		/// </summary>
		public SyreLio.Tuner.Model.CurrentPageModel.CurrentPlotType PlotType
		{
			get { return _plotType; }
			set
			{
				if (_plotType != value)
				{
					_plotType = value;
					OnPropertyChanged("PlotType");
				}
			}
		}

		/// <summary>
		/// return the relevant plant types that should be plotted (or shown in table) of the current experiment
		/// </summary>
		public virtual CurrentPlantIdentType[] RelevantPlantTypes
		{
			get
			{
				// The base page plots only the identified plant; derived pages override this to
				// add or replace plant types.
				return new[] { CurrentPlantIdentType.Plant };
			}
		} 


		#endregion

		public void OnPlotChanged()
		{
			// Copying the delegate is not done here, so a handler removed on another thread
			// between the null check and the call can still race; raise it from the UI thread.
			if (PlotChangedEvent != null)
			{
				PlotChangedEvent(this, EventArgs.Empty);
			}
		}
	}
}
