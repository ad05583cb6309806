/*
 * Runs CommonFunctions.SVCommand on the selected single-axis target and shows an
 * operation-completed panel when the command reports success. Nothing happens, and no message
 * appears, when the target is missing, is not a single-axis model, is disconnected, or the command
 * returns false.
 */
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)SaveActionEnum.SaveDriveAction,
        Name ="Save Drive",
        Description = "SaveToFlash",
        Type = typeof(ToolModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "Save.png",
        IsHidden = true)]
    public class SaveDriveAction : IActionBaseExt<ToolModel>
    {

        public void Execute(ToolModel param)
        {
            SingleAxisTargetModel selectedTarget = param.SelectedTarget as SingleAxisTargetModel;
            // Short-circuit evaluation means SVCommand is only called for a connected single-axis
            // target.
            if (selectedTarget != null && selectedTarget.Connected && CommonFunctions.SVCommand(selectedTarget))
            {
                MessagePanel.ShowInfoMessagePanel(
                                                    SyreLio.Tools.Action.Properties.Resource.OperationCompletedCaption,
                                                    SyreLio.Tools.Action.Properties.Resource.OperationCompletedMessage,
                                                    MessageBoxButtons.OK);
            }

        }

        public void Execute()
        {
        }
    }
}
