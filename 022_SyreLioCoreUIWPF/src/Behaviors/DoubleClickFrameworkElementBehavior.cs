/*
 * Toggles the bound window between maximized and normal when the attached element gets a double
 * left click. OnAttached subscribes to MouseLeftButtonDown, and the handler acts only once
 * CurrentWindow has been set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class DoubleClickFrameworkElementBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CurrentWindowProperty = DependencyProperty.Register("CurrentWindow", typeof(Window), typeof(DoubleClickFrameworkElementBehavior), new UIPropertyMetadata(null));

		public Window CurrentWindow
		{
			get { return (Window)GetValue(CurrentWindowProperty); }
			set { SetValue(CurrentWindowProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			if (AssociatedObject != null)
                AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
		}

		private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            // ClickCount is 2 on the second press of a double click, so single presses and the
            // first press of a pair fall through.
            if (e.ClickCount == 2 && CurrentWindow != null)
			{
				try
				{
                    // A minimized window matches neither branch and is left as it is; any
                    // exception from setting WindowState is swallowed.
                    if (CurrentWindow.WindowState == WindowState.Maximized)
                           CurrentWindow.WindowState = WindowState.Normal;
                    else if(CurrentWindow.WindowState == WindowState.Normal)
                           CurrentWindow.WindowState = WindowState.Maximized;
				}
				catch (Exception)
				{
					
				}
			}
		}
	}
}
