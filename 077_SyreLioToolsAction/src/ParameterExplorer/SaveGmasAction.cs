/*
 * Saves parameters on a MaestroTargetModel by calling CommonFunctions.SaveParameters and can
 * report success in an info panel. The tool-model overload passes the selected target on with the
 * panel enabled. Callers holding a target can use the target overload directly and leave the panel
 * off by default. Nothing is reported on failure.
 */
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)SaveActionEnum.SaveGmasAction,
        Name =  "Save GMAS",
        Description = "SaveToFlas",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "Save.png",
        IsHidden = true)]
    public class SaveGmasAction : IActionBaseExt<ParametersExplorerModel>
    {
        /// <summary>
        /// Execute for MaestroTargetModel
        /// </summary>
        /// <param name="target">Target model</param>
        /// <param name="showDialog">If shoum dialog "Operation finished"</param>
        public void Execute(MaestroTargetModel target, bool showDialog = false)
        {
            // A null target, which the tool-model overload also produces when the target is not a
            // MaestroTargetModel, returns without any message.
            if(target == null)
            {
                return;
            }
            if (CommonFunctions.SaveParameters(target))
            {
                // The panel appears only when the save reports success and showDialog is set.
                if(showDialog)
                {
                    MessagePanel.ShowInfoMessagePanel(
                                                        SyreLio.Tools.Action.Properties.Resource.OperationCompletedCaption,
                                                        SyreLio.Tools.Action.Properties.Resource.OperationCompletedMessage,
                                                        MessageBoxButtons.OK);
                   
                }

            }
        }

        public void Execute(ParametersExplorerModel toolModel)
        {
            // The tool-model path always asks for the completion panel.
            Execute(toolModel.SelectedTarget as MaestroTargetModel, true);
        }

        public void Execute()
        {
        }
    }
}
