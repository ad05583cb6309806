using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.HideShowFunctions
{
    /// <summary>
    /// Menu item visibility rule that shows an entry only for nodes whose target exists and reports
    /// itself connected.
    /// </summary>
    public class ShowIfConnected : IShowFunction
    {
        /// <summary>
        /// Hide / Show the menu item, if it returns true, menu item will be shown, if not it will no be shown.
        /// </summary>
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            // A node with no target counts as disconnected, so the item stays hidden rather than
            // throwing.
            if (nodeModel.Target != null && nodeModel.Target.Connected == true)
            {
                return true;
            }                                   
            else { return false; }
        }
    }
}
