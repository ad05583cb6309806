/*
 * Sets up a tree context-menu entry so that it mirrors the matching item of its node's own context
 * menu. The match is found by the exact type of the entry's command. The model is then updated
 * with an array of the first toolset's main tool and the node content, and the item's visibility,
 * text, enabled state and image are copied. The entry is hidden when there is no current activity
 * or toolset, no IContextMenuOwner, no ContextMenuShowCommand, or no matching item.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.Main.Model;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public class GmasIECProgrammingContextMenuSetupCommand: MenuItemUpdateCommand
    {
        public override void Execute(object parameter)
        {
            var parameters = parameter as MenuItemUpdateParameters;
            if (parameters == null || parameters.Item == null)
                return;

            var item = parameters.Item as IEC61131TreeContextMenuItemModel;
            if (item == null)
                return;

            if (MainModel.Instance.CurrentActivity == null || MainModel.Instance.CurrentActivity.GetToolsets().Count == 0)
            {
                item.ShowItem = false;
                return;
            }

            var contentOwner = item.Node as SyreLio.GmasIEC61131Programming.Helper.Base.IContentOwner;
            // Unlike the other failed checks, missing content returns without changing ShowItem.
            if (contentOwner == null || contentOwner.Content == null)
                return;

            var itemMenuModelOwner = item.Node as IContextMenuOwner;
            if (itemMenuModelOwner == null)
            {
                item.ShowItem = false;
                return;
            }

            var contextMenu = itemMenuModelOwner.ContextMenuCommand as ContextMenuShowCommand;
            if (contextMenu == null)
            {
                item.ShowItem = false;
                return;
            }

            var itemModel = contextMenu.ContextMenuModel.FindItemByCommandType(item.Command.GetType());
            if (itemModel == null)
            {
                item.ShowItem = false;
                return;
            }

            // Same array that IEC61131TreeContextMenuItemModel passes on execution, so visibility
            // is computed with the parameter the command will later receive.
            var param = new object[]
                             {
                                 MainModel.Instance.CurrentActivity.GetToolsets()[0].MainTool, 
                                 contentOwner.Content
                             };

            contextMenu.UpdateContexMenuModel(param);
            item.ShowItem = itemModel.IsVisible;

            if (item.ShowItem)
            {
                item.Text = itemModel.Text;
                parameters.Item.Text = itemModel.Text;
                parameters.Item.Enabled = itemModel.IsEnabled;
                if (itemModel.IsIconVisible && itemModel.Image != null)
                {
                    // For an item named "Delete", this gives the resource path ending in
                    // Resources/DeleteImage.png.
                    item.Image = parameters.Item.Image = string.Format("pack://application:,,,/SyreLio.GmasIEC61131Programming.View;component/Resources/{0}Image.png", itemModel.Name);
                }
                else
                {
                    // An empty string clears any image left from an earlier setup.
                    item.Image = parameters.Item.Image = string.Empty;
                }
            }
        }
    }
}
