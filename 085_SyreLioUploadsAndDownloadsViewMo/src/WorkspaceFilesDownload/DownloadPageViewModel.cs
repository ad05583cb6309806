/*
 * Runs the download page of the workspace files download wizard. It watches the
 * DownloadPageModel's status and turns it into IsDownloadRunning, which locks stage selection,
 * refreshes the run and reset buttons and notifies IsDownloadRunningChanged listeners. The run
 * button checks that the workspace has targets and a checked, visible stage, gathers other pages'
 * models, and executes the validation command with this view model. When OpenValidationMessage
 * later changes to false and OK was clicked, the download command runs with the model. Which
 * stages are checked is saved to and restored from the configuration XML, and WFDViewModel_Init
 * links the visible stage list to the general settings page's selected phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Enums;
using SyreLio.ErrorProcessing;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands;
using SyreLio.Controls.ViewModel.MessageBoxes;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class DownloadPageViewModel : WFDPageVMBase
    {
        /// <summary>
        /// SaveModelXML and OpenConfigurationXML share these names; if the element name differs
        /// from a saved file, loading finds nothing and the stages keep their current values.
        /// </summary>
        private const string DOWNLOAD_PAGE = "Download_Page";
        private const string PHASE = "phase";
        private const string PHASE_NAME_ATTRIBUTE = "name";
        private const string PERFORM_PHASE_ATTRIBUTE = "Perform_this_phase";

        private DownloadPageModel _model;
        private bool _openValidationMessage;
        private ValidationBeforeStartingWFD_VM _validationMessageVM;

        /// <summary>
        /// A public delegate field rather than an event; it is invoked on every change of
        /// IsDownloadRunning and carries the inverted value.
        /// </summary>
        public EventHandler<ProcessRunningEventArgs> IsDownloadRunningChanged;

        public DownloadPageViewModel()
        {
            Model = new DownloadPageModel();
            // Only this first model gets the StatusChangedEvent handler; the Model setter moves
            // only the DirtyChanged handler.
            Model.StatusChangedEvent += Model_StatusChangedEvent;
            Name = "DownloadPage";
            // Both CanExecute predicates depend on IsDownloadRunning, whose setter re-queries them
            // through RaiseCanExecuteChanged.
            RunBtnCmd = new RelayCommand(OnRunBtnClicked, CanExecuteRnuCmd);
            ResetSequenceCommand = new RelayCommand(OnResetSequenceBtnClicked, CanExecuteResetSequenceBtn);
        }

        private bool _canCheckStages = true;
        public bool CanCheckStages
        {
            get 
            { 
                return _canCheckStages;
            }
            set
            { 
                _canCheckStages = value;
                OnPropertyChanged("CanCheckStages");
            }
        }

        private bool _isDownloadRunning;

        public DownloadPageModel Model
        {
            get { return _model; }
            set
            {
                // Unhooking the old model first keeps exactly one DirtyChanged subscription;
                // assigning the same model does nothing.
                if (_model != value)
                {
                    if (_model != null)
                        _model.DirtyChanged -= OnDirtyChanged;
                    _model = value;
                    if (_model != null)
                        _model.DirtyChanged += OnDirtyChanged;
                    OnPropertyChanged("Model");
                }
            }
        }

        public bool OpenValidationMessage
        {
            get
            {
                return _openValidationMessage;
            }
            set
            {
                if (_openValidationMessage != value)
                {
                    _openValidationMessage = value;
                    OnPropertyChanged("OpenValidationMessage");
                    // Only a change to false continues the process: closing the validation message
                    // is what may start the actual download.
                    if (!value)
                        ExecuteContinueProcessAfterValidation();
                }
            }
        }

        public ValidationBeforeStartingWFD_VM ValidationMessageVM
        {
            get { return _validationMessageVM; }
            set
            {
                _validationMessageVM = value;
                OnPropertyChanged("ValidationMessageVM");
            }
        }

        public bool IsDownloadRunning
        {
            get
            {
                return _isDownloadRunning;
            }
            set
            {
                if (_isDownloadRunning!=value)
                {
                    _isDownloadRunning = value;
                    OnPropertyChanged("IsDownloadRunning");
                    if (IsDownloadRunningChanged != null)
                        IsDownloadRunningChanged(this, new ProcessRunningEventArgs { ProcessNotRunning = !IsDownloadRunning });
                    // Stages are locked once a download starts; in this class only
                    // OnResetSequenceBtnClicked unlocks them again.
                    if (_isDownloadRunning)
                        CanCheckStages = false;
                    // Invoke runs the re-query synchronously on the UI thread, so the setter works
                    // from any thread but needs Application.Current.
                    Application.Current.Dispatcher.Invoke(()=>
                    {
                        (RunBtnCmd as RelayCommand).RaiseCanExecuteChanged();
                        (ResetSequenceCommand as RelayCommand).RaiseCanExecuteChanged();
                    });
                }
            }
        }

        private void Model_StatusChangedEvent(object sender, EventArgs e)
        {
            // Started covers starting and running, so the run and reset buttons are disabled from
            // the moment a download is requested, not only once it is under way.
            IsDownloadRunning = (Model.DownloadStatus == ProcessStatusEnum.Started);
        }

        public override void WFDViewModel_Init(bool onClear = false)
        {
            var generalPage = GetGeneralPage();
            if (generalPage != null && generalPage.Model != null)
            {
                var generalModel = generalPage.Model;
                // Removing before adding keeps a single handler when Init runs more than once;
                // onClear is not used here.
                generalModel.SelectedPhaseChanged -= generalModel_SelectedPhaseChanged;
                generalModel.SelectedPhaseChanged += generalModel_SelectedPhaseChanged;
                Model.RefreshVisibleStagesList(generalModel, true);
            }
        }

        public void generalModel_SelectedPhaseChanged(object sender, EventArgs e)
        {
            var generalModel = sender as GeneralSettingsModel;
            if (generalModel != null)
                Model.RefreshVisibleStagesList(generalModel, false);
        }

        public override void SaveModelXML(XDocument doc)
        {
            try
            {
                if (Model != null && doc != null && Model.StagesList != null)
                {
                    // Appends one Download_Page element with a phase child per non-null stage,
                    // such as name set to Stage's text and Perform_this_phase as true or false,
                    // which bool.Parse reads back. Any exception, such as a missing root element,
                    // is swallowed and the page is left out.
                    doc.Element(GetRootXMLXElementName()).Add(
                        new XElement(DOWNLOAD_PAGE,
                            Model.StagesList.Where(phase => phase != null).
                                Select(phase => new XElement(PHASE,
                                        new XAttribute(PHASE_NAME_ATTRIBUTE, phase.Stage),
                                        new XAttribute(PERFORM_PHASE_ATTRIBUTE, phase.DownloadThisPhase)))));
                }
            }
            catch (Exception){}
        }

        public override void OpenConfigurationXML(XElement rootXElement)
        {
            try
            {
                var xml = rootXElement.Element(DOWNLOAD_PAGE);
                if (xml != null)
                {
                    // ToList reads every attribute before any stage changes, so one child missing
                    // an attribute aborts the load with all stages untouched; a bad boolean inside
                    // the loop, however, leaves earlier stages already updated.
                    var phases = xml.Elements().Select(item => new {PhaseName = item.Attribute(PHASE_NAME_ATTRIBUTE).Value, PerformPhase = item.Attribute(PERFORM_PHASE_ATTRIBUTE).Value}).ToList();
                    foreach (var phase in phases)
                    {
                        // Stages match on Stage's text; saved names with no match are skipped, and
                        // for a repeated name the last entry wins.
                        var DownloadPhase = Model.StagesList.FirstOrDefault(x => x.Stage.ToString() == phase.PhaseName);
                        if (DownloadPhase != null)
                        {
                            DownloadPhase.DownloadThisPhase = bool.Parse(phase.PerformPhase);
                        }
                    }
                }
            }
            catch (Exception){}
        }

        private Dictionary<DownloadStageEnum, object> GetPagesModel()
        {
            var pageModelsDic = new Dictionary<DownloadStageEnum, object>();
            // Pages are picked by position: indexes 1 to 4 must be the firmware, parameters, user
            // programs and GMAS user files pages in that order, or the casts yield null and the
            // member access throws.
            List<WFDPageVMBase> pages = WFDViewModel.Pages.ConvertAll(instance => (WFDPageVMBase)instance);
            if (pages != null)
            {
                pageModelsDic.Add(DownloadStageEnum.Firmware, (pages[1] as FirmwareViewModel).Model);
                pageModelsDic.Add(DownloadStageEnum.DeviceParameters, (pages[2] as ParametersHandlingViewModel).SourceVM);
                pageModelsDic.Add(DownloadStageEnum.UserPrograms, (pages[3] as UserProgramsViewModel).Model);
                pageModelsDic.Add(DownloadStageEnum.GmasUserFiles, (pages[4] as GMASUserFilesViewModel).Model);
            }
            return pageModelsDic;
        }

        public void ExecuteContinueProcessAfterValidation()
        {
            // ValidationMessageVM must be assigned before OpenValidationMessage is set to false,
            // since its OkClicked decides whether to continue.
            if (ValidationMessageVM.OkClicked)
            {
               // The same condition as CanExecuteRnuCmd is checked again, as the stage selection
               // can change while the message is open.
               if (!Model.StagesList.Any(x => x.DownloadThisPhase && x.IsVisible))
                    return;
                ((WFDProcessCommand) RunDownloadCommand).PagesModels = GetPagesModel();
                RunDownloadCommand.Execute(Model);
            }
        }

        private GeneralSettingsViewModel GetGeneralPage()
        {
            // The page is found by its Name string; if none is named GeneralSettings, callers skip
            // the phase linkage.
            var generalPage = WFDViewModel.Pages.FirstOrDefault(x => x.Name == "GeneralSettings");
            if (generalPage != null)
                return (GeneralSettingsViewModel)(WFDPageVMBase)generalPage;
            return null;
        }

        #region Commands
            /// <summary>
            /// ResetSequenceCommand
            /// </summary>
        public ICommand ResetSequenceCommand { get; set; }

        private bool CanExecuteResetSequenceBtn()
        {
            return !IsDownloadRunning;
        }

        private void OnResetSequenceBtnClicked()
        {
            // Closing is not Started, so any status event it raises leaves IsDownloadRunning
            // false; clearing PhaseDownloaded lets every stage be downloaded again.
            CanCheckStages = true;
            Model.DownloadStatus = ProcessStatusEnum.Closing;
            foreach (var stageModel in Model.StagesList)
            {
                stageModel.PhaseDownloaded = false;
            }
        }

            /// <summary>
            /// RunValidationDownloadCommand
            /// </summary>
        private ICommand _runValidationDownloadCommand = new WFDProcessValidationCommand();
        public ICommand RunValidationDownloadCommand
        {
            get { return _runValidationDownloadCommand; }
        }

            /// <summary>
            /// RunDownloadCommand
            /// </summary>
        private ICommand _runDownloadCommand = new WFDProcessCommand();
        public ICommand RunDownloadCommand
        {
            get { return _runDownloadCommand; }
        }

            /// <summary>
            /// StopDownloadCommand
            /// </summary>
        private ICommand _stopDownloadCommand = new WFDProcessStopCommand();
        public ICommand StopDownloadCommand
        {
            get { return _stopDownloadCommand; }
        }

            /// <summary>
            /// RunBtnCmd
            /// </summary>
        public ICommand RunBtnCmd { get; set; }

        private bool CanExecuteRnuCmd()
        {
           // A stage counts only if both checked and visible: a checked stage hidden by the
           // selected phase does not enable Run.
           return (Model != null) && Model.StagesList.Any(x => x.DownloadThisPhase && x.IsVisible) && (!IsDownloadRunning);
        }

        private void OnRunBtnClicked()
        {
            
            // An empty workspace is reported through the error service under the WorkspaceEmpty
            // key and nothing is validated.
            if (MainModel.Instance.Workspace.Targets.Count == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.UploadsDownloads, true, "WorkspaceEmpty");
                return;
            }

            if (!Model.StagesList.Any(x => x.DownloadThisPhase && x.IsVisible))
                return;
            ((WFDProcessValidationCommand)RunValidationDownloadCommand).PagesModels = GetPagesModel();
            // The validation command gets this view model, whereas RunDownloadCommand later gets
            // the Model.
            RunValidationDownloadCommand.Execute(this);
        }
    }
    #endregion

    /// <summary>
    /// ProcessNotRunning is the inverse of IsDownloadRunning at the moment of the change.
    /// </summary>
    public class ProcessRunningEventArgs : EventArgs
    {
        public bool ProcessNotRunning { get; set; }
    }
}
