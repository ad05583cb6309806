using System;
using System.IO;
using System.Windows.Forms;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	/// <summary>
	/// Interaction logic for AddProjectFromDirIECCommand
	/// </summary>
	public class AddProjectFromDirIECCommand : BaseCommandEx
	{
		/// <summary>
		/// Executed logic implementation
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		public override void Execute(object parameter)
		{
			var pm = GetProgrammingModel(parameter);
			if (pm == null)
				return;

			// An empty path means the dialog was cancelled, so nothing is reported.
			var path = GetProjectPath(pm);
			if (String.IsNullOrEmpty(path))
				return;

			var folder = ValidateProjectLocation(path);
			if (String.IsNullOrEmpty(folder))
				return;

			// The project name is the name of the folder holding the chosen file, not the file
			// name.
			var name = ValidateProjectName(pm, folder);

			if (String.IsNullOrEmpty(name))
				return;

			AddProject(pm, folder);
		}

		/// <summary>
		/// Action is available
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		/// <returns>true */false</returns>
		public override bool CanExecute(object parameter)
		{
			// validate conditions
			var pm = GetProgrammingModel(parameter);
			if (pm == null)
				return false;
			//no active project or Disconnected
			if (pm.ActiveProject != null && pm.ActiveProject.IsProjectConnected)
				return false;
			return true;
		}

		/// <summary>
		/// Get path project to load
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <returns>path</returns>
		private string GetProjectPath(ProgrammingModel pm)
		{
			var opd = new OpenFileDialog
			{
				// file types for the dialog
				Filter = Resources.AddProjectFromDirIECCommand_GetProjectPath_Project_Files_Filter,
				Title = Resources.AddProjectFromDirIECCommand_GetProjectPath_Add_Project,
				DefaultExt = "k5p",
				AddExtension = true,
				InitialDirectory = pm.GetLoadSaveFileLocation(),
				CheckFileExists = true,
				CheckPathExists = true
			};
			var path = opd.ShowDialog() == DialogResult.OK ? opd.FileName : String.Empty;

			// The dialog is disposed only after FileName has been read.
			opd.Dispose();
			return path;
		}

		/// <summary>
		/// Validate project location file path
		/// </summary>
		/// <param name="path">file path</param>
		/// <returns>folder / empty</returns>
		private string ValidateProjectLocation(string path)
		{
			// The file is checked again even though the dialog requires it to exist, and the
			// rights check also applies.
			if (!File.Exists(path))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.AddProjectFromDirIECCommand_ValidateProjectLocation_Invalid_project_file, path), "EAS II");
				return String.Empty;
			}
			if (!FileHelper.HasAccessRightsToFile(path))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.AddProjectFromDirIECCommand_ValidateProjectLocation_Inaccessible_project_file, path), "EAS II");
				return String.Empty;
			}
			var folder = new FileInfo(path).DirectoryName;
			return folder;
		}

		/// <summary>
		/// Validate project name
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <param name="folder">project file folder</param>
		/// <returns>name / empty</returns>
		private string ValidateProjectName(ProgrammingModel pm, string folder)
		{
			// get destination project folder name
			var name = new DirectoryInfo(folder).Name;
			var error = String.Empty;

			// validate project folder symbols
			if (!ProjectModel.ValidateProjectName(name, out error))
			{
				MessageModelHelper.ShowErrorMessage(Resources.Invalid_project_name + name + "\n" + Resources.ValidateName_Note + error, "EAS II");
				return String.Empty;
			}
			if (pm.ContainsProject(name))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.Project_with_name_already_exist, name), "EAS II");
				return String.Empty;
			}
			return name;
		}

		/// <summary>
		/// Create new project
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <param name="folder">project file folder</param>
		private static void AddProject(ProgrammingModel pm, string folder)
		{
			// add new project
			var project = pm.AddProjectFromDir(folder, String.Empty);

			// check resultant project
			if (project == null)
			{
				ProgrammingModel.ShowError(String.Format(Resources.AddProjectFromDirIECCommand_AddProject_Can_not_to_load_project, folder));
				return;
			}

			// Checks if the project contains grid SFC programs.
			// Sets a warning message if there is a package installation problem.
			ProjectModel.ContainsSFCGridPrograms(project, true);

			// set default to save project as
			pm.SetLoadSaveFile(project.ProjectFilePath);
			// Set active Project name
			pm.ActiveProjectName = project.Name;
			// recreate/create tree 
			pm.FireBuildTree();
			// Print build message
			var msg = pm.CheckMissingLibraries(project) ? Resources.Project_Successfully_loaded : Resources.AddProjectFromDirIECCommand_AddProject_Loaded_without_libraries;
			BaseCommandEx.PrintBuildMessage(pm, msg);
		}
	}
}
