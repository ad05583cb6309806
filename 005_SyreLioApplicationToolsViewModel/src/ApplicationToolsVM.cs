/*
 * View model for the tree of pages, exposing Apply, Revert, Last Error and Download as relay
 * commands. Their enabled state comes from the tool model and its current parameters page. Each
 * action calls into the tool model and then refreshes the commands' CanExecute state. Once
 * RegisterModelEvents has subscribed them, model events for target selection, page change,
 * can-apply and can-revert trigger the same refreshes. Page models are walked recursively, so a
 * rebuild-tree request from any page reinitializes the tree and refreshes apply and revert state.
 * UnregisterModelEvents removes the same subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.Commands;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Core.Controls;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.ApplicationTools.ViewModel
{
    public class ApplicationToolsVM : TreeWithPagesVMBase
    {
        /// <summary>
        /// Null when the tool model is not an ApplicationToolsToolModel; otherwise it is the
        /// model's own list of enabled pages.
        /// </summary>
        public IList<IPageModel> EnabledPages 
        {
            get
            {
                if (ApplicationToolsToolModel != null)
                {
                    return ApplicationToolsToolModel.EnabledPages;
                }
                return null;
            }
        }

        public ApplicationToolsVM()
        {
            InitCommands();
        }

        /// <summary>
        /// ToolModel cast with as, so it is null when the base tool model is unset or of another
        /// type; the CanExecute checks test it through this property.
        /// </summary>
        public ApplicationToolsToolModel ApplicationToolsToolModel { get { return ToolModel as ApplicationToolsToolModel; } }

        public RelayCommand cmdApplay { get; set; }

        public RelayCommand cmdRevert { get; set; }

        public RelayCommand cmdLastError { get; set; }

        public RelayCommand cmdDownload { get; set; }

        /// <summary>
        /// Each command pairs an action with its CanExecute check; all four exist from construction
        /// on, so UpdateComandsState can raise on each of them.
        /// </summary>
        private void InitCommands()
        {
            cmdApplay = new RelayCommand(OnCmdApply, CanCmdApplay);
            cmdRevert = new RelayCommand(OnCmdRevert, CanCmdRevert);
            cmdLastError = new RelayCommand(OnCmdLastError, CanCmdLastError);
            cmdDownload = new RelayCommand(OnCmdDownload, CanCmdDownload);
        }

        /// <summary>
        /// RelayCommand does not track model state itself, so after an action or a model event all
        /// four commands are asked to re-query their CanExecute methods.
        /// </summary>
        private void UpdateComandsState()
        {
            cmdApplay.RaiseCanExecuteChanged();
            cmdRevert.RaiseCanExecuteChanged();
            cmdLastError.RaiseCanExecuteChanged();
            cmdDownload.RaiseCanExecuteChanged();
        }

        private void OnCmdApply()
        {
            // AllFocused is set and then cleared before applying, so whatever the model does on
            // that change happens ahead of Apply.
            ApplicationToolsToolModel.AllFocused = true;
            ApplicationToolsToolModel.AllFocused = false;

            if (ApplicationToolsToolModel != null)
            {
                ApplicationToolsToolModel.Apply();
            }
            UpdateComandsState();
        }

        /// <summary>
        /// Enabled when either the tool model or the current parameters page reports it can apply;
        /// with no current parameters page only the tool model decides, and with no tool model it
        /// is disabled.
        /// </summary>
        private bool CanCmdApplay()
        {
            if (ApplicationToolsToolModel != null)
            {
                ParametersPageModel page = ApplicationToolsToolModel.CurrentParametersPage;
                if (page != null)
                    return ApplicationToolsToolModel.CanApply || page.CanApply;

                return ApplicationToolsToolModel.CanApply;
            }
            return false;
        }

        private void OnCmdRevert()
        {
            ApplicationToolsToolModel.AllFocused = true;
            ApplicationToolsToolModel.AllFocused = false;

            if (ApplicationToolsToolModel != null)
            {
                ApplicationToolsToolModel.Revert();
            }
            UpdateComandsState();
        }

        private bool CanCmdRevert()
        {
            return ApplicationToolsToolModel != null && ApplicationToolsToolModel.CanRevert;
        }

        private void OnCmdLastError()
        {
            // build list of error message for the object
            List<string> errors = new List<string>();
            Dictionary<string, string> existingPageFailedParamsNames = null;
            
            if (ApplicationToolsToolModel == null)
                return;

            ApplicationToolsToolModel toolModel = ApplicationToolsToolModel;

            // Failed names and their messages come from the target parameters model and are
            // filtered to the names failed on the current page; the page's invalid properties are
            // then filtered the same way against its invalid names, so failed entries come first.
            existingPageFailedParamsNames = toolModel.TargetParamsModel.FailedParamsNames;
            if (toolModel.CurrentPage != null && existingPageFailedParamsNames != null)
            {
                ParametersPageModel loopeModel = toolModel.CurrentPage as ParametersPageModel;
                // get all the failed params in the page.
                errors.AddRange(GetCurrentPageErrors(existingPageFailedParamsNames, loopeModel.FailedParamsNames));

                // get all the invalid loop params in the page.
                errors.AddRange(GetCurrentPageErrors(loopeModel.InvalidProperties, loopeModel.InvalidParamsNames));
            }
            
            CurrentPageErrorsDialog errorsDialog = new CurrentPageErrorsDialog();

            errorsDialog.Errors = errors;

            // The dialog is owned by the active window if there is one, otherwise by the main
            // window; with neither, it opens without an owner.
            IntPtr ownerHandle = IntPtr.Zero;
            Window activeWindow = VisualHelper.GetActiveWindow();
            if (activeWindow != null)
            {
                ownerHandle = new WindowInteropHelper(activeWindow).Handle;
            }
            else if (MainWindowHolder.Instance.MainWindow != null)
            {
                ownerHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            }

            if (ownerHandle != IntPtr.Zero)
            {
                WindowInteropHelper dialogHelper = new WindowInteropHelper(errorsDialog);
                dialogHelper.Owner = ownerHandle;
            }

            // ShowDialog blocks until the user closes the dialog, and only then are command states
            // refreshed.
            errorsDialog.ShowDialog();  

            UpdateComandsState();
        }

        private void OnCmdDownload()
        {
            ApplicationToolsToolModel.AllFocused = true;
            ApplicationToolsToolModel.AllFocused = false;

            // Download is handed to a separate command object that takes the tool model as its
            // parameter; command states are not refreshed here.
            DownloadCurrentApplicationToolsPageCommand downloadCommand = new DownloadCurrentApplicationToolsPageCommand();
            downloadCommand.Execute(ApplicationToolsToolModel);
        }

        // download is enabled if the drive is connected and no tuning is in progress
        private bool CanCmdDownload()
        {
            return ApplicationToolsToolModel != null &&
                   ApplicationToolsToolModel.SelectedDrive != null &&
                   ApplicationToolsToolModel.SelectedDrive.Connected &&
                   !ApplicationToolsToolModel.SelectedDrive.TuningInProgress;
        }

        // get params names & values , search params by names in dictionary 
        public List<string> GetCurrentPageErrors(Dictionary<string, string> errorParamsNamesDic, HashSet<string> errorParamsNames)
        {
            List<string> pageErrorsList = new List<string>();

            // Only names present in the dictionary produce a line, in the set's enumeration order;
            // a dictionary {A: bad value} with names {A, B} gives the single entry "A:  bad
            // value", with two spaces after the colon.
            foreach(string paramName in errorParamsNames)
            {
                if (errorParamsNamesDic.ContainsKey(paramName))
                    pageErrorsList.Add(paramName + ":  " + errorParamsNamesDic[paramName]);
            }
            return pageErrorsList;
        }

        /// <summary>
        /// Enabled only when there is a current parameters page that has a failed or an invalid
        /// parameter.
        /// </summary>
        private bool CanCmdLastError()
        {
            if (ApplicationToolsToolModel != null)
            {
                ParametersPageModel page = ApplicationToolsToolModel.CurrentParametersPage;
                if (page != null)
                    return page.HasFailedParam || page.HasInvalidParam;
            }
            return false;
        }

        /// <summary>
        /// Moves to the page the tool model reports as next and refreshes commands; CanCmdNext is
        /// true only when such a page exists.
        /// </summary>
        private void OnCmdNext()
        {
            CurrentPage = ApplicationToolsToolModel.GetNextPage();
            UpdateComandsState();
        }

        private bool CanCmdNext()
        {
            return ApplicationToolsToolModel != null && ApplicationToolsToolModel.GetNextPage() != null;
        }

        private void OnCmdPrev()
        {
            CurrentPage = ApplicationToolsToolModel.GetPrevPage();
            UpdateComandsState();
        }

        private bool CanCmdPrev()
        {
            return ApplicationToolsToolModel != null && ApplicationToolsToolModel.GetPrevPage() != null;
        }

        /// <summary>
        /// Pushes the page chosen in the tree to the tool model, skipping the set when the model
        /// already has that page.
        /// </summary>
        protected override void NotifyPageChanged()
        {
            if (ApplicationToolsToolModel != null && ApplicationToolsToolModel.CurrentPage != CurrentPage)
            {
                ApplicationToolsToolModel.CurrentPage = CurrentPage;
            }
        }

        /// <summary>
        /// The handlers are held by the tool model and its pages, so UnregisterModelEvents removes
        /// them only while ToolModel is still the same model.
        /// </summary>
        public void RegisterModelEvents()
        {
            if (ApplicationToolsToolModel != null)
            {
                ApplicationToolsToolModel.SelectedTargetChanged += new SyreLio.Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
                ApplicationToolsToolModel.CurrentPageChangeEvent += ToolModel_CurrentPageChanged;
                ApplicationToolsToolModel.CanApplyChangedEvent += CanApplyChanged;
                ApplicationToolsToolModel.CanRevertChangedEvent += CanRevertChanged;

                RegisterPageModelsEvents(ApplicationToolsToolModel.Pages, true);
            }
        }

        public void UnregisterModelEvents()
        {
            if (ApplicationToolsToolModel != null)
            {
                // A new delegate to the same method on this instance compares equal, so this
                // removes the handler added in RegisterModelEvents.
                ApplicationToolsToolModel.SelectedTargetChanged -= new SyreLio.Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
                ApplicationToolsToolModel.CurrentPageChangeEvent -= ToolModel_CurrentPageChanged;
                ApplicationToolsToolModel.CanApplyChangedEvent -= CanApplyChanged;
                ApplicationToolsToolModel.CanRevertChangedEvent -= CanRevertChanged;

                RegisterPageModelsEvents(ApplicationToolsToolModel.Pages, false);
            }
        }

        private void ToolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            UpdateComandsState();
        }

        private void ToolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            UpdateComandsState();
        }

        private void CanApplyChanged(object sender, EventArgs args)
        {
            cmdApplay.RaiseCanExecuteChanged();
        }

        private void CanRevertChanged(object sender, EventArgs args)
        {
            cmdRevert.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Every entry in pages must be a ParametersPageModel, because the foreach casts each one;
        /// recursion through RegisterPageModelEvents covers nested pages at any depth.
        /// </summary>
        private void RegisterPageModelsEvents(List<IPageModel> pages, bool register)
        {
            if (pages != null)
            {
                foreach (ParametersPageModel page in pages)
                {
                    RegisterPageModelEvents(page, register);
                }
            }
        }

        private void RegisterPageModelEvents(ParametersPageModel pageModel, bool register)
        {
            if (register)
            {
                pageModel.RebuildTreeEvent += new RebuildTree(RebuildTree);
            }
            else
            {
                pageModel.RebuildTreeEvent -= new RebuildTree(RebuildTree);
            }

            RegisterPageModelsEvents(pageModel.Pages, register);
        }

        /// <summary>
        /// Rebuilds the whole tree, whichever page raised the event, then lets the tool model
        /// recompute apply and revert state for the new structure.
        /// </summary>
        public void RebuildTree(ParametersPageModel pageModel)
        {
            InitializeTree();
            ApplicationToolsToolModel.UpdateApplyRevert();
        }
    }
}
