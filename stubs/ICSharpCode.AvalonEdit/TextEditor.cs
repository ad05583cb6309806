// Stand-in for AvalonEdit's TextEditor control (ICSharpCode.AvalonEdit): a plain WPF control that
// keeps its text in a TextDocument, edits it through its TextArea and raises the editor events the
// drive programming editor (part 025) listens to.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>A line and column in the document, both 1-based.</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; set; }
        public int Column { get; set; }
    }

    public class TextEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(TextDocument), typeof(TextEditor), new FrameworkPropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register(
            "SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor), new FrameworkPropertyMetadata(null, OnSyntaxHighlightingChanged));

        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register(
            "ShowLineNumbers", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));

        private readonly DispatcherTimer _hoverTimer;
        private Point _hoverPoint;
        private bool _hovering;

        public TextEditor()
        {
            TextArea = new TextArea();
            AddVisualChild(TextArea);
            AddLogicalChild(TextArea);
            Document = new TextDocument();

            _hoverTimer = new DispatcherTimer(DispatcherPriority.Input, Dispatcher) { Interval = SystemParameters.MouseHoverTime };
            _hoverTimer.Tick += HoverTimer_Tick;

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (s, e) => Copy()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, (s, e) => Cut()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => Paste()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, (s, e) => Undo()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, (s, e) => Redo()));
        }

        public event EventHandler TextChanged;

        /// <summary>Raised when the mouse rests on the editor for the system hover time.</summary>
        public event MouseEventHandler MouseHover;

        /// <summary>Raised when the mouse moves away or leaves after a MouseHover.</summary>
        public event MouseEventHandler MouseHoverStopped;

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public bool ShowLineNumbers
        {
            get { return (bool)GetValue(ShowLineNumbersProperty); }
            set { SetValue(ShowLineNumbersProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>Replacing the whole text starts a new undo history, with the caret at the start.</summary>
        public string Text
        {
            get { return Document == null ? string.Empty : Document.Text; }
            set
            {
                var document = Document ?? (Document = new TextDocument());
                document.Text = value;
                CaretOffset = 0;
                document.UndoStack.ClearAll();
            }
        }

        /// <summary>True once the text differs from where the undo history started.</summary>
        public bool IsModified => Document != null && !Document.UndoStack.IsOriginalFile;

        public int LineCount => Document == null ? 1 : Document.LineCount;

        public int CaretOffset
        {
            get { return TextArea.Caret.Offset; }
            set { TextArea.Caret.Offset = value; }
        }

        public string SelectedText
        {
            get { return TextArea.SelectedText; }
            set
            {
                int start = TextArea.Selection.IsEmpty ? CaretOffset : TextArea.Selection.StartOffset;
                TextArea.ReplaceSelection(value ?? string.Empty);
                Select(start, (value ?? string.Empty).Length);
            }
        }

        public bool CanUndo => Document != null && Document.UndoStack.CanUndo;

        public bool CanRedo => Document != null && Document.UndoStack.CanRedo;

        public bool Undo()
        {
            return Document != null && Document.UndoStack.Undo();
        }

        public bool Redo()
        {
            return Document != null && Document.UndoStack.Redo();
        }

        public void Copy()
        {
            if (!TextArea.Selection.IsEmpty) Clipboard.SetText(TextArea.SelectedText);
        }

        public void Cut()
        {
            if (IsReadOnly || TextArea.Selection.IsEmpty) return;
            Copy();
            TextArea.ReplaceSelection(string.Empty);
        }

        public void Paste()
        {
            if (IsReadOnly || !Clipboard.ContainsText()) return;
            TextArea.ReplaceSelection(Clipboard.GetText());
        }

        /// <summary>Selects length characters from start and puts the caret at the selection's end.</summary>
        public void Select(int start, int length)
        {
            int textLength = Document == null ? 0 : Document.TextLength;
            if (start < 0 || start > textLength) throw new ArgumentOutOfRangeException(nameof(start), start, "0 <= start <= " + textLength);
            if (length < 0 || start + length > textLength) throw new ArgumentOutOfRangeException(nameof(length), length, "0 <= length, start + length <= " + textLength);
            TextArea.Selection = new Selection(start, start + length);
            CaretOffset = start + length;
        }

        /// <summary>Scrolls so that the line (1-based) is in the middle of the view.</summary>
        public void ScrollToLine(int line)
        {
            var view = TextArea.TextView;
            double height = view.DefaultLineHeight;
            view.ScrollToVerticalOffset((line - 1) * height - (view.ActualHeight - height) / 2);
        }

        /// <summary>The document position under a point given relative to this editor, or null when no text is there.</summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            var view = TextArea.TextView;
            if (!view.IsVisible) return null;
            return view.GetPosition(TranslatePoint(point, view));
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
            return TextArea;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            TextArea.Measure(constraint);
            return TextArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var point = e.GetPosition(this);
            if (_hovering)
            {
                if (Math.Abs(point.X - _hoverPoint.X) <= SystemParameters.MouseHoverWidth
                    && Math.Abs(point.Y - _hoverPoint.Y) <= SystemParameters.MouseHoverHeight)
                    return;
                _hovering = false;
                MouseHoverStopped?.Invoke(this, e);
            }
            _hoverPoint = point;
            _hoverTimer.Stop();
            _hoverTimer.Start();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _hoverTimer.Stop();
            if (!_hovering) return;
            _hovering = false;
            MouseHoverStopped?.Invoke(this, e);
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            _hovering = true;
            MouseHover?.Invoke(this, new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount));
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument) oldDocument.TextChanged -= editor.Document_TextChanged;
            var newDocument = e.NewValue as TextDocument;
            if (newDocument != null) newDocument.TextChanged += editor.Document_TextChanged;
            editor.TextArea.Document = newDocument;
            editor.UpdateHighlighter();
            editor.TextChanged?.Invoke(editor, EventArgs.Empty);
        }

        private static void OnSyntaxHighlightingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextEditor)d).UpdateHighlighter();
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextEditor)d).TextArea.ReadOnly = (bool)e.NewValue;
        }

        private void UpdateHighlighter()
        {
            var definition = SyntaxHighlighting;
            TextArea.SetService(typeof(IHighlighter), definition == null || Document == null ? null : new DocumentHighlighter(Document, definition));
        }

        private void Document_TextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }
    }
}
