/*
 * Moves the bound window by dragging the attached element, and leaves it in the normal state if it
 * was maximized. OnAttached subscribes to MouseLeftButtonDown, and the handler acts only when
 * CurrentWindow is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	/// <summary>
	/// Extension of DargFrameworkElementBehavior, restores the window from a maximized state
	/// </summary>
	public class DragFrameworkElementWitoutMaximizeBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CurrentWindowProperty = DependencyProperty.Register("CurrentWindow", typeof(Window), typeof(DragFrameworkElementWitoutMaximizeBehavior), new UIPropertyMetadata(null));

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
			if (CurrentWindow != null)
			{
				try
				{
					// DragMove returns once the move ends, so the maximized check runs after the
					// drag; any exception from either step is swallowed.
					CurrentWindow.DragMove();
					if (CurrentWindow.WindowState == WindowState.Maximized)
						CurrentWindow.WindowState = WindowState.Normal;
				}
				catch (Exception)
				{
					
				}
			}
		}
	}
}
