/*
 * Backs the error policies page and forwards model parameter changes to the page through handlers
 * attached and detached by the register overrides. It also exposes CmdSetAs, which is enabled only
 * while the target is connected. That command asks the user how to proceed, can save first, then
 * applies the configuration and updates the EtherCAT init through commands looked up by name.
 * Success is reported only if the update leaves the tool model's status flag set.
 */
using SyreLio.Controller.Command;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class ErrorPoliciesPageVM : GmasConfiguratorPageVM
    {
        #region C'tor / D'tor
        /// <summary>
        /// Constructs a new ErrorPoliciesPageVM
        /// </summary>
        public ErrorPoliciesPageVM()
        {
            ID = GmasConfiguratorPageModelID.ErrorPolicies;
            CmdSetAs = new RelayCommand(OncmdSetAs, CancmdSetAs);
        }
        #endregion C'tor / D'tor

        #region Methods
        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;

        }
        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
        }

        void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }

        #region Override

        public override TypePageEnum TypePage()
        {
            return TypePageEnum.Axis;
        }

        #endregion  Override

        public RelayCommand CmdSetAs { get; set; }
        private void OncmdSetAs()
        {
            DialogResult dialogResult = MessagePanel.ShowQuestionMessagePanel(Resources.G_MAS_Axes_Configurator,
            Resources.ErrorPoliciesPageVM_OncmdSetAs_,new[]
                {
                   new DialogButtonModel(Resources.Save___Proceed,DialogResult.Yes),
                   new DialogButtonModel(Resources.Proceed,DialogResult.OK),
                   new DialogButtonModel(Resources.Cancel,DialogResult.Cancel),
                }
                );
            // Yes saves and then falls through to apply, OK skips straight to apply, and Cancel
            // stops before any command runs.
            if (dialogResult == DialogResult.Cancel)
                return;
            if (dialogResult == DialogResult.Yes)
            {
                // Commands are fetched by string name from the repository. A name that resolves to
                // null is skipped silently, and the later steps still run.
                var commandGmasCommad = CommandRepository.Instance.GetCommand("GmasConfiguratorSaveGmasCommand");
                if (commandGmasCommad != null)
                    commandGmasCommad.Execute(ToolModel);
            }
            var commandApply = CommandRepository.Instance.GetCommand("GmasConfiguratorApplyCommand");
            if (commandApply != null)
                commandApply.Execute(ToolModel);

            var commandUpdateEtherCatInit = CommandRepository.Instance.GetCommand("UpdateEtherCatInitCommand");
            if (commandUpdateEtherCatInit != null)
            {
                // The flag is set to true before the update runs with this view model as its
                // parameter. If it reads false afterwards, no success message is shown.
                ToolModel.StatusICommand = true;
                commandUpdateEtherCatInit.Execute(this);
                if (ToolModel.StatusICommand)
                {
                    MessagePanel.ShowInfoMessagePanel(Resources.Operation_Completed, Resources.Operation_Completed_Successfully,
                        MessageBoxButtons.OK);
                }
            }


        }

        /// <summary>
        /// A null target disables the command instead of throwing; otherwise the target's Connected
        /// value decides.
        /// </summary>
        private bool CancmdSetAs()
        {
            if (ToolModel.GmasTarget == null)
                return false;

            return ToolModel.GmasTarget.Connected;
        }
        #endregion Methods
    }
}
