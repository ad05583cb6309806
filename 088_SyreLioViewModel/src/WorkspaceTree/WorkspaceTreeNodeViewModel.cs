/*
 * View-model node for the workspace tree; it adds only a static, class-wide logger to
 * WorkspaceTreeNodeModel and inherits all node state and behaviour unchanged.
 */
using SyreLio.Core.UI.Tree;
using SyreLio.Core.Base.Extensions;
using SyreLio.Core.Base.Enums;
using GalaSoft.MvvmLight.Command;
using Common.Logging;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Core.Base;
using SyreLio.Workspace.Model;

namespace SyreLio.View.Model.WorkspaceTree
{
    public class WorkspaceTreeNodeViewModel : WorkspaceTreeNodeModel
    {
        // Fields
        #region Statics

        //----------------------------------------------------------------------
        /// <summary>
        /// Logger for the class
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceTreeNodeViewModel));

        #endregion Statics

    }
}
