/*
 * Extends the AvalonEdit text editor with what the drive programming tools use through IEditor: a
 * line indicator margin, word tooltips on hover, keyboard shortcuts, file loading, printing and
 * clipboard commands. Indicator flags live in a dictionary handed to the IndicationBarMargin,
 * which is redrawn after each change. BreakLine moves the breakpoint flag from the old line to the
 * new one. Tooltip content, saving, go-to-line and find are delegated to event subscribers, the
 * Messenger or factory-created windows. Calls that may come from other threads go through the
 * dispatcher.
 */
using System.Windows;
using System.Windows.Input;

namespace SyreLio.DriveProgramming.Editing.Avelon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Xml;

    using Common.Logging;

    using SyreLio.Core.Base;
    using SyreLio.Core.Base.Interfaces;
    using SyreLio.Core.Base.Prism;
    using SyreLio.Core.UI.WPF.ToolTipWithF1Help;

    using ICSharpCode.AvalonEdit;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Highlighting;
    using ICSharpCode.AvalonEdit.Highlighting.Xshd;

    public class Editor : TextEditor, IEditor, Core.Model.IHelpService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Editor));
        /// <summary>
        /// One tooltip instance is reused for every hover; its content and help key are replaced
        /// each time.
        /// </summary>
        private ToolTipWithF1Help _toolTip;

        #region Static Constructor

        /// <summary>
        /// Registers the ehl syntax highlighting definition.
        /// </summary>
        static Editor()
        {
            // Runs once per type. If the embedded resource is missing, nothing is registered, and
            // LoadFile finds no definition for the ".ehl" extension.
            IHighlightingDefinition avelonHighlightingDefinition = null;
            Assembly avelonSyntaxAssembly = Assembly.GetAssembly(typeof(Editor));
            using (Stream s = avelonSyntaxAssembly.GetManifestResourceStream("SyreLio.DriveProgramming.Editing.Resources.ehl.xshd"))
            {
                if (s != null)
                {
                    using (XmlTextReader reader = new XmlTextReader(s))
                    {
                        avelonHighlightingDefinition = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                        // Registering under the name "ehl" and the extension ".ehl" is what lets
                        // LoadFile pick this definition from a file's extension.
                        HighlightingManager.Instance.RegisterHighlighting("ehl", new[] {".ehl"}, avelonHighlightingDefinition);
                    }
                }
            }                    
        }

        #endregion

        #region IEditor

        public event MarginClick OnMarginClick;
        public event TooltipRequest OnTooltipRequest;

        #endregion

        #region Indicator Margin Implementation
        
        #region Fields
        
        /// <summary>
        /// Created in the constructor and attached to or detached from the left margins by the
        /// ShowIndicatorsMargin property.
        /// </summary>
        private IndicationBarMargin _IndicatorMargin;
        public static readonly DependencyProperty ShowIndicatorsMarginProperty = DependencyProperty.Register("ShowIndicatorsMargin", typeof(bool), typeof(Editor), new FrameworkPropertyMetadata(false, OnShowIndicatorsMarginPropertyChanged));
        /// <summary>
        /// Maps a 1-based line number to combined IndicatorType flags. Entries are set to None
        /// rather than removed, so keys only accumulate.
        /// </summary>
        private Dictionary<int, IndicatorType> _indicators = new Dictionary<int,IndicatorType>();
        /// <summary>
        /// Line carrying the BreakPoint flag; zero or less means none.
        /// </summary>
        private int _breakLine = 0;

        #endregion

        #region Properties
         
        public bool ShowIndicatorsMargin
        {
           get { return (bool)GetValue(ShowIndicatorsMarginProperty); }
           set { SetValue(ShowIndicatorsMarginProperty, value); }
        }

        private static void OnShowIndicatorsMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as Editor;
            // Removing before inserting keeps the margin from being added twice and always puts it
            // leftmost, at index 0. Turning the property off just detaches it. The default is
            // false, so the margin is hidden until enabled.
            if ((bool)e.NewValue)
            {
                if (editor.TextArea.LeftMargins.Contains(editor._IndicatorMargin))
                {
                    editor.TextArea.LeftMargins.Remove(editor._IndicatorMargin);
                }

                editor.TextArea.LeftMargins.Insert(0, editor._IndicatorMargin);
            }
            else
            {
                if (editor.TextArea.LeftMargins.Contains(editor._IndicatorMargin))
                {
                    editor.TextArea.LeftMargins.Remove(editor._IndicatorMargin);
                }
            }
        }

        #endregion

        #region Constructor
        
        public Editor()
        {
            _IndicatorMargin = new IndicationBarMargin();
            // The same dictionary the SetIndicator and RemoveIndicator methods modify is passed to
            // the margin.
            _IndicatorMargin.InitIndicators(_indicators);
            _IndicatorMargin.OnMarginClick += new MarginClick(_IndicatorMargin_OnMarginClick);

            PreviewKeyDown += new KeyEventHandler(BaseEditor_PreviewKeyDown);
            TextArea.Caret.PositionChanged += new EventHandler(Caret_PositionChanged);
            TextArea.SelectionChanged += new EventHandler(TextArea_SelectionChanged);

            this.MouseHover += new MouseEventHandler(Editor_MouseHover);
            this.MouseHoverStopped += new MouseEventHandler(Editor_MouseHoverStopped);

            // Cut and paste can execute only while the editor is not read-only; copy has no such
            // condition.
            cmdCut = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnCmdCut, canCmdCut);
            cmdCopy = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnCmdCopy);
            cmdPaste = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnCmdPaste, canCmdPaste);

            _toolTip = new ToolTipWithF1Help();
            _toolTip.PlacementTarget = this;
        }

        private void Editor_MouseHover(object sender, MouseEventArgs e)
        {
            try
            {
                // get mouse position is relative to the window. translate it to the textview
                var relativePos = e.GetPosition(this);
                // Null when the pointer is not over text, for example past the last line; no
                // tooltip is shown then.
                var pos = this.GetPositionFromPoint(relativePos);

                if (pos == null)
                {
                    return;
                }

                TextViewPosition position = pos.Value;
                var wordUnderMouse = GetWordUnderMouse(Document, position);

                object content = null;
                if (!string.IsNullOrEmpty(wordUnderMouse))
                {
                    _toolTip.PlacementTarget = this;

                    // The subscriber decides the content from the word. A null result leaves the
                    // tooltip as it was and the event unhandled.
                    if (this.OnTooltipRequest != null)
                    {
                        content = this.OnTooltipRequest.Invoke(wordUnderMouse, this);
                    }

                    if (content != null)
                    {
                        _toolTip.Content = content;
                        var help = content as Core.Model.IHelpService;
                        if (help != null)
                        {
                            // Content that also implements IHelpService supplies the F1 help key;
                            // otherwise the previous key stays on the tooltip.
                            _toolTip.HelpKey = help.HelpKey;
                        }

                        _toolTip.IsOpen = true;
                        e.Handled = true;

                        log.Debug(string.Format("Editor_MouseHover -> '{0}'", wordUnderMouse));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while resolving the word or the tooltip is logged and swallowed, so
                // hovering never throws out of the handler.
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the word by scanning left from the character at the position, including that
        /// character, then right from the next one. Example: in "a+foo bar" with the offset on the
        /// first 'o' (index 3), the left scan collects "fo" and stops at '+'. The right scan adds
        /// 'o' and stops at the space, giving "foo". An empty document returns an empty string.
        /// </summary>
        public static string GetWordUnderMouse(TextDocument document, TextViewPosition position)
        {
            var word = string.Empty;

            if (document.TextLength == 0)
            {
                return word;
            }
            
            var line = position.Line;
            var column = position.Column;

            // since mouse pos is between chars, offset should be on the end of the one char that should be taken.
            var offset = document.GetOffset(line, column);
            // A position after the last character would make GetText read past the end, so the
            // offset steps back onto the last character.
            if (offset >= document.TextLength)
            {
                offset--;
            }

            var textAtOffset = document.GetText(offset, 1);

            while (IsStartOfWord(textAtOffset))
            {
                word = textAtOffset + word;

                offset--;
                // Stops at the start of the document rather than reading at offset -1.
                if (offset < 0)
                {
                    break;
                }
                textAtOffset = document.GetText(offset, 1);
            }

            // The right scan restarts from the original offset, not where the left scan ended. It
            // only runs when at least one character follows.
            offset = document.GetOffset(line, column);
            if(offset < document.TextLength - 1)
            {
                offset++;
            
                textAtOffset = document.GetText(offset, 1);
                while (IsEndOfWord(textAtOffset))
                {
                    word = word + textAtOffset;

                    offset++;
                    if (offset >= document.TextLength)
                    {
                        break;
                    }
                    textAtOffset = document.GetText(offset, 1);
                }
            }

            return word;
        }

        /// <summary>
        /// Whitespace and the listed operator characters end a word. The right scan also stops at
        /// ';', '&lt;' and '&gt;', which the left scan accepts.
        /// </summary>
        private static bool IsEndOfWord(string textAtOffset)
        {
            return !string.IsNullOrWhiteSpace(textAtOffset)
                   && textAtOffset.IndexOfAny(new[] { '=', ':', '+', '-', '*', '/', '(', ')', ',', ';', '<', '>'}) < 0;
        }

        private static bool IsStartOfWord(string textAtOffset)
        {
            return !string.IsNullOrWhiteSpace(textAtOffset)
                   && textAtOffset.IndexOfAny(new[] { '=', ':', '+', '-', '*', '/', '(', ')', ',' }) < 0;
        }

        private void Editor_MouseHoverStopped(object sender, MouseEventArgs e)
        {
            _toolTip.IsOpen = false;
            // Also clears the static help key, so F1 does not open help for a word that is no
            // longer hovered.
            Core.UI.WPF.ToolTipWithF1Helper.HelpKey = null;
        }

        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            if (CursorPositionChanged != null)
            {
                CursorPositionChanged(sender, e);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        
        /// <summary>
        /// Handles Ctrl+S (save), Ctrl+G (go to line) and Ctrl+F (find in file)
        /// </summary>
        private void BaseEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key state is read from Keyboard rather than from e.Key. Modifiers must be exactly
            // Control, so Ctrl+Shift+S does not match. Saving leaves e.Handled unchanged.
            if (Keyboard.IsKeyDown(Key.S) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                Save();
                return;
            }

            if (Keyboard.IsKeyDown(Key.G) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                // Window and view model are resolved by name from ClassFactory. LineRange reads
                // "(1-42)" for a 42-line text, and ShowDialog blocks until the dialog closes.
                var window = ClassFactory.Instance.GetObject("GoToLineWindow") as Window;
                if (window != null)
                {
                    var gotoLineVM = ClassFactory.Instance.GetObject("GoToLineViewModel") as IGoToLineViewModel;
                    gotoLineVM.Line = 1;
                    gotoLineVM.LineRange = string.Format("(1-{0})", this.LineCount);
                    gotoLineVM.Editor = this;
                    window.DataContext = gotoLineVM;
                    window.ShowDialog();
                }
                e.Handled = true;
                return;
            }

            if (Keyboard.IsKeyDown(Key.F) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                // The word is taken at the caret, not under the mouse, and handed to find
                // subscribers as FindEventArgs.Text.
                var wordUnderMouse = GetWordUnderMouse(this.Document, TextArea.Caret.Position);
                if (this.OnFindInFile != null)
                {
                    this.OnFindInFile(
                        this,
                        new SyreLio.Core.Programs.FindEventArgs { Text = wordUnderMouse });
                }

                e.Handled = true;
            }
        }

        private void _IndicatorMargin_OnMarginClick(int line)
        {
            if (OnMarginClick != null)
            {
                OnMarginClick(line);
            }
        }

        #endregion

        #endregion

        #region IEditorWithIndicators

        public void SetIndicator(int line, IndicatorType type)
        {
            // Lines beyond LineCount are ignored. A new line gets the type; an existing one ORs it
            // in, so BreakPoint and another flag can coexist on one line.
            if (line <= this.LineCount)
            {
                if (!_indicators.ContainsKey(line))
                {
                    _indicators[line] = type;
                }
                else
                {
                    _indicators[line] |= type;
                }

                this._IndicatorMargin.InvalidateVisual();
            }
        }

        public void RemoveIndicator(int line, IndicatorType type)
        {
            if (_indicators.ContainsKey(line))
            {
                // Clears only the given flag bits and keeps the entry. A line with no entry is
                // left alone.
                _indicators[line] &= ~type;
                this._IndicatorMargin.InvalidateVisual();
            }
        }

        public void RemoveAllIndicators()
        {
            // Runs on the editor's dispatcher so it can be called from a non-UI thread.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // Keys are copied first because assigning through the indexer while enumerating
                // Keys would invalidate the enumeration.
                int[] keys = new int[_indicators.Count];
                _indicators.Keys.CopyTo(keys, 0);
                foreach (int key in keys)
                {
                    _indicators[key] = IndicatorType.None;
                }

                if (_breakLine > 0)
                {
                    // Reassigning the current break line puts its BreakPoint flag back after the
                    // reset above, so the breakpoint marker survives.
                    this.BreakLine = _breakLine;
                }
                this._IndicatorMargin.InvalidateVisual();
            }));
        }

        #endregion

        #region LoadFile

        public bool LoadFile(string path)
        {
            string text = string.Empty;
            try
            {
                // Reads the whole file at once. On any failure, the message goes to the console,
                // the current text stays, and false is returned.
                using (StreamReader reader = new StreamReader(path))
                {
                    text = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(ex.Message);
                return false;
            }

            this.Text = text;
            // The extension picks the definition; ".ehl" matches the one registered in the static
            // constructor, and other extensions use whatever the manager holds.
            this.SyntaxHighlighting = HighlightingManager.Instance.GetDefinitionByExtension(Path.GetExtension(path));
            this.ShowLineNumbers = true;
            return true;
        }

        public void ApplyLanguageConfiguration(string path)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when selection changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when the document's cursor position changed.
        /// </summary>
        public event EventHandler CursorPositionChanged;

        /// <summary>
        /// Occurs when the document's undo/redo state changes.
        /// </summary>
        public event EventHandler CanUndoRedoChanged;


        /// <summary>
        /// Called when [find in file].
        /// </summary>
        public event EventHandler OnFindInFile;

        #endregion

        #region SelectionChanged event handler

        private void TextArea_SelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(sender, e);
            }
        }

        #endregion

        #region RecentFiles

        public string[] Lines
        {
            get
            {
                // Splits on '\n' only, so "a\r\nb" yields "a\r" and "b".
                return this.Text.Split('\n');
            }
            set { throw new System.NotImplementedException(); }
        }

        #endregion
        
        #region ReadOnly

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public event System.EventHandler ReadOnlyChanged;

        /// <summary>
        /// Gets if we can copy or cut something from the edit control
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return TextArea.Selection.Length > 0;
            }
        }

        public bool CanCut
        {
            get
            {
                return TextArea.Selection.Length > 0;
            }
        }

        /// <summary>
        /// Gets if we can paste from clipboard to the edit control
        /// </summary>
        public bool CanPaste
        {
            get
            {
                // Reads the clipboard on every call; any non-empty text counts as pasteable.
                string textFromClipboard = System.Windows.Clipboard.GetText();
                if (string.IsNullOrEmpty(textFromClipboard))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Cursor

        public int CurrentLine
        {
            get
            {
                return TextArea.Caret.Line;
            }
            set
            {
                TextArea.Caret.Line = value;
            }
        }

        public int CurrentColumn
        {
            get
            {
                return TextArea.Caret.Column;
            }
            set
            {
                TextArea.Caret.Column = value;
            }
        }

        #endregion

        #region InsertText

        /// <summary>
        /// Insert text to the current cursor position.
        /// </summary>
        public void InsertText(string str)
        {
            Document.Insert(TextArea.Caret.Offset, str);
        }

        #endregion

        #region Print

        private System.Timers.Timer _printTimer;

        public void Print()
        {
            // The short timer defers the work. Its Elapsed event is raised on a thread-pool
            // thread, so the dialog is shown through DispatchService.
            _printTimer = new System.Timers.Timer(10);  // fire the event after 10 msec, so no lock on the main thread
            _printTimer.Elapsed += timer_Elapsed;
            _printTimer.Start();
        }
        
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Each Print call creates its own timer; it is stopped and disposed on first firing so
            // it runs only once.
            _printTimer.Stop();
            _printTimer.Dispose();
            _printTimer = null;

            SyreLio.Core.Base.Threading.DispatchService.Invoke(() =>
            {
                // Configure printer
                var dlg = new System.Windows.Controls.PrintDialog();
                if (dlg.ShowDialog() == true)
                {
                    System.Windows.Documents.FlowDocument doc = DocumentPrinter.CreateFlowDocumentForEditor(this);
                    doc.FontFamily = this.FontFamily;
                    doc.FontSize = this.FontSize;

                    // Page size comes from the selected printer's printable area. A column width
                    // just under the page width keeps the text in one column.
                    doc.PageHeight = dlg.PrintableAreaHeight;
                    doc.PageWidth = dlg.PrintableAreaWidth;
                    doc.ColumnWidth = dlg.PrintableAreaWidth - 10;

                    // The second argument is the print job description shown in the print queue.
                    dlg.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)doc).DocumentPaginator, "Drive User Programming");
                }
            });
        }

        #endregion

        #region IsTextChanged

        public bool IsTextChanged
        {
            get
            {
                return IsModified;
            }
            set { throw new System.NotImplementedException(); }
        }

        #endregion

        #region Save

        /// <summary>
        /// Trigger an event to handle save file action
        /// </summary>
        /// <returns>If saved returns true</returns>
        public bool Save()
        {
            // Publishes this editor as the payload; saving is done by subscribers. True is
            // returned whether or not anyone saved.
            Messenger.Instance.GetEvent<SaveFileNotification>().Publish(this);

            return true;
        }

        #endregion

        #region GoTo

        /// <summary>
        /// Move focus (caret) to some line in the document.
        /// </summary>
        /// <param name="line">Line index</param>
        public void GoTo(int line)
        {
            this.ScrollToLine(line);
            this.TextArea.BringIntoView();
            var lineOffset = this.Document.GetOffset(line, 0);
            // Highlights up to five characters from the line start, fewer near the end: if the
            // line starts three characters before the end, three are selected.
            this.Select(lineOffset, Math.Min(5, this.Document.TextLength - lineOffset));
        }

        #endregion

        #region SetCaret

        /// <summary>
        /// Move focus (caret) to some line and column in the document.
        /// </summary>
        /// <param name="line">Line index</param>
        /// <param name="column">Column index</param>
        public void SetCaret(int line, int column)
        {
            // Line and column are turned into a document offset; the caret moves there, is
            // scrolled into view, and the editor takes focus.
            var offset = this.Document.GetOffset(line, column);
            this.CaretOffset = offset;
            this.TextArea.Caret.BringCaretToView();
            this.Focus();
        }

        #endregion

        #region SetBreakLine
        
        public void SetBreakLine(int line)
        {
            // Marshalled to the UI thread so a debugger callback on another thread can move the
            // break line.
            Dispatcher.Invoke(new System.Action(() =>
                {
                    this.BreakLine = line;
                    this.ScrollToLine(line);
                    this.TextArea.BringIntoView();
                }));
        }

        #endregion

        #region SelectLine
        
        /// <summary>
        /// Select the whole line in editcontrol
        /// </summary>
        /// <param name="line">the line index starts at 1</param>
        public void SelectLine(int line)
        {
            // Only scrolls the line into view; caret and selection are left as they are.
            this.ScrollToLine(line);
            this.TextArea.BringIntoView();
        }

        #endregion

        public void RemoveIconBookmark(int p)
        {
            // nothing here - the indicator already removes all indicators
        }

        public void Refresh()
        {
            _IndicatorMargin.InvalidateVisual();
        }

        #region Cut/Copy/Paste Commands

        public Microsoft.Practices.Prism.Commands.DelegateCommand cmdCut { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand cmdCopy { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand cmdPaste { get; private set; }

        private void OnCmdCut()
        {
            this.Cut();
        }

        private bool canCmdCut()
        {
            return !IsReadOnly;
        }

        private void OnCmdCopy()
        {
            this.Copy();
        }

        private void OnCmdPaste()
        {
            this.Paste();
        }

        private bool canCmdPaste()
        {
            return !IsReadOnly;
        }

        #endregion

        public int BreakLine
        {
            get { return _breakLine; }
            set 
            {
                if (_breakLine > 0)
                {
                    RemoveIndicator(_breakLine, IndicatorType.BreakPoint);
                }

                _breakLine = value;

                if (_breakLine > 0)
                {
                    SetIndicator(_breakLine, IndicatorType.BreakPoint);
                }
            }
        }

        public string HelpKey
        {
            get
            {
                // Fixed key, so this editor always opens the same help topic.
                return "DriveUPToolModel";
            }
        }

        internal IndicatorType GetIndicator(int line)
        {
            return _IndicatorMargin.GetIndicatorForLine(line);
        }

        #region UI

        protected override void OnDragLeave(DragEventArgs e)
        {
            // Sets the Copy effect and marks the event handled before the base handler runs.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
            base.OnDragLeave(e);
        }

        #endregion

        #region IEditor wrappers

        /// <summary>
        /// Explicit IEditor members forward to the TextEditor implementations of the same names.
        /// </summary>
        bool IEditor.Redo()
        {
            return base.Redo();
        }

        bool IEditor.Undo()
        {
            return base.Undo();
        }

        void IEditor.Cut()
        {
            base.Cut();
        }

        void IEditor.Copy()
        {
            base.Copy();
        }

        bool IEditor.CanUndo
        {
            get { return base.CanUndo; }
        }

        bool IEditor.CanRedo
        {
            get { return base.CanRedo; }
        }

        string IEditor.SelectedText
        {
            get { return base.SelectedText; }
            set { base.SelectedText = value; }
        }

        string IEditor.Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        bool IEditor.IsModified
        {
            get { return base.IsModified; }
        }

        event EventHandler IEditor.TextChanged
        {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }

        #endregion
    }
}
