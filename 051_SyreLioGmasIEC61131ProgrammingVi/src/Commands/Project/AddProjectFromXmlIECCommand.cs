/*
 * Imports an existing IEC project from an XML file into the programming model. Execute runs a
 * fixed chain. A modal property dialog first collects the source file, the destination and the
 * settings. Location checks and then name checks follow, and only when all of them pass does
 * AddProject load the XML and apply the dialog's comment and configuration. Each step shows its
 * own error and returns early, so a failure or a cancelled dialog leaves the model unchanged. The
 * only side effect before loading is removing an existing destination folder, and only if the user
 * agrees.
 */
using System;
using System.IO;
using SyreLio.Core.WPF;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
		#region AddProjectFromXmlIECCommand Command

	public class AddProjectFromXmlIECCommand : BaseCommandEx
	{
		#region Operations

		public override void Execute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return;

			var fileManager = GetProgectProperties(programmingModel);
			if (fileManager == null)
				return;

			// Location is checked before the name, so a missing source file or an inaccessible
			// root stops the command before ValidateProjectName can delete an existing destination
			// folder.
			if (!ValidateProjectLocation(fileManager))
				return;

			if (!ValidateProjectName(programmingModel, fileManager))
				return;

			AddProject(programmingModel, fileManager);
		}

		public override bool CanExecute(object parameter)
		{
			var programmingModel = GetProgrammingModel(parameter);
			if (programmingModel == null)
				return false;

			// Only a connected active project disables the command; with no active project the
			// command stays enabled.
			if (programmingModel.ActiveProject != null && programmingModel.ActiveProject.IsProjectConnected)
				return false;

			return true;
		}
		
		private ProjectFromXmlProperties GetProgectProperties(ProgrammingModel pm)
		{
			var fileExtension = pm.GetLoadSaveFileExt("Project", ".xml");
			var folder = pm.GetLoadSaveFolder();

			var fileManager = new ProjectFromXmlProperties(pm, fileExtension, folder);

			var isOk = PropertyGridControl.ShowModal(fileManager, Resources.AddProjectFromXmlIECCommand_GetProgectProperties_Add_Existing_Project, 700, 350);
			
			// A cancelled dialog yields null, which makes Execute stop.
			return isOk ? fileManager : null;
		}

		private bool ValidateProjectName(ProgrammingModel pm, ProjectFromXmlProperties properties)
		{
			string message;
			if (!ProjectModel.ValidateProjectName(properties.DestinationProjectName, out message))
			{
				MessageModelHelper.ShowErrorMessage(
					string.Format(Resources.Invalid_project_name, properties.DestinationProjectName) + "\n" +
					Resources.ValidateName_Note + message, "EAS II");
				return false;
			}

			if (pm.ContainsProject(properties.DestinationProjectName))
			{
				MessageModelHelper.ShowErrorMessage(
					string.Format(Resources.Project_with_name_already_exist, properties.DestinationProjectName), "EAS II");
				return false;
			}

			// An existing destination folder is deleted recursively here, during validation, once
			// the user confirms; a refusal or a failed delete aborts the import.
			if (Directory.Exists(properties.DestinationProjectFolder))
			{
				if (!MessageModelHelper.ShowQuestionMessage(
						string.Format(Resources.Folder_with_name_already_exist, properties.DestinationProjectFolder) + "\n" +
						Resources.Do_you_want_remove_this_folder, "EAS II"))
					return false;

				try
				{
					Directory.Delete(properties.DestinationProjectFolder, true);
				}
				catch (Exception e)
				{
					MessageModelHelper.ShowErrorMessage(string.Format(Resources.Can_not_to_delete, properties.DestinationProjectFolder) + "\n" + e.Message, "EAS II");
					return false;
				}
			}

			return true;
		}

		private bool ValidateProjectLocation(ProjectFromXmlProperties properties)
		{
            // Exist source file
            if (!File.Exists(properties.SourceXmlFile))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Invalid_source_project_file, properties.SourceXmlFile), "EAS II");
                return false;
            }

            // Has access right to destination root folder
            if (!FileHelper.HasAccessRightsToFolder(properties.DestinationProjectRoot))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Destination_folder_is_inaccessible, properties.DestinationProjectRoot), "EAS II");
                return false;
            }

			return true;
		}

		private void AddProject(ProgrammingModel pm, ProjectFromXmlProperties properties)
		{
			// A null result means the XML could not be loaded; the destination folder is then
			// removed if present, and a failure to remove it is only reported, not thrown.
			var project = pm.AddProjectFromXML(properties.DestinationProjectFolder, properties.SourceXmlFile);
			if (project == null)
			{
				ProgrammingModel.ShowError(string.Format(Resources.AddProjectFromXmlIECCommand_AddProject_Can_not_to_load_project, properties.SourceXmlFile));
				
				try
				{
					if (Directory.Exists(properties.DestinationProjectFolder))
						Directory.Delete(properties.DestinationProjectFolder, true);
				}
				catch (Exception e)
				{
					MessageModelHelper.ShowErrorMessage(string.Format(Resources.Can_not_to_delete, properties.DestinationProjectFolder) + "\n" + e.Message, "EAS II");
				}
			}
			else
			{
				ProjectModel.ContainsSFCGridPrograms(project, true);

				project.Comment = properties.DestinationProjectComment;
				project.ProjectConfiguration = properties.DestinationProjectConfiguration;
                // The load/save file and folder are updated only on success, and the new project
                // becomes active before the tree is rebuilt.
                pm.SetLoadSaveFile(properties.SourceXmlFile);
                pm.SetLoadSaveFolder(project);
				pm.ActiveProjectName = project.Name;
				pm.FireBuildTree();

				var missingLibraries = pm.CheckMissingLibraries(project);

				// A true result from CheckMissingLibraries prints the success message; false
				// prints the loaded-without-libraries message.
				PrintBuildMessage(pm, missingLibraries ? Resources.Project_Successfully_loaded : Resources.AddProjectFromXmlIECCommand_AddProject_Loaded_without_libraries);
			}
		}
		#endregion
	}
	#endregion
}
