/*
 * Provides a WPF search box whose searching is done entirely by commands bound from outside:
 * whenever SearchText changes or the control becomes visible, it runs SearchCurrentOrNextCommand
 * with CommandParameter. Showing the control finds the template's PART_TextBox once, queues focus
 * onto it and selects its text on focus, so typing replaces the previous query. CloseCommand only
 * sets IsOpen to false. The previous and next commands are exposed for binding and are not invoked
 * by this class.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF.SearchControl
{
    public class SearchControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty IsOpenProperty;
        public static readonly DependencyProperty SearchTextProperty;
        public static readonly DependencyProperty SearchPrevCommandProperty;
        public static readonly DependencyProperty SearchNextCommandProperty;
        public static readonly DependencyProperty SearchCurrentOrNextCommandProperty;
        public static readonly DependencyProperty CommandParameterProperty;
        public static readonly DependencyProperty IsSearchEnableProperty;

        /// <summary>
        /// Cached template text box; null until the control first becomes visible, and the lookup
        /// is retried on each later show while it stays null.
        /// </summary>
        private TextBox textBox;

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// Runs on every SearchText change, null or empty included; the command receives
        /// CommandParameter, not the new text.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchControl searchControl = d as SearchControl;
            if (searchControl != null)
            {
                searchControl.AutoSearch();
            }
        }

        public ICommand SearchPrevCommand
        {
            get { return (ICommand)GetValue(SearchPrevCommandProperty); }
            set { SetValue(SearchPrevCommandProperty, value); }
        }

        public ICommand SearchNextCommand
        {
            get { return (ICommand)GetValue(SearchNextCommandProperty); }
            set { SetValue(SearchNextCommandProperty, value); }
        }

        public ICommand SearchCurrentOrNextCommand
        {
            get { return (ICommand)GetValue(SearchCurrentOrNextCommandProperty); }
            set { SetValue(SearchCurrentOrNextCommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool IsSearchEnable
        {
            get { return (bool)GetValue(IsSearchEnableProperty); }
            set { SetValue(IsSearchEnableProperty, value); }
        }

        /// <summary>
        /// Plain CLR property rather than a dependency property, so replacing it raises no change
        /// notification; the constructor assigns it once per instance.
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        static SearchControl()
        {
            IsOpenProperty = DependencyProperty.Register
                       ("IsOpen", typeof(bool), typeof(SearchControl), new PropertyMetadata(false));

            // No default value is given, so SearchText starts as null; the metadata only wires up
            // the change callback.
            SearchTextProperty = DependencyProperty.Register
                ("SearchText", typeof(string), typeof(SearchControl), new PropertyMetadata(OnSearchTextChanged));

            SearchPrevCommandProperty = DependencyProperty.Register
                ("SearchPrevCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));

            SearchNextCommandProperty = DependencyProperty.Register
                ("SearchNextCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));

            SearchCurrentOrNextCommandProperty = DependencyProperty.Register
                ("SearchCurrentOrNextCommand", typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));

            CommandParameterProperty = DependencyProperty.Register
                ("CommandParameter", typeof(object), typeof(SearchControl), new PropertyMetadata(null));

            IsSearchEnableProperty = DependencyProperty.Register
                ("IsSearchEnable", typeof(bool), typeof(SearchControl), new PropertyMetadata(false));

            // Makes WPF look up the default style keyed by this type, which is where a template
            // holding PART_TextBox would come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchControl), new FrameworkPropertyMetadata(typeof(SearchControl)));
        }

        public SearchControl()
        {
            CloseCommand = new RelayCommand(() =>
            {
                IsOpen = false;
            });

            // Template lookup and focusing wait for visibility because the template may not be
            // applied yet during construction.
            IsVisibleChanged += SearchControl_IsVisibleChanged;
        }

        /// <summary>
        /// Does nothing when no command is bound; CanExecute is not checked before Execute.
        /// </summary>
        private void AutoSearch()
        {
            if (this.SearchCurrentOrNextCommand != null)
            {
                this.SearchCurrentOrNextCommand.Execute(CommandParameter);
            }
        }

        private void SearchControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible is handled; becoming hidden does nothing.
            if ((bool)e.NewValue)
            {
                if (textBox == null)
                {
                    // Forces the template to be built so the visual-tree search can find the named
                    // part even before layout has run.
                    ApplyTemplate();
                    textBox = Utils.VisualUtils.FindVisualChildByName<TextBox>(this, "PART_TextBox");
                    if (textBox != null)
                    {
                        textBox.GotFocus += textBox_GotFocus;
                    }
                }

                if (textBox != null)
                {
                    // Focus is queued at Input priority instead of being set at once, so it runs
                    // after the visibility change has been processed and the box can take focus.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                    {
                        textBox.Focus();
                        Keyboard.Focus(textBox);
                    }));
                }

                // Runs the search again on every reopen, so an existing query is applied without
                // new typing.
                this.AutoSearch();
            }
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (textBox != null)
            {
                // Selecting everything on focus lets the next keystrokes overwrite the old query
                // instead of appending to it.
                textBox.SelectAll();
            }
        }
    }
}
