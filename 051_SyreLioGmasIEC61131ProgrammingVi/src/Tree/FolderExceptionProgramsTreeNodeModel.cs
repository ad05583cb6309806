/*
 * Project folder node with the fixed caption "Exceptions & Events", placed at top level.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public class FolderExceptionProgramsTreeNodeModel : FolderTreeNodeModel
  {
    public FolderExceptionProgramsTreeNodeModel(ProjectModel project)
      : base("Exceptions & Events", null, project)
    { }
  }
}
