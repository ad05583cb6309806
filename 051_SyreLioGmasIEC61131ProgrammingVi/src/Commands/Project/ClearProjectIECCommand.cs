/*
 * Cleans a project and reports it in the build output, tagged with ProjectTag and the project
 * name. Execute and CanExecute both fall back to the active project when the parameter names none,
 * so enablement refers to the same project that gets cleaned.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	#region ClearProjectIECCommand Command

	public class ClearProjectIECCommand : BaseCommandEx
	{
		#region Const

		public const string ProjectTag = "#Project:";

		#endregion

		#region Operations

		public override void Execute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return;

			// ReSharper disable once PossibleNullReferenceException
			var project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;
			if (project == null)
				return;

			project.CleanProject();
			programmingModel.FireBuildOutputMessage(string.Format(Resources.ClearProjectIECCommand_Execute_Cleaning_performed, ProjectTag, project.Name));
		}

		public override bool CanExecute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return false;

			var project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;
			if (project == null)
				return false;

            // Cleaning requires a project that is opened and not connected.
            return project.IsProjectOpened && project.IsProjectNotConnected;
		}
		#endregion
	}
	#endregion
}
