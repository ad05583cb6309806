using System.Collections.Generic;
using SyreLio.Core.Base.Undo;
using Xunit;

namespace SyreLio.Tests.Base
{
    public class UndoModelTests
    {
        class Step : IUndoableAction
        {
            readonly List<string> _log; readonly string _name;
            public Step(List<string> log, string name) { _log = log; _name = name; }
            public void Undo(object parameter) { _log.Add("undo " + _name); }
            public void Redo(object parameter) { _log.Add("redo " + _name); }
        }

        [Fact]
        public void UndoesAndRedoesInOrderAndTracksTheSavedPoint()
        {
            var log = new List<string>();
            var model = new UndoModel();
            model.AddUndoCommand(new Step(log, "a"));
            model.AddUndoCommand(new Step(log, "b"));
            model.SetUndoZeroPosition();

            model.Undo(null);
            Assert.False(model.UndoZeroPosition);
            model.Redo(null);
            Assert.True(model.UndoZeroPosition);
            model.Undo(null);
            model.Undo(null);
            model.Undo(null); // nothing left: ignored
            Assert.Equal(new[] { "undo b", "redo b", "undo b", "undo a" }, log);
            Assert.False(model.CanUndo);

            model.AddUndoCommand(new Step(log, "c"));
            Assert.False(model.CanRedo);
            Assert.False(model.UndoZeroPosition);
        }
    }
}
