/*
 * Declares the contract for one program editor's model: file identity, saving, caret position,
 * cut/copy/undo/redo flags, content and change state, and binding to an active drive project.
 * Change notifications are events whose handlers receive the editor model itself, so one handler
 * can serve several editors.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Messages;
using SyreLio.Core.Programs;
using SyreLio.Core.Base.Extensions;
using SyreLio.ErrorProcessing;

namespace SyreLio.DriveProgramming.Model.Interface
{
    /// <summary>
    /// This delegate type also serves the can-undo, can-redo and text-changed events, not only
    /// read-only changes.
    /// </summary>
    public delegate void IsReadOnlyChangedHandler(IProgramEditorModel editorModel);
    public delegate void EditorModelChangeHandler(IProgramEditorModel editorModel);

    public interface IProgramEditorModel
    {
        event IsReadOnlyChangedHandler IsReadOnlyChangedEvent;

        event IsReadOnlyChangedHandler IsCanUndoChangedEvent;
        event IsReadOnlyChangedHandler IsCanRedoChangedEvent;

        event IsReadOnlyChangedHandler IsTextChangedEvent;
        event EditorModelChangeHandler CurrentLineChangeEvent;
        string FilePath { get; }

        string FileName { get; }

        bool Save();

        void SaveAscii();

        bool IsReadOnly { get; set; }
        int CurrentLine { get; set; }
        int CurrentColumn { get; set; }

        bool CanCut { get; set; }
        bool CanCopy { get; set; }
        bool CanRedo { get; set; }
        bool CanUndo { get; set; }

        string EditorContent { get; set; }
        bool IsChanged { get; set; }
        bool IsRegistered { get; set; }

        /// <summary>
        /// Sets line and column together, unlike the separate CurrentLine and CurrentColumn
        /// setters.
        /// </summary>
        void SetCaret(int line, int column);

        DriveProjectModel ActiveProject { get; }

        void SetActiveProject(DriveProjectModel project);
        void RemoveActiveProject(DriveProjectModel project);
    }
}
