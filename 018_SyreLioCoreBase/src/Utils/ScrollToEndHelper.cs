/*
 * WPF attached bool property for ListBoxItem that calls BringIntoView whenever its value changes,
 * so setting it true on item containers scrolls each newly created item into view.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Core.Base.Utils
{
	public class ScrollToEndHelper
	{
		public static readonly DependencyProperty IsBroughtIntoViewWhenAddedProperty =
			DependencyProperty.RegisterAttached("IsBroughtIntoViewWhenAdded", typeof(bool), typeof(ScrollToEndHelper),
				new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenAddedChanged));


		public static bool GetIsBroughtIntoViewWhenAdded(ListBoxItem listBoxItem)
		{
			return (bool)listBoxItem.GetValue(IsBroughtIntoViewWhenAddedProperty);
		}

		public static void SetIsBroughtIntoViewWhenSelected(ListBoxItem listBoxItem, bool value)
		{
			listBoxItem.SetValue(IsBroughtIntoViewWhenAddedProperty, value);
		}

		/// <summary>
		/// Runs on every change of the value, a change to false included; targets that are not
		/// ListBoxItem are ignored.
		/// </summary>
		private static void OnIsBroughtIntoViewWhenAddedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
		{
			var item = depObj as ListBoxItem;

			if (item == null)
			{
				return;
			}

			item.BringIntoView();
		}
	}
}
