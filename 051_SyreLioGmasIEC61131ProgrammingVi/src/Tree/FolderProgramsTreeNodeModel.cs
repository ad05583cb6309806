/*
 * Project folder node with the fixed caption "Programs", placed at top level.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public class FolderProgramsTreeNodeModel : FolderTreeNodeModel
  {
    public FolderProgramsTreeNodeModel(ProjectModel project)
      : base("Programs", null, project)
    { }
  }
}
