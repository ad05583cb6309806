/*
 * Root view model of the configurator tool, linking tool-model events to its commands and pages.
 * RegisterModelEvents hooks target selection, page changes and apply/revert availability, and
 * connects each page VM to the invalid- and failed-parameter events. UnregisterModelEvents removes
 * the tool-level handlers. Apply and Revert run named commands from CommandRepository against the
 * tool model. LastError gathers the current page's error strings and shows them in a modal dialog
 * owned by the main window. After target, page or command changes, the enablement of all three
 * commands is refreshed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Common.Logging;
using SyreLio.Communication;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Controls;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.ErrorProcessing;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Runtime.CompilerServices;
using System;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Documents;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class GmasConfiguratorToolVM : TreeWithPagesVMBase, IGmasConfiguratorToolModelAggregator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasConfiguratorPageModel));

        /// <summary>
        /// Null when ToolModel is not a GmasConfiguratorToolModel, which is why callers null-check
        /// it.
        /// </summary>
        public GmasConfiguratorToolModel GmasConfiguratorToolModel { get { return ToolModel as GmasConfiguratorToolModel; } }

        /// <summary>
        /// Null when there is no configurator tool model, because of the null-conditional access.
        /// </summary>
        public IList<IPageModel> EnabledPages { get { return GmasConfiguratorToolModel?.EnabledPages; } }

        #region CTor & destruction

        public GmasConfiguratorToolVM()
        {
            InitCommands();
        }

        #endregion  CTor & destruction

        #region Implement IToolModelAggregator
        /// <summary>
        /// Does nothing without a tool model. Each entry of Pages must be a GmasConfiguratorPageVM
        /// or null, because the typed foreach casts every element.
        /// </summary>
        public void RegisterModelEvents()
        {
            if (GmasConfiguratorToolModel != null)
            {
                GmasConfiguratorToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                GmasConfiguratorToolModel toolModel = GmasConfiguratorToolModel;

                toolModel.CurrentPageChangeEvent += ToolModel_CurrentPageChanged;
                toolModel.ParamsModel.CanApplyChangedEvent += CanApplyChanged;
                toolModel.ParamsModel.CanRevertChangedEvent += CanRevertChanged;

                foreach (GmasConfiguratorPageVM currentPage in GmasConfiguratorToolModel.Pages)
                {
                    if (currentPage != null)
                    {
                        toolModel.ParamsModel.InvalidParamsChangedEvent += currentPage.InvalidParamsEvent;
                        toolModel.ParamsModel.FailedParamsChangedEvent += currentPage.FailedParamsChangedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Removing a handler that is not attached is a no-op, so calling this without a prior
        /// registration is harmless.
        /// </summary>
        public void UnregisterModelEvents()
        {
            if (GmasConfiguratorToolModel != null)
            {
                GmasConfiguratorToolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;

                GmasConfiguratorToolModel toolModel = GmasConfiguratorToolModel;
                toolModel.CurrentPageChangeEvent -= ToolModel_CurrentPageChanged;
                toolModel.ParamsModel.CanApplyChangedEvent -= CanApplyChanged;
                toolModel.ParamsModel.CanRevertChangedEvent -= CanRevertChanged;
            }
        }

        /// <summary>
        /// Copies the view's current page into the tool model, but only when it is a different
        /// instance.
        /// </summary>
        protected override void NotifyPageChanged()
        {
            if (GmasConfiguratorToolModel != null && !ReferenceEquals(GmasConfiguratorToolModel.CurrentPage, CurrentPage))
            {
                GmasConfiguratorToolModel.CurrentPage = CurrentPage;
            }
        }

        /// <summary>
        /// Refreshes command state first. It then moves the CommunicationEvent and PropertyChanged
        /// subscriptions from the old target to the new one; targets that are not
        /// GMASNetworkTargetModel are neither hooked nor unhooked.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            UpdateComandsState();

            GMASNetworkTargetModel oldTarget = eventArgs.OldTarget as GMASNetworkTargetModel;
            if (oldTarget != null)
            {
                oldTarget.CommunicationEvent -= ConnectionChanged;
                oldTarget.PropertyChanged -= SelectedTarget_PropertyChanged;
            }

            GMASNetworkTargetModel newTarget = ToolModel.SelectedTarget as GMASNetworkTargetModel;
            if (newTarget != null)
            {
                newTarget.CommunicationEvent += ConnectionChanged;
                newTarget.PropertyChanged += SelectedTarget_PropertyChanged;
            }
        }

        void SelectedTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void ToolModel_CurrentPageChanged(object sender, System.EventArgs args)
        {
            UpdateComandsState();
        }

        private void ConnectionChanged(object sender, CommunicationEventArgs args)
        {
        }

        /// <summary>
        /// Marks the current page dirty exactly when changes can be applied, then re-evaluates the
        /// Apply command.
        /// </summary>
        private void CanApplyChanged(object sender, System.EventArgs args)
        {
            GmasConfiguratorPageVM page = GmasConfiguratorToolModel.CurrentPage as GmasConfiguratorPageVM;
            if (page != null)
                page.IsDirty = GmasConfiguratorToolModel.ParamsModel.CanApply;

            cmdApplay.RaiseCanExecuteChanged();
        }

        private void CanRevertChanged(object sender, System.EventArgs args)
        {
            cmdRevert.RaiseCanExecuteChanged();
        }
        #endregion

        #region Commands properties

        public RelayCommand cmdApplay { get; set; }
        public RelayCommand cmdRevert { get; set; }
        public RelayCommand cmdLastError { get; set; }

        #endregion

        #region Commands init

        /// <summary>
        /// Each command is paired with its own can-execute method below.
        /// </summary>
        private void InitCommands()
        {
            cmdApplay = new RelayCommand(OnCmdApplay, canCmdApplay);
            cmdRevert = new RelayCommand(OnCmdRevert, canCmdRevert);    
            cmdLastError = new RelayCommand(OnCmdLastError, canCmdLastError);
        }

        private void UpdateComandsState()
        {
            cmdApplay.RaiseCanExecuteChanged();
            cmdRevert.RaiseCanExecuteChanged();
            cmdLastError.RaiseCanExecuteChanged();
        }

        #endregion

        #region Commands Functions

        /// <summary>
        /// Runs with the tool model as its parameter. A missing repository command is skipped
        /// silently, and all three commands are refreshed either way.
        /// </summary>
        private void OnCmdApplay()
        {
            ICommand command = CommandRepository.Instance.GetCommand("GmasConfiguratorApplyCommand");
            if (command != null)
                command.Execute(GmasConfiguratorToolModel);
            
            UpdateComandsState();
        }

        /// <summary>
        /// Disabled without a tool model; otherwise mirrors ParamsModel.CanApply.
        /// </summary>
        private bool canCmdApplay()
        {
            if (GmasConfiguratorToolModel != null)
                return  GmasConfiguratorToolModel.ParamsModel.CanApply;

            return false;
        }

        private void OnCmdRevert()
        {
            ICommand command = CommandRepository.Instance.GetCommand("GmasConfiguratorRevertCommand");
            if (command != null)
                command.Execute(GmasConfiguratorToolModel);
            
            UpdateComandsState();
        }

        /// <summary>
        /// Disabled without a tool model; otherwise mirrors ParamsModel.CanRevert.
        /// </summary>
        private bool canCmdRevert()
        {
            if (GmasConfiguratorToolModel != null)
                return GmasConfiguratorToolModel.ParamsModel.CanRevert;

            return false;
        }

        /// <summary>
        /// Without a tool model, parameter dictionaries, current page VM or page model, the error
        /// list stays empty, but the dialog is still shown.
        /// </summary>
        private void OnCmdLastError()
        {
            List<string> errors = new List<string>();
            Dictionary<string, string> failedParamsNamesDic = null;
            Dictionary<string, string> invalidParamsNamesDic = null;

            GmasConfiguratorToolModel tool = this.GmasConfiguratorToolModel;
            if (tool != null && tool.ParamsModel != null)
            {
                failedParamsNamesDic = tool.ParamsModel.FailedParamsNames;
                invalidParamsNamesDic = tool.ParamsModel.InvalidParamsNames;
            }

            if (tool != null && tool.CurrentPage != null && failedParamsNamesDic != null && invalidParamsNamesDic != null)
            {
                GmasConfiguratorPageVM page = tool.CurrentPage as GmasConfiguratorPageVM;
                if (page != null)
                {
                    GmasConfiguratorPageModel model = page.Model;
                    if (model != null)
                    {
                        // Failed-parameter messages come from the tool-wide dictionary, filtered
                        // to this page's failed names and shortened.
                        errors.AddRange(GetCurrentPageErrorsFailedParams(failedParamsNamesDic, model.FailedParamsNames));
                        // Invalid-parameter messages come from the tool-wide dictionary.
                        errors.AddRange(GetCurrentPageErrors(invalidParamsNamesDic, model.InvalidParamsNames));
                        // The page's own InvalidProperties are looked up with the same invalid
                        // names.
                        errors.AddRange(GetCurrentPageErrors(model.InvalidProperties, model.InvalidParamsNames));
                    }
                }
            }
       
            var currentPageErrorsDialog = new CurrentPageErrorsDialog();
            currentPageErrorsDialog.Errors = errors;

            // Making the main window the dialog's native owner keeps the modal dialog tied to it;
            // ShowDialog blocks until the dialog closes.
            IntPtr mainWindowHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            var winHelper = new WindowInteropHelper(currentPageErrorsDialog);
            winHelper.Owner = mainWindowHandle;
            currentPageErrorsDialog.ShowDialog();
            UpdateComandsState();
        }

        /// <summary>
        /// Walks the page's names and keeps those found in the dictionary, formatted as name,
        /// colon, two spaces, message. Example: names {A, B} with dictionary {A: "too big"} gives
        /// ["A:  too big"]. The order follows the HashSet's enumeration order.
        /// </summary>
        public List<string> GetCurrentPageErrors(Dictionary<string,string> errorParamsNamesDic, HashSet<string> errorParamsNames)
        {
            List<string> returnList = new List<string>();
            foreach (string paramName in errorParamsNames)
            {
                if (errorParamsNamesDic.ContainsKey(paramName))
                {
                    returnList.Add(paramName + ":  " + errorParamsNamesDic[paramName]);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Splits each matching message on '\n'. With three or more lines, it keeps the first and
        /// third joined by a newline and drops the rest; otherwise it keeps the whole message.
        /// Example: "E1\nDetail\nHint\nMore" becomes "E1\nHint". Unlike GetCurrentPageErrors, the
        /// parameter name is not prefixed.
        /// </summary>
        public List<string> GetCurrentPageErrorsFailedParams(Dictionary<string, string> errorParamsNamesDic, HashSet<string> errorParamsNames)
        {
            List<string> returnList = new List<string>();
            foreach (string paramName in errorParamsNames)
            {
                if (errorParamsNamesDic.ContainsKey(paramName))
                {
                    string[] lines = errorParamsNamesDic[paramName].Split('\n');
                    if (lines.Length >= 3)
                    {
                        returnList.Add(lines[0] + '\n' + lines[2]);
                    }
                    else
                        returnList.Add(errorParamsNamesDic[paramName]);
                }
            }
            return returnList;
        }


        /// <summary>
        /// Enabled only while the current page VM reports a failed or invalid parameter.
        /// </summary>
        private bool canCmdLastError()
        {
            if (GmasConfiguratorToolModel != null)
            {
                GmasConfiguratorPageVM page = GmasConfiguratorToolModel.CurrentPage as GmasConfiguratorPageVM;
                 if (page != null)
                     return page.HasFailedParam || page.HasInvalidParam;
            }

            return false;
        }
        #endregion
    }
}
