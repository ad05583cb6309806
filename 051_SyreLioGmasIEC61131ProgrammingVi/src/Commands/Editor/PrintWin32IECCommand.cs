/*
 * Prints a native editor window through a print dialog by passing the editor's window handle to
 * PrintHelper. The editor comes from the parameter directly, or else from the editor context of
 * the first program, graphic or project model that resolves. The command is enabled only when the
 * handle is non-zero and the window is visible.
 */
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class PrintWin32IECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      Edit editor = FindEditor(parameter);
      // The handle is checked again here because Execute can run without a prior CanExecute.
      if (editor == null || editor.Handle == System.IntPtr.Zero)
      {
        return;
      }
      PrintHelper.PrintControlWithDialog(editor.Handle, true, 20, 20);
    }
    public override bool CanExecute(object parameter)
    {
      Edit editor = FindEditor(parameter);
      return editor != null && 
             editor.Handle != System.IntPtr.Zero &&
             PrintHelper.PrintWin32Document.IsWindowVisible(editor.Handle);
    }
    public Edit FindEditor(object parameter)
    {
      Edit editor = GetEditor(parameter);
      if (editor != null)
      {
        return editor;
      }
      // Once a model kind resolves, its editor context decides the result; a model without one
      // returns null instead of trying the next kind.
      ProgramModel programModel = GetProgramModelEx(parameter);
      if (programModel != null)
      {
        if (programModel.EditorContext == null)
        {
          return null;
        }
        return programModel.EditorContext.Editor;
      }
      GraphicModel graphicModel = GetGraphicModelEx(parameter);
      if (graphicModel != null)
      {
        if (graphicModel.EditorContext == null)
        {
          return null;
        }
        return graphicModel.EditorContext.Editor;
      }
      ProjectModel projectModel = GetProjectModel(parameter);
      if (projectModel != null)
      {
        if (projectModel.EditorContext == null)
        {
          return null;
        }
        return projectModel.EditorContext.Editor;
      }
      return null;
    }
  }
}
