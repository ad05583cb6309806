/*
 * Base for project tree nodes that carry a model object as content. It supplies XML element tag
 * names, default node settings, and recursive search and removal helpers over the child tree.
 * Setting Content runs a before hook, stores the value, runs an after hook, then raises a Content
 * change; subclasses use these hooks to attach and detach handlers.
 */
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Helper.Base;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public abstract class TreeNodeModelWithContent : TreeNodeModel, IContentOwner
  {
    #region Constants

    /// <summary>
    /// Element tag names. Each node keeps one in XmlElementTag, and subclasses choose theirs in
    /// their constructors.
    /// </summary>
    public const string NodeTag = "Node";
    public const string AppliTag = "Appli";
    public const string FolderTag = "Folder";
    public const string ProjectTag = "Project";
    public const string ProgramTag = "Program";
    public const string FileTag = "File";
    public const string VarsTag = "Vars";
    public const string ProfilesTag = "Profiles";
    public const string GlobalDefTag = "GlobalDef";
    public const string TypesTag = "Types";
    public const string TargetTag = "Target";
    public const string WorkspaceTag = "Workspace";
    public const string NameTag = "Name";
    public const string ExpandTag = "Expand";

    public const string YesVal = "YES";
    public const string NoVal = "NO";

    #endregion // Constants

    #region Constructors

    /// <summary>
    /// Defaults that subclass constructors may override afterwards: a generic object node using the
    /// Node tag, enabled and expanded.
    /// </summary>
    protected TreeNodeModelWithContent()
    {
      NodeType = TreeNodeType.IEC61131Object;
      XmlElementTag = NodeTag;

      Enabled = true;
      Expanded = true;
    }
    #endregion // Constructors

    #region Properties

    public string XmlElementTag { get; set; }
    #endregion // Properties

    #region Methods

    /// <summary>
    /// Depth-first search that tests this node before its children and returns the first match.
    /// Children that are not TreeNodeModelWithContent are skipped together with their whole
    /// subtree.
    /// </summary>
    public TreeNodeModelWithContent FindChildByType(TreeNodeType childType)
    {
      if (NodeType == childType)
        return this;
      if (Children == null || Children.Count == 0)
        return null;
      foreach (TreeNodeModel childNode in Children)
      {
        TreeNodeModelWithContent treeNode = childNode as TreeNodeModelWithContent;
        if (treeNode != null)
        {
          TreeNodeModelWithContent item = treeNode.FindChildByType(childType);
          if (item != null)
            return item;
        }
      }
      return null;
    }

    public TreeNodeModelWithContent FindChildByTextAndType(string text, TreeNodeType childType)
    {
      // The text must match exactly and case-sensitively, so "Main" does not match "main".
      if (NodeType == childType && string.CompareOrdinal(Text, text) == 0)
        return this;
      if (Children == null || Children.Count == 0)
        return null;
      foreach (TreeNodeModel childNode in Children)
      {
        TreeNodeModelWithContent treeNode = childNode as TreeNodeModelWithContent;
        if (treeNode != null)
        {
          TreeNodeModelWithContent item = treeNode.FindChildByTextAndType(text, childType);
          if (item != null)
            return item;
        }
      }
      return null;
    }
    public TreeNodeModelWithContent FindChildByContentAndType(object content, TreeNodeType childType)
    {
      // Content is typed object, so == compares references, and an equal but separate object does
      // not match.
      if (NodeType == childType && Content == content)
        return this;
      if (Children == null || Children.Count == 0)
        return null;
      foreach (TreeNodeModel childNode in Children)
      {
        TreeNodeModelWithContent treeNode = childNode as TreeNodeModelWithContent;
        if (treeNode != null)
        {
          TreeNodeModelWithContent item = treeNode.FindChildByContentAndType(content, childType);
          if (item != null)
            return item;
        }
      }
      return null;
    }

    /// <summary>
    /// The search includes this node, so a match on it removes it from its own parent, and a match
    /// with no parent returns null without removing anything. The removed node is not disposed, and
    /// the caller takes ownership of it.
    /// </summary>
    public TreeNodeModelWithContent RemoveChildByType(TreeNodeType childType)
    {
      TreeNodeModelWithContent child = FindChildByType(childType);
      if (child == null)
        return null;
      TreeNodeModel parent = child.ParentNode;
      if (parent == null)
        return null;
      parent.RemoveChild(child, false);
      return child;
    }

    public TreeNodeModelWithContent RemoveChildByTextAndType(string text, TreeNodeType childType)
    {
      TreeNodeModelWithContent child = FindChildByTextAndType(text, childType);
      if (child == null)
        return null;
      TreeNodeModel parent = child.ParentNode;
      if (parent == null)
        return null;
      parent.RemoveChild(child, false);
      return child;
    }

    public TreeNodeModelWithContent RemoveChildByContentAndType(object content, TreeNodeType childType)
    {
      TreeNodeModelWithContent child = FindChildByContentAndType(content, childType);
      if (child == null)
        return null;
      TreeNodeModel parent = child.ParentNode;
      if (parent == null)
        return null;
      parent.RemoveChild(child, false);
      return child;
    }

    public static TreeNodeModelWithContent RemoveNode(TreeNodeModelWithContent nodeModel)
    {
      if (nodeModel == null)
        return null;
      TreeNodeModel parent = nodeModel.ParentNode;
      if (parent == null)
        return null;
      parent.RemoveChild(nodeModel, false);
      return nodeModel;
    }

    /// <summary>
    /// Unlike RemoveNode, this disposes the node even when it has no parent.
    /// </summary>
    public static void RemoveAndDisposeNode(TreeNodeModelWithContent nodeModel)
    {
      if (nodeModel == null)
        return;
      TreeNodeModel parent = nodeModel.ParentNode;
      if (parent != null)
        parent.RemoveChild(nodeModel, false);
      nodeModel.Dispose();
    }

    #endregion //Methods

    #region Implement IContentOwner

    private object content;

    public object Content
    {
      get { return content; }
      // There is no equality check, so assigning the same value still runs both hooks and the
      // notification. While BeforeContentUpdate runs, the field still holds oldVal, so an override
      // that reads Content sees the old value.
      set
      {
        object oldVal = content;
        BeforeContentUpdate(oldVal, value);
        content = value;
        AfterContentUpdate(oldVal, value);
        OnPropertyChanged("Content");
      }
    }

    /// <summary>
    /// Empty by default. Overrides run around every Content assignment, first before the field
    /// changes and then after it.
    /// </summary>
    public virtual void BeforeContentUpdate(object oldVal, object newVal)
    {
      
    }

    public virtual void AfterContentUpdate(object oldVal, object newVal)
    {
      
    }
    #endregion
  }
}
