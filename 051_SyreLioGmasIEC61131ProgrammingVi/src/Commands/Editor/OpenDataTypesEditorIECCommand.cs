/*
 * Asks the programming model to open the data types editor for the project found in the command
 * parameter, raising the event cross-thread. Whether the modal or the normal editor event is
 * raised depends on what the parameter contains. CanExecute repeats Execute's checks on the
 * programming and project models.
 */
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenDataTypesEditorIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      // Both methods resolve the project with GetProjectModelEx, so the command's enabled state
      // and its execution agree on the project.
      ProjectModel projectModel = GetProjectModelEx(parameter);
      if(projectModel == null)
      {
        return;
      }

      // A control among the parameters selects the AddDataTypesEditorModal event, and any other
      // parameter selects AddDataTypesEditor; both carry the same project.
      var parameterArray = parameter as object[];
      // A parameter that is not an object array never selects the modal event.
      if (parameterArray != null && parameterArray.OfType<Control>().Any())
      {
        programmingModel.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.AddDataTypesEditorModal, projectModel, true);
      }
      else
      {
        programmingModel.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.AddDataTypesEditor, projectModel, true);
      }
    }
    public override bool CanExecute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return false;
      }
      ProjectModel projectModel = GetProjectModelEx(parameter);
      if(projectModel == null)
      {
        return false;
      }     
      return true;
    }
  }
}
