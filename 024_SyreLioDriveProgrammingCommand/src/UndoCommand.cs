#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Forwards undo to the workspace model, which hands it to the editor on top. CanExecute
    /// accepts any DriveUPtoolModel, as RedoCommand does.
    /// </summary>
    public class UndoCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            var workspaceModel = parameter as DriveUPtoolModel;
            if (workspaceModel != null)
            {
                workspaceModel.Call_UndoCommand();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is DriveUPtoolModel;
        }
    }
}
