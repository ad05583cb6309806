/*
 * Root tree node for a workspace, holding a WorkspaceModel as its content. The constructor marks
 * it as a workspace node with the workspace XML tag and creates it disabled. After each content
 * update it rebuilds Text from resource strings, inserting the workspace name when there is one,
 * and ToolTip simply returns that Text.
 */
using System;
using SyreLio.Core.UI.Tree;
using SyreLio.Workspace.Model;

using SyreLio.GmasIEC61131Programming.ViewModel.Properties;          // Resources

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class WorkspaceTreeNodeModel : TreeNodeModelWithContent
    {
        #region Construction

        public WorkspaceTreeNodeModel()
        {
            NodeType = TreeNodeType.Workspace;
            XmlElementTag = WorkspaceTag;
            Enabled = false;
        }

        #endregion Construction

        #region Properties

        public WorkspaceModel Workspace
        {
            // A null Content passes through the cast, but any other non-WorkspaceModel object
            // throws InvalidCastException.
            get { return (WorkspaceModel)Content; }
            set { Content = value; }
        }

        public string WorkspaceName
        {
            // A missing workspace yields an empty name, which AfterContentUpdate handles the same
            // way as an unnamed workspace.
            get { return (Workspace == null) ? String.Empty : Workspace.Name; }
        }

        #endregion Properties

        #region Methods

        public override void BeforeContentUpdate(Object oldVal, Object newVal)
        {
            // This body is intentionally left blank
        }

        public override void AfterContentUpdate(Object oldVal, Object newVal)
        {
            // A null or empty name selects the plain resource label; otherwise the name fills the
            // placeholder in the format resource.
            Text = (String.IsNullOrEmpty(WorkspaceName))
                    ? Resources.WorkspaceTreeNodeModel_AfterContentUpdate_Workspace
                    : String.Format(Resources.WorkspaceTreeNodeModel_AfterContentUpdate_Workspace_Name,
                                    WorkspaceName);
        }

        public override string ToolTip
        {
            // Returns the current Text, so it changes with every AfterContentUpdate.
            get { return Text; }
        }

        #endregion Methods
    }
}
