/*
 * Ribbon panel for current-loop plants that owns a PlantsControlViewModel, runs load and save
 * commands from the command repository, and keeps the plant list type in step with the open tuner
 * page. Plant selection changes from the control are forwarded to a page that records plants.
 * Plant list changes are raised on the generic model as a controller-and-plant change, which
 * returns through ControllerAndPlantChangedEvent and copies the current plant idents into the
 * control. On a Bode verification page the panel also watches the page model's ShowDesign property
 * to switch between the verification-only list and the list of all plants.
 */
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tuner.ViewModel;
using System;
using SyreLio.Core.WPF;
using SyreLio.Core.Base.Prism;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model.CurrentPageModel;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class CurrentPlantsPanel : TunerPanelBase
    {
        #region Members

        /// <summary>
        /// Page model of the last CurrentBaseVM page. Its PropertyChanged is subscribed only while
        /// a Bode verification page is open.
        /// </summary>
        private CurrentBasePageModel pageModel;

        /// <summary>
        /// Both command flags start true and nothing in this class changes them, so load and save
        /// are always enabled.
        /// </summary>
        private bool _loadPlantsCommandCanExec = true;
        private bool _saveAllPlantsCommandCanExec = true;
        private PlantsControlViewModel _plantsControlVM;

        #endregion Members

        #region Properties

        public override string Name
        {
            get { return "CurrentPlantsPanel"; }
        }

        public PlantsControlViewModel PlantsControlVM
        {
            get { return _plantsControlVM; }
            set
            {
                _plantsControlVM = value;
                OnPropertyChanged("PlantsControlVM");
            }
        }
        #endregion Properties

        #region Commands
        public ICommand LoadPlantsCommand { get; set; }
     
        public ICommand SaveAllPlantsCommand { get; set; }
        #endregion Commands

        #region Constructor

        /// <summary>
        /// Handlers are attached to the control view model once, for the panel's lifetime.
        /// </summary>
        public CurrentPlantsPanel()
        {
            LoadPlantsCommand = new RelayCommand(LoadPlantsCommandExec, LoadPlantsCommandCanExec);
     
            SaveAllPlantsCommand = new RelayCommand(SaveAllPlantsCommandExec, SaveAllPlantsCommandCanExec);

            PlantsControlVM = new PlantsControlViewModel();
            PlantsControlVM.PlantsChangedEvent += plantControl_PlantSelectedChangedEvent;
            PlantsControlVM.SelectedPlantChangedEvent += PlantsControlVM_SelectedPlantChangedEvent;
        }

        #endregion Constructor

        #region RelayCommands

		#region LoadPlantsCommand
		/// <summary>
		/// The whole tool model is passed to the repository's LoadPlantsCommand.
		/// </summary>
		private void LoadPlantsCommandExec()
		{
			ICommand command = CommandRepository.Instance.GetCommand(typeof(LoadPlantsCommand));
            command.Execute(ToolModel);
		}

		#endregion LoadPlantsCommand


		#region SaveAllPlantsCommand
		private void SaveAllPlantsCommandExec()
		{
            // Requires the current page to be a CurrentBaseVM. Otherwise nothing is saved.
            CurrentBaseVM page = ToolModel.CurrentPage as CurrentBaseVM;
            if (page == null)
            {
                return;
            }

			// AllFocused is raised around the save and dropped afterwards. The save command
			// receives the page model rather than the tool model.
			ToolModel.AllFocused = true;

			ICommand command = CommandRepository.Instance.GetCommand(typeof(SavePlantsCommand));
            CurrentBasePageModel _pageModel = page.Model;
			command.Execute(_pageModel);

			ToolModel.AllFocused = false;
		}
		#endregion SaveAllPlantsCommand


		#region Can exec functions

		private bool LoadPlantsCommandCanExec()
		{
			return _loadPlantsCommandCanExec;
		}

		private bool SaveAllPlantsCommandCanExec()
		{
			return _saveAllPlantsCommandCanExec;
		}
		#endregion Can exec functions


		#endregion RelayCommands


        /// <summary>
        /// Forwards both the newly selected and the previously selected plant names. Pages that do
        /// not implement IPageWithRecorder ignore the change.
        /// </summary>
        private void PlantsControlVM_SelectedPlantChangedEvent(object sender, SelectedPlantChangedEventArgs e)
        {
            IPageWithRecorder page = ToolModel.CurrentPage as IPageWithRecorder;
            if (page != null)
            {
                page.SelectPlant(e.SelectedPlantName, e.UnSelectedPlantName);
            }
        }

		/// <summary>
		/// Raises the generic model's controller-and-plant change, which this panel also handles,
		/// so the control's plant idents are refreshed from the params model.
		/// </summary>
		private void plantControl_PlantSelectedChangedEvent(object sender, EventArgs e)
		{
            if (ToolModel != null)
            {
                ToolModel.GenericModel.OnCurrentControllerAndPlantChanged();
            }
		}

        /// <summary>
        /// Subscribe and unsubscribe must stay paired so the generic-model handler is not attached
        /// twice.
        /// </summary>
        protected override void SubscribeToolModelEvents()
        {
            base.SubscribeToolModelEvents();

            ToolModel.GenericModel.CurrentControllerAndPlantChangedEvent += ControllerAndPlantChangedEvent;
        }

        protected override void UnsubscribeToolModelEvents()
        {
            base.UnsubscribeToolModelEvents();

            ToolModel.GenericModel.CurrentControllerAndPlantChangedEvent -= ControllerAndPlantChangedEvent;
        }

        private void ControllerAndPlantChangedEvent(object sender, EventArgs e)
        {
            PlantsControlVM.CurrentPlantIdents = ToolModel.ParamsModel.CurrentPlantIdents;
        }

        /// <summary>
        /// The PropertyChanged handler is removed from the previous page model before anything
        /// else, so it is not left on an old page. Design and identification pages use the
        /// identification plant list, and any other page ID leaves the plant type unchanged.
        /// </summary>
        protected override void toolModel_CurrentPageChanged(object sender, EventArgs args)
        { 
            if (pageModel != null)
            {
                pageModel.PropertyChanged -= PageModel_PropertyChanged;
            }
            if (ToolModel.CurrentPage != null && ToolModel.CurrentPage is CurrentBaseVM)
            {
                pageModel = (ToolModel.CurrentPage as CurrentBaseVM).Model;
            }

            switch (ToolModel.CurrentTunerPage.TunerPageID)
            {
                case TunerPageModelID.CurrentDesign:
                case TunerPageModelID.CurrentIdentification:
                    PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.CurrentIdentification;
                    break;
                case TunerPageModelID.CurrentBodeVerification:
                    // pageModel here is the one just taken from the current page, provided that
                    // page is a CurrentBaseVM.
                    pageModel.PropertyChanged += PageModel_PropertyChanged;
                    SetBodeVerificationPlantType();
                    break;
            }
        }

        /// <summary>
        /// Only ShowDesign matters; other property names are ignored.
        /// </summary>
        void PageModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ShowDesign":
                    SetBodeVerificationPlantType();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ShowDesign true selects the combined CurrentAll list, and false selects the
        /// verification-only list. pageModel is expected to be a CurrentBodeVerificationPageModel
        /// here.
        /// </summary>
        private void SetBodeVerificationPlantType()
        {
            CurrentBodeVerificationPageModel bodeVerificationModel = pageModel as CurrentBodeVerificationPageModel;
            if (bodeVerificationModel.ShowDesign)
            {
                PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.CurrentAll;
            }
            else
            {
                PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.CurrentVerification;
            }
        }
    }
}
