/*
 * Ribbon panel that links a plants control view model to the tuner's current velocity/position
 * page. Its two relay commands fetch load and save commands from the command repository and run
 * them on the current page's model. Plant list changes travel both ways: the control's changes go
 * to the generic model, and model change events refill the control's plant identifiers. On each
 * page change the panel picks the plant type shown, and on Bode verification pages it watches the
 * page model so loop mode or design toggles switch that type.
 */
using System;

using SyreLio.Controller.Command;

using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Command.VelocityPosition;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class VelocityPlantsPanel : TunerPanelBase
    {
        #region Fields

        /// <summary>
        /// Model of the last velocity/position page seen; kept so its PropertyChanged handler can
        /// be detached on the next page change.
        /// </summary>
        VelocityPositionBaseModel pageModel;

        bool modelUpdate;

        #endregion // Fields

        #region Properties

        public override string Name
        {
            get
            {
                return "VelocityPlantsPanel";
            }
        }

        private SyreLio.Tuner.ViewModel.PlantsControlViewModel _plantsControlVM;
        public SyreLio.Tuner.ViewModel.PlantsControlViewModel PlantsControlVM
        {
            get
            {
                return _plantsControlVM;
            }

            set
            {
                _plantsControlVM = value;
                // Raised so bindings pick up a newly assigned control view model.
                OnPropertyChanged("PlantsControlVM");
            }
        }

        public System.Windows.Input.ICommand LoadPlantsCommand { get; set; }
        /// <summary>
        /// Each command stays enabled while its flag is true; the can-execute methods below just
        /// return these flags.
        /// </summary>
        bool _loadPlantsCommandCanExec = true;

        public System.Windows.Input.ICommand SaveAllPlantsCommand { get; set; }
        bool _saveAllPlantsCommandCanExec = true;

        #endregion // Properties

        #region CTOR

        /// <summary>
        /// Commands and handlers are wired here once, so a new PlantsControlViewModel assigned
        /// later through the setter would not carry these subscriptions.
        /// </summary>
        public VelocityPlantsPanel()
        {
            // Create commands
            LoadPlantsCommand = new GalaSoft.MvvmLight.Command.RelayCommand(LoadPlantsCommandExec, LoadPlantsCommandCanExec);
            SaveAllPlantsCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SaveAllPlantsCommandExec, SaveAllPlantsCommandCanExec);

            // Create PlantsControlViewModel instance
            PlantsControlVM = new PlantsControlViewModel();

            PlantsControlVM.PlantsChangedEvent += new EventHandler(plantControl_PlantSelectedChangedEvent);

            // Add hendlers
            PlantsControlVM.SelectedPlantChangedEvent += PlantsControl_SelectedPlantChangedEvent;
        }

        #endregion // CTOR

        #region Methods

        private void LoadPlantsCommandExec()
        {
            // The repository lookup is cast to the concrete type and happens before the page
            // check, so it runs even when nothing is loaded.
            LoadVelocityPlantsCommand lvpc = (LoadVelocityPlantsCommand)CommandRepository.Instance.GetCommand(typeof(LoadVelocityPlantsCommand));

            // Requires the current page to be a VelocityPositionBaseVM. Otherwise nothing is loaded.
            VelocityPositionBaseVM page = ToolModel.CurrentPage as VelocityPositionBaseVM;
            if (page == null)
            {
                return;
            }
            VelocityPositionBaseModel model = page.Model;
            lvpc.Execute(model);
        }

        private void SaveAllPlantsCommandExec()
        {
            // Same guard as loading: a page that is not a VelocityPositionBaseVM makes the save a
            // no-op, and AllFocused is left untouched.
            VelocityPositionBaseVM page = ToolModel.CurrentPage as VelocityPositionBaseVM;
            if (page == null)
            {
                return;
            }

            // AllFocused is raised only for the duration of the save command and lowered right
            // after it returns.
            ToolModel.AllFocused = true;

            SaveVelocityPlantsCommand svpc = (SaveVelocityPlantsCommand)CommandRepository.Instance.GetCommand(typeof(SaveVelocityPlantsCommand));

            VelocityPositionBaseModel model = page.Model;
            svpc.Execute(model);

            ToolModel.AllFocused = false;
        }
        private bool LoadPlantsCommandCanExec() { return _loadPlantsCommandCanExec; }
        private bool SaveAllPlantsCommandCanExec() { return _saveAllPlantsCommandCanExec; }


        /// <summary>
        ///  Selection change hendler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PlantsControl_SelectedPlantChangedEvent(object sender, SelectedPlantChangedEventArgs e)
        {
            // Only pages that implement IPageWithRecorder react; both the new and the previous
            // plant names are passed so the page can switch from one to the other.
            IPageWithRecorder iPageWithRecorder = ToolModel.CurrentPage as IPageWithRecorder;

            if (iPageWithRecorder != null)
            {
                iPageWithRecorder.SelectPlant(e.SelectedPlantName, e.UnSelectedPlantName);
            }
        }

        void ParamsModel_ControllerAndPlantChangedEvent(object sender, EventArgs e)
        {
            // Both controller/plant events and the plant change event funnel here, and each
            // refreshes the whole identifier list from ParamsModel rather than applying the single
            // change.
            PlantsControlVM.VelocityPlantIdents = ToolModel.ParamsModel.VelocityPlantIdents;
        }

        #endregion // Methods

        protected override void SubscribeToolModelEvents()
        {
            base.SubscribeToolModelEvents();
            // The same handler is attached to two events, and UnsubscribeToolModelEvents detaches
            // both in the same way.
            ToolModel.GenericModel.VelocityControllerAndPlantChangedEvent += ParamsModel_ControllerAndPlantChangedEvent;
            ToolModel.GenericModel.VelocityGeneralData.VelocityPlantChangedEvent += ParamsModel_ControllerAndPlantChangedEvent;
        }

        protected override void UnsubscribeToolModelEvents()
        {
            base.UnsubscribeToolModelEvents();
            ToolModel.GenericModel.VelocityControllerAndPlantChangedEvent -= ParamsModel_ControllerAndPlantChangedEvent;
            ToolModel.GenericModel.VelocityGeneralData.VelocityPlantChangedEvent -= ParamsModel_ControllerAndPlantChangedEvent;
        }

        void plantControl_PlantSelectedChangedEvent(object sender, EventArgs e)
        {
            // Forwards plant list edits from the control to the generic model, guarded because the
            // control can raise this before a tool model is attached.
            if (ToolModel != null)
            {
                ToolModel.GenericModel.OnVelocityPlantChanged();
            }

        }

        #region INotifyPropertyChanged Members - External Models Propagation

        protected void OnPropertyChanged(String property)
        {
            // With no subscribers the event field is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion // INotifyPropertyChanged Members

        protected override void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            modelUpdate = true;
            // Detaching first means at most one page model is watched; if the new page is not a
            // velocity/position page, pageModel keeps the old, now detached model.
            if (pageModel != null)
            {
                pageModel.PropertyChanged -= PageModel_PropertyChanged;
            }

            if (ToolModel.CurrentPage != null && ToolModel.CurrentPage is VelocityPositionBaseVM)
            {
                pageModel = ((VelocityPositionBaseVM)ToolModel.CurrentPage).Model;
            }

            // Page IDs not listed leave PlantsCurrType as it was, for example Gantry stays in
            // effect after leaving a gantry page for an unlisted one.
            switch (ToolModel.CurrentTunerPage.TunerPageID)
            {
                case TunerPageModelID.GantryIdentification:
                case TunerPageModelID.GantryDesign:
                    this.PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.Gantry;
                    break;
                case TunerPageModelID.VelocityPositionBodeVerification:
                    // Only Bode verification subscribes, because its plant type depends on live
                    // LoopMode and ShowDesign values rather than on the page alone.
                    pageModel.PropertyChanged += PageModel_PropertyChanged;
                    SetBodeVerificationPlantType();
                    break;
                case TunerPageModelID.VelocityPositionIdentification:
                case TunerPageModelID.AutoTuning:
                case TunerPageModelID.VelocityPositionDesign:
                    PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.Velocity;
                    break;
            }
            modelUpdate = false;
        }

        void PageModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only these two properties feed SetBodeVerificationPlantType, so other property
                // changes are ignored.
                case "LoopMode":
                case "ShowDesign":
                    SetBodeVerificationPlantType();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks one of four types from loop mode and design flag. For example, Velocity with
        /// ShowDesign gives VelocityVerificationWithDesign, and any other mode without design gives
        /// PositionVerification. The cast requires pageModel to be the Bode verification model.
        /// </summary>
        private void SetBodeVerificationPlantType()
        {
            VelocityPositionBodeVerificationModel model = (VelocityPositionBodeVerificationModel)pageModel;
            // Any loop mode other than Velocity, such as Position, falls into the position branch.
            if (model.LoopMode == Loop.Velocity)
            {
                PlantsControlVM.PlantsCurrType = model.ShowDesign ? PlantsControlViewModel.PlantsType.VelocityVerificationWithDesign : PlantsControlViewModel.PlantsType.VelocityVerification;
            }
            else
            {
                PlantsControlVM.PlantsCurrType = model.ShowDesign ? PlantsControlViewModel.PlantsType.PositionVerificationWithDesign : PlantsControlViewModel.PlantsType.PositionVerification;
            }
        }
    }
}
