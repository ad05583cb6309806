/*
 * Hosts the tuner pages in a WPF control. It maps page names to page views, gives each page model
 * in the tool model's page tree to the view with the same name, and keeps the TunerToolVM found in
 * DataContext in step with that model. Events of every page model are hooked when a tool model is
 * set and unhooked before it is replaced. Recorder views for pages are built lazily on the
 * dispatcher, either at idle priority after Views is assigned or when a page first becomes
 * current, whichever happens first.
 */
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.View.Tools;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreLio.Recorder.View;
using SyreLio.Tuner.View.AutoTuning;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Core.Model;
using SyreLio.Tuner.ViewModel;
using System.ComponentModel;

namespace SyreLio.Tuner.View
{
	public partial class TunerToolView : UserControl, IToolView, IHelpService
	{
        /// <summary>
        /// Keyed by page model Name. UpdatePageModel and PageModel_PropertyChanged look views up by
        /// this key, so a page whose name has no entry simply gets no view.
        /// </summary>
        Dictionary<string, IPageView> _views = null;

        public Dictionary<string, IPageView> Views
        {
            get 
            { 
                return _views; 
            }
            set 
            { 
                _views = value;
                // Returns at once, because the recorder views are created later on the UI thread
                // through the dispatcher. InitRecorder's null check means that scheduling the same
                // view more than once still builds only one recorder.
                InitRecorderInViews(); // RecorderView creation takes relatively long time and loads the UI main thread. 
                                                    // We want to have the RecorderViews initializatio spread in time and to take this job to the worker threade 
            }
        }

        IToolModel _toolModel = null;
		public IToolModel ToolModel
		{
			set
			{
                // Unhook from the old model first. UnregisterModelEvents reads the page tree
                // through TunerToolModel, which reads _toolModel, so it must run before the field
                // changes.
                if (_toolModel != null) UnregisterModelEvents();
				_toolModel = value;
                if (_toolModel != null)
                {
                    TunerToolVM tunerToolVM = DataContext as TunerToolVM;
                    // The view model builds its pages before the views receive their models. A
                    // tool model that is not a TunerToolModel reaches InitPages as null.
                    if (tunerToolVM != null) tunerToolVM.InitPages(_toolModel as TunerToolModel);
                    // Requires Views to be set, since UpdatePageModel indexes it for each page in
                    // the tree.
                    UpdatePageModels(TunerToolModel.Pages);
                    TunerToolModel.UpdateCardinalPageModels();
                    if (tunerToolVM != null)
                    {
                        tunerToolVM.ToolModel = TunerToolModel;
                        tunerToolVM.InitializeTree();
                    }
                    // Hooks every page of the new tree at all depths, then the view model's own
                    // handlers.
                    RegisterModelEvents();
                }
			}
			get
			{
				return _toolModel;
			}
		}

        public TunerToolModel TunerToolModel
        {
            get
            {
                return ToolModel as TunerToolModel;
            }
        }

        /// <summary>
        /// Walks the page tree depth first through UpdatePageModel. Every element must be a
        /// TunerPageModel, or the foreach cast throws InvalidCastException.
        /// </summary>
        private void UpdatePageModels(List<IPageModel> pageModels)
        {
            if (pageModels != null)
                foreach (TunerPageModel pageModel in pageModels)
                {
                    UpdatePageModel(pageModel);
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
            RegisterPageModelsEvents(TunerToolModel.Pages, true);
            TunerToolVM tunerToolVM = DataContext as TunerToolVM;
            if (tunerToolVM != null) tunerToolVM.RegisterModelEvents();
        }
        private void UnregisterModelEvents()
        {
            RegisterPageModelsEvents(TunerToolModel.Pages, false);
            TunerToolVM tunerToolVM = DataContext as TunerToolVM;
            if (tunerToolVM != null) tunerToolVM.UnregisterModelEvents();
        }
        private void RegisterPageModelsEvents(List<IPageModel> pages, bool register)
        {
            if (pages != null)
                foreach (TunerPageModel page in pages)
                {
                    RegisterPageModelEvents(page, register);
                }
        }
        /// <summary>
        /// Removal uses a new delegate with the same target and method, which compares equal to the
        /// one added, so -= detaches it. The recursive call at the end hooks or unhooks the whole
        /// subtree.
        /// </summary>
        private void RegisterPageModelEvents(TunerPageModel pageModel, bool register)
        {
            if (register)
            {
                pageModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PageModel_PropertyChanged);
                pageModel.RebuildTreeEvent += new RebuildTree(RebuildTree);
            }
            else
            {
                pageModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PageModel_PropertyChanged);
                pageModel.RebuildTreeEvent -= new RebuildTree(RebuildTree);
            }
            RegisterPageModelsEvents(pageModel.Pages, register);
        }

        /// <summary>
        /// Builds a page's recorder the first time that page becomes current, without waiting for
        /// the idle-priority queue.
        /// </summary>
        void PageModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsCurrentPage" :
                    TunerPageModel pageModel = sender as TunerPageModel;
                    if (pageModel != null && pageModel.IsCurrentPage)
                    {
                        if (Views.ContainsKey(pageModel.Name))
                        {
                            var pageView = Views[pageModel.Name] as IPageViewWithRecorder;
                            if (pageView != null && pageView.RecorderContent == null) InitRecorder(pageView);

                            // Detaching makes this a one-shot per page. It happens only when a
                            // view exists for the page; otherwise the handler keeps listening.
                            pageModel.PropertyChanged -= new PropertyChangedEventHandler(PageModel_PropertyChanged);
                        }
                    }
                    break; 
            }
        }

		/// <summary>
		/// Raised by a page model's RebuildTreeEvent. The argument is not used: the whole tree is
		/// rebuilt and the apply/revert state refreshed.
		/// </summary>
		public void RebuildTree(ParametersPageModel pageModel)
        {
            TunerToolVM tunerToolVM = DataContext as TunerToolVM;
            if (tunerToolVM != null) tunerToolVM.InitializeTree();
            TunerToolModel.UpdateApplyRevert();
        }

        public string HelpKey
        {
            get
            {
                // Needs a tool model; with ToolModel null this throws NullReferenceException.
                return ToolModel.HelpKey;
            }
        }

        public TunerToolView()
        {
            // With a null value the setter only stores null and registers nothing.
            ToolModel = null;
            InitializeComponent();
        }

        private void InitViews()
        {
            // Keys must match the page models' Name values. Add throws ArgumentException on a
            // duplicate key.
            Views = new Dictionary<string, IPageView>();
            // Static views are constructed here
            Views.Add("ApplicationSettings", new ApplicationSettingsPageView());
            Views.Add("MotorSettings", new MotorPageControl());
            Views.Add("FeedbackSettings", new FeedbackPageControl());
            Views.Add("CurrentLimits", new CurrentLimitsPageControl());
            Views.Add("VelocityAndPositionLimits", new MotionLimitsPageControl());
            Views.Add("Protections", new ProtectionsPageControl());
            Views.Add("Brakes", new BrakesPageControl());
            Views.Add("SettlingWindowParameters", new SettlingWindowParametersPageControl());
            Views.Add("InputsAndOutputs", new InputAndOutputPageControl());
            Views.Add("CurrentIdentification", new CurrentIdentificationPageControl());
            Views.Add("CommutationPage", new CommutationPageControl());
            Views.Add("StepperClosedLoopPage", new StepperClosedLoopPageControl());
            Views.Add("SensorCalibration", new SensorCalibrationPageControl());
            Views.Add("AutoTuning", new AutoTuningPageControl());
            Views.Add("CurrentDesign", new CurrentDesignPageControl());
            Views.Add("CurrentVerification", new CurrentVerificationControl());
            Views.Add("CurrentBodeVerification", new CurrentBodeVerificationControl());
            Views.Add("CurrentMonitor", new CurrentMonitorPageControl());
            Views.Add("VelocityPositionIdentification", new VelocityPositionIdentificationPageControl());
            Views.Add("VelocityPositionDesign", new VelocityPositionDesignPageControl());
            Views.Add("Scheduling", new SchedulingPageControl());
            Views.Add("VelocityPositionVerification", new VelocityPositionSchedulingPageControl());
            Views.Add("VelocityPositionBodeVerification", new VelocityPositionBodeVerificationPageControl());
            Views.Add("GantryIdentification", new GantryIdentificationControl());
            Views.Add("GantryDesign", new GantryDesignPageControl());
            Views.Add("DriveUserUnits", new DriveUserUnitsPageControl());
            Views.Add("DisplayUserUnits", new DisplayUserUnitsPageControl());
            Views.Add("Summary", new SummaryPageControl());
        }
        private void InitRecorderInViews()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += Worker_DoWork;
            worker.RunWorkerAsync();
        }
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Thread.Name can be set only once, and pool threads are reused, so a name is given
            // only when the thread has none.
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "Init Tuner Recorders"; // To help debugging
            foreach (IPageView view in Views.Values)
            {
                if (view is IPageViewWithRecorder)
                {
                    IPageViewWithRecorder recorderView = view as IPageViewWithRecorder;
                    // SystemIdle priority queues each recorder's creation as a separate item that
                    // runs only when the dispatcher has nothing more urgent. The worker itself
                    // only enumerates the views and posts these items.
                    Dispatcher.BeginInvoke((InitRecoderDelegate)InitRecorder, DispatcherPriority.SystemIdle, recorderView);
                }
            }
        }

        /// <summary>
        /// A typed delegate is needed because Dispatcher.BeginInvoke takes a Delegate plus its
        /// arguments.
        /// </summary>
        private delegate void InitRecoderDelegate(IPageViewWithRecorder recorderView);
        private void InitRecorder(IPageViewWithRecorder recorderView)
        {
            // This guard makes repeat calls harmless, since both the idle queue and
            // PageModel_PropertyChanged may reach the same view.
            if (recorderView.RecorderContent == null)
            {
                string helpKey = null;
                if (ToolModel is TunerToolModel)
                    helpKey = (ToolModel as TunerToolModel).GetHelpKey(recorderView.PageModel as TunerPageModel);
                recorderView.RecorderContent = new RecorderViewExt() { ShowCloseButton = false, HelpKey = helpKey };
                var recorderSource = recorderView.PageModel as IPageWithRecorder;
                // Without an IPageWithRecorder page model, the recorder view is created but given
                // no tool model.
                if (recorderSource != null) recorderView.RecorderContent.ToolModel = recorderSource.GetRecorderToolModel();
            }
        }
    }
}
