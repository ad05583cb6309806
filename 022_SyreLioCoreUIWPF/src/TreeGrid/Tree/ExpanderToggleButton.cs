/*
 * Toggle button for tree rows that raises a bubbling Checking event before a click and toggles
 * only while AllowExpand is true, so a Checking handler can veto the click.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    [ExcludeFromCodeCoverage]
    public class ExpanderToggleButton : ToggleButton
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to true, so clicks toggle normally until something sets it to false.
        /// </summary>
        public static readonly DependencyProperty AllowExpandProperty =
            DependencyProperty.Register("AllowExpand", typeof(bool), typeof(ExpanderToggleButton),
            new UIPropertyMetadata(true));

        #endregion Dependency properties

        #region Events

        public static readonly RoutedEvent CheckingEvent =
            EventManager.RegisterRoutedEvent("Checking", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExpanderToggleButton));

        public event RoutedEventHandler Checking
        {
            add { AddHandler(CheckingEvent, value); }
            remove { RemoveHandler(CheckingEvent, value); }
        }

        private void RaiseCheckingEvent()
        {
            var e = new RoutedEventArgs(CheckingEvent);
            RaiseEvent(e);
        }

        #endregion Events

        #region Overrides of ToggleButton

        protected override void OnClick()
        {
            var checkingEvent = new RoutedEventArgs(CheckingEvent);
            // Raised whenever the button is not checked, including the indeterminate null state;
            // handlers run synchronously and finish before AllowExpand is read.
            if (IsChecked == false || IsChecked == null) RaiseEvent(checkingEvent);
            // When false, base.OnClick is skipped, so there is no toggle, no Click event and no
            // command.
            if (AllowExpand) base.OnClick();
        }

        #endregion Overrides of ToggleButton

        #region Public

        public bool AllowExpand
        {
            get { return (bool) GetValue(AllowExpandProperty); }
            set { SetValue(AllowExpandProperty, value); }
        }

        #endregion Public
    }
}
