/*
 * Duplicates a program inside its own project under a new name typed into a modal dialog, keeping
 * the source's comment, section, parent ID and tree folder, and then inserts the copy into the
 * projects view. GetNewName stores the source's database client, project, language, section and
 * parent ID in fields before the dialog opens. ValidateName, which runs while the dialog is open,
 * reads those fields to ask ProgramModel.IsValidName whether the typed name can be used there.
 * CanExecute enables the command only for a writable, unconnected project.
 */
using System;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class DuplicateProgramIECCommand : BaseCommandEx
    {
        /// <summary>
        /// These five fields are written by GetNewName and read by ValidateName. They are not
        /// cleared afterwards, so they keep the values from the last duplication.
        /// </summary>
        private uint dbClient;
        private uint dbProject;
        private ProgramLanguage prgLanguage;
        private ProgramSection prgSection;
        private uint prgParentID;

        public override void Execute(object parameter)
        {
            ProgrammingModel progModel = GetProgrammingModel(parameter);
            if (progModel == null)
                return;

            ProgramModel prg = GetProgramModel(parameter);
            if (prg == null)
                return;

            //Save file before copy

            progModel.FireSaveFile(prg);

            // The suggested name is built from the same context values that ValidateName later
            // passes to IsValidName.
            string programName = ProgramModel.PrepareNewName(prg.DatabaseClient, prg.DatabaseProject, prg.ProgramLanguage, prg.ProgramSection, prg.ParentID, prg.Name);

            //Get program Name
            if (!GetNewName(prg.DatabaseClient, prg.DatabaseProject, prg.ProgramLanguage, prg.ProgramSection, prg.ParentID, ref programName))
                return;

            {
                // There is only a same-project path here. A null result is reported as a name that
                // already exists.
                ProgramModel newProgram = prg.CopyProgram(programName, prg.Comment, prg.ProgramSection, prg.ParentID, true);
                if (newProgram == null)
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.Program_name_already_exist, programName), "EAS II");
                    return;
                }

                // The copy is put in the source's tree folder only when the source has one.
                FolderModel folder = prg.ProjectTreeFolder;
                if (folder != null)
                    newProgram.ProjectTreeFolder = folder;

                progModel.FireInsertProjectsItem(newProgram);
            }
        }

        /// <summary>
        /// Determines whether a command can execute in its current state
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null</param>
        /// <returns>true, if this command can be executed; otherwise, false</returns>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel progModel = GetProgrammingModel(parameter);

            if (progModel == null)
                return false;

            ProgramModel prog = GetProgramModel(parameter);
            if (prog == null)
                return false;

            ProjectModel iecProject = prog.Project;
            if (iecProject == null || iecProject.ReadOnly)
                return false;

            // Duplication is enabled only when the program's project is writable and not
            // connected.
            return iecProject.IsProjectNotConnected;
        }

        private bool GetNewName(uint databaseClient, uint databaseProjectref, ProgramLanguage programLenguage, ProgramSection programSection, uint programParentID, ref string newName)
        {
            dbClient = databaseClient;
            dbProject = databaseProjectref;
            prgLanguage = programLenguage;
            prgSection = programSection;
            prgParentID = programParentID;

            //Show dialog
            InputTextPanel pan = new InputTextPanel(newName);
            // This window is built with Cancel, then has Result set to Ok and its buttons set by
            // DefineButtons below. The copy commands instead pass the buttons to the constructor.
            ControlHostWindow win = new ControlHostWindow(pan, MessageResult.Cancel)
                {
                    Title = Properties.Resources.DuplicateProgramIECCommand_GetNewName_Enter_New_Program_Name,
                    Result = MessageResult.Ok,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                };
            win.DefineButtons(Properties.Resources.ShowModal_Cancel, Properties.Resources.ShowModal_OK, "");

            MessageResult dr;
            pan.ValidateText += ValidateName;
            dr = win.ShowMessageDialog();
            // newName is replaced only on OK. On cancel Execute returns without copying.
            bool result = dr == MessageResult.Ok;
            if(result)
                newName = pan.Text;
            pan.ValidateText -= ValidateName;
            return result;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, with the message written to
        /// errorProvider.Error. The last rule asks IsValidName, using the stored context, instead
        /// of searching a project collection.
        /// </summary>
        void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Properties.Resources.ValidateName_Program_name_is_empty;
                return;
            }

            // The extension is removed before the length and letter checks. The symbol rule
            // below checks the name as typed, so any dot is rejected.
            string rawValue = value;
            value = GraphicModel.PrepareNameWithoutExtension(value);
            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Properties.Resources.ValidateName_Program_name_is_too_long, value);
                return;
            }

            if (!Char.IsLetter(value[0]))
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_must_to_start_from_letter, value);
                return;
            }

            if (rawValue.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '\"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_have_invalid_symbol, value);
                return;
            }

            // The name passed here is the stripped value, and the context is whatever GetNewName
            // stored for the program being duplicated.
            if (!ProgramModel.IsValidName(dbClient, dbProject, prgLanguage, prgSection, prgParentID, value))
            {
                errorProvider.Error = String.Format(Properties.Resources.DuplicateProgramIECCommand_ValidateName_Progarm_name_can_not_be_used, value);
            }
        }

    }
}
