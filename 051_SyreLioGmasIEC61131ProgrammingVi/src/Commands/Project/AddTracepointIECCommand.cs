/*
 * Adds a tracepoint breakpoint to the current program of a project. Non-SFC programs supply their
 * own breakpoint context, while SFC programs take the project and the context from the program
 * container found in the parameter. CanExecute mirrors this split by requiring a valid context
 * from the same source that Execute uses.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	#region AddTracepointIECCommand Command

	public class AddTracepointIECCommand : BaseCommandEx
	{
		#region Operations

		public override void Execute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return;


			var project = GetProjectModelEx(parameter);
			if (project == null)
				return;

			var programModel = GetProgramModelEx(parameter);
			if (programModel == null)
				return;

			if (programModel.ProgramLanguage != ProgramLanguage.SFC)
			{
				project.AddBreakpoint(BreakpointType.Tracepoint, programModel.BreakpointContext);
				// When IsProjectConnectionNoError is false, the view is asked to redraw all
				// breakpoints of the program.
				if(!project.IsProjectConnectionNoError)
					programmingModel.FireShowAllProgramBreakpoints(programModel);
			}
			else
			{
				// ReSharper disable once PossibleNullReferenceException 
				var pouContainer = GetProgramContainer(parameter);
				if (pouContainer == null || pouContainer.Project == null || pouContainer.Program == null || pouContainer.Program.BreakpointContext == null)
					return;

				// In the SFC branch the breakpoint goes to the container's project, not to the
				// project resolved earlier from the parameter.
				pouContainer.Project.AddBreakpoint(BreakpointType.Tracepoint, pouContainer.Program.BreakpointContext);
				if (!pouContainer.Project.IsProjectConnectionNoError)
					programmingModel.FireShowAllProgramBreakpoints(pouContainer.Program);
			}

			// Runs after either branch so command enablement is refreshed, for example once the
			// sixteenth breakpoint disables this command.
			programmingModel.FireUpdateAccessibility();
		}

		public override bool CanExecute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return false;

			var project = GetProjectModelEx(parameter);
			// The command is disabled once the project holds 16 breakpoints and for the Release
			// configuration.
			if (project == null || project.Breakpoints == null || project.Breakpoints.Count == 16 ||
			    project.ProjectConfiguration == ProjectConfiguration.Release)
				return false;

			var programModel = GetProgramModelEx(parameter);
			if (programModel == null)
				return false;

			if (programModel.ProgramLanguage != ProgramLanguage.SFC)
			{
				// Non-SFC enablement depends only on the program's own context being present and
				// valid.
				return programModel.BreakpointContext != null && programModel.BreakpointContext.IsValid;
			}
			
			// ReSharper disable once PossibleNullReferenceException
			var pouContainer = GetProgramContainer(parameter);
			if (pouContainer == null || pouContainer.Program == null)
				return false;

			return pouContainer.Program.BreakpointContext != null && pouContainer.Program.BreakpointContext.IsValid;
		
		}

	
		#endregion
	}
	#endregion
}
