/*
 * Project folder node with the fixed caption "Graphics", placed at top level.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
  public class FolderGraphicsTreeNodeModel : FolderTreeNodeModel
  {
    public FolderGraphicsTreeNodeModel(ProjectModel project)
      : base("Graphics", null, project)
    { }
  }

}
