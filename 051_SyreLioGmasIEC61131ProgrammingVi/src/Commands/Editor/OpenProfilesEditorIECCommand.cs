/*
 * Requests the profiles editor for the project in the command parameter by raising
 * AddProfilesEditor on the programming model, across threads. CanExecute is true only when both
 * the programming model and the project resolve, which matches Execute's early returns.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenProfilesEditorIECCommand : BaseCommandEx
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
      // The project itself is the event payload, and the final true is passed through unchanged.
      programmingModel.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.AddProfilesEditor, projectModel, true);
    }
    public override bool CanExecute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return false;
      }
      ProjectModel projectModel = GetProjectModel(parameter);
      if(projectModel == null)
      {
        return false;
      }     
      return true;
    }
  }
}
