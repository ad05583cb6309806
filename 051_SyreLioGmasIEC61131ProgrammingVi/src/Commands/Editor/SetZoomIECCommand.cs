/*
 * Base for the zoom commands. Each subclass fixes a Direction and Ratio pair, and Execute passes
 * that pair to the resolved editor's SetZoom. CanExecute defers to the editor's CanSetZoom, so the
 * command is disabled whenever no editor is found. The editor is resolved from the parameter, or
 * else from a program, graphic or project model's editor context, in that order.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public abstract class SetZoomIECCommand : BaseCommandEx
  {
    /// <summary>
    /// Subclasses return constants: direction 0 with a percentage such as 125, or direction 1 or -1
    /// with ratio 2.
    /// </summary>
    public abstract int Direction { get; }
    public abstract int Ratio { get; }

    public override void Execute(object parameter)
    {
      Edit editor = FindEditor(parameter);
      if (editor == null)
      {
        return;
      }
      editor.SetZoom(Direction, Ratio);
    }
    public override bool CanExecute(object parameter)
    {
      Edit editor = FindEditor(parameter);
      if (editor == null)
      {
        return false;
      }
      return editor.CanSetZoom();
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
