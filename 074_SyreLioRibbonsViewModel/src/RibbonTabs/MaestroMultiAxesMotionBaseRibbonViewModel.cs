/*
 * View model for a multi-axes motion ribbon tab that turns button clicks into actions run against
 * ToolModel. Each command looks up an action or command in a shared repository and passes it the
 * current ToolModel or its SelectedTarget. The axis text boxes are two-way strings; the validation
 * methods and ResetOrderExec rewrite them from the model's accepted values, so the view always
 * ends up showing what the model holds.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    #region

    using System.ComponentModel;

    using SyreLio.Controller.Action;
    using SyreLio.Controller.Command;
    using SyreLio.Core.Model;
    using SyreLio.Tools.Action;
    using SyreLio.Tools.Model;
    using SyreLio.Tools.Model.MultiAxesMotion;
    using SyreLio.Workspace.Command;

    using GalaSoft.MvvmLight.Command;

    #endregion

    public class MaestroMultiAxesMotionBaseRibbonViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Fetched by name on first use and then reused by both ResetErrorsCanExec and
        /// ResetErrorsExec; the lookup is retried on each call while it is still null.
        /// </summary>
        private ResetMaestroCriticalErrorCommand _resetMaestroCriticalErrorCommand;

        private bool _resetOrderIsEnabled;

        private string _axisTextBoxText;

        /// <summary>
        /// Shows "1" until a validation or reset overwrites it with the model's StartFromAxis.
        /// </summary>
        private string _startAxisTextBoxText = "1";


        /// <summary>
        /// Target passed to every action and command in this class.
        /// </summary>
        private GmasMultiAxesBaseToolModel _toolModel;
        public bool ResetOrderIsEnabled
        {
            get { return _resetOrderIsEnabled; }
            set { _resetOrderIsEnabled = value; this.OnPropertyChanged("ResetOrderIsEnabled"); }
        }

        public string AxisTextBoxText
        {
            get { return _axisTextBoxText; }
            set { _axisTextBoxText = value; this.OnPropertyChanged("AxisTextBoxText"); }
        }

        public string StartAxisTextBoxText
        {
            get { return _startAxisTextBoxText; }
            set { _startAxisTextBoxText = value; this.OnPropertyChanged("StartAxisTextBoxText"); }
        }

        public GmasMultiAxesBaseToolModel ToolModel
        {
            get { return _toolModel; }
            set { _toolModel = value; this.OnPropertyChanged("ToolModel"); }
        }

        public RelayCommand LoadMotionSettingsCommand { get; set; }
        public RelayCommand SaveMotionSettingsCommand { get; set; }
        public RelayCommand SetCommand { get; set; }
        public RelayCommand ResetOrderCommand { get; set; }
        public RelayCommand ResetErrorsCommand { get; set; }

       
        public MaestroMultiAxesMotionBaseRibbonViewModel()
        {
            LoadMotionSettingsCommand = new RelayCommand(this.LoadMotionSettingsExec);
            SaveMotionSettingsCommand = new RelayCommand(SaveMotionSettingsExec);
            SetCommand = new RelayCommand(SetExec);
            ResetOrderCommand = new RelayCommand(ResetOrderExec);
            // Only the reset-errors command gets a can-execute predicate, so its button enables
            // and disables with the selected target's state.
            ResetErrorsCommand = new RelayCommand(ResetErrorsExec, ResetErrorsCanExec);
           
        }

        /// <summary>
        /// Returns false when the command isn't registered or no ToolModel is set; otherwise the
        /// command decides from SelectedTarget.
        /// </summary>
        private bool ResetErrorsCanExec()
        {
            if (_resetMaestroCriticalErrorCommand == null)
            {
                _resetMaestroCriticalErrorCommand = CommandRepository.Instance.GetCommand("ResetMaestroCriticalErrorCommand") as ResetMaestroCriticalErrorCommand;
            }

            return _resetMaestroCriticalErrorCommand != null && ToolModel != null &&
                   _resetMaestroCriticalErrorCommand.CanExecute(ToolModel.SelectedTarget);

        }

        private void LoadMotionSettingsExec()
        {
            var iAction = ActionsRepository.Instance.GetIAction(typeof (GmasLoadMultiAxisMotionAction)) as IActionBaseExt<IToolModel>;
            iAction.Execute(ToolModel);
        }

        private void SaveMotionSettingsExec()
        {
            // AllFocused is raised only while the save action runs and is cleared right after it.
            ToolModel.AllFocused = true;
            var iAction = ActionsRepository.Instance.GetIAction(typeof(GmasSaveMultiAxisMotionAction)) as IActionBaseExt<IToolModel>;
            iAction.Execute(ToolModel);
            ToolModel.AllFocused = false;
        }

        private void SetExec()
        {
             SetNumOfColumns();
        }

        /// <summary>
        /// After the default-axes action changes the model, both text boxes are reloaded from
        /// CurrentNumOfColumns and StartFromAxis so the view shows the reset values.
        /// </summary>
        private void ResetOrderExec()
        {
            var iAction = ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.GMAS.GmasSetDefaultAxesAction)) as IActionBaseExt<IToolModel>;
            iAction.Execute(ToolModel);
            AxisTextBoxText = ToolModel.CurrentNumOfColumns.ToString();
            StartAxisTextBoxText = ToolModel.StartFromAxis.ToString();

        }

        /// <summary>
        /// Does nothing when the command is not found or no ToolModel is set.
        /// </summary>
        private void ResetErrorsExec()
        {
            if (_resetMaestroCriticalErrorCommand == null)
            {
                _resetMaestroCriticalErrorCommand = CommandRepository.Instance.GetCommand("ResetMaestroCriticalErrorCommand") as ResetMaestroCriticalErrorCommand;
            }

            if (_resetMaestroCriticalErrorCommand != null && ToolModel != null)
            {
                _resetMaestroCriticalErrorCommand.Execute(ToolModel.SelectedTarget);
            }
        }

        /// <summary>
        /// The model judges the text. On rejection an error goes to the status bar. In either case
        /// the box is rewritten from StartFromAxis, so text such as "abc" is replaced by the
        /// model's current start axis. Unlike IsLegalNumOfAxesValue, this method expects ToolModel
        /// to be set.
        /// </summary>
        public void IsLegalStartAxisValue()
        {
            if (!ToolModel.IsLegalStartAxisValue(StartAxisTextBoxText))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.IllegalStartFromAxis);
                
            }
            StartAxisTextBoxText = ToolModel.StartFromAxis.ToString();
        }

        /// <summary>
        /// Same pattern as IsLegalStartAxisValue, but guarded against a null ToolModel and synced
        /// from CurrentNumOfColumns.
        /// </summary>
        public void IsLegalNumOfAxesValue()
        {
            if (ToolModel != null)
            {
                if (!ToolModel.IsLegalNumOfAxesValue(AxisTextBoxText))
                {
                    EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.IllegalNumOfAxes);

                }
                AxisTextBoxText = ToolModel.CurrentNumOfColumns.ToString();
            }
        }

        /// <summary>
        /// Runs SetNumOfAxisAction on the model; it does not read AxisTextBoxText itself.
        /// </summary>
        public void SetNumOfColumns()
        {
            var iAction = ActionsRepository.Instance.GetIAction(typeof(SetNumOfAxisAction)) as IActionBaseExt<IToolModel>;
            iAction.Execute(ToolModel);
        }

        /// <summary>
        /// With no subscribers the null-conditional makes this a no-op.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

       

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
