/*
 * Closes the window held in CurrentWindow when the attached button is clicked. OnAttached hooks
 * the button's Click, and the handler does nothing while CurrentWindow is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class CloseWindowBehavior : Behavior<Button>
	{
		public static readonly DependencyProperty CurrentWindowProperty = DependencyProperty.Register("CurrentWindow", typeof(Window), typeof(CloseWindowBehavior), new UIPropertyMetadata(null));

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
			// A window that implements ICancelableWindow and has a non-null CancellingCommand gets
			// that command, with the window as its parameter, instead of a direct Close.
			var cancellableWindow = CurrentWindow as ICancelableWindow;
			if (cancellableWindow != null && cancellableWindow.CancellingCommand != null)
			{
				cancellableWindow.CancellingCommand.Execute(CurrentWindow);
			}
			else
				CurrentWindow.Close();
		}
	}
}
