/*
 * Lets the user save the open workspace under a new folder and name. Execute shows a
 * create-environment dialog that starts in the last load/save folder. The dialog's create event
 * runs CreateTheEnvironment, and a false result cancels that event. When the chosen folder or name
 * differs from the current one, the destination is emptied, the workspace directory is copied
 * there and the copied workspace file is renamed. The settings and default workspace are then
 * updated. On every successful path the workspace is saved through SaveWorkspaceAction and marked
 * loaded again.
 */
namespace SyreLio.Workspace.Action
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using SyreLio.Controller.Action;
	using SyreLio.Core.Model;
	using SyreLio.Core.UI.WPF.CreateEnvironmentDialog;
	using SyreLio.ErrorProcessing;
	using SyreLio.Main.Model;
	using SyreLio.Settings.Model;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.Workspace.Action.Properties;
	using SyreLio.Workspace.Model;

	using Common.Logging;
	using System.Windows.Forms;
	using SyreLio.Core.UI.WPF;
	using SyreLio.Core.UI.DynamicDialog;

	/// <summary>
	/// Saves the current open workspace as with a new name or new location.
	/// </summary>
	public class SaveWorkspaceAsAction : IActionBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(SaveWorkspaceAsAction));

		#region IActionBase Members

		/// <summary>
		/// Shows the create environment dialog and save the work space using the new name and location.
		/// </summary>
		public void Execute()
		{
			try
			{
				string lastWorkspaceDir = MainModel.Instance.Workspace.SettingsModel.LoadSavePath;
                CreateEnvironmentDialogViewModel createEnvironmentViewModel = new CreateEnvironmentDialogViewModel(
                    Resources.SaveWorkspaceAs,
                    Resources.SaveTitle,
                    Resources.LocationTitle,
                    Resources.WorkspaceNameTitle,
                    lastWorkspaceDir,
                    true);
				createEnvironmentViewModel.OnCreateEnvironment += OnCreateEnvironment;
				CreateEnvironment.ShowDialog(createEnvironmentViewModel);
				createEnvironmentViewModel.OnCreateEnvironment -= OnCreateEnvironment;
			}
			catch (Exception exception)
			{
				// Exceptions raised while building or showing the dialog are shown as a basic
				// error with the exception message instead of being rethrown.
				ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.BasicError, true, "HandlingException", exception.Message);
			}
		}

		/// <summary>
		/// Handles the 'Create' operation
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="CreateEnvironmentEventArgs" /> instance containing the event data.</param>
		private void OnCreateEnvironment(object sender, CreateEnvironmentEventArgs eventArgs)
		{
			// Setting Cancel is how a refused folder, a declined overwrite question or a failed
			// copy is reported back to the dialog.
			if (!CreateTheEnvironment(eventArgs.CreateEnvironmentModel))
			{
				eventArgs.Cancel = true;
			}
		}

		/// <summary>
		/// Creates the environment.
		/// </summary>
		/// <param name="createEnvironmentModel">The create environment model.</param>
		private bool CreateTheEnvironment(CreateEnvironmentDialogModel createEnvironmentModel)
		{
			string workspacePath = "";  //the new workspace path.
			string workspaceName = "";
			WorkspaceModel GMDworkspace = MainModel.Instance.Workspace;
			string existingPath = GMDworkspace.Path;
			// The workspace already has a file, so the current folder is the directory that holds
			// it and the current name is that folder's last segment. Example:
			// "C:\WS\Proj\Proj.GallerexWS" gives folder "C:\WS\Proj" and name "Proj".
			if (!string.IsNullOrWhiteSpace(existingPath))
			{
				workspacePath = Path.GetDirectoryName(existingPath).ToString();
				workspaceName = Path.GetFileName(workspacePath);
			}
			else
			{
				// The workspace has never been saved, so an empty "<Name>.WS" file is created in
				// the chosen folder. Because the current folder and name now equal the dialog's
				// values, the copy branch below is skipped; existingPath keeps its empty value.
				workspacePath = createEnvironmentModel.Folder;
				workspaceName = createEnvironmentModel.Name;
				string path = Path.Combine(workspacePath, workspaceName + ".WS");
				Directory.CreateDirectory(workspacePath);
				FileStream file = File.Create(path);
				file.Close();
				GMDworkspace.Path = Path.Combine(new string[] { path });
			}

			if (!Directory.Exists(createEnvironmentModel.Folder))
			{
				Directory.CreateDirectory(createEnvironmentModel.Folder);
			}

			// These string comparisons are ordinal and case-sensitive, so a change only in letter
			// case also triggers the copy.
			if (!createEnvironmentModel.Folder.Equals(workspacePath) || !createEnvironmentModel.Name.Equals(workspaceName))
			{
				if (!IsDirectoryEmpty(createEnvironmentModel.Folder))
				{
					// Refuses a chosen folder that is an ancestor of the current workspace file,
					// because the recursive delete below would remove the source. Example: folder
					// "C:\WS" with file "C:\WS\Proj\Proj.GallerexWS" is refused.
					if (IsSubDirectory(createEnvironmentModel.Folder, existingPath))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OperationRefusal, true, "SaveWorkspaceAsParent", createEnvironmentModel.Location);
						return false;
					}
					DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resources.FolderIsNotEmpty,
						String.Format(Resources.FolderIsNotEmptyDoYouWantToDeleteContent, createEnvironmentModel.Folder), MessageBoxButtons.OKCancel);
					if (result == DialogResult.Cancel)
					{
						return false;
					}
				}
				// Loaded stays false if any of the early returns below is taken; it is set back to
				// true only at the end.
				MainModel.Instance.Workspace.Loaded = false;
				// The destination is deleted recursively even when it was empty, and the copy
				// below recreates it.
				Directory.Delete(createEnvironmentModel.Folder, true);
				if (!CopyAllWorkspaceFilesAndDirectories(Path.GetDirectoryName(existingPath), createEnvironmentModel.Folder))
				{
					return false;
				}
				// The copy keeps the old workspace file name. That copy is renamed to
				// "<Name>.GallerexWS" and then deleted, so only the new name remains.
				string existingWorkspacePathInNewLocation = createEnvironmentModel.Folder + "\\" + Path.GetFileName(existingPath);
				string newWorspacePath = createEnvironmentModel.Folder + "\\" + createEnvironmentModel.Name + ".GallerexWS";
				if (!FileSystemUtil.Copy(existingWorkspacePathInNewLocation, newWorspacePath, true))
				{
					return false;
				}
				FileSystemUtil.Delete(existingWorkspacePathInNewLocation);

				// After a successful copy, the new folder becomes the dialog's next start folder
				// and the renamed file becomes the default workspace, before SaveSettingsAction is
				// executed.
				GMDworkspace.SettingsModel.LoadSavePath = createEnvironmentModel.Folder;
				EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.DefaultWorkspace = newWorspacePath;//save new default workspace

				GMDworkspace.Path = newWorspacePath;
				IActionBase saveSettigsAction = ActionsRepository.Instance.GetIAction(typeof(SaveSettingsAction));
				saveSettigsAction.Execute();
			}

			// This runs for both the unchanged and the moved workspace, so it saves to whatever
			// GMDworkspace.Path now holds.
			SaveWorkspaceAction saveWorkspaceAction = (SaveWorkspaceAction)ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
			saveWorkspaceAction.Execute();

			MainModel.Instance.Workspace.Loaded = true;
			return true;
		}

		/// <summary>
		/// Returns true when dir1 is a strict ancestor of dir2. The comparison uses FullName,
		/// ignoring case and trailing separators.
		/// </summary>
		private bool IsSubDirectory(string dir1, string dir2)
		{
			// Only the parents of dir2 are compared, so equal paths do not match. Example: for
			// dir1 "C:\WS" and dir2 "C:\WS\Proj\a.ws", "C:\WS\Proj" is compared first, then
			// "C:\WS", which returns true; the loop ends at the root.
			DirectoryInfo d1 = new DirectoryInfo(dir1);
			DirectoryInfo d2 = new DirectoryInfo(dir2);

			while (d2.Parent != null)
			{
				if (string.Equals(d2.Parent.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
					d1.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				else
				{
					d2 = d2.Parent;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies every file and subfolder of SourcePath into DestinationPath, overwriting files of
		/// the same name. It returns true without copying when SourcePath does not exist. It
		/// returns false after logging when any file operation throws or a nested copy fails.
		/// </summary>
		private bool CopyAllWorkspaceFilesAndDirectories(string SourcePath, string DestinationPath)
		{
			SourcePath = SourcePath.EndsWith("\\") ? SourcePath : SourcePath + "\\";
			DestinationPath = DestinationPath.EndsWith("\\") ? DestinationPath : DestinationPath + "\\";
            
			try
			{
				if (Directory.Exists(SourcePath))
				{
					if (Directory.Exists(DestinationPath) == false)
					{
						Directory.CreateDirectory(DestinationPath);
					}
					foreach (string fls in Directory.GetFiles(SourcePath))
					{//copy all the files inside the directory
						FileInfo flinfo = new FileInfo(fls);
						flinfo.CopyTo(string.Format(@"{0}\{1}", DestinationPath, flinfo.Name), true);
					}
					foreach (string drs in Directory.GetDirectories(SourcePath))
					{//copy all the directories inside the directory
						string drpath = drs.EndsWith("\\") ? drs : drs + "\\";
						// Skips a subfolder whose path equals the current destination, so a
						// destination lying directly inside the source is not copied into itself.
						if (!drpath.Equals(DestinationPath))
						{
							DirectoryInfo drinfo = new DirectoryInfo(drs);
							if (!CopyAllWorkspaceFilesAndDirectories(drs, DestinationPath + drinfo.Name))
							{
								return false;
							}
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				log.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Reads at most one entry, so large folders are not fully listed. It throws for a missing
		/// path, which the caller avoids by creating the folder first.
		/// </summary>
		private bool IsDirectoryEmpty(string path)
		{
			IEnumerable<string> items = Directory.EnumerateFileSystemEntries(path);
			using (IEnumerator<string> en = items.GetEnumerator())
			{
				return !en.MoveNext();
			}
		}

		#endregion
	}
}
