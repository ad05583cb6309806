using SyreLio.Controller.Action;
using System;
using System.Windows.Input;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Starts DS402 homing on the selected target, unless RM is 1 and EM[11] reports the home
    /// switch active.
    /// </summary>
    public class DriveHomeDS402Command : ICommand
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
            if (axisMotionToolModel == null)
            {
                return;
            }
            //Check if RM=1 and home switch is active (EM[11]=8):
            if (axisMotionToolModel.SelectedDrive.GetBestParamValueAsInteger("RM") == 1 &&
                (axisMotionToolModel.SelectedDrive.GetBestParamValueAsInteger("EM[11]") & 8) > 0)
            {
                //  Home switch is required when RM = 1 (Homing with reference switch)
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MotorMessage, true, "HomingWithRM");
                // The check tests bit value 8 of EM[11]. EM[11]=12 gives 12&8=8 and stops here,
                // while EM[11]=4 gives 0 and homing proceeds.
                return;
            }

            // Home the axis motion tool:
            IActionBaseExt<TargetModel> driveModeAction = 
                ActionsRepository.Instance.GetIAction(typeof(HomeDS402Action)) as IActionBaseExt<TargetModel>;
            driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
        }
    }
}
