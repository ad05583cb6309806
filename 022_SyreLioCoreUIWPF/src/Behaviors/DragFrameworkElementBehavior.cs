/*
 * Lets the user move the bound window by pressing the left mouse button on the attached element.
 * OnAttached subscribes to MouseLeftButtonDown, and the handler calls DragMove on CurrentWindow
 * when it is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class DragFrameworkElementBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CurrentWindowProperty = DependencyProperty.Register("CurrentWindow", typeof(Window), typeof(DragFrameworkElementBehavior), new UIPropertyMetadata(null));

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
					// DragMove works only while the left button is down and throws otherwise; that
					// exception, and any other, is swallowed here.
					CurrentWindow.DragMove();
				}
				catch (Exception)
				{
					
				}
			}
		}
	}
}
