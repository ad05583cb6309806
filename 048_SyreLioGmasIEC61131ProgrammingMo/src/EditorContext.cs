/*
 * Copies the command and state flags of an editor into plain boolean properties. The editor is
 * held only through a weak reference, so once it is collected Editor reads null. Setting Editor
 * calls Refresh, which reads every flag from the editor or clears all of them when there is no
 * editor. The flags are snapshots and do not follow later editor changes, so Refresh must be
 * called again whenever the editor's state may have changed. Selection and Text always query the
 * live editor.
 */
using System;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorContext : IEditorContext
    {
        #region Constructors

        /// <summary>
        /// Assigns through the Editor setter, so the flags are already filled when construction
        /// ends.
        /// </summary>
        public EditorContext(Edit owner)
        {
            Editor = owner;
        }

        public void Refresh()
        {
            // With no editor, or a collected one, every flag is false, including IsEmpty.
            if (Editor == null)
            {
                IsModified = false;
                IsDebug = false;
                IsEmpty = false;
                CanSave = false;
                CanClear = false;
                CanCut = false;
                CanCopy = false;
                CanPaste = false;
                CanUndo = false;
                CanRedo = false;
                CanShowSpy = false;
                CanSelectAll = false;
                HasSelection = false;
                HasBreakpoint = false;
                HasTracepoint = false;
            }
            else
            {
                IsModified = Editor.IsModified();
                IsDebug = Editor.IsDebug();
                IsEmpty = Editor.IsEmpty();
                CanSave = Editor.CanSave();
                CanClear = Editor.CanClear();
                CanCut = Editor.CanCut();
                CanCopy = Editor.CanCopy();
                CanPaste = Editor.CanPaste();
                CanUndo = Editor.CanUndo();
                CanRedo = Editor.CanRedo();
                CanShowSpy = Editor.CanShowSpy();
                CanSelectAll = Editor.CanSelectAll();
                HasSelection = Editor.HasSelection();
                HasBreakpoint = Editor.HasBreakpoint();
                HasTracepoint = Editor.HasTracepoint();
            }
        }

        #endregion

        #region IEditorContext

        /// <summary>
        /// The weak reference does not keep the editor alive.
        /// </summary>
        private WeakReference editorRef;

        /// <summary>
        /// Returns the currently edited object. The type of the Edit object is not public.
        /// </summary>
        public Edit Editor
        {
            // Checks IsAlive and then returns Target, giving null once the editor has been
            // collected.
            get { return editorRef != null && editorRef.IsAlive ? (Edit)editorRef.Target : null; }
            set
            {
                editorRef = value == null ? null : new WeakReference(value);
                Refresh();
            }
        }

        public Boolean IsModified { get; set; }

        public Boolean IsDebug { get; set; }

        public Boolean IsEmpty { get; set; }

        public Boolean CanSave { get; set; }

        public Boolean CanClear { get; set; }

        public Boolean CanCut { get; set; }

        public Boolean CanCopy { get; set; }

        public Boolean CanPaste { get; set; }

        public Boolean CanUndo { get; set; }

        public Boolean CanRedo { get; set; }

        public Boolean CanShowSpy { get; set; }

        public Boolean CanSelectAll { get; set; }

        public Boolean HasSelection { get; set; }

        public Boolean HasBreakpoint { get; set; }

        public Boolean HasTracepoint { get; set; }

        #endregion

        public String Selection
        {
            get
            {
                // ST editors return the selected text, FBD and LD editors return the symbol name,
                // and any other editor or a null editor returns an empty string.
                if (Editor is EditST) return Editor.GetSelText();

                if (Editor is EditFBD || Editor is EditLD) return Editor.GetSymbolName();

                return String.Empty;
            }
        }

        public String Text
        {
            get { return Editor == null ? String.Empty : Editor.GetText(); }
        }
    }
}
