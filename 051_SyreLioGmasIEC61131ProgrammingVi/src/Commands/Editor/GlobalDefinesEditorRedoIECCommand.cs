/*
 * Redoes the last undone change in a project's global defines editor by firing a redo editor
 * command whose target is a "GlobalDefines" container for that project. CanExecute enables it only
 * for a project that is not connected and whose editor context reports that a redo is available.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class GlobalDefinesEditorRedoIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      ProjectModel projectModel = GetProjectModel(parameter);
      if(projectModel == null)
      {
        return;
      }
      // The redo request names this project's "GlobalDefines" container as its target instead of
      // the project alone.
      programmingModel.FireEditorCommand(new EditorCommandRedoArgv(new ProjectContainer("GlobalDefines", projectModel)));
    }
    public override bool CanExecute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return false;
      }
      ProjectModel projectModel = GetProjectModel(parameter);
      if(projectModel == null || projectModel.IsProjectConnected)
      {
        return false;
      }   
      IEditorContext editorContext = projectModel.EditorContext;
      return editorContext != null && editorContext.CanRedo;
    }
  }
}
