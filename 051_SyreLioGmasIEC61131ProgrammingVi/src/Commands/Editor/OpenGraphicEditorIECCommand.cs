/*
 * Requests a graphic editor for the graphic model in the command parameter by raising
 * AddGraphicEditor on the programming model, across threads. CanExecute is true only when both the
 * programming model and the graphic model resolve, matching Execute's early returns.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenGraphicEditorIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      GraphicModel graphicModel = GetGraphicModel(parameter);
      if(graphicModel == null)
      {
        return;
      }
      // The graphic model, not its project, is the event payload, and the final true is passed
      // through unchanged.
      programmingModel.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.AddGraphicEditor, graphicModel, true);
    }
    public override bool CanExecute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return false;
      }
      GraphicModel graphicModel = GetGraphicModel(parameter);
      if(graphicModel == null)
      {
        return false;
      }     
      return true;
    }
  }
}
