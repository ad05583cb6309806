/*
 * Loads the tree XML file named by FileHelper.FBTreeFile at construction and exposes the Folder
 * elements under its FBTree root. Folders can hold Node children and nested Folder children, and
 * static helpers read their attributes. GetAliase searches depth-first and returns the Name of the
 * first node whose FB attribute matches a block name, ignoring case. When loading fails, lookups
 * return empty, null or zero instead of throwing. The Ex helpers fall back to the nearest ancestor
 * that carries the attribute.
 */
using System;
using System.Xml;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.Model
{
  public class FBTreeXmlDocument : XmlDocument
  {
    #region Fields

    #region Tags

    /// <summary>
    /// Folders and nodes share the Name and Category attribute names; FB holds a node's block name.
    /// </summary>
    protected const string FBTreeTag = "FBTree";
    protected const string FolderTag = "Folder";
    protected const string FolderNameTag = "Name";
    protected const string FolderColorTag = "Color";
    protected const string FolderCategoryTag = "Category";
    protected const string FolderDefSubFolderTag = "DefaultSubFolder";
    protected const string NodeTag = "Node";
    protected const string NodeNameTag = "Name";
    protected const string NodeCategoryTag = "Category";
    protected const string NodeBlockTag = "FB";

    #endregion

    #endregion

    #region Construction

    public FBTreeXmlDocument()
    {
      // Construction does not throw on a bad or missing file, because Load catches every
      // exception.
      Load();
    }

    #endregion

    #region Load

    public void Load()
    {
      #region Body

      try
      {
        // With no resolver, external DTDs and entities are not fetched while loading.
        XmlResolver = null;
        Load(FileHelper.FBTreeFile());
        // Only Folder elements directly under the root count here; deeper ones are reached through
        // GetSubFolders.
        Folders = SelectFolders();
      }
      catch
      {
        // A read or parse failure leaves Folders null, which FoldersCount reports as 0 and every
        // lookup treats as an empty tree.
        Folders = null;
      }

      #endregion
    }

    #endregion

    private XmlNodeList SelectFolders()
    {
      #region Body

      // The path is absolute, so a file whose root element has another name yields null.
      XmlNode root = SelectSingleNode(string.Format("/{0}", FBTreeTag));
      if (root == null)
        return null;
      return root.SelectNodes(FolderTag);

      #endregion
    }

    #region Get

    public XmlNodeList Folders { get; protected set; }

    public int FoldersCount
    {
      get
      {
        if (Folders != null)
          return Folders.Count;
        return 0;
      }
    }

    #region Aliase

    /// <summary>
    /// Tries the top-level folders in document order and returns the first non-empty alias, or
    /// empty when none matches.
    /// </summary>
    public string GetAliase(string block)
    {
      #region Validation

      if (Folders == null)
        return string.Empty;

      #endregion

      #region Body

      string aliase;
      foreach (XmlNode folder in Folders)
      {
        aliase = GetAliase(folder, block);
        if (!string.IsNullOrEmpty(aliase))
          return aliase;
      }
      return string.Empty;

      #endregion
    }

    /// <summary>
    /// A folder's own nodes are checked before its subfolders. For example, block "TON" returns
    /// "Timer" when this folder has a node with FB="ton" and Name="Timer", even if a subfolder also
    /// matches. A matching node with no Name returns empty at once, and callers then move on to the
    /// next folder.
    /// </summary>
    public static string GetAliase(XmlNode folder, string block)
    {
      #region Validation

      if (folder == null)
        return string.Empty;

      #endregion

      #region Body

      XmlNodeList nodes = GetNodes(folder);
      if (nodes != null && nodes.Count > 0)
      {
        string nodeblock;
        foreach (XmlNode node in nodes)
        {
          nodeblock = GetNodeBlock(node);
          // GetNodeBlock returns empty rather than null, and string.Compare puts null before
          // empty, so a null block never matches.
          if (string.Compare(block, nodeblock, StringComparison.InvariantCultureIgnoreCase) == 0)
            return GetNodeName(node);
        }
      }
      XmlNodeList folders = GetSubFolders(folder);
      if (folders != null && folders.Count > 0)
      {
        string aliase;
        foreach (XmlNode f in folders)
        {
          aliase = GetAliase(f, block);
          if (!string.IsNullOrEmpty(aliase))
            return aliase;
        }
      }
      return string.Empty;

      #endregion
    }

    #endregion

    #region Category

    /// <summary>
    /// Matches only top-level folders, and only by their own Category attribute (ignoring case); it
    /// returns the first match or null.
    /// </summary>
    public XmlNode GetCategory(string category)
    {
      #region Validation

      if (FoldersCount == 0)
        return null;

      #endregion

      #region Body

      foreach (XmlNode folder in Folders)
      {
        if (string.Compare(GetFolderCategory(folder), category, StringComparison.InvariantCultureIgnoreCase) == 0)
          return folder;
      }
      return null;

      #endregion
    }

    #endregion

    #region SubFolders

    public XmlNodeList GetSubFolders(string category)
    {
      #region Body

      // An unknown category gives a null folder, so the result is null rather than an empty list.
      return GetSubFolders(GetCategory(category));

      #endregion
    }

    public static XmlNodeList GetSubFolders(XmlNode folder)
    {
      #region Validation

      if (folder == null)
        return null;

      #endregion

      #region Body

      // The relative XPath selects only direct Folder children.
      return folder.SelectNodes(FolderTag);

      #endregion
    }

    public static int GetSubFoldersCount(XmlNode folder)
    {
      #region Validation

      if (folder == null)
        return 0;

      #endregion

      #region Body

      XmlNodeList subFolders = GetSubFolders(folder);
      if (subFolders != null)
        return subFolders.Count;
      return 0;

      #endregion
    }

    #endregion

    #region Nodes

    public static XmlNodeList GetNodes(XmlNode folder)
    {
      #region Validation

      if (folder == null)
        return null;

      #endregion

      #region Body

      // Only direct Node children are selected; nodes inside subfolders are not.
      return folder.SelectNodes(NodeTag);

      #endregion
    }

    public static int GetNodesCount(XmlNode folder)
    {
      #region Validation

      if (folder == null)
        return 0;

      #endregion

      #region Body

      XmlNodeList nodes = GetNodes(folder);
      if (nodes != null)
        return nodes.Count;
      return 0;

      #endregion
    }

    #endregion

    #region Attributes

    /// <summary>
    /// An absent node, attribute collection or attribute all give an empty string, so callers
    /// cannot tell a missing attribute from an empty one.
    /// </summary>
    public static string GetAttributeValue(XmlNode node, string attributeName)
    {
      #region Validation

      if (node == null || node.Attributes == null)
        return string.Empty;

      #endregion

      #region Body

      XmlNode item = node.Attributes.GetNamedItem(attributeName);
      if (item == null)
        return string.Empty;
      return item.Value;

      #endregion
    }

    /// <summary>
    /// Walks up ParentNode until some element carries the attribute. The document node has null
    /// Attributes, so the walk ends with an empty string. For example, a Folder without Color
    /// inside one with Color="Red" yields "Red".
    /// </summary>
    public static string GetAttributeValueEx(XmlNode node, string attributeName)
    {
      #region Validation

      if (node == null || node.Attributes == null)
        return string.Empty;

      #endregion

      #region Body

      // get attribute
      XmlNode item = node.Attributes.GetNamedItem(attributeName);
      if (item != null)
        return item.Value;

      // else check parent node
      return GetAttributeValueEx(node.ParentNode, attributeName);

      #endregion
    }

    #region Folder

    public static string GetFolderName(XmlNode folder)
    {
      #region Body

      return GetAttributeValue(folder, FolderNameTag);

      #endregion
    }

    public static string GetFolderColor(XmlNode folder)
    {
      #region Body

      return GetAttributeValue(folder, FolderColorTag);

      #endregion
    }

    public static string GetFolderColorEx(XmlNode folder)
    {
      #region Body

      return GetAttributeValueEx(folder, FolderColorTag);

      #endregion
    }

    public static string GetFolderCategory(XmlNode folder)
    {
      #region Body

      return GetAttributeValue(folder, FolderCategoryTag);

      #endregion
    }

    public static string GetFolderCategoryEx(XmlNode folder)
    {
      #region Body

      return GetAttributeValueEx(folder, FolderCategoryTag);

      #endregion
    }

    public static string GetDefSubFolder(XmlNode folder)
    {
      #region Body

      return GetAttributeValue(folder, FolderDefSubFolderTag);

      #endregion
    }

    public static string GetDefSubFolderEx(XmlNode folder)
    {
      #region Body

      return GetAttributeValueEx(folder, FolderDefSubFolderTag);

      #endregion
    }

    #endregion

    #region Node

    public static string GetNodeName(XmlNode node)
    {
      #region Body

      return GetAttributeValue(node, NodeNameTag);

      #endregion
    }

    public static string GetNodeBlock(XmlNode node)
    {
      #region Body

      return GetAttributeValue(node, NodeBlockTag);

      #endregion
    }

    public static string GetNodeCategory(XmlNode node)
    {
      #region Body

      return GetAttributeValue(node, NodeCategoryTag);

      #endregion
    }

    /// <summary>
    /// A node without its own Category takes it from the nearest enclosing folder that has one.
    /// </summary>
    public static string GetNodeCategoryEx(XmlNode node)
    {
      #region Body

      return GetAttributeValueEx(node, NodeCategoryTag);

      #endregion
    }

    #endregion

    #endregion

    #endregion
  }
}
