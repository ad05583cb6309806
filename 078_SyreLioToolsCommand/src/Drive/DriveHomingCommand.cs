using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Workspace.Model;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Homes the axis after copying the absolute-0 position and speed into the drive model. It is
    /// refused on the same RM and EM[11] condition as DS402 homing.
    /// </summary>
    public class DriveHomingCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
    
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool to home:
            AxisMotionToolModel axisMotionToolModel = parameter as AxisMotionToolModel;
            // A missing target also aborts, since the homing action is sent to the selected
            // target.
            if (axisMotionToolModel == null || axisMotionToolModel.SelectedTarget == null)
            {
                return;
            }

            //Check if RM=1 and home switch is active (EM[11]=8):
            if (axisMotionToolModel.SelectedDrive.GetBestParamValueAsInteger("RM") == 1 &&
                (axisMotionToolModel.SelectedDrive.GetBestParamValueAsInteger("EM[11]") & 8) > 0)
            {
                //  Home switch is required when RM = 1 (Homing with reference switch)
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MotorMessage, true, "HomingWithRM");
                // Returns before anything is saved, so a refused homing writes nothing to the
                // drive model.
                return;
            }

            // Fill Absolute 0 position and speed by current drive parameters
            IActionBaseExt<AxisMotionToolModel> saveAxisMotionParametersActionAction =
                ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionAbsolute0ParametersToDriveModel)) as
                IActionBaseExt<AxisMotionToolModel>;
            // Saved first so the absolute-0 values are in the drive model before the homing action
            // runs.
            saveAxisMotionParametersActionAction.Execute(axisMotionToolModel);

            // Home the axis motion tool:
            IActionBaseExt<TargetModel> driveModeAction =
                ActionsRepository.Instance.GetIAction(typeof (HomingAction)) as IActionBaseExt<TargetModel>;
            driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
        }
    }
}
