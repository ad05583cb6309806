using System.Linq;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	#region ChangeProjectConfiguraionIECCommand Command

	public class ChangeProjectConfiguraionIECCommand : BaseCommandEx
	{
		#region Operations

		public override void Execute(object parameter)
		{
			var project = GetProjectModel(parameter);
			if (project == null)
				return;

			project.ProjectConfiguration = GetProjectConfiguration(parameter);
		}

		public override bool CanExecute(object parameter)
		{
			var project = GetProjectModel(parameter);
			if (project == null || project.ReadOnly) 
				return false;

			return project.IsProjectNotConnected;
		}
		
		/// <summary>
		/// Reads the configuration from a bare ProjectConfiguration or from the first one in an
		/// object array. Any other parameter, including null, gives Debug; an array holding none
		/// gives the enum default.
		/// </summary>
		public static ProjectConfiguration GetProjectConfiguration(object parameter)
		{
			if (parameter is ProjectConfiguration)
				return (ProjectConfiguration)parameter;

			var pp = parameter as object[];
			if (pp == null)
				return ProjectConfiguration.Debug;

			return pp.OfType<ProjectConfiguration>().FirstOrDefault();
		}
		#endregion
	}
	#endregion
}
