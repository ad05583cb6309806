/*
 * Makes a sequence of row moves in the experiment-step collection undoable. The collection is
 * passed as the parameter on each call. Redo replays the recorded moves in order, and Undo replays
 * them in reverse with old and new indexes swapped.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Base.Utils;
using SyreLio.ExperimentBaseTool.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.ExperimentBaseTool.ViewModel.UndoableActions
{
    public class MoveRowsUndoableAction : IUndoableAction
    {
        #region properties

        public int MyProperty { get; set; }

        public IList<ItemMoveIndexes> MoveIndexes { get; set; }

        #endregion
        public MoveRowsUndoableAction(IList<ItemMoveIndexes> moveIndexes)
        {
            MoveIndexes = moveIndexes;
        }
        public void Undo(object parameter)
        {
            ObservableCollection<ExpStepModel> collection = parameter as ObservableCollection<ExpStepModel>;
            if (collection != null)
            {
                // Reverse order is required because each move shifts later indexes. For example,
                // moves 0→2 then 1→3 are undone as 3→1 then 2→0.
                for (var i = 0; i < MoveIndexes.Count; i++)
                {
                    collection.Move(MoveIndexes[MoveIndexes.Count - i - 1].NewIndex, MoveIndexes[MoveIndexes.Count - i - 1].OldIndex);
                }
            }
        }

        public void Redo(object parameter)
        {
            ObservableCollection<ExpStepModel> collection = parameter as ObservableCollection<ExpStepModel>;

            if (MoveIndexes != null)
            {
                for (int i = 0; i < MoveIndexes.Count; i++)
                {
                    collection.Move(MoveIndexes[i].OldIndex, MoveIndexes[i].NewIndex);
                }
            }
        }
    }
}
