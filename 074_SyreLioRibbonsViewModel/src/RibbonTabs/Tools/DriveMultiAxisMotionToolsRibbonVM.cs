/*
 * Ribbon view model for a multi-axis motion tool that loads and saves it, sets its number of axis
 * columns, or adds one column. AxisTextBoxText is kept in step with the model's
 * CurrentNumOfColumns by listening to the model's PropertyChanged, unhooking from the old model
 * before a new one is stored. Set parses the text box and, only when the number differs, writes it
 * to the model and runs SetNumOfAxisAction. Add column checks the configured maximum first and
 * reports an error through the status model when it is reached.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Settings.Model;
using SyreLio.Tools.Action;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tools.Model.MultiAxesMotion;
using System.ComponentModel;
using SyreLio.Ribbons.ViewModel.Properties;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    /// <summary>
    /// DriveMultiAxisMotionToolsRibbonVM
    /// </summary>
    public class DriveMultiAxisMotionToolsRibbonVM : DynamicToolVM
    {
        #region Fields ...
        /// <summary>
        /// Text of the axis-count box; it is not validated until SetNumOfColumns parses it.
        /// </summary>
        private string _axisTextBoxText;
        #endregion

        #region Properties ...
        /// <summary>
        /// Axis TextBox Text
        /// </summary>
        public string AxisTextBoxText
        {
            get { return _axisTextBoxText; }
            set
            {
                _axisTextBoxText = value;
                OnPropertyChanged("AxisTextBoxText");
            }
        }

        /// <summary>
        /// Tool Model, the Axis Models container
        /// </summary>
        public override IToolModel ToolModel
        {
            get { return base.ToolModel; }
            set
            {
                // Unhooks from the outgoing model first so it can no longer push column changes
                // into this view model.
                UnregisterToolModelEvents();
                base.ToolModel = value;
                OnToolModelChanged();
            }
        }

        /// <summary>
        /// LoadCommand
        /// </summary>
        public RelayCommand LoadCommand { get; set; }

        /// <summary>
        /// SaveCommand
        /// </summary>
        public RelayCommand SaveCommand { get; set; }

        /// <summary>
        /// SetCommand
        /// </summary>
        public RelayCommand SetCommand { get; set; }

        /// <summary>
        /// AddColumnCommand
        /// </summary>
        public RelayCommand AddColumnCommand { get; set; }
        #endregion

        #region Constructor ...
        /// <summary>
        /// Constructor
        /// </summary>
        public DriveMultiAxisMotionToolsRibbonVM()
        {
            LoadCommand = new RelayCommand(LoadExec);
            SaveCommand = new RelayCommand(SaveExec);
            SetCommand = new RelayCommand(SetExec);
            AddColumnCommand = new RelayCommand(AddColumnExec);
            // Reads IsInFloating once at construction; assigning a new ToolModel does not
            // recompute it.
            ShowTargetPanel = IsInFloating;
        }
        #endregion

        #region Commands events ...
        /// <summary>
        /// LoadExec
        /// </summary>
        private void LoadExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(DriveLoadMultiAxisMotionAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// SaveExec
        /// </summary>
        private void SaveExec()
        {
            // AllFocused is set only for the duration of the save action and cleared once it
            // returns.
            ToolModel.AllFocused = true;
            var action = ActionsRepository.Instance.GetIAction(typeof(DriveSaveMultiAxisMotionAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
            ToolModel.AllFocused = false;
        }

        /// <summary>
        /// SetExec
        /// </summary>
        private void SetExec()
        {
            // Set simply applies the text-box value through SetNumOfColumns.
            SetNumOfColumns();
        }

        /// <summary>
        /// AddColumnExec
        /// </summary>
        private void AddColumnExec()
        {
            var toolModel = ToolModel as DriveMultiAxesMotionToolModel;
            // Other tool model types have no column count, so the command does nothing for them.
            if (toolModel == null)
            {
                return;
            }


            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            // Compared with equality: once the count equals the configured maximum, an error is
            // shown and no column is added.
            if (toolModel.CurrentNumOfColumns == generalSettings.MultiAxisMaxNumOfColumns)
            {
                EASApplicationContext.Instance.StatusModel.Error(SyreLio.Ribbons.ViewModel.Properties.Resources.MaxNumOfAxesError);
                return;
            }

            // Adds one axis tool, then raises the stored column count by one to match.
            toolModel.AddAxisMotionTool(null, true);
            toolModel.CurrentNumOfColumns += 1;
        }

        /// <summary>
        /// UnregisterToolModelEvents
        /// </summary>
        private void UnregisterToolModelEvents()
        {
            if (ToolModel is INotifyPropertyChanged)
            {
                (ToolModel as INotifyPropertyChanged).PropertyChanged -= DriveMultiAxisMotionToolsPanel_PropertyChanged;
            }
        }

        /// <summary>
        /// OnToolModelChanged
        /// </summary>
        protected override void OnToolModelChanged()
        {
            // Removing before adding leaves a single subscription even if this runs again for the
            // same model.
            if (ToolModel is INotifyPropertyChanged)
            {
                (ToolModel as INotifyPropertyChanged).PropertyChanged -= DriveMultiAxisMotionToolsPanel_PropertyChanged;
                (ToolModel as INotifyPropertyChanged).PropertyChanged += DriveMultiAxisMotionToolsPanel_PropertyChanged;
            }
        }

        /// <summary>
        /// DriveMultiAxisMotionToolsPanel_PropertyChanged
        /// </summary>
        private void DriveMultiAxisMotionToolsPanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only column-count changes are mirrored into the box; the sender is cast to
            // DriveMultiAxesMotionToolModel.
            if (e.PropertyName == "CurrentNumOfColumns")
            {
                AxisTextBoxText = ((DriveMultiAxesMotionToolModel)sender).CurrentNumOfColumns.ToString();
            }
        }
        #endregion

        #region Public ...

        /// <summary>
        /// SetNumOfColumns
        /// </summary>
        public void SetNumOfColumns()
        {
            var toolModel = ToolModel as DriveMultiAxesMotionToolModel;
            int newNumOfColumns = toolModel.CurrentNumOfColumns;
            try
            {
                // Non-numeric or out-of-range text makes int.Parse throw, and the catch falls back
                // to the current count, so typing "abc" with 4 columns leaves 4.
                newNumOfColumns = int.Parse(AxisTextBoxText);
            }
            catch
            {
                newNumOfColumns = toolModel.CurrentNumOfColumns;
            }
            
            // The action runs only on a real change; typing 4 while there are already 4 columns
            // skips it.
            if (newNumOfColumns != toolModel.CurrentNumOfColumns)
            {
                // The count is written to the model before the action runs, so the action sees the
                // new value.
                toolModel.CurrentNumOfColumns = newNumOfColumns;
                var action = ActionsRepository.Instance.GetIAction(typeof(SetNumOfAxisAction)) as IActionBaseExt<IToolModel>;
                action.Execute(ToolModel);
            }
            // Always rewrites the box from the model, which restores the current count after
            // invalid input.
            AxisTextBoxText = toolModel.CurrentNumOfColumns.ToString();
        }
        #endregion

        #region Events ...

        /// <summary>
        /// SetDefaultNumOfColumnsEvent
        /// </summary>
        private void SetDefaultNumOfColumnsEvent()
        {
            // Refreshes the box from the model's current column count.
            AxisTextBoxText = (ToolModel as DriveMultiAxesMotionToolModel).CurrentNumOfColumns.ToString();
        }
        
        /// <summary>
        /// TerminalToolsPanel_Name_Changed
        /// </summary>
        private void TerminalToolsPanel_Name_Changed(object sender, System.EventArgs e)
        {
            SetDefaultNumOfColumnsEvent();
        }
        #endregion
        #region Help ...

        /// <summary>
        /// Help Key
        /// </summary>
        public override string HelpKey
        {
            // Fixed key naming the help topic for this ribbon tab.
            get { return "EASII_Infrastructure_Ribbon_SingleAxesMotionTab"; }
        }
        #endregion
    }
}
