/*
 * Contract for an action that can be undone and redone, each with a parameter.
 */
namespace SyreLio.Core.Base.Undo
{
	public interface IUndoableAction
	{
		//About UndoableAction pattern - http://www.codeproject.com/Articles/27416/Undo-and-Redo-Commands

		void Undo(object parameter);
		void Redo(object parameter);
	}
}
