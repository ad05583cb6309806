/*
 * Adds no members to ToolbarItemVM, so only its type distinguishes it.
 */
namespace SyreLio.View.Model.Toolbar
{
    public class ToolbarSplitterVM : ToolbarItemVM
    {
    }
}
