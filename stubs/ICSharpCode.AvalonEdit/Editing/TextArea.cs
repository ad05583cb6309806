// Stand-in for AvalonEdit's editing layer (ICSharpCode.AvalonEdit.Editing): the text area with its
// caret, selection, left margins and services, as the drive programming editor uses them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>A selected range of the document; StartOffset &lt;= EndOffset.</summary>
    public sealed class Selection
    {
        internal static readonly Selection Empty = new Selection(0, 0);

        internal Selection(int offset1, int offset2)
        {
            StartOffset = Math.Min(offset1, offset2);
            EndOffset = Math.Max(offset1, offset2);
        }

        internal int StartOffset { get; }
        internal int EndOffset { get; }

        public int Length => EndOffset - StartOffset;

        public bool IsEmpty => Length == 0;
    }

    /// <summary>The insertion point. Line and Column are 1-based; it follows the document's changes.</summary>
    public sealed class Caret
    {
        private readonly TextArea _textArea;
        private int _offset;

        internal Caret(TextArea textArea)
        {
            _textArea = textArea;
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get { return _offset; }
            set
            {
                var document = _textArea.Document;
                int offset = Math.Max(0, Math.Min(value, document == null ? 0 : document.TextLength));
                if (offset == _offset) return;
                _offset = offset;
                _textArea.TextView.InvalidateVisual();
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Line
        {
            get { return _textArea.Document == null ? 1 : _textArea.Document.GetLineByOffset(_offset).LineNumber; }
            set
            {
                var document = _textArea.Document;
                if (document == null) return;
                Offset = document.GetOffset(Math.Max(1, Math.Min(value, document.LineCount)), Column);
            }
        }

        public int Column
        {
            get { return _textArea.Document == null ? 1 : _offset - _textArea.Document.GetLineByOffset(_offset).Offset + 1; }
            set
            {
                if (_textArea.Document != null) Offset = _textArea.Document.GetOffset(Line, value);
            }
        }

        public TextViewPosition Position => new TextViewPosition(Line, Column);

        public void BringCaretToView()
        {
            _textArea.TextView.MakeLineVisible(Line);
        }

        internal void OnDocumentChanged(int offset, int removedLength, int insertedLength)
        {
            if (_offset >= offset + removedLength)
                Offset = _offset + insertedLength - removedLength;
            else if (_offset > offset)
                Offset = offset;
        }
    }

    /// <summary>Base of the margins shown left of the text; told when it is attached to a text view.</summary>
    public abstract class AbstractMargin : FrameworkElement
    {
        private TextView _textView;

        public TextView TextView
        {
            get { return _textView; }
            internal set
            {
                if (_textView == value) return;
                var old = _textView;
                _textView = value;
                OnTextViewChanged(old, value);
            }
        }

        protected virtual void OnTextViewChanged(TextView oldTextView, TextView newTextView)
        {
        }
    }

    /// <summary>Left margins beside the text view; holds the caret, the selection and services such as the highlighter.</summary>
    public class TextArea : Control, IServiceProvider
    {
        private readonly DockPanel _panel = new DockPanel();
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private TextDocument _document;
        private Selection _selection = Selection.Empty;

        public TextArea()
        {
            TextView = new TextView();
            Caret = new Caret(this);
            LeftMargins = new ObservableCollection<UIElement>();
            LeftMargins.CollectionChanged += LeftMargins_CollectionChanged;
            _panel.Children.Add(TextView);
            AddVisualChild(_panel);
            Focusable = true;
            Cursor = Cursors.IBeam;
        }

        public event EventHandler SelectionChanged;

        public TextView TextView { get; }

        public Caret Caret { get; }

        public ObservableCollection<UIElement> LeftMargins { get; }

        public bool ReadOnly { get; set; }

        public TextDocument Document
        {
            get { return _document; }
            set
            {
                if (_document == value) return;
                if (_document != null) _document.Changed -= Document_Changed;
                _document = value;
                if (_document != null) _document.Changed += Document_Changed;
                TextView.Document = value;
                Caret.Offset = 0;
                Selection = Selection.Empty;
            }
        }

        public Selection Selection
        {
            get { return _selection; }
            set
            {
                value = value ?? Selection.Empty;
                if (value.StartOffset == _selection.StartOffset && value.EndOffset == _selection.EndOffset) return;
                _selection = value;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object GetService(Type serviceType)
        {
            object service;
            return _services.TryGetValue(serviceType, out service) ? service : null;
        }

        internal void SetService(Type serviceType, object service)
        {
            if (service == null) _services.Remove(serviceType);
            else _services[serviceType] = service;
        }

        internal string SelectedText => _selection.IsEmpty || _document == null ? string.Empty : _document.GetText(_selection.StartOffset, _selection.Length);

        /// <summary>Replaces the selection (or inserts at the caret) and leaves the caret after the new text.</summary>
        internal void ReplaceSelection(string text)
        {
            if (_document == null) return;
            int start = _selection.IsEmpty ? Caret.Offset : _selection.StartOffset;
            int length = _selection.Length;
            Selection = Selection.Empty;
            _document.Replace(start, length, text);
            Caret.Offset = start + text.Length;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
            return _panel;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _panel.Measure(constraint);
            return _panel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _panel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || ReadOnly || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0])) return;
            ReplaceSelection(e.Text);
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || _document == null) return;
            int offset = Caret.Offset;
            switch (e.Key)
            {
                case Key.Left: MoveCaret(offset - 1); break;
                case Key.Right: MoveCaret(offset + 1); break;
                case Key.Up: Selection = Selection.Empty; Caret.Line--; break;
                case Key.Down: Selection = Selection.Empty; Caret.Line++; break;
                case Key.Home: MoveCaret(_document.GetLineByOffset(offset).Offset); break;
                case Key.End: MoveCaret(_document.GetLineByOffset(offset).EndOffset); break;
                case Key.Enter: if (!ReadOnly) ReplaceSelection(Environment.NewLine); break;
                case Key.Back:
                case Key.Delete:
                    if (ReadOnly) break;
                    if (_selection.IsEmpty)
                    {
                        int from = e.Key == Key.Back ? offset - 1 : offset;
                        if (from < 0 || from >= _document.TextLength) break;
                        Selection = new Selection(from, from + 1);
                    }
                    ReplaceSelection(string.Empty);
                    break;
                default: return;
            }
            Caret.BringCaretToView();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            var position = TextView.GetPosition(e.GetPosition(TextView));
            if (position.HasValue && _document != null)
                MoveCaret(_document.GetOffset(position.Value.Line, position.Value.Column));
        }

        private void MoveCaret(int offset)
        {
            Selection = Selection.Empty;
            Caret.Offset = offset;
        }

        private void Document_Changed(int offset, string removed, string inserted)
        {
            Selection = Selection.Empty;
            Caret.OnDocumentChanged(offset, removed.Length, inserted.Length);
        }

        private void LeftMargins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var margin in e.OldItems)
                    if (margin is AbstractMargin abstractMargin && !LeftMargins.Contains(abstractMargin)) abstractMargin.TextView = null;
            }
            _panel.Children.Clear();
            foreach (var margin in LeftMargins)
            {
                DockPanel.SetDock(margin, Dock.Left);
                _panel.Children.Add(margin);
                if (margin is AbstractMargin abstractMargin) abstractMargin.TextView = TextView;
            }
            _panel.Children.Add(TextView);
        }
    }
}
