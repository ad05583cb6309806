using System.Windows.Input;

namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// A context-menu entry that shows a text and runs a command when chosen.
    /// </summary>
    public class MenuItemText : MenuItemModelBase
    {
        public MenuItemText(string text, ICommand command)
        {
            Text = text;
            Command = command;
        }

        public override MenuItemType MenuItemType
        {
            get { return MenuItemType.Text; }
        }

        public string Text { get; private set; }

        public ICommand Command { get; private set; }
    }
}
