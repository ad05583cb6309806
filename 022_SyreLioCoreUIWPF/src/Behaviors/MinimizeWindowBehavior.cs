/*
 * Minimizes the bound window when the attached button is clicked. OnAttached hooks the button's
 * Click, and the handler returns without effect while CurrentWindow is null and otherwise sets
 * WindowState to Minimized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class MinimizeWindowBehavior : Behavior<Button>
	{
		public static readonly DependencyProperty CurrentWindowProperty = DependencyProperty.Register("CurrentWindow", typeof(Window), typeof(MinimizeWindowBehavior), new UIPropertyMetadata(null));

		public Window CurrentWindow
		{
			get { return (Window)GetValue(CurrentWindowProperty); }
			set { SetValue(CurrentWindowProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Click += AssociatedObject_Click;
		}

		private void AssociatedObject_Click(object sender, RoutedEventArgs e)
		{
			if (CurrentWindow == null)
			{
				return;
			}
			// This applies from either the normal or the maximized state, and the click is not
			// marked handled.
			CurrentWindow.WindowState = WindowState.Minimized;
		}
	}
}
