using System;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
	/// <summary>
	/// Interaction logic for AddNewGraphicIEC61131Command
	/// </summary>
	public class AddNewGraphicIECCommand : BaseCommandEx
	{
		/// <summary>
		/// Client database link
		/// </summary>
		private uint dbClient;
		/// <summary>
		/// Project database link
		/// </summary>
		private uint dbProject;

		/// <summary>
		/// Executed logic implementation
		/// </summary>
		/// <param name="parameter">Object detected by binding engine</param>
		public override void Execute(object parameter)
		{
			// validate conditions
			var pm = GetProgrammingModel(parameter);
			if (pm == null)
				return;
			// A folder parameter without a project still resolves to the folder's project, so
			// adding from a folder node works.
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

			// find new graphic name
			var name = GraphicModel.PrepareNewName(project.DatabaseClient, project.DatabaseProject, "Graph");

			// get name from user
			if (!GetNewName(project.DatabaseClient, project.DatabaseProject, ref name))
				return;

			// add new graphic
			var graphic = project.AddNewGraphic(GraphicModel.PrepareNameWithExtension(name), "", true);
			// A null graphic means the add was refused; a clash with either a program or a graphic
			// of the same name counts as a duplicate.
			if (graphic == null)
			{
				if (project.GetProgramEx(name) != null || project.GetGraphicEx(name) != null)
					ErrorHelper.ShowErrorMessage(ErrorHelper.IdGraphicAlreadyExist, name);
				else
					ErrorHelper.ShowErrorMessage(ErrorHelper.IdInvalidGraphicName, name);
				// IsOk is cleared so callers can tell the add failed after the dialog was
				// accepted.
				IsOk = false;
				return;
			}
			// insert the folder information
			if(folder != null)
				graphic.ProjectTreeFolder = folder;
			// add item into the tree
			pm.FireInsertProjectsItem(graphic);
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

		/// <summary>
		/// Get new graphic name
		/// </summary>
		/// <param name="databaseClient">Client database link</param>
		/// <param name="databaseProjectref">Project database link</param>
		/// <param name="name">Graphic Name</param>
		/// <returns>true/false</returns>
		private bool GetNewName(uint databaseClient, uint databaseProjectref, ref string name)
		{
			// The database links are kept in fields because ValidateName is an event handler and
			// has no other way to reach them.
			dbClient = databaseClient;
			dbProject = databaseProjectref;
			var inputTextPanel = new InputTextPanel(name);

			var dlg = new ControlHostWindow(inputTextPanel, MessageResult.Cancel)
			{
				Title = Resources.AddNewGraphicIECCommand_GetNewName_Create_New_Graphic,
				Result = MessageResult.OK,
				ResizeMode = System.Windows.ResizeMode.NoResize,
			};
			dlg.DefineButtons(Resources.ShowModal_Cancel, Resources.ShowModal_OK, "");
			// The validator is attached only while this dialog is shown and removed afterwards, so
			// repeated calls never stack handlers.
			inputTextPanel.ValidateText += ValidateName;

			var ok = dlg.ShowMessageDialog() == MessageResult.OK;

			// The name is replaced only on OK; on cancel the caller's suggested name stays and
			// false is returned.
			if(ok)
				name = inputTextPanel.Text;

			inputTextPanel.ValidateText -= ValidateName;

			return ok;
		}

		/// <summary>
		/// Validate name value
		/// </summary>
		/// <param name="value">name</param>
		/// <param name="errorProvider">error </param>
		private void ValidateName(string value, IDataErrorProvider errorProvider)
		{
			if (String.IsNullOrWhiteSpace(value))
			{
				errorProvider.Error = Resources.Graphic_name_is_empty;
				return;
			}
			// The extension is stripped before the length and symbol checks, so only the bare name
			// counts against MaxPouNameLength.
			value = GraphicModel.PrepareNameWithoutExtension(value);
			if (value.Length > ProjectModel.MaxPouNameLength)
			{
				errorProvider.Error = String.Format(Resources.Graphic_name_is_too_long, value);
				return;
			}
			// Safe to index the first char because empty or whitespace-only text was rejected
			// above.
			if (!char.IsLetter(value[0]))
			{
				errorProvider.Error = String.Format(Resources.Graphic_name_must_to_start_from_letter, value);
				return;
			}
			// Forbidden set includes space and tab, so names with blanks fail here.
			var masForbidden = @" 	-+*/\'""&~^<>[]()!?.,:;";
			if (value.IndexOfAny(masForbidden.ToCharArray()) != -1)
			{
				errorProvider.Error = String.Format(Resources.Graphic_name_have_invalid_symbol, value);
				return;
			}
			// The database check runs last; cheaper text checks reject bad input first.
			if (!GraphicModel.IsValidName(dbClient, dbProject, value))
			{
				errorProvider.Error = String.Format(Resources.Graphic_name_can_not_be_used, value);
			}
		}
	}
}
