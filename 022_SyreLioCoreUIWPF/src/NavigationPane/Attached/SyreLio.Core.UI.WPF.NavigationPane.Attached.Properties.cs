/*
 * Attached properties whose change callbacks push layout values onto the element they are set on:
 * row height limits and visibility from an integer, pane and tree widths, scroll bar visibility
 * and zeroed or restored margins. Each property's public getter and setter read or write the
 * registered property, and its callback reacts only when the target is of the expected element
 * type. Static fields shared by every element tie some properties together. TreePopUp records a
 * width and sets the flag that makes TreeWidth changes be ignored. TreeCloseMargin saves margins
 * by element Name so a later false can restore them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.NavigationPane.Controls;

namespace SyreLio.Core.UI.WPF.NavigationPane.Attached
{
    public class Properties
    {

        #region MaxHeight
        public static int GetMaxHeight(DependencyObject obj)
        {
            return (int)(obj.GetValue(MaxHeightProperty));
        }
        public static void SetMaxHeight(DependencyObject obj, int value)
        {
            obj.SetValue(MaxHeightProperty, value);
        }

        /// <summary>
        /// The default 0 is not passed to the callback, so a row keeps its own MaxHeight until a
        /// value is actually set.
        /// </summary>
        public static readonly
 DependencyProperty MaxHeightProperty =
 DependencyProperty.RegisterAttached("MaxHeight", typeof(int), typeof(Properties), new UIPropertyMetadata(0, MaxHeightChanged));

        private static void MaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RowDefinition control = d as RowDefinition;
            if (control != null)
            {
                // The new value is read through its string form. Below 3 the row is limited to
                // zero height. Otherwise each unit allows 26 pixels, so 5 gives a MaxHeight of
                // 130, and Auto height lets the row size to its content up to that limit.
                if (double.Parse(e.NewValue.ToString()) < 3)
                {
                    control.MaxHeight = 0;
                }
                else
                {
                    control.MaxHeight = (double.Parse(e.NewValue.ToString())) * 26;
                    control.Height = GridLength.Auto;
                }

            }

        }
        #endregion

        #region VisibltyRow
        public static int GetVisibltyRow(DependencyObject obj)
        {
            return (int)(obj.GetValue(VisibltyRowProperty));
        }
        public static void SetVisibltyRow(DependencyObject obj, int value)
        {
            obj.SetValue(VisibltyRowProperty, value);
        }

        public static readonly
 DependencyProperty VisibltyRowProperty =
 DependencyProperty.RegisterAttached("VisibltyRow", typeof(int), typeof(Properties), new UIPropertyMetadata(0, VisibiltyRowChanged));

        private static void VisibiltyRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int)
            {
                RowDefinition control = d as RowDefinition;
                if (control != null)
                {
                    // Same threshold of 3 as MaxHeight, but at 3 or more the row is capped at a
                    // fixed 5 pixels instead of a per-unit height.
                    if ((int)e.NewValue < 3)
                    {
                        control.MaxHeight = 0;
                    }
                    else
                    {
                        control.MaxHeight = 5;
                        control.Height = GridLength.Auto;
                    }
                }

            }
        }
        #endregion

        #region VisibiltyElement
        public static int GetVisibiltyElement(DependencyObject obj)
        {
            return (int)(obj.GetValue(VisibiltyElementProperty));
        }
        public static void SetVisibiltyElement(DependencyObject obj, int value)
        {
            obj.SetValue(VisibiltyElementProperty, value);
        }

        public static readonly
 DependencyProperty VisibiltyElementProperty =
 DependencyProperty.RegisterAttached("VisibiltyElement", typeof(int), typeof(Properties), new UIPropertyMetadata(0, VisibiltyElementChanged));

        private static void VisibiltyElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement && e.NewValue is int)
            {
                // Values below 3 collapse the element so it takes no layout space. Values of 3 or
                // more make it visible.
                if ((int)e.NewValue < 3)
                {
                    ((FrameworkElement)d).Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    ((FrameworkElement)d).Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        #endregion

        #region StretchWidth
        public static double GetStrechWidth(DependencyObject obj)
        {
            return (double)(obj.GetValue(StretchWidthProperty));
        }
        public static void SetStretchWidth(DependencyObject obj, double value)
        {
            obj.SetValue(StretchWidthProperty, value);
        }

        public static readonly
 DependencyProperty StretchWidthProperty =
 DependencyProperty.RegisterAttached("StretchWidth", typeof(double), typeof(Properties), new UIPropertyMetadata(0d, StretchWidthChanged));

        private static void StretchWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NavigationPane control = d as NavigationPane;
            // Only a NavigationPane responds. Other elements keep the value without any layout
            // effect.
            if (control != null && e.OldValue != null& e.NewValue != null)
            {
                // While the pane is minimized the new width is not applied by this callback.
                if (!control.IsMinimized)
                {
                    control.Width = (double)e.NewValue;
                }
            }
        }
        #endregion

        #region VisibleMininized
        public static bool GetVisibleMininized(DependencyObject obj)
        {
            return (bool)(obj.GetValue(VisibleMininizedProperty));
        }
        public static void SetVisibleMininized(DependencyObject obj, bool value)
        {
            obj.SetValue(VisibleMininizedProperty, value);
        }

        public static readonly
 DependencyProperty VisibleMininizedProperty =
 DependencyProperty.RegisterAttached("VisibleMininized", typeof(bool), typeof(Properties), new UIPropertyMetadata(false, VisibleMininizedChanged));
        private static void VisibleMininizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer control = d as ScrollViewer;
            if (control != null)
            {

                // Hidden hides the vertical bar while the content can still scroll. False returns
                // to showing the bar only when content overflows.
                if (e.NewValue is bool)
                {
                    if ((bool)e.NewValue)
                    {
                        control.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                    else
                    {
                        control.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    }
                }

            }
        }
        #endregion

        #region TreePopUp
        public static bool GetTreePopUp(DependencyObject obj)
        {
            return (bool)(obj.GetValue(TreePopUpProperty));
        }
        public static void SetTreePopUp(DependencyObject obj, bool value)
        {
            obj.SetValue(TreePopUpProperty, value);
        }

        public static readonly
 DependencyProperty TreePopUpProperty =
 DependencyProperty.RegisterAttached("TreePopUp", typeof(bool), typeof(Properties), new UIPropertyMetadata(false, TreePopUpChanged));
        /// <summary>
        /// These fields are static, so every element using TreePopUp shares one saved width, height
        /// and open state, and a second element overwrites the first's saved width.
        /// </summary>
        static double _treeOldWidth;
        static double _treeOldHeigh;
        static bool _itsClose = false;
        private static void TreePopUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // Returns early only when the new value is not a bool and differs from the old one.
            if (e.OldValue != e.NewValue && !(e.NewValue is bool))
                return;

            Control control = d as Control;
            if (control != null)
            {

                if ((bool)e.NewValue)
                {
                    // The current width and height are recorded when the flag turns on.
                    _treeOldWidth = control.Width;
                    _treeOldHeigh = control.Height;
                    control.Width = _treeOldWidth;
                }
                else
                {
                    // A saved width of zero is not restored, so the control keeps whatever width
                    // it has.
                    if (_treeOldWidth != 0)
                        control.Width = _treeOldWidth;
                }
                // Mirrors the last TreePopUp value so TreeWidthChanged can tell whether to apply
                // new widths.
                _itsClose = (bool)e.NewValue;
            }
        }
        #endregion

        #region TreeWidth
        public static double GetTreeWidth(DependencyObject obj)
        {
            return (double)(obj.GetValue(TreeWidthProperty));
        }
        public static void SetTreeWidth(DependencyObject obj, double value)
        {
            obj.SetValue(TreeWidthProperty, value);
        }

        public static readonly
 DependencyProperty TreeWidthProperty =
 DependencyProperty.RegisterAttached("TreeWidth", typeof(double), typeof(Properties), new UIPropertyMetadata(0d, TreeWidthChanged));

        private static void TreeWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // While TreePopUp was last set true, TreeWidth changes are dropped and are not
            // replayed when it turns false.
            if (!_itsClose)
            {
                Control control = d as Control;
                if (control != null)
                {
                    if (e.NewValue is double)
                    {
                        control.Width = (double)e.NewValue;
                    }
                }
            }
        }
        #endregion

        #region TreeCloseMargin
        public static bool GetTreeCloseMargin(DependencyObject obj)
        {
            return (bool)(obj.GetValue(TreeCloseMarginProperty));
        }
        public static void SetTreeCloseMargin(DependencyObject obj, bool value)
        {
            obj.SetValue(TreeCloseMarginProperty, value);
        }

        public static readonly
 DependencyProperty TreeCloseMarginProperty =
 DependencyProperty.RegisterAttached("TreeCloseMargin", typeof(bool), typeof(Properties), new UIPropertyMetadata(false, TreeCloseMarginChanged));
        /// <summary>
        /// Margins are keyed by element Name, so elements that share a Name share one saved margin.
        /// Entries are never removed.
        /// </summary>
        static Dictionary<string, Thickness> oldMargins;
        private static void TreeCloseMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement control = d as FrameworkElement;
            if (control != null)
            {
                // Unnamed elements cannot be keyed, so they are left untouched for both true and
                // false.
                if (string.IsNullOrEmpty(control.Name))
                    return;
                if (e.NewValue is bool)
                {
                    if ((bool)e.NewValue)
                    {
                        if (oldMargins == null)
                            oldMargins = new Dictionary<string, Thickness>();
                        // Only the first margin seen for a Name is kept, so setting true again
                        // does not overwrite it with the zero margin applied below.
                        if (!oldMargins.ContainsKey(control.Name))
                            oldMargins.Add(control.Name, control.Margin);
                        control.Margin = new Thickness(0);
                    }
                    else
                    {
                        // Setting false before any true finds no saved entry and leaves the margin
                        // as it is.
                        if (oldMargins != null && oldMargins.ContainsKey(control.Name))
                        {
                            control.Margin = oldMargins[control.Name];
                        }
                    }
                }
            }
        }
        #endregion
    }

}
