/*
 * Asks the user to confirm and then sends a load-parameters command to a GMAS target over TCP,
 * showing a device error when the target returns one.
 */
#region USE

using SyreLio.Communication.GMAS;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Core;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Core.UI.DynamicDialog;
using System.Windows.Forms;

#endregion

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class LoadGmasAction : IActionBaseExt<ParametersExplorerModel>
    {

        #region Public Methods

        public void Execute(ParametersExplorerModel param)
        {
            // Any answer other than Yes sends nothing.
            var panelResult = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.LoadNotification,
                Properties.Resource.LoadMessage, MessageBoxButtons.YesNo);
            if (panelResult == DialogResult.Yes)
            {
                GmasLoadParameters(param, param.SelectedTarget);
            }
        }

        /// <summary>
        /// Static, so it can be called without the confirmation dialog. Only targets whose
        /// communication is GMASCommunicationTCP are handled; any other transport does nothing.
        /// </summary>
        public static void GmasLoadParameters(ParametersExplorerModel param, TargetModel target)
        {

            var communication = target.Communication as GMASCommunicationTCP;

            if (communication != null)
            {
                GMAS_ERROR error = new GMAS_ERROR();
                var retVal = communication.LoadParametersBase(ref error);
                // Only OBJECT_RETURNED_ERROR is translated. The error ID is looked up against
                // param.SelectedTarget's version rather than target's, and nothing is shown when
                // no match is found.
                if (retVal == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                {
                    DeviceErrorMessage deviceError = new DeviceErrorMessage();
                    var isFound = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID, param.SelectedTarget.Version, out deviceError);
                    if (isFound)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                    }
                }

            }
        }

        /// <summary>
        /// Resolves LoadGmasDataAction from the repository and runs it to rebuild the parameter
        /// tree for param.
        /// </summary>
        private static void Reload(ParametersExplorerModel param)
        {
            LoadGmasDataAction reloadAction = ActionsRepository.Instance.GetIAction(typeof(LoadGmasDataAction)) as LoadGmasDataAction;
            reloadAction.Execute(param);
        }

        #endregion
        #region IActionBase

        public void Execute()
        {
        }

        #endregion
    }
}
