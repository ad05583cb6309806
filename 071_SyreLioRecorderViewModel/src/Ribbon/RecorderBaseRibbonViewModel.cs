/*
 * Serves as the shared ribbon view model for the recorder tool, exposing save-scope and load-scope
 * commands that hand the current RecorderToolModel to actions looked up by type in
 * ActionsRepository. The ToolModel setter is the single point where the model is swapped: it
 * unhooks events from the old model, stores the new one, and lets OnToolModelChanged refresh the
 * tab group caption and hook DisplayName_Changed. Command availability is derived from the model's
 * selected target, recording state, trigger mode and whether the active chart holds signal data.
 */
namespace SyreLio.Recorder.ViewModel.Ribbon
{
    using SyreLio.Controller.Action;
    using SyreLio.Recorder.Model;
    using SyreLio.Recorder.Model.Setup;
    using SyreLio.Ribbons.Core.ViewModel;
    using SyreLio.Tools.Model;
    using GalaSoft.MvvmLight.Command;
    using SyreLio.Recorder.Action.RecorderToolAction;

    /// <summary>
    /// Recorder displays functionality tabs.
    /// </summary>
    public class RecorderBaseRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        /// <summary>
        /// The tool model.
        /// </summary>
        protected RecorderToolModel _recorderToolModel;

        /// <summary>
        /// Initializes a new instance of the RecorderBaseRibbonViewModel.
        /// </summary>          
        public RecorderBaseRibbonViewModel()
        {
            SaveScopeCommand = new RelayCommand(SaveScopeExec, SaveScopeCanExec);
            LoadScopeCommand = new RelayCommand(LoadScopeExec, LoadScopeCanExec);
        }

        #region Commands 
        /// <summary>
        /// Gets or sets the SaveScopeCommand.
        /// </summary>
        public RelayCommand SaveScopeCommand { get; set; }
        /// <summary>
        /// Example: with a selected target and IsInRecording true, the final clause makes this
        /// false whatever the trigger mode; with no target selected, only the signal check decides.
        /// </summary>
        private bool SaveScopeCanExec()
        {
            bool result = IsSignalsCountGreaterThanZero();
            if (_recorderToolModel != null && _recorderToolModel.SelectedTarget != null && _recorderToolModel.CurrentRecordingSetup != null)
            {
                // While recording, saving is allowed only when the trigger mode is not Automatic.
                result = result && (_recorderToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic || !_recorderToolModel.IsInRecording);
            }

            return result && (_recorderToolModel.SelectedTarget == null || !_recorderToolModel.IsInRecording);
        }

        private void SaveScopeExec()
        {
            // The `as` cast yields null if the repository entry does not implement
            // IActionBaseExt<RecorderToolModel>, in which case the command does nothing.
            var action = ActionsRepository.Instance.GetIAction(typeof(SaveScopeAction)) as IActionBaseExt<RecorderToolModel>;
            if (action != null)
            {
                action.Execute(_recorderToolModel);
            }
        }

        /// <summary>
        /// Gets or sets the LoadScopeCommand.
        /// </summary>
        public RelayCommand LoadScopeCommand { get; set; }
        /// <summary>
        /// Requires a model, and is blocked only while a target is selected and a recording is
        /// running.
        /// </summary>
        private bool LoadScopeCanExec()
        {
            return _recorderToolModel != null && (_recorderToolModel.SelectedTarget == null || !_recorderToolModel.IsInRecording);

        }

        private void LoadScopeExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(LoadScopeAction)) as IActionBaseExt<RecorderToolModel>;
            if (action != null)
            {
                action.Execute(_recorderToolModel);
            }
            // Runs after the lookup and after any load action found has executed.
            _recorderToolModel.ScopeLoaded = true;
           
        }

        /// <summary>
        /// True only when the chart keyed by ActiveNumChart exists, its signal list has at least
        /// one entry, and the first entry carries SignalData. A missing key, for example
        /// ActiveNumChart 2 in a dictionary holding only 0 and 1, gives false.
        /// </summary>
        protected bool IsSignalsCountGreaterThanZero()
        {
            var result = false;
            if (_recorderToolModel != null && _recorderToolModel.DispData != null &&
                _recorderToolModel.DispData.ChartDataList != null && _recorderToolModel.DispData.ChartDataList.ContainsKey(_recorderToolModel.ActiveNumChart) &&
                _recorderToolModel.DispData.ChartDataList[_recorderToolModel.ActiveNumChart].SignalDisplayDataList != null)
            {
                result = _recorderToolModel.DispData.ChartDataList[_recorderToolModel.ActiveNumChart].SignalDisplayDataList.Count > 0 && _recorderToolModel.DispData.ChartDataList[_recorderToolModel.ActiveNumChart].SignalDisplayDataList[0].SignalData != null;
            }

            return result;
        }

        #endregion Commands 

        #region Protected members

        /// <summary>
        /// Unregistring events.
        /// </summary>
        protected virtual void UnsubscribeToolModelEvents()
        {
            // The setter calls this before replacing the model, so a model that is no longer shown
            // cannot keep updating this tab's caption.
            _recorderToolModel.DisplayName_Changed -= ToolModelDisplayNameChanged;
        }

        /// <summary>
        /// When Tool model is changed.
        /// </summary>
        protected virtual void OnToolModelChanged()
        {
            // The tab caption comes from GetDisplayNameForToolType, not from DisplayName directly;
            // DisplayName is only checked for null.
            if (_recorderToolModel.DisplayName != null)
            {
                TabGroup.TabGroupText = _recorderToolModel.GetDisplayNameForToolType(RecorderToolType.RecorderView);
            }

            SubscribeToolModelEvents();
        }

        /// <summary>
        /// Registring display name changed event.
        /// </summary>
        protected virtual void SubscribeToolModelEvents()
        {
            _recorderToolModel.DisplayName_Changed += ToolModelDisplayNameChanged;
        }
        #endregion Protected members

        #region Implementation of IToolRibbonTab

        /// <summary>
        /// Gets or sets the IToolRibbonTab.ToolModel;
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _recorderToolModel;
            }

            set
            {
                // Comparison is by reference, so assigning the same model again raises no
                // notification and does not subscribe twice.
                if (_recorderToolModel != value)
                {
                    if (_recorderToolModel != null)
                    {
                        UnsubscribeToolModelEvents();
                    }

                    // A value that is not a RecorderToolModel becomes null here, and
                    // OnToolModelChanged still runs.
                    _recorderToolModel = value as RecorderToolModel;
                    OnToolModelChanged();
                    OnPropertyChanged("ToolModel");
                }
            }
        }
        #endregion Implementation of IToolRibbonTab

        private void ToolModelDisplayNameChanged(object sender, DisplayNameEventArgs e)
        {
            TabGroup.TabGroupText = _recorderToolModel.GetDisplayNameForToolType(RecorderToolType.RecorderView);
        }
    }
}
