using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Edits several numbers at once, such as one position per axis of a group: the text lists
    /// the items of Values separated by "; ", and a committed text (Enter or leaving the box)
    /// with one number per item is written back into Values, each converted to its item's type.
    /// Text that does not fit is replaced by the current values again.
    /// </summary>
    public class MultiEditorTextBox : TextBox
    {
        private const char Separator = ';';

        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(IList), typeof(MultiEditorTextBox), new UIPropertyMetadata(null, ValuesChanged));

        public IList Values
        {
            get { return (IList)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
            }

            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CommitText();
        }

        public void CommitText()
        {
            var values = Values;
            if (values == null)
            {
                return;
            }

            var parts = (Text ?? string.Empty).Split(Separator);
            if (parts.Length == values.Count && !values.IsReadOnly)
            {
                var numbers = new double[parts.Length];
                bool valid = true;
                for (int i = 0; i < parts.Length && valid; i++)
                {
                    valid = FormatConverter.TryGetDouble(parts[i], out numbers[i]);
                }

                if (valid)
                {
                    for (int i = 0; i < numbers.Length; i++)
                    {
                        var old = values[i];
                        values[i] = old is IConvertible && !(old is string)
                            ? System.Convert.ChangeType(old is double || old is float || old is decimal ? numbers[i] : Math.Round(numbers[i]), old.GetType(), CultureInfo.CurrentCulture)
                            : numbers[i];
                    }
                }
            }

            RefreshText();
        }

        private void RefreshText()
        {
            var values = Values;
            Text = values == null
                ? string.Empty
                : string.Join(Separator + " ", values.Cast<object>().Select(v =>
                  {
                      double number;
                      return FormatConverter.TryGetDouble(v, out number)
                          ? FormatConverter.ExponentFormat(number, "double", 5, true, true, 4)
                          : Convert.ToString(v, CultureInfo.CurrentCulture);
                  }));
            ToolTip = values == null
                ? null
                : string.Join(Environment.NewLine, Enumerable.Range(0, values.Count).Select(i =>
                      string.Format(CultureInfo.CurrentCulture, Properties.Resources.MultiEditorIndexFormat ?? "{0}: {1}", i + 1, values[i])));
        }

        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshText();
        }

        private static void ValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (MultiEditorTextBox)d;
            var oldValues = e.OldValue as INotifyCollectionChanged;
            if (oldValues != null)
            {
                oldValues.CollectionChanged -= box.Values_CollectionChanged;
            }

            var newValues = e.NewValue as INotifyCollectionChanged;
            if (newValues != null)
            {
                newValues.CollectionChanged += box.Values_CollectionChanged;
            }

            box.RefreshText();
        }
    }
}
