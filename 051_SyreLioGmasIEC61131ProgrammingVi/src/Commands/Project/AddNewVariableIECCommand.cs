using System;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	/// <summary>
	/// Interaction logic for AddNewVariableIEC61131Command
	/// </summary>
    public class AddNewVariableIECCommand : BaseCommandEx
	{
		/// <summary>
		/// Executed logic implementation
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		public override void Execute(object parameter)
		{
			// validate conditions
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return;
			// Unlike graphics and programs, the project here comes from GetProjectModelEx, and
			// CanExecute does not require the project to be opened.
			var project = GetProjectModelEx(parameter);
			if (project == null)
				return;

			// Temporary pause events from database due to backup points
			programmingModel.PauseDBEvents = true;

			// define new variable properties
			var variable = CreateNewVariable(project, parameter);
			// A null variable covers a cancelled dialog as well as a failed add; both resume
			// events at once.
			if (variable == null)
			{
				IsOk = false;
				// Resume events from database
				programmingModel.PauseDBEvents = false;
				return;
			}
			IsOk = true;
			// save project
			project.SaveProject();

			// Resume events from database due to backup points.
			System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					// Select new variable
					programmingModel.FireSelectVariable(variable);
					// 3 seconds should be enough for all the events of inserting variable
					System.Threading.Thread.Sleep(3000);
					programmingModel.PauseDBEvents = false;
					// Inform that a variable is added - CTRL_PROGRAMS_INFO | INFO_VARIABLE | ENTRY_ADD
					programmingModel.FireProgramsEventCrossThread(458753u, variable.VariableID);
				});
		}

		/// <summary>
		/// Action is available
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		/// <returns>true */false</returns>
        public override bool CanExecute(object parameter)
		{
			// validate conditions
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return false;
			var project = GetProjectModelEx(parameter);
			if (project == null || project.ReadOnly)
				return false;
			// return status
			return project.IsProjectNotConnected;
		}

		/// <summary>
		/// Create new Variable
		/// </summary>
		/// <param name="project">project</param>
		/// <param name="parameter">command parameter</param>
		/// <returns>variable model / null</returns>
		private VariableModel CreateNewVariable(ProjectModel project, object parameter)
		{
			// Order matters: a program parameter wins, then a variable's scope, then the selected
			// container.
			var program = GetProgramModel(parameter);
			if (program != null)
				return VariablePropertiesControl.CreateNewVariable(program, 480d, 365d);

			var model = GetVariableModel(parameter);
			if (model != null)
			{
				if (model.IsGlobalVariable)
					return VariablePropertiesControl.CreateNewVariable(project, true, 480d, 365d);

				if (model.IsRetainVariable)
					return VariablePropertiesControl.CreateNewVariable(project, false, 480d, 365d);

				// A local variable's GroupName is taken as its program name; if no such program
				// exists, the container fallback below is used.
				program = project.GetProgram(model.GroupName);
				if (program != null)
					return VariablePropertiesControl.CreateNewVariable(program, 480d, 365d);
			}

			var container = GetProjectContainer(parameter);
			// Only a container named exactly RetainVarsGrp (ordinal compare) gives a retain
			// variable; anything else, including no container, gives a global one.
			var isRetain = container != null && String.CompareOrdinal(container.Name, VariableModel.RetainVarsGrp) == 0;
			return VariablePropertiesControl.CreateNewVariable(project, !isRetain, 480d, 365d);
		}
	}
}
