/*
 * Removes a graphic from its project after the user confirms. Execute needs the tool, the graphic
 * and the graphic's project, because the question names both the graphic, without its extension,
 * and the project. A declined question returns before anything changes. Otherwise the tool raises
 * FireRemoveProjectsItem for the graphic and then FireUpdateAccessibility. CanExecute applies the
 * same project conditions as the other remove commands: the project must exist, be writable and
 * report IsProjectNotConnected.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// RemoveGraphicCommand Class.
    /// </summary>
    public class RemoveGraphicIECCommand : BaseCommandEx
    {
        #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }

            var graphic = this.GetGraphicModel(parameter);
            if (graphic == null)
            {
                return;
            }

            // The project is required here, not just in CanExecute, because its name goes into the
            // confirmation text below.
            var project = graphic.Project;
            if (project == null)
            {
                return;
            }

            // The graphic is shown by NameWithoutExtension, so the user sees the name without its
            // file extension.
            var message = string.Format(Resources.RemoveGraphicIECCommand_Execute_Do_you_really_want_to_remove_Graphic, graphic.NameWithoutExtension, project.Name);
            var result = MessageModelHelper.ShowQuestionMessage(message, Resources.RemoveGraphicIECCommand_Execute_Remove_Graphic);

            // Declining returns before the removal event, leaving the graphic in place.
            if (!result)
            {
                return;
            }

            // Removal is done by the tool's handler for FireRemoveProjectsItem; accessibility is
            // refreshed only after that call returns.
            tool.FireRemoveProjectsItem(graphic);
            tool.FireUpdateAccessibility();
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }

            var graphic = this.GetGraphicModel(parameter);
            if (graphic == null)
            {
                return false;
            }

            var project = graphic.Project;
            // A read-only project disables the command even when it is not connected.
            if (project == null || project.ReadOnly)
            {
                return false;
            }

            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
