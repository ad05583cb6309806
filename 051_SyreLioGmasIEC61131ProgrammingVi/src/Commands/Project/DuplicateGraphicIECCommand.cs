/*
 * Copies a graphic under a new name chosen by the user and inserts the copy into the project tree
 * beside the original. Execute saves the source first and proposes a name from PrepareNewName. The
 * user then edits it in a modal dialog whose ValidateName handler checks each entry, and the copy
 * is made only on OK. GetNewName stores the database client and project ids in fields because the
 * validation callback's signature has no room for them.
 */
using System;
using System.Windows;
using SyreLio.Core.WPF;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    #region DuplicateGraphicIECCommand Command

    public class DuplicateGraphicIECCommand : BaseCommandEx
    {
        #region Operations

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return;
            
            var pouModelDrag = GetGraphicModel(parameter);
            if (pouModelDrag == null)
                return;

            // Save First
            programmingModel.FireSaveFile(pouModelDrag);

            // Get new name for Dragging program
            var newName = GraphicModel.PrepareNewName(pouModelDrag.DatabaseClient, pouModelDrag.DatabaseProject, pouModelDrag.NameWithoutExtension);
            if (!GetNewName(pouModelDrag.DatabaseClient, pouModelDrag.DatabaseProject, ref newName))
                return;

            // The name gets its extension back for the copy; a null result is reported as a name
            // clash.
            var newPou = pouModelDrag.CopyGraphic(GraphicModel.PrepareNameWithExtension(newName), "", true);
            if (newPou == null)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Graphic_with_name_already_exist, newName), "EAS II");
                return;
            }

            // Move new pou to old destination folder
            var folder = pouModelDrag.ProjectTreeFolder;
            // Without a tree folder on the source, the copy keeps whatever folder CopyGraphic gave
            // it.
            if (folder != null)
                newPou.ProjectTreeFolder = folder;

            programmingModel.FireInsertProjectsItem(newPou);
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return false;

            var graphic = GetGraphicModel(parameter);
            if (graphic == null)
                return false;

            var project = graphic.Project;
            if (project == null || project.ReadOnly)
                return false;

            // Duplication needs a graphic whose project exists, is writable and is not connected.
            return project.IsProjectNotConnected;
        }

        #endregion

        #region Original Program

        // duplicate graphic section
        private uint dbClient;
        /// <summary>
        /// Set by GetNewName before the dialog opens and read by ValidateName for the IsValidName
        /// check; both are overwritten on each call.
        /// </summary>
        private uint dbProject;

        private bool GetNewName(uint databaseClient, uint databaseProjectref, ref string newName)
        {
            dbClient = databaseClient;
            dbProject = databaseProjectref;

            var inputTextPanel = new InputTextPanel(newName);
            var window = new ControlHostWindow(inputTextPanel, MessageResult.OK)
            {
                Title = Resources.DuplicateGraphicIECCommand_GetNewName_Copy_Graphic,
                Result = MessageResult.OK,
                ResizeMode = ResizeMode.NoResize
            };

            // Buttons are passed as Cancel text then OK text, so the OK button yields
            // MessageResult.OK; only that result is treated as confirmation.
            window.DefineButtons(Resources.ShowModal_Cancel, Resources.ShowModal_OK, "");
            // The handler is attached only for the dialog's lifetime and detached afterwards, so
            // repeated runs do not stack handlers.
            inputTextPanel.ValidateText += ValidateName;
            bool isOk = window.ShowMessageDialog() == MessageResult.OK;
            if (isOk)
                newName = inputTextPanel.Text;

            inputTextPanel.ValidateText -= ValidateName;
            return isOk;
        }

        private void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            // Each check sets errorProvider.Error and returns at the first failure; a name that
            // passes all checks leaves the error untouched.
            if (string.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Resources.Graphic_name_is_empty;
                return;
            }

            // Later checks apply to the name with its extension stripped, so MaxPouNameLength
            // limits only the base name.
            value = GraphicModel.PrepareNameWithoutExtension(value);

            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = string.Format(Resources.Graphic_name_is_too_long, value);
                return;
            }

            // Safe to index because the empty and whitespace-only cases returned above, and
            // stripping the extension never leaves a name empty.
            if (!char.IsLetter(value[0]))
            {
                errorProvider.Error = string.Format(Resources.Graphic_name_must_to_start_from_letter, value);
                return;
            }

            // Any space, tab, operator, quote, bracket or punctuation mark from this set rejects
            // the name; underscores and digits pass.
            if (value.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '\"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = string.Format(Resources.Graphic_name_have_invalid_symbol, value);
                return;
            }
            
            // The last check is the database check against the stored client and project ids.
            if (!GraphicModel.IsValidName(dbClient, dbProject, value))
            {
                errorProvider.Error = string.Format(Resources.Graphic_name_can_not_be_used, value);
            }
        }
        #endregion
    }
    #endregion
}
