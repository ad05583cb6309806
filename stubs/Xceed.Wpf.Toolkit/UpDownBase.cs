// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit): base of the up-down controls, drawn as a
// plain text box; Up/Down keys and the mouse wheel step the value.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue),
                (d, v) => ((UpDownBase<T>)d).OnCoerceValue(v)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnTextChanged()));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private bool _syncingText;

        protected UpDownBase()
        {
            var box = new FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new Binding("Text")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            Template = new ControlTemplate(GetType()) { VisualTree = box };
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual object OnCoerceValue(object newValue)
        {
            return newValue;
        }

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            SyncTextAndValue();
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }

        protected abstract void OnIncrement();

        protected abstract void OnDecrement();

        protected abstract string ConvertValueToText();

        protected abstract T ConvertTextToValue(string text);

        protected void Spin(SpinDirection direction)
        {
            if (direction == SpinDirection.Increase)
                OnIncrement();
            else
                OnDecrement();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Spin(e.Key == Key.Up ? SpinDirection.Increase : SpinDirection.Decrease);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin && e.Delta != 0)
            {
                Spin(e.Delta > 0 ? SpinDirection.Increase : SpinDirection.Decrease);
                e.Handled = true;
            }
        }

        private void OnTextChanged()
        {
            if (_syncingText)
                return;
            Value = ConvertTextToValue(Text);
            // The value may have been coerced or refused: show what it holds now.
            SyncTextAndValue();
        }

        private void SyncTextAndValue()
        {
            _syncingText = true;
            try { Text = ConvertValueToText(); }
            finally { _syncingText = false; }
        }
    }
}
