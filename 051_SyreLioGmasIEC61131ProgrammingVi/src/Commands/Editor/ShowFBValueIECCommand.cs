using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Class ShowFBValueIECCommand.
    /// </summary>
    public class ShowFBValueIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // The parameter may be an editor or a model that owns one, so the lookup is shared
            // with CanExecute to keep both in step.
            Edit editor = FindEditor(parameter);
            if (editor == null) return;
            // Toggles the spy display: reads the current visibility and sets the opposite, so one
            // command serves for both show and hide.
            editor.ShowSpy(!editor.IsSpyVisible());
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            // Uses the same lookup as Execute so the command is enabled exactly when Execute would
            // find an editor.
            Edit editor = FindEditor(parameter);
            if (editor == null) return false;
            return editor.CanShowSpy();
        }

        /// <summary>
        /// Finds the editor.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Edit.</returns>
        public Edit FindEditor(object parameter)
        {
            // Lookup order matters: a direct editor wins, then a program, a graphic and a project
            // model are tried in turn. The first model found decides the result even when its
            // editor context is null, so later models are not tried.
            Edit editor = GetEditor(parameter);
            if (editor != null) return editor;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program != null)
            {
                // A program with no editor context yields null rather than falling through to the
                // graphic or project checks.
                if (program.EditorContext == null) return null;
                return program.EditorContext.Editor;
            }

            GraphicModel graphic = GetGraphicModelEx(parameter);
            if (graphic != null)
            {
                if (graphic.EditorContext == null) return null;
                return graphic.EditorContext.Editor;
            }

            ProjectModel project = GetProjectModel(parameter);
            if (project != null)
            {
                if (project.EditorContext == null) return null;
                return project.EditorContext.Editor;
            }

            return null;
        }
    }
}
