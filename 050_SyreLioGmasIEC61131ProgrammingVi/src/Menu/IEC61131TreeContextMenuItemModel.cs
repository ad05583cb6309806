/*
 * Runs a tree menu item's command with an array of the current activity's first toolset's main
 * tool and the node's content. It returns quietly when the command, node, activity, toolsets or
 * content is missing.
 */
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Helper.Base;
using SyreLio.Main.Model;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    #region IEC61131TreeContextMenuItemModel class (derived from TreeContextMenuItemModel)

    public class IEC61131TreeContextMenuItemModel : TreeContextMenuItemModel
    {
        protected override void ExecuteItemAction()
        {
            if (Command == null)
                return;

            if (Node == null)
                return;

            if (MainModel.Instance.CurrentActivity == null || MainModel.Instance.CurrentActivity.GetToolsets().Count == 0)
                return;

            var contentOwner = Node as IContentOwner;
            if (contentOwner == null || contentOwner.Content == null)
                return;

            var parameter = new object[]
                                {
                                    MainModel.Instance.CurrentActivity.GetToolsets()[0].MainTool,
                                    contentOwner.Content,
                                };

            Command.Execute(parameter);
        }
    }

    #endregion
}
