using System;
using System.IO;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	/// <summary>
	/// Interaction logic for AddProjectFromDirIEC61131Command
	/// </summary>
    [Obsolete("AddProjectFromDirOldIECCommand is deprecated, please use AddProjectFromDirIECCommand instead.")]
    public class AddProjectFromDirOldIECCommand : BaseCommandEx
	{
		/// <summary>
		/// Executed logic implementation
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		public override void Execute(object parameter)
		{
			// validate conditions
			var pm = GetProgrammingModel(parameter);
			// Steps run in order: properties, source check, name check (which may delete the
			// destination), copy, load; any failure stops the rest.
			if (pm == null)
				return;
			// get project properties
			var properties = GetProgectProperties(pm);
			if (properties == null)
				return;
			// validate path
			if (!ValidateProjectLocation(properties))
				return;
			// validate name
			if (!ValidateProjectName(pm, properties))
				return;
			// check to copy
			if (properties.DestinationProjectCopy && !CopyProject(properties))
				return;
			// add new project
			AddProject(pm, properties);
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
		/// Get new project properties
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <returns>properties / null</returns>
		private ProjectFromDirProperties GetProgectProperties(ProgrammingModel pm)
		{
			// file and folder to load from
			var sourceFile = pm.GetLoadSaveFileLocation();
            var sourceFolder = pm.GetLoadSaveFolder();
			// is the same project
			var isTemplateProject = sourceFile.IndexOf(FileHelper.TemplateFolder(), StringComparison.InvariantCultureIgnoreCase) == 0;
			
			// properties
			var properties = new ProjectFromDirProperties(pm, sourceFile, sourceFolder, isTemplateProject);

			// get new properties from user
			var ok = PropertyGridControl.ShowModal(properties, Resources.AddProjectFromDirOldIECCommand_GetProgectProperties_Add_Existing_Project, 720d, 350d);
            // Cancelling the property dialog returns null, which the caller treats as a silent
            // stop.
            if (!ok)
				return null;

			// return properties 
			return properties;
		}

		/// <summary>
		/// Validate project name
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <param name="properties">new properties</param>
		/// <returns>true/false</returns>
		private bool ValidateProjectName(ProgrammingModel pm, ProjectFromDirProperties properties)
		{
			// get destination project folder name
			var name = properties.DestinationProjectName;
			var error = String.Empty;

			// validate project folder symbols
			if (!ProjectModel.ValidateProjectName(name, out error))
			{
                // The name is checked before the destination folder is touched, so an invalid or
                // duplicate name never deletes anything.
                MessageModelHelper.ShowErrorMessage(Resources.Invalid_project_name + name + "\n" + Resources.ValidateName_Note + error, "EAS II");
				return false;
			}
			if (pm.ContainsProject(name))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.Project_with_name_already_exist, name), "EAS II");
				return false;
			}
			// check for copy
			if (properties.DestinationProjectCopy && Directory.Exists(properties.DestinationProjectFolder))
			{
				// An existing destination folder is deleted recursively only after the user
				// agrees; declining aborts the add.
				if (!MessageModelHelper.ShowQuestionMessage(String.Format(Resources.Folder_with_name_already_exist, properties.DestinationProjectFolder) + "\n" + Resources.Do_you_want_remove_this_folder, "EAS II"))
					return false;
				//try to delete
				try
				{
					//remove 
					Directory.Delete(properties.DestinationProjectFolder, true);
				}
				catch (Exception ex) 
				{
					// A failed delete aborts, so the copy never runs into a partly removed folder.
					MessageModelHelper.ShowErrorMessage(String.Format(Resources.Can_not_to_delete, properties.DestinationProjectFolder) + "\n" + ex.Message, "EAS II");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Validate project location source and maybe destination
		/// </summary>
		/// <param name="properties">new properties</param>
		/// <returns>true/false</returns>
		private bool ValidateProjectLocation(ProjectFromDirProperties properties)
		{
			// check source project exists
			if (!File.Exists(properties.SourceProjectFile))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.Invalid_source_project_file, properties.SourceProjectFile), "EAS II");
				return false;
			}
			// validate access
			// Note: this is warning only in copy mode
			if (!properties.DestinationProjectCopy && !FileHelper.HasAccessRightsToFile(properties.SourceProjectFile))
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.AddProjectFromDirOldIECCommand_ValidateProjectLocation_Inaccessible_source_project_file, properties.SourceProjectFile), "EAS II");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copy project form one place to other
		/// </summary>
		/// <param name="properties">new properties</param>
		/// <returns>true/false</returns>
		private bool CopyProject(ProjectFromDirProperties properties)
		{
			try
			{
				// check destination folder access
				if (!FileHelper.HasAccessRightsToFolder(properties.DestinationProjectRoot))
				{
					MessageModelHelper.ShowErrorMessage(String.Format(Resources.Destination_folder_is_inaccessible, properties.DestinationProjectRoot), "EAS II");
					return false;
				}
				// copy entire source to destination
				FileHelper.CopyFolder(properties.SourceProjectFolder, properties.DestinationProjectFolder);
				return true;
			}
			catch (Exception ex)
			{
				MessageModelHelper.ShowErrorMessage(String.Format(Resources.AddProjectFromDirOldIECCommand_CopyProject_Can_not_to_copy_Project, ex.Message), "EAS II");
				return false;
			}
		}

		/// <summary>
		/// Create new project
		/// </summary>
		/// <param name="pm">programming model</param>
		/// <param name="properties">new properties</param>
		private static void AddProject(ProgrammingModel pm, ProjectFromDirProperties properties)
		{
			// set folder to add from
			var folder = properties.DestinationProjectCopy ? properties.DestinationProjectFolder : properties.SourceProjectFolder;

			// add new project
			var project = pm.AddProjectFromDir(folder, String.Empty);
			// check resultant project
			if (project == null)
			{
				ProgrammingModel.ShowError(String.Format(Resources.AddProjectFromDirIECCommand_AddProject_Can_not_to_load_project, folder));
				// A failed load of a copied project removes the copy so no orphan folder stays;
				// the source is never deleted.
				if (properties.DestinationProjectCopy)
				{
					//try to delete
					try
					{
						//remove 
						if (Directory.Exists(properties.DestinationProjectFolder))
							Directory.Delete(properties.DestinationProjectFolder, true);
					}
					catch (Exception ex)
					{
						// A cleanup failure is only reported; the load error was already shown.
						MessageModelHelper.ShowErrorMessage(String.Format(Resources.Can_not_to_delete, folder) + "\n" + ex.Message, "EAS II");
					}
				}
			}
			else
			{
				// save target project
				project.Comment = properties.DestinationProjectComment;
				// Comment and configuration from the dialog are applied after loading, overriding
				// the values read from disk.
				project.ProjectConfiguration = properties.DestinationProjectConfiguration;
				// set default to save project as
				pm.SetLoadSaveFile(project.ProjectFilePath);
				// The load/save folder is updated too, so the next add starts from this project's
				// location.
				pm.SetLoadSaveFolder(project);
				// Set active Project name
				pm.ActiveProjectName = project.Name;
				// recreate/create tree 
				pm.FireBuildTree();

				// Print build message
				BaseCommandEx.PrintBuildMessage(pm, pm.CheckMissingLibraries(project) ? 
					Resources.Project_Successfully_loaded : 
					Resources.AddProjectFromDirIECCommand_AddProject_Loaded_without_libraries);
			}
		}
	}
}
