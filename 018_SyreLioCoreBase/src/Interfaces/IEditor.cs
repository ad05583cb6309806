/*
 * Contract for a code editor control: it loads a file, applies a language configuration from a
 * path, exposes its text whole and as lines, tracks caret, selection, undo, redo and clipboard
 * abilities, and marks lines with IndicatorType values. Events report selection, caret,
 * undo-state, text and read-only changes; MarginClick passes an int line, and TooltipRequest asks
 * the host for a tooltip object for a word, handing it the editor.
 */
using System;

namespace SyreLio.Core.Base.Interfaces
{
	public delegate void MarginClick(int line);
	public delegate object TooltipRequest(string word, IEditor editor);

    public interface IEditor
    {
        bool LoadFile(string path);
        void ApplyLanguageConfiguration(string path);
		string[] Lines { get; set; }
		int BreakLine { get; set; }
		bool ReadOnly { get; set; }

        event EventHandler SelectionChanged;
        event EventHandler CursorPositionChanged;
        event EventHandler CanUndoRedoChanged;
        event EventHandler TextChanged;
        event EventHandler ReadOnlyChanged;
		event MarginClick OnMarginClick;
        event TooltipRequest OnTooltipRequest;
        event EventHandler OnFindInFile;

        bool CanCopy { get; }
        bool CanUndo { get; }
        bool CanRedo { get; }
        bool CanCut { get; }
        bool CanPaste { get; }

        string SelectedText { get; set; }

        int CurrentLine { get; set; }
        int CurrentColumn { get; set; }

		void InsertText(string str);
        bool Redo();
        bool Undo();
        void Cut();
        void Print();
        void Copy();
		bool IsTextChanged { get; set; }
       
        bool Save();
		string Text { get; set; }
        void GoTo(int p);
        void SetCaret(int line, int column);
        void SetBreakLine(int p);
        void SelectLine(int p);
        void RemoveAllIndicators();
		void RemoveIconBookmark(int p);
        void Refresh();
        bool IsModified { get; }
        void SetIndicator(int p, IndicatorType indicatorType);
    }
}
