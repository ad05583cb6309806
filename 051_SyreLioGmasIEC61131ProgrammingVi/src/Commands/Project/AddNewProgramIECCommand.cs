using System;
using System.Threading.Tasks;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	/// <summary>
	/// Interaction logic for AddNewProgramIEC61131Command
	/// </summary>
	public class AddNewProgramIECCommand : BaseCommandEx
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
			var project = GetProjectModel(parameter);
			var folder = GetFolderModel(parameter);
			if (project == null && folder == null)
				return;
			if (project == null)
				project = folder.Project;
			if (project == null)
				return;

			// save parent project
			project.SaveProject();

			// get properties
			var properties = new ProgramProperties(project);

			// get new properties from user
			IsOk = NewProgramControl.ShowModal(properties, Resources.AddNewProgramIECCommand_Execute_Create_New_Program, false, System.Windows.ResizeMode.NoResize, 360d, 530d);
			if (!IsOk)
				return;

			// Temporary pause events from database due to backup points
			programmingModel.PauseDBEvents = true;

			// add new program
			var program = project.AddNewProgram(properties, true);
			if (program == null)
			{
				if (project.GetProgramEx(properties.Name) != null || project.GetGraphicEx(properties.Name) != null)
					ErrorHelper.ShowErrorMessage(ErrorHelper.IdProgramAlreadyExist, properties.Name);
				else
					ErrorHelper.ShowErrorMessage(ErrorHelper.IdInvalidProgramName, properties.Name);
				// On failure the pause is lifted at once, since the delayed resume task is never
				// started.
				IsOk = false;
				// Resume events from database
				programmingModel.PauseDBEvents = false;
				return;
			}
			// insert the folder information
			if (folder == null)
			{
				// try to specify folder from the tree
				programmingModel.FireFindFolderInTheTree(project);
				// get a new specified folder
				folder = project.FolderContext;
			}
			if (folder != null)
				program.ProjectTreeFolder = folder;
			// add item into the tree
			programmingModel.FireInsertProjectsItem(program);

			// Resume events from database due to backup points
			Task.Factory.StartNew(() =>
					{
						// 3 seconds should be enough for all the events of inserting program
						System.Threading.Thread.Sleep(3000);
                        programmingModel.PauseDBEvents = false;
						// Inform that a program is added - CTRL_PROGRAMS_INFO | INFO_PROGRAM | ENTRY_ADD
                        programmingModel.FireProgramsEventCrossThread(Wrappers.W5.DatabaseEvent.ObjectCreated, program.ProgramID);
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
			var project = GetProjectModel(parameter);
			var folder = GetFolderModel(parameter);
			if (project == null && folder == null)
				return false;
			if (project == null)
				project = folder.Project;
			// project should exist and opened, disconnected and not readonly
			if (project == null || project.ReadOnly)
				return false;
			if (!project.IsProjectOpened)
				return false;
			// return status
			return project.IsProjectNotConnected;
		}
	}
}
