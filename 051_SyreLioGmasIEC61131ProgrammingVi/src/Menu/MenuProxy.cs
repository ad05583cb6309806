/*
 * Contracts for objects that show a WinForms context menu strip, placed by owner control and
 * point, by point alone, or by context alone; the owner variant also carries a command.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;


namespace SyreLio.GmasIEC61131Programming.ViewModel.Menu
{
    public interface IContextMenuPresenter
    {
        void ShowContextMenu(Control owner, Point point, object context);
        void ShowContextMenu(Point point, object context);
        void ShowContextMenu(object context);
        ContextMenuStrip ContextMenuStrip { get; set; }
    }

    public interface IContextMenuOwner : IContextMenuPresenter
    {
        ICommand ContextMenuCommand { get; set; }
    }
}
