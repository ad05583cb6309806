using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreLio.Core.UI;
using CoreResources = SyreLio.Core.Resources.Properties.Resources;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// Shows a list panel in a modal ControlHostWindow with Cancel and OK buttons.
    /// </summary>
    internal static class InputPanelHost
    {
        /// <summary>
        /// Returns true when the window was closed with OK.
        /// </summary>
        public static bool ShowModal(Control panel, string title, double width, double height)
        {
            var window = new ControlHostWindow(panel, CoreResources.Cancel, CoreResources.Ok, string.Empty, MessageResult.OK)
            {
                Title = title,
                Width = width,
                Height = height,
                ResizeMode = ResizeMode.CanResizeWithGrip
            };

            var owner = MainWindowHolder.Instance.MainWindow;
            if (owner != null && owner.IsLoaded && !ReferenceEquals(owner, window))
            {
                window.Owner = owner;
            }

            return window.ShowMessageDialog() == MessageResult.OK;
        }

        /// <summary>
        /// A double click on an item closes the host window with OK.
        /// </summary>
        public static void CloseOnDoubleClick(ListBox listBox)
        {
            listBox.MouseDoubleClick += (s, e) =>
            {
                var window = Window.GetWindow(listBox) as ControlHostWindow;
                if (window != null && listBox.SelectedItem != null)
                {
                    window.ApplyResult(MessageResult.OK);
                }
            };
        }
    }

    /// <summary>
    /// Picks one text of an ObservableStringListWithSelection.
    /// </summary>
    public class InputSimpleListPanel : UserControl
    {
        private readonly ListBox listBox = new ListBox { SelectionMode = SelectionMode.Single };

        public InputSimpleListPanel(ObservableStringListWithSelection list)
        {
            List = list;
            listBox.ItemsSource = list;
            listBox.SelectedItem = list.CurrentItem;
            InputPanelHost.CloseOnDoubleClick(listBox);
            Content = listBox;
        }

        public ObservableStringListWithSelection List { get; private set; }

        /// <summary>
        /// Gets the text selected in the panel.
        /// </summary>
        public string SelectedItem
        {
            get { return listBox.SelectedItem as string; }
        }

        /// <summary>
        /// Shows the texts; on OK the selected one becomes the list's CurrentItem. Returns false
        /// when cancelled, leaving CurrentItem as it was.
        /// </summary>
        public static bool ShowModal(ObservableStringListWithSelection list, string title, double width, double height)
        {
            var panel = new InputSimpleListPanel(list);
            if (!InputPanelHost.ShowModal(panel, title, width, height))
            {
                return false;
            }

            list.CurrentItem = panel.SelectedItem;
            return true;
        }
    }

    /// <summary>
    /// Picks any number of texts of a MultiSelectStringCollectionView.
    /// </summary>
    public class InputSimpleListMSPanel : UserControl
    {
        private readonly ListBox listBox = new ListBox { SelectionMode = SelectionMode.Multiple };

        public InputSimpleListMSPanel(MultiSelectStringCollectionView view)
        {
            listBox.ItemsSource = view.Items;
            foreach (var item in view.Items.Where(i => view.SelectedItems.Contains(i)))
            {
                listBox.SelectedItems.Add(item);
            }

            Content = listBox;
        }

        /// <summary>
        /// Gets the texts selected in the panel.
        /// </summary>
        public IList<string> Selected
        {
            get { return listBox.SelectedItems.Cast<string>().ToList(); }
        }

        /// <summary>
        /// Shows the texts; on OK SelectedItems is replaced by the selection in the panel.
        /// </summary>
        public static bool ShowModal(MultiSelectStringCollectionView view, string title, double width, double height)
        {
            var panel = new InputSimpleListMSPanel(view);
            if (!InputPanelHost.ShowModal(panel, title, width, height))
            {
                return false;
            }

            var selected = panel.Selected;
            view.SelectedItems.Clear();
            foreach (var item in view.Items.Where(selected.Contains))
            {
                view.SelectedItems.Add(item);
            }

            return true;
        }
    }

    /// <summary>
    /// Checks and unchecks the texts of a CheckedStringCollection.
    /// </summary>
    public class InputListPanel : UserControl
    {
        private readonly List<CheckBox> boxes = new List<CheckBox>();

        public InputListPanel(CheckedStringCollection items)
        {
            Items = items;
            ItemsPanel = new StackPanel { Margin = new Thickness(8) };
            foreach (var item in items)
            {
                var box = new CheckBox { Content = item.Item, IsChecked = item.IsChecked, Margin = new Thickness(0, 2, 0, 2) };
                boxes.Add(box);
                ItemsPanel.Children.Add(box);
            }

            Content = new ScrollViewer { Content = ItemsPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public CheckedStringCollection Items { get; private set; }

        protected StackPanel ItemsPanel { get; private set; }

        /// <summary>
        /// Writes the check marks of the panel back to the items.
        /// </summary>
        public void Apply()
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                Items[i].IsChecked = boxes[i].IsChecked == true;
            }
        }

        /// <summary>
        /// Shows the texts; on OK their check marks are updated, on cancel they stay.
        /// </summary>
        public static bool ShowModal(CheckedStringCollection items, string title, double width, double height)
        {
            var panel = new InputListPanel(items);
            if (!InputPanelHost.ShowModal(panel, title, width, height))
            {
                return false;
            }

            panel.Apply();
            return true;
        }
    }

    /// <summary>
    /// An InputListPanel with one more check box under the list, e.g. "show this next time".
    /// </summary>
    public class InputListPanelEx : InputListPanel
    {
        private readonly CheckBox extraBox;

        public InputListPanelEx(CheckedStringCollection items, string extraText, bool extraChecked)
            : base(items)
        {
            extraBox = new CheckBox { Content = extraText, IsChecked = extraChecked, Margin = new Thickness(0, 12, 0, 0) };
            ItemsPanel.Children.Add(extraBox);
        }

        public bool ExtraChecked
        {
            get { return extraBox.IsChecked == true; }
        }

        /// <summary>
        /// Like InputListPanel.ShowModal; on OK extraChecked also gets the extra check box.
        /// </summary>
        public static bool ShowModal(CheckedStringCollection items, string title, string extraText, ref bool extraChecked, double width, double height)
        {
            var panel = new InputListPanelEx(items, extraText, extraChecked);
            if (!InputPanelHost.ShowModal(panel, title, width, height))
            {
                return false;
            }

            panel.Apply();
            extraChecked = panel.ExtraChecked;
            return true;
        }
    }
}
