/*
 * Passes a cut request on to the model's Call_CutCommand. CanExecute is true for any
 * DriveUPtoolModel, and Execute silently ignores any other parameter.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    
    public class CutCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            DriveUPtoolModel Model = parameter as DriveUPtoolModel;
            if (Model != null)
            {
                // Execute does not call CanExecute; the type check alone decides whether the call
                // is made.
                Model.Call_CutCommand();
            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel Model = parameter as DriveUPtoolModel;
            if (Model != null)
            {
                return true;
            }
            return false;
        }
    }
}
