/*
 * Project tree node for a project's global variables, with a fixed caption and icon. Its content
 * is the ProjectModel, whose name appears in the tooltip. Context menu requests are packed into an
 * object array and passed to a command fetched by name, which checks and runs them.
 */
using System.Drawing;
using System.Windows.Forms;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ICommand = System.Windows.Input.ICommand;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public class GlobalVariablesTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter
  {
    #region Constructors

    public GlobalVariablesTreeNodeModel()
    {
      NodeType = TreeNodeType.IEC61131GlobalVariables;

      ImageIndex = (int)TreeImageIndices.IEC61131GlobalVariables;
      Text = Resources.GlobalVariablesTreeNodeModel_GlobalVariablesTreeNodeModel_Variables;

      XmlElementTag = VarsTag;
      ContextMenuStrip = new ContextMenuStrip();
      // A null result from this lookup makes every ShowContextMenu call return without action.
      ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuGlobalVariablesIECCommand");
    }

    public GlobalVariablesTreeNodeModel(ProjectModel project)
      : this()
    {
      // Project is stored as Content, so assigning it triggers the base hooks, which do nothing
      // here, and the Content change notification.
      Project = project;
    }

    #endregion // Constructors

    #region Overrides of TreeNodeModelWithContent

    public override void BeforeContentUpdate(object oldVal, object newVal)
    {
    }

    public override void AfterContentUpdate(object oldVal, object newVal)
    {
    }

    #endregion // Overrides of TreeNodeModelWithContent

    #region Properties

    public ProjectModel Project
    {
      get { return (ProjectModel)Content; }
      set { Content = value; }
    }

    public override string ToolTip
    {
      get
      {
        // When no project is set, the tooltip is the same text as the caption.
        return Project != null
          ? string.Format(Resources.GlobalVariablesTreeNodeModel_ToolTip_Variables_for_project, Project.Name)
          : Resources.GlobalVariablesTreeNodeModel_GlobalVariablesTreeNodeModel_Variables;
      }
    }

    #endregion // Properties

    #region Implementation of IContextMenuOwner


    public ICommand ContextMenuCommand { get; set; }

    public ContextMenuStrip ContextMenuStrip { get; set; }

    public void ShowContextMenu(Control owner, Point point, object context)
    {
      // The order is menu strip, context as ProgrammingModel (null for any other type), project,
      // owner control, point. The other overloads pass the first four or first three of these.
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project, owner, point };
      ShowContextMenu(parameter);
    }

    public void ShowContextMenu(Point point, object context)
    {
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project, point };
      ShowContextMenu(parameter);
    }

    public void ShowContextMenu(object context)
    {
      object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project };
      ShowContextMenu(parameter);
    }

    private void ShowContextMenu(object[] parameter)
    {
      // Execute runs only when the command exists and accepts this exact array.
      if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
        return;
      ContextMenuCommand.Execute(parameter);
    }

    #endregion // Implementation of IContextMenuOwner
  }
}
