/*
 * Ribbon view model for EtherCAT diagnostics with two buttons: reset error runs
 * EtherCATResetDiagnosticsAction and refresh runs EtherCATRefreshProcessImageValuesAction, each
 * fetched from ActionsRepository by its type and executed on the current ToolModel.
 */
using SyreLio.Controller.Action;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    /// <summary>
    /// EtherCAT Diagnostics ToolsRibbon View Model
    /// </summary>
    class EtherCATDiagnosticsToolsRibbonVM : DynamicToolVM
    {
        /// <summary>
        /// ResetErrorCommand
        /// </summary>
        public RelayCommand ResetErrorCommand { get; set; }

        /// <summary>
        /// RefreshCommand
        /// </summary>
        public RelayCommand RefreshCommand { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public EtherCATDiagnosticsToolsRibbonVM()
        {
            ResetErrorCommand = new RelayCommand(ResetErrorExec);
            RefreshCommand = new RelayCommand(RefreshExec);
        }

        /// <summary>
        /// ResetError Exec
        /// </summary>
        private void ResetErrorExec()
        {
            // A direct cast is used, so if the repository returns an action of another type this
            // throws InvalidCastException rather than yielding null.
            var action = (EtherCATResetDiagnosticsAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATResetDiagnosticsAction));
            action.Execute(ToolModel);
        }

        /// <summary>
        /// RefreshCommand Exec
        /// </summary>
        private void RefreshExec()
        {
            // Rereads the process image values through the same repository lookup and direct cast
            // as the reset button.
            var action = (EtherCATRefreshProcessImageValuesAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATRefreshProcessImageValuesAction));
            action.Execute(ToolModel);
        }

        #region Help ...
        /// <summary>
        /// Help Key
        /// </summary>
        public override string HelpKey
        {
            // Fixed key naming the help topic for this ribbon tab.
            get { return "EASII_Infrastructure_Ribbon_EtherCATDiagnosticsTab"; }
        }

        #endregion
    }
}
