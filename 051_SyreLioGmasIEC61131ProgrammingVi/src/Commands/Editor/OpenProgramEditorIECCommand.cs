/*
 * Opens the program editor for the program model in the command parameter by calling
 * FireOpenProgramEditor directly, not by raising an event type. CanExecute requires both models,
 * which matches Execute's early returns.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenProgramEditorIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      ProgramModel programModel = GetProgramModel(parameter);
      if(programModel == null)
      {
        return;
      }
      // No instance name is passed here, unlike the UDFB command, which passes one.
      programmingModel.FireOpenProgramEditor(programModel);
    }
    public override bool CanExecute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return false;
      }
      ProgramModel programModel = GetProgramModel(parameter);
      if(programModel == null)
      {
        return false;
      }     
      return true;
    }
  }
}
