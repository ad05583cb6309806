/*
 * Hosts the application-tools tree and links page models to page views by page name. Assigning
 * Views starts a background worker, which queues recorder setup for each recorder-capable view
 * back onto the UI dispatcher at idle priority. Assigning ToolModel unregisters events for the old
 * model and pushes each page model, recursively, into the view registered under its name. It then
 * initialises the view model's tree and registers events again. Views must already be set when a
 * ToolModel with pages is assigned, because UpdatePageModel reads it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.View;
using SyreLio.Recorder.View;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;
using SyreLio.ApplicationTools.Model.CoggingCompensation;

namespace SyreLio.ApplicationTools.View
{
	public partial class ApplicationToolsToolView : UserControl, IToolView, IHelpService
	{
		private Dictionary<string, IPageView> _views;
		private ApplicationToolsToolModel _toolModel;
		/// <summary>
		/// Lets InitRecorder be queued on the UI thread through Dispatcher.BeginInvoke.
		/// </summary>
		private delegate void InitRecoderDelegate(IPageViewWithRecorder recorderView);

		public Dictionary<string, IPageView> Views
		{
			get { return _views; }
			set
			{
				_views = value;
				InitRecorderInViews();
			}
		}

		public ApplicationToolsToolView()
		{
			InitializeComponent();
		}

		#region IToolView Members

		public IToolModel ToolModel
		{
			get { return _toolModel; }
			set
			{
				if (_toolModel != null)
				{
					UnregisterModelEvents();
				}

				_toolModel = value as ApplicationToolsToolModel;

				if (_toolModel != null)
				{
					UpdatePageModels(_toolModel.Pages);
					var vm = DataContext as ApplicationToolsVM;
					if (vm != null)
					{
						if (DataContext != null)
						{
							vm.ToolModel = _toolModel;
						}
						vm.InitializeTree();
					}
					RegisterModelEvents();
				}
			}
		}

		private void UpdatePageModels(List<IPageModel> pageModels)
		{
			if (pageModels != null)
			{				
				// The foreach casts every element to ParametersPageModel, so an element of another
				// type throws InvalidCastException.
				foreach (ParametersPageModel pageModel in pageModels)
				{
					UpdatePageModel(pageModel);
				}
			}
		}

		private void UpdatePageModel(IPageModel pageModel)
		{
			if (pageModel != null)
			{
				// A page without a view of the same name is skipped, but its child pages are still
				// visited.
				if (Views.ContainsKey(pageModel.Name))
				{
					Views[pageModel.Name].PageModel = pageModel;
				}
				UpdatePageModels(pageModel.Pages);
			}
		}

		private void RegisterModelEvents()
		{
			var vm = DataContext as ApplicationToolsVM;
			if (vm != null)
			{
				vm.RegisterModelEvents();
			}
		}

		private void UnregisterModelEvents()
		{
			var vm = DataContext as ApplicationToolsVM;
			if (vm != null)
			{
				vm.UnregisterModelEvents();
			}
		}

		#endregion

		#region Recorder

		private void InitRecorderInViews()
		{
			// The worker thread only enumerates the views. The recorder controls are created on
			// the dispatcher, because WPF controls belong to the UI thread.
			var worker = new BackgroundWorker();
			worker.DoWork += Worker_DoWork;
			worker.RunWorkerAsync();
		}

		void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Thread-pool threads are reused and a thread's name can only be set once, so it is
			// named only when it has no name yet.
			if (Thread.CurrentThread.Name == null)
			{
				Thread.CurrentThread.Name = "Init Tuner Recorders";
			}

			foreach (var view in Views.Values)
			{
				var recorderView = view as IPageViewWithRecorder;
				if (recorderView != null)
				{					
					// SystemIdle priority runs each setup after pending UI work, so the window
					// stays responsive while recorders are built.
					Dispatcher.BeginInvoke(new InitRecoderDelegate(InitRecorder), DispatcherPriority.SystemIdle, recorderView);
				}
			}
		}

		private void InitRecorder(IPageViewWithRecorder recorderView)
		{
			// Views that already have a recorder keep it, so assigning Views again does not
			// replace existing recorder controls.
			if (recorderView.RecorderContent == null)
			{
				string helpKey = null;
				// The help key is only filled in for a TunerToolModel. Otherwise the recorder gets
				// a null key.
				if (ToolModel is TunerToolModel)
				{
					helpKey = (ToolModel as TunerToolModel).GetHelpKey(recorderView.PageModel as TunerPageModel);
				}
				recorderView.RecorderContent = new RecorderViewExt { ShowCloseButton = false, HelpKey = helpKey };
				var vm = recorderView.PageModel as IPageWithRecorder;
				if (vm != null)
				{
					recorderView.RecorderContent.ToolModel = vm.GetRecorderToolModel();
				}
			}
		}
		#endregion
		#region IHelpService Members

		public string HelpKey
		{
			get
			{
				return ToolModel.HelpKey;
			}
		}

		#endregion

	}
}
