/*
 * Lets an editable ComboBox edit a double, RecordingDuration, through the text box in its
 * template. On load it finds the text box, shows the value using a resource format, and hooks key
 * and focus handlers. On focus the text box shows the raw number. On losing focus it parses the
 * text back into RecordingDuration unless Escape was pressed, then reformats the text. A change to
 * the property, or a cleared selection, queues a reformat on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using SyreLio.Ribbons.View.Properties;

namespace SyreLio.Ribbons.View.Behavior
{
    internal class RecordingComboBoxBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// Whitelist used by textBox_KeyDown, which swallows any key not listed. Both the period
        /// and comma keys are allowed because textBox_LostFocus turns commas into periods before
        /// parsing.
        /// </summary>
        private static readonly List<Key> recordingDurationAvailableInputKeys = new List<Key>()
        {
            Key.D0,
            Key.D1,
            Key.D2,
            Key.D3,
            Key.D4,
            Key.D5,
            Key.D6,
            Key.D7,
            Key.D8,
            Key.D9,
            Key.Home,
            Key.End,
            Key.Delete,
            Key.Back,
            Key.Left,
            Key.Right,
            Key.Return,
            Key.Escape,
            Key.NumPad0,
            Key.NumPad1,
            Key.NumPad2,
            Key.NumPad3,
            Key.NumPad4,
            Key.NumPad5,
            Key.NumPad6,
            Key.NumPad7,
            Key.NumPad8,
            Key.NumPad9,
            Key.Decimal,
            Key.OemPeriod,
            Key.OemComma
        };

        /// <summary>
        /// Each change runs OnRecordingDurationChanged, which rewrites the text box once the
        /// behavior has found it.
        /// </summary>
        public static readonly DependencyProperty RecordingDurationProperty =
            DependencyProperty.Register("RecordingDuration", typeof(double), typeof(RecordingComboBoxBehavior),
                                        new PropertyMetadata(OnRecordingDurationChanged));

        /// <summary>
        /// Stays null until AssociatedObject_Loaded finds the template part. The key and focus
        /// handlers use it without a null check because they are subscribed only after it is found.
        /// </summary>
        private TextBox textBox;
        /// <summary>
        /// Set on focus and cleared by Escape; textBox_LostFocus writes the typed value back only
        /// while this is true.
        /// </summary>
        private bool updateSource;

        public double RecordingDuration
        {
            get { return (double)GetValue(RecordingDurationProperty); }
            set { SetValue(RecordingDurationProperty, value); }
        }

        private static void OnRecordingDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var recordingComboBox = d as RecordingComboBoxBehavior;

            // Before Loaded has found the text box the change is ignored here; the Loaded handler
            // shows the current value anyway.
            if (recordingComboBox?.textBox != null)
            {
                Action action = () =>
                    {
                        recordingComboBox.textBox.Text = string.Format(Resources.RecordTimeFormat, e.NewValue);
                        // Moving focus out raises textBox_LostFocus, which formats the text again
                        // from RecordingDuration.
                        recordingComboBox.textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    };

                // Queued on the current thread's dispatcher, so it runs after this change callback
                // returns rather than inside it.
                Dispatcher.CurrentDispatcher.BeginInvoke(action);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox == null)
            {
                return;
            }

            // When the selection is cleared, the formatted duration is written back to the text
            // box, queued so it runs after the combo box has handled the change.
            if (comboBox.SelectedItem == null)
            {
                Action action = () => { if (textBox != null) textBox.Text = string.Format(Resources.RecordTimeFormat, RecordingDuration); };

                Dispatcher.CurrentDispatcher.BeginInvoke(action);
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the template first so FindName can find the part. If the part is absent,
            // textBox stays null and no handlers are attached.
            AssociatedObject.ApplyTemplate();
            textBox =
                (TextBox)AssociatedObject.Template.FindName("PART_EditableTextBox", AssociatedObject);

            if (textBox != null)
            {
                textBox.Text = string.Format(Resources.RecordTimeFormat, RecordingDuration);
                textBox.KeyDown += textBox_KeyDown;
                textBox.LostFocus += textBox_LostFocus;
                textBox.GotFocus += textBox_GotFocus;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;

            if (textBox != null)
            {
                textBox.KeyDown -= textBox_KeyDown;
                textBox.LostFocus -= textBox_LostFocus;
                textBox.GotFocus -= textBox_GotFocus;
            }

            base.OnDetaching();
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            updateSource = true;

            if (textBox != null)
            {
                // "F3" uses the current culture, so 2.5 shows as "2.500", or as "2,500" in a
                // comma-decimal culture.
                textBox.Text = RecordingDuration.ToString("F3");
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var value = 0d;

            // "1,25" becomes "1.25" and parses invariantly to 1.25. Text with group separators
            // such as "1,000.5" becomes "1.000.5" and fails. On failure RecordingDuration keeps
            // its old value and the line below restores its text.
            if (updateSource && double.TryParse(textBox.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                RecordingDuration = value;
            }

            textBox.Text = string.Format(Resources.RecordTimeFormat, RecordingDuration);
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!recordingDurationAvailableInputKeys.Contains(e.Key))
            {
                // Marking the key handled stops it from reaching the text box.
                e.Handled = true;
            }
            else
            {
                if (e.Key == Key.Return)
                {
                    // Return commits the edit by moving focus on, which raises textBox_LostFocus.
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else if (e.Key == Key.Escape)
                {
                    // Cleared before focus moves, so textBox_LostFocus drops the typed text and
                    // shows the stored duration again.
                    updateSource = false;
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
    }
}
