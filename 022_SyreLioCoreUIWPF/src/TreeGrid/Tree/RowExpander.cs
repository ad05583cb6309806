/*
 * Row-expander control whose template must hold an ExpanderToggleButton named "Expander", and
 * which forwards that button's state changes as its own events. Checking and Checked are re-raised
 * as routed events that bubble up from this control. Unchecked becomes a plain CLR UnChecked event
 * that only direct subscribers see. Checked can also be raised through CheckedCommand without the
 * button changing state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    [ExcludeFromCodeCoverage]
    public class RowExpander : Control
    {
        #region Dependency Properties

        public static readonly DependencyProperty AllowExpandProperty =
            DependencyProperty.Register("AllowExpand", typeof(bool), typeof(RowExpander),
                new UIPropertyMetadata(true));

        #endregion Dependency Properties

        #region Events

        public static readonly RoutedEvent CheckingEvent =
            EventManager.RegisterRoutedEvent("Checking", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (RowExpander));

        /// <summary>
        /// Registered with this control as owner, so it is a separate event from ToggleButton's own
        /// Checked even though the name matches.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent =
            EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (RowExpander));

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

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        private void RaiseCheckedEvent()
        {
            var e = new RoutedEventArgs(CheckedEvent);
            RaiseEvent(e);
        }

        /// <summary>
        /// Backing delegate for UnChecked; it is null until a handler is added and becomes null
        /// again once all handlers are removed.
        /// </summary>
        private EventHandler onUnChecked;

        public event EventHandler UnChecked
        {
            add { onUnChecked = (EventHandler)Delegate.Combine(onUnChecked, value); }
            remove { onUnChecked = (EventHandler)Delegate.Remove(onUnChecked, value); }
        }

        #endregion Events

        #region Constructor

        /// <summary>
        /// Points the default style key at this type, so the theme style for RowExpander, and with
        /// it the template, is looked up.
        /// </summary>
        static RowExpander()
        {
            var defaultStyleKeyProperty = FrameworkElement.DefaultStyleKeyProperty;
            var frameworkPropertyMetadata = new FrameworkPropertyMetadata(typeof (RowExpander));
            defaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), frameworkPropertyMetadata);
        }

        public RowExpander()
        {
            // Each instance gets its own command, which has no CanExecute check and raises Checked
            // directly.
            CheckedCommand = new RelayCommand(CheckedEx);
        }

        #endregion Constructor

        #region Protected

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        #endregion Protected

        #region Overrides of FrameworkElement

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null when no matching part exists, so the subscriptions below
            // depend on the template providing an ExpanderToggleButton named Expander.
            var toggleButton = GetTemplateChild("Expander") as ExpanderToggleButton;
            toggleButton.Checked += button_Checked;
            toggleButton.Unchecked += button_Unchecked;
            // Checking comes from ExpanderToggleButton.OnClick ahead of any toggle, so
            // RowExpander's Checking listeners also run before the state changes.
            toggleButton.Checking += button_Checking;
        }

        #endregion Overrides of FrameworkElement

        #region Public

        public bool AllowExpand
        {
            get { return (bool) GetValue(AllowExpandProperty); }
            set { SetValue(AllowExpandProperty, value); }
        }

        #endregion Public

        #region Private

        private void button_Checking(object sender, RoutedEventArgs e)
        {
            RaiseCheckingEvent();
        }

        private void button_Unchecked(object sender, RoutedEventArgs e)
        {
            // The sender is this control rather than the toggle button, and EventArgs.Empty
            // replaces the routed args.
            if (onUnChecked != null) onUnChecked(this, EventArgs.Empty);
        }

        private void button_Checked(object sender, RoutedEventArgs e)
        {
            RaiseCheckedEvent();
        }

        #endregion

        #region Commands

        public RelayCommand CheckedCommand { get; set; }

        private void CheckedEx()
        {
            RaiseCheckedEvent();
        }

        #endregion // Commands
    }
}
