/*
 * Command that uses UndoCommand's model reference but is enabled by CanRedo and runs
 * UndoModel.Redo with the command parameter.
 */
namespace SyreLio.Core.Base.Undo
{
    public class RedoCommand : UndoCommand
    {
        public RedoCommand(UndoModel undoModel) : base(undoModel) { }

        public override bool CanExecute(object parameter)
        {
            return _undoModel.CanRedo;
        }

        public override void Execute(object parameter)
        {
            _undoModel.Redo(parameter);
        }
    }
}
