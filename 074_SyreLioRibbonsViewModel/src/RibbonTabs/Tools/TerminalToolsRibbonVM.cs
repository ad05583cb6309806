/*
 * Ribbon view model for a terminal tool. Nine relay commands either run repository actions against
 * the current ToolModel or act on it directly as a SmartTerminalToolModel. The two overridden
 * change hooks keep a VisibleChanged subscription on whichever model is current. Each time that
 * model is attached or raises the event, its CurrentFilter is passed to TargetSelection.
 * StartTraceButtonIsVisible is state shared by Start and Stop: Start hides the button and Stop
 * shows it again, and each copies the current value into the model's IsTraceModeActivated before
 * flipping it.
 */
#region Usings
using System;
using SyreLio.Controller.Action;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.Main.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Workspace.Command;
#endregion Usings

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    /// <summary>
    /// Enhanced terminal ribbon view model
    /// </summary>
    public class TerminalToolsRibbonVM : DynamicToolVM
    {
        #region Fields
        /// <summary>
        /// True while no trace is running. Within this class it is set by the constructor and
        /// changed afterwards only by StartTraceExec and StopTraceExec.
        /// </summary>
        private bool _startTraceButtonIsVisible;
        #endregion Fields

        #region Public properties
        /// <summary>
        /// Start Trace Button visibility
        /// </summary>
        public bool StartTraceButtonIsVisible
        {
            get { return _startTraceButtonIsVisible; }
            set
            {
                _startTraceButtonIsVisible = value;
                OnPropertyChanged("StartTraceButtonIsVisible");
            }
        }

        /// <summary>
        /// edit custom command relay comamnd 
        /// </summary>
        public RelayCommand EditCustomCommand { get; set; }
        /// <summary>
        /// save custom command comamnd 
        /// </summary>
        public RelayCommand SaveCustomCommand { get; set; }
        /// <summary>
        /// load custom command comamnd 
        /// </summary>
        public RelayCommand LoadCustomCommand { get; set; }
        /// <summary>
        /// LoadAndPlayTraceCommand comamnd 
        /// </summary>
        public RelayCommand LoadAndPlayTraceCommand { get; set; }
        /// <summary>
        /// Start command 
        /// </summary>
        public RelayCommand StartTraceCommand { get; set; }
        /// <summary>
        /// Stop Command 
        /// </summary>
        public RelayCommand StopTraceCommand { get; set; }
        /// <summary>
        /// Clear Command 
        /// </summary>
        public RelayCommand ClearCommand { get; set; }
        /// <summary>
        /// Save trace command
        /// </summary>
        public RelayCommand SaveTraceCommand { get; set; }
        /// <summary>
        /// Show extended command
        /// </summary>
        public RelayCommand ShowExtendedCommand { get; set; }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public TerminalToolsRibbonVM()
        {
            // commands
            EditCustomCommand = new RelayCommand(EditCustomExec);
            // Commands have no can-execute predicate, so every button stays available regardless
            // of trace state.
            SaveCustomCommand = new RelayCommand(SaveCustomExec);
            LoadCustomCommand = new RelayCommand(LoadCustomExec);
            LoadAndPlayTraceCommand = new RelayCommand(LoadAndPlayTraceExec);
            StartTraceCommand = new RelayCommand(StartTraceExec);
            StopTraceCommand = new RelayCommand(StopTraceExec);
            ClearCommand = new RelayCommand(ClearExec);
            SaveTraceCommand = new RelayCommand(SaveTraceExec);
            ShowExtendedCommand = new RelayCommand(ShowExtendedExec);

            ShowTargetPanel = true;
            StartTraceButtonIsVisible = true;
        }
        /// <summary>
        /// Select the current filter
        /// </summary>
        private void SelectFilter()
        {
            // Requires the current model to be a SmartTerminalToolModel; the as cast gives null
            // for any other model type.
            SmartTerminalToolModel modell = ToolModel as SmartTerminalToolModel;
            TargetSelection.SelectFilter(modell.CurrentFilter);
        }

        protected override void OnToolModelChanging()
        {
            // The handler is removed before the base switches models, so the outgoing model's
            // visibility changes stop reselecting a filter here.
            if (ToolModel != null)
            {
                ToolModel.VisibleChanged -= ToolModel_VisibleChanged;
            }
            base.OnToolModelChanging();
        }
        void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            SelectFilter();
        }
        protected override void OnToolModelChanged()
        {
            // The base runs first, so ToolModel already refers to the new model. The filter is
            // applied at once and again on each later VisibleChanged.
            base.OnToolModelChanged();
            if (ToolModel != null)
            {
                SelectFilter();
                ToolModel.VisibleChanged += ToolModel_VisibleChanged;
            }
        }

        #region Button Methods
        /// <summary>
        /// edit custom command
        /// </summary>
        private void EditCustomExec()
        {
            // Each Exec method with an action lookup follows this pattern: fetch the action by
            // type from ActionsRepository and execute it with the current ToolModel.
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (EditCustomCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// save custom command
        /// </summary>
        private void SaveCustomExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (SaveAsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// load custom command
        /// </summary>
        private void LoadCustomExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (LoadCommandsFromFileAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// Load and play trace
        /// </summary>
        private void LoadAndPlayTraceExec()
        {
            // This action is executed without an argument, so the tool is first made the
            // CurrentTool of the active toolset's ribbon model. Every step of the MainModel chain
            // must be non-null for that assignment.
            MainModel.Instance.CurrentActivity.CurrentToolset.RibbonToolModel.CurrentTool = ToolModel;
            IActionBase action = ActionsRepository.Instance.GetIAction(typeof(LoadAndPlayCommandsFromFileAction));
            action.Execute();
        }
        /// <summary>
        /// Executed when Start button is clicked
        /// </summary>
        private void StartTraceExec()
        {
            
            (ToolModel as SmartTerminalToolModel).IsTraceModeActivated = StartTraceButtonIsVisible;

            // Trace: with the button visible (true), Start has just set IsTraceModeActivated to
            // true; the button is then hidden. The copy happens before the flip, so the order of
            // these statements matters.
            StartTraceButtonIsVisible = false;
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (StartTraceAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// Executed when Stop button is clicked
        /// </summary>
        private void StopTraceExec()
        {
            (ToolModel as SmartTerminalToolModel).IsTraceModeActivated = StartTraceButtonIsVisible;

            // Stop has just copied the current visibility, which is false after a Start, so
            // IsTraceModeActivated becomes false. The button is then shown, the command model's
            // tracing flag is cleared, and the commands are saved through the repository action.
            StartTraceButtonIsVisible = true;
            (ToolModel as SmartTerminalToolModel).CommandModel.IsTraced = false;
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (SaveTerminalCommandsToFileAction)) as
                    IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Executed when Clear button is clicked
        /// </summary>
        private void ClearExec()
        {
            
            (ToolModel as SmartTerminalToolModel).OnClearRichTextBox_Changed();
        }
        /// <summary>
        /// Executed when Save Trace button is clicked
        /// </summary>
        private void SaveTraceExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof (SaveTerminalTraceAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Executed when Extended button is clicked
        /// </summary>
        private void ShowExtendedExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(ShowExtendedPrametersAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        #endregion
    }
}
