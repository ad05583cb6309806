/*
 * Opens a program editor on the UDFB program named by the current editor's type name. The program
 * is looked up through the project of the program resolved from the parameter, across all projects
 * of the programming model. When the found program is a UDFB and its project's application is
 * running, the editor's symbol name is passed as the instance name; otherwise an empty string is
 * passed.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenUDFBProgramEditorIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      string fbInst;
      // Every failed step in the out overload sets fbInst to an empty string before returning
      // null.
      ProgramModel programModel = GetUDFBProgramModel(parameter, out fbInst); 
      if (programModel == null)
      {
        return;
      }
      programmingModel.FireOpenProgramEditor(programModel, fbInst);
    }
    public override bool CanExecute(object parameter)
    {
      // This overload skips the instance-name logic, so whether the command is enabled does not
      // depend on the application running.
      ProgramModel programModel = GetUDFBProgramModel(parameter);
      return (programModel != null);
    }
    public static ProgramModel GetUDFBProgramModel(object parameter)
    {
      ProgrammingModel programmingModel = BaseCommandParameterConverter.GetProgrammingModel(parameter);
      if (programmingModel == null)
      {
        return null;
      }
      // The parameter must resolve to a program that belongs to a project, because the UDFB lookup
      // goes through that project.
      ProgramModel debugProgramModel = BaseCommandParameterConverter.GetProgramModelEx(parameter);
      if (debugProgramModel == null || debugProgramModel.Project == null)
      {
        return null;
      }
      Edit editor = FindEditor(parameter);
      if (editor == null)
      {
        return null;
      }
      // The editor's type name and all projects of the programming model are handed to GetUDFB;
      // its result is returned as is.
      ProgramModel programModel = debugProgramModel.Project.GetUDFB(editor.GetTypeName(), programmingModel.Projects);
      return programModel;
    }
    public static ProgramModel GetUDFBProgramModel(object parameter, out string fbInst)
    {
      ProgrammingModel programmingModel = BaseCommandParameterConverter.GetProgrammingModel(parameter);
      if (programmingModel == null)
      {
        fbInst = string.Empty;
        return null;
      }
      ProgramModel debugProgramModel = BaseCommandParameterConverter.GetProgramModelEx(parameter);
      if (debugProgramModel == null || debugProgramModel.Project == null)
      {
        fbInst = string.Empty;
        return null;
      }
      Edit editor = FindEditor(parameter);
      if (editor == null)
      {
        fbInst = string.Empty;
        return null;
      }
      ProgramModel programModel = debugProgramModel.Project.GetUDFB(editor.GetTypeName(), programmingModel.Projects);
      // The symbol name is taken only when all four conditions hold; for example, the same UDFB
      // with its application stopped opens with an empty instance name.
      if (programModel != null && programModel.IsUDFB() &&
          programModel.Project != null && programModel.Project.IsProjectApplicationRun)
      {
        fbInst = editor.GetSymbolName();
      }
      else
      {
        fbInst = string.Empty;
      }
      return programModel;
    }
    /// <summary>
    /// An editor carried directly in the parameter takes precedence. Otherwise the program model's
    /// editor context supplies it, and a program without a context yields null.
    /// </summary>
    public static Edit FindEditor(object parameter)
    {
      Edit editor = BaseCommandParameterConverter.GetEditor(parameter);
      if (editor != null)
      {
        return editor;
      }
      ProgramModel programModel = BaseCommandParameterConverter.GetProgramModelEx(parameter);
      if (programModel != null)
      {
        if (programModel.EditorContext == null)
        {
          return null;
        }
        return programModel.EditorContext.Editor;
      }
      return null;
    }
  }
}
