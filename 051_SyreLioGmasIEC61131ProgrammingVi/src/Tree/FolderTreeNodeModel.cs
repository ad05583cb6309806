/*
 * Project tree folder node that wraps a FolderModel and lets the user rename it in place. Whether
 * it can be edited follows the owning project: whenever its content is set, it subscribes to that
 * project's status event and recomputes AllowEdit on each event. A rename is validated, written to
 * the model, pushed through the tree's folder content, and the project is serialized again. Static
 * helpers find the owning project node and check names. Context menu requests go to a command as
 * an object array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ICommand = System.Windows.Input.ICommand;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public class FolderTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter
  {
    #region Constructors

    /// <summary>
    /// folder must not be null, since its Name is read first. Assigning FolderModel runs the
    /// content hooks, which subscribe to the folder's project before AllowEdit is first computed.
    /// </summary>
    public FolderTreeNodeModel(FolderModel folder)
    {
      Initialize();
      Text = folder.Name;
      FolderModel = folder;
      UpdateAllowEdit();
    }

    /// <summary>
    /// A null parent gives a FolderModel with no parent folder, as the fixed-caption subclasses
    /// request.
    /// </summary>
    public FolderTreeNodeModel(string folder, FolderTreeNodeModel parent, ProjectModel project)
      : this(new FolderModel(folder, project, parent == null ? null : parent.FolderModel))
    { }
    #endregion // Constructors

    #region Methods

    private void Initialize()
    {
      NodeType = TreeNodeType.IEC61131Folder;
      ImageIndex = (int) TreeImageIndices.IEC61131Folder;
      XmlElementTag = FolderTag;
      ContextMenuStrip = new ContextMenuStrip();
      ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuFolderIECCommand");
    }

    /// <summary>
    /// Detaching from the project event first stops the project from calling into a disposed node.
    /// </summary>
    public override void Dispose()
    {
      UnsubscribeFromProjectStatusEvent();
      base.Dispose();
    }

    #endregion // Methods

    #region Overrides of TreeNodeModelWithContent

    /// <summary>
    /// Project still reads the old content at this point, so this detaches from the old project;
    /// AfterContentUpdate then attaches to the new one.
    /// </summary>
    public override void BeforeContentUpdate(object oldVal, object newVal)
    {
      UnsubscribeFromProjectStatusEvent();
    }

    public override void AfterContentUpdate(object oldVal, object newVal)
    {
      SubscribeToProjectStatusEvent();
    }

    private void UnsubscribeFromProjectStatusEvent()
    {
      if (Project != null)
        Project.ProjectStatusEvent -= OnProjectStatusEvent;
    }

    private void SubscribeToProjectStatusEvent()
    {
      if (Project != null)
        Project.ProjectStatusEvent += OnProjectStatusEvent;
    }

    private void OnProjectStatusEvent(ProjectModel sender, uint comstatus, uint appstatus, DebuggingParams dbgparams)
    {
      UpdateAllowEdit();
    }

    #endregion // Overrides of TreeNodeModelWithContent

    #region Properties

    public FolderModel FolderModel
    {
      get { return (FolderModel)Content; }
      set { Content = value; } 
    }

    /// <summary>
    /// The project is reached only through FolderModel, so it is null when no folder model is set.
    /// </summary>
    public ProjectModel Project
    {
      get { return FolderModel != null ? FolderModel.Project : null; }
    }


    public override string ToolTip
    {
      get
      {
        if (FolderModel == null || FolderModel.Project == null)
          return Resources.FolderTreeNodeModel_ToolTip_Folder;
        return string.Format(Resources.FolderTreeNodeModel_ToolTip_Folder_for_project,
                             FolderModel.Name, FolderModel.Project.Name);
      }
    }

    #endregion // Properties

    #region Implementation of IContextMenuOwner

    public ICommand ContextMenuCommand { get; set; }
    public ContextMenuStrip ContextMenuStrip { get; set; }

    public void ShowContextMenu(Control owner, Point point, object context)
    {
      // The items are the menu strip, the context as a ProgrammingModel (null for other types),
      // the folder model, then the owner control and point; the shorter overloads drop trailing
      // items.
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, FolderModel, owner, point };
      ShowContextMenu(parameter);
    }
    public void ShowContextMenu(Point point, object context)
    {
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, FolderModel, point };
      ShowContextMenu(parameter);
    }

    public void ShowContextMenu(object context)
    {
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, FolderModel };
      ShowContextMenu(parameter);
    }

    private void ShowContextMenu(object[] parameter)
    {
      if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
        return;
      ContextMenuCommand.Execute(parameter);
    }

    public void RemoveSubfolderContent()
    {
      ProjectTreeNodeModel.RemoveSubfolderContent(this);
    }

    public void CollectSubfolderContent(List<NamedElement> content)
    {
      ProjectTreeNodeModel.CollectSubfolderContent(this, content);
    }

    /// <summary>
    /// Editing on click stays off. Renaming is allowed only when the project exists, is writable
    /// and is not connected; a read-only or connected project leaves the name fixed.
    /// </summary>
    public void UpdateAllowEdit()
    {
      AllowEditOnClick = false;
      AllowEdit = FolderModel != null
                  && FolderModel.Project != null && !FolderModel.Project.ReadOnly
                  && FolderModel.Project.IsProjectNotConnected;
    }

    /// <summary>
    /// The method acts only when editing is allowed and the text differs from the model name.
    /// Restoring Text to that name on failure makes this check false, so the edit is undone and the
    /// model is left unchanged.
    /// </summary>
    public override void OnTextChanged()
    {
      if (AllowEdit && FolderModel != null && FolderModel.Name != Text)
      {
        ProjectTreeNodeModel owner = GetOwner(this);
        if (owner == null || owner.Project == null)
        {
          MessageModelHelper.ShowErrorMessage(Resources.Invalid_Project_Tree, Resources.FolderTreeNodeModel_OnTextChanged_Rename_Folder);
          Text = FolderModel.Name;
          return;
        }

        string err = ValidateFolderName(Text, owner.Project);
        if (!string.IsNullOrEmpty(err))
        {
          MessageModelHelper.ShowErrorMessage(err, Resources.FolderTreeNodeModel_OnTextChanged_Rename_Folder);
          Text = FolderModel.Name;
          return;
        }

        FolderModel.Name = Text;

        ProjectsTreeModel.UpdateFolderContent(this);
        // The project is written out with the new name. Only an ApplicationException is caught and
        // shown, and the rename already applied to the model stays in place.
        ProjectTreeModel projecTreeModel = new ProjectTreeModel(owner, owner.Project);
        try
        {
          projecTreeModel.SerializeProject();
        }
        catch (ApplicationException ex)
        {
          MessageModelHelper.ShowErrorMessage(ex.Message, Resources.FolderTreeNodeModel_OnTextChanged_Rename_Folder);
        }
      }
    }

    /// <summary>
    /// Walks up ParentNode recursively and returns the nearest ProjectTreeNodeModel, counting the
    /// node itself. It returns null once the root is passed without a match.
    /// </summary>
    public static ProjectTreeNodeModel GetOwner(TreeNodeModel node)
    {
      if (node == null)
        return null;
      if (node is ProjectTreeNodeModel)
        return node as ProjectTreeNodeModel;
      return GetOwner(node.ParentNode);
    }

    /// <summary>
    /// Returns an empty string when the name passes, otherwise the message for the first failed
    /// check. Because the blank check runs first, value[0] and the last character always exist. For
    /// example, " Data" fails the first-letter rule and "Data " fails the last-character rule.
    /// project must not be null.
    /// </summary>
    public static string ValidateFolderName(string value, ProjectModel project)
    {
      if (string.IsNullOrWhiteSpace(value))
        return Resources.Folder_name_is_empty;

      if (value.Length > ProjectModel.MaxPouNameLength)
        return string.Format(Resources.Folder_name_is_too_long, value);

      if (!char.IsLetter(value[0]))
        return string.Format(Resources.Folder_name_must_to_start_from_letter, value);

      if (char.IsWhiteSpace(value[value.Length - 1]))
        return string.Format(Resources.Folder_name_have_invalid_last_symbol, value);

      if (FileHelper.HasInvalidFileNameChars(value))
        return string.Format(Resources.Folder_name_have_invalid_symbol, value);

      if (FileHelper.HasNotLatinChars(value))
        return string.Format(Resources.Folder_name_must_to_contains_only_Latin_symbols, value);

      // A name that this reader, built on the project's folder, reports as already present is
      // rejected.
      ProjectTreeReader treeReader = new ProjectTreeReader(project.Folder);
      if (treeReader.Contains(value))
        return string.Format(Resources.Folder_with_name_already_exist, value);

      return string.Empty;
    }

    /// <summary>
    /// Refreshes the caption from the model and raises the Content notification without reassigning
    /// Content, so the subscription hooks do not run.
    /// </summary>
    public void ApplyContent()
    {
      Text = FolderModel.Name;
      OnPropertyChanged("Content");
    }

    #endregion // Implementation of IContextMenuOwner
  }
}
