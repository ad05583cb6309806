/*
 * Refreshes a tuner page's drive data on each page update and reports connection and chart changes
 * to listeners. UpdatePage marks parameter changes as coming from the tool, fetches data on the UI
 * thread under a wait cursor when the tool is visible, then runs the base update.
 */
using System.Windows.Input;
using SyreLio.Tuner.Model;
using System.Windows;
using System;

namespace SyreLio.Tuner.ViewModel
{
	public abstract class TunerBaseVM : TunerPageModel
	{
		private bool  _hasCharts = false;

		public bool IsConnected
		{
			get
			{
				return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected;
			}
		}
		public bool HasCharts
		{
			get
			{
				return _hasCharts;
			}
			set
			{
				// The event fires only on an actual change, so setting the same value again raises
				// nothing.
				if (_hasCharts != value)
				{
					_hasCharts = value;
					OnHasChartsChanged();
				}
			}
		}
		public override void UpdatePage(UpdateSource source)
		{
			// The connection state is re-announced only while this page is the current one.
			if (IsCurrentPage)
				RaisePropertyChanged("IsConnected");
			if (ToolModel != null)
				ToolModel.ParamChangingByTool = true;
			// The finally block resets the tool flag even if GetDriveData throws.
			try
			{
				if (ToolModel != null && ToolModel.Visible)
				{
					WaitGetDriveData(source);
				}
			}
			finally
			{
				if (ToolModel != null)
					ToolModel.ParamChangingByTool = false;
			}
			base.UpdatePage(source);
			if (source == UpdateSource.TargetConnection)
				OnConnectedChanged();
		}

		protected virtual void OnConnectedChanged() { }

		private void WaitGetDriveData(UpdateSource source)
		{
			// Invoke blocks the caller until GetDriveData finishes on the UI thread.
			Application.Current.Dispatcher.Invoke(() =>
			{
				Mouse.OverrideCursor = Cursors.Wait;
				try
				{
						GetDriveData(source);
				}
				finally
				{
					Mouse.OverrideCursor = null;
				}
			});
		}
		public abstract void GetDriveData(UpdateSource source);
		delegate void WaitGetDriveDataDelegate(UpdateSource source);

		public event ChartTitleChangedHandler ChartTitleChangedEvent;

		public void OnChartTitleChanged(int chartIndx, String chartTitle)
		{
			if (ChartTitleChangedEvent != null)
			{
				ChartTitleChangedEvent(chartIndx, chartTitle);
			}
		}

		public event EventHandler HasChartsChangedEvent;

		private void OnHasChartsChanged()
		{
			if (HasChartsChangedEvent != null)
			{
				HasChartsChangedEvent(this, EventArgs.Empty);
			}
		}

		public virtual void ClearCharts()
		{
		}
	}
}
