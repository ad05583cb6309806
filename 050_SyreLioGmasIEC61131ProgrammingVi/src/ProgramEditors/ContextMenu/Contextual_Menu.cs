/*
 * Defines the commands behind the program editors' context menus. One command shows the ST editor
 * menu and sets each item's visibility, text and image from the program model or program container
 * resolved from that item's parameter. The spylist commands act on an EditTL editor and the
 * project's hex/decimal display flags. The struct commands edit a StructModel and save the project
 * after a successful change. The dictionary commands forward cut, copy, paste, undo and redo to a
 * DictionaryControl's inner editor. Every command resolves its target from the command parameter
 * through base-class helpers and returns early, or reports false, when a lookup yields null.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.Menu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    /// <summary>
    /// Show ST editor Context Menu Command
    /// </summary>
    public sealed class ShowContextMenuStIECCommand : ContextMenuShowCommand
    {
        /// <summary>
        /// Hands the menu name to the base class; the constructor sets nothing else.
        /// </summary>
        public ShowContextMenuStIECCommand() : base("GmasIECProgrammingContextMenuSt") { }

        #region Overrides of BaseContextMenuShowCommand

        /// <summary>
        /// The menu is offered only when the parameter resolves to a program model or to a program
        /// container; only then are the base class's own checks consulted.
        /// </summary>
        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProgramModel(parameter) == null && GetProgramContainer(parameter) == null)
            {
                return false;
            }

            return base.CanShowContextMenu(parameter);
        }

        /// <summary>
        /// Runs once per menu item. It first handles the level-two language submenu, then adjusts
        /// command items by command type. An item whose command matches none of the branches keeps
        /// its current visibility and text.
        /// </summary>
        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            if (itemModel == null)
            {
                return;
            }

            // The submenu carries no parameter of its own, so the first child's parameter decides.
            // An empty or null Items list hides the submenu, as does a container that is not an
            // SfcLevelTwoProgramModel.
            if (itemModel.IsSubmenu && string.CompareOrdinal(itemModel.Name, "ProgramContextMenuLevelTwoLanguage") == 0)
            {
                itemModel.IsVisible = itemModel.Items != null && itemModel.Items.Count > 0 && GetProgramContainer(itemModel.Items[0].CommandParameter) is SfcLevelTwoProgramModel;
            }

            if (itemModel.Command != null)
            {
                ProgramModel program = GetProgramModel(itemModel.CommandParameter);
                ProgramContainer programContainer = GetProgramContainer(itemModel.CommandParameter);

                // When the parameter yields neither a program nor a container, the item is left
                // exactly as it was.
                if (program == null && programContainer == null)
                {
                    return;
                }

                // Falls back to the container's program so the later visibility helpers have a
                // program to read. The helpers for adding and editing parameters read members of
                // it without a null check.
                if (program == null) program = programContainer.Program;

                if (itemModel.Command is EditProgramParametersIECCommand)
                {
                    EditProgramParamsVisibility(itemModel, program);
                }
                else if (itemModel.Command is OpenUDFBProgramEditorIECCommand)
                {
                    // These two branches pass the raw parameter rather than the resolved program,
                    // because their checks do their own lookup.
                    OpenUDFBCodeVisibility(itemModel, itemModel.CommandParameter);
                }
                else if (itemModel.Command is ShowFBInfoIECCommand)
                {
                    ShowFBInfoVisibility(itemModel, itemModel.CommandParameter);
                }
                else if (itemModel.Command is AddNewProgramInputParameterIECCommand || itemModel.Command is AddNewProgramOutputParameterIECCommand)
                {
                    AddProgramParamsVisibility(itemModel, program);
                }
                else if (itemModel.Command is SetLanguageSfcLevelTwoIECCommand)
                {
                    // The 'as' cast yields null for any container that is not level two, which
                    // hides the item.
                    LevelTwoLanguageVisibility(itemModel, programContainer as SfcLevelTwoProgramModel);
                }
                else if (itemModel.Command is SelectUdfbInstanceIECCommand)
                {
                    SelectUdfbInstanceVisibility(itemModel, program);
                }
            }
        }

        /// <summary>
        /// Shows the item only for UDFB programs; a null program hides it.
        /// </summary>
        private static void SelectUdfbInstanceVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            itemModel.IsVisible = program != null && program.IsUDFB();
        }

        private void LevelTwoLanguageVisibility(MenuItemModel itemModel, SfcLevelTwoProgramModel levelTwoProgram)
        {
            itemModel.IsVisible = levelTwoProgram != null;
        }

        /// <summary>
        /// Shows the add-parameter items for sub-programs and UDFBs only. The program must be
        /// non-null here.
        /// </summary>
        private static void AddProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            itemModel.IsVisible = program.IsSubProgram() || program.IsUDFB();
        }

        /// <summary>
        /// The sub-program test runs first, so a program that passes both tests gets the
        /// sub-program caption. Ordinary programs hide the item.
        /// </summary>
        private void EditProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            if (program.IsSubProgram())
            {
                itemModel.IsVisible = true;
                itemModel.Text = Properties.Resources.ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_SubProgram_Parameters;
            }
            else if (program.IsUDFB())
            {
                itemModel.IsVisible = true;
                itemModel.Text = Properties.Resources.ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_UDFB_Parameters;
            }
            else
            {
                itemModel.IsVisible = false;
            }
        }

        /// <summary>
        /// Resolves the program with the open command's own lookup, so the item is visible exactly
        /// when that lookup finds a program. The caption and image then distinguish a UDFB from a
        /// sub-program.
        /// </summary>
        private void OpenUDFBCodeVisibility(MenuItemModel itemModel, object parameter)
        {
            ProgramModel program = OpenUDFBProgramEditorIECCommand.GetUDFBProgramModel(parameter);
            if (program == null)
            {
                itemModel.IsVisible = false;
                return;
            }

            itemModel.IsVisible = true;

            if (program.IsUDFB())
            {
                itemModel.Text = Properties.Resources.ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_UDFB_Code;
                itemModel.Image = Properties.Resources.ProgramContextMenuOpenUDFBCodeImage;
            }
            else
            {
                itemModel.Text = Properties.Resources.ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_SubProgram_Code;
                itemModel.Image = Properties.Resources.ProgramContextMenuOpenSPCodeImage;
            }
        }

        /// <summary>
        /// Visibility mirrors the command's own CanExecute for the same parameter.
        /// </summary>
        private void ShowFBInfoVisibility(MenuItemModel itemModel, object parameter)
        {
            itemModel.IsVisible = itemModel.Command.CanExecute(parameter);
        }
        #endregion
    }
}

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    #region Spylist

    /// <summary>
    /// Spylist Base Command
    /// </summary>
    public abstract class BaseSpylistIECCommand : BaseCommandEx
    {

        #region Overrides of BaseCommand

        /// <summary>
        /// Subclasses get a non-null editor and project in InnerCanExecute, because both lookups
        /// are checked here first.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            EditTL editorTl = GetEditorTL(parameter);
            if (editorTl == null)
                return false;

            ProjectModel project = GetProjectModelEx(parameter);
            if (project == null)
                return false;

            return this.InnerCanExecute(editorTl, project);
        }
        #endregion

        /// <summary>
        /// Subclass rule that decides availability once the editor and project are known to exist.
        /// </summary>
        public abstract bool InnerCanExecute(EditTL editor, ProjectModel project);

        /// <summary>
        /// Yields null when the resolved editor is not an EditTL.
        /// </summary>
        protected EditTL GetEditorTL(object parameter)
        {
            return this.GetEditor(parameter) as EditTL;
        }

        /// <summary>
        /// Simulates a key press by posting WM_KEYDOWN to the editor's window handle, with wp as
        /// the virtual-key code and a zero lParam. This lets the add and remove commands reuse the
        /// editor's own keyboard handling. Nothing is sent when no EditTL is found.
        /// </summary>
        protected void SendKeyDownMessage(object parameter,int wp)
        {
            var editorTl = GetEditorTL(parameter);
            if (editorTl == null)
                return;

            CWnd.SendMessage(editorTl.Handle, CWnd.WM_KEYDOWN, wp, IntPtr.Zero);
        }

        /// <summary>
        /// Retrieves the selected symbol name.
        /// </summary>
        protected string GetSelectedSymbol(object parameter)
        {
            EditTL editor = GetEditorTL(parameter);

            // Returns an empty string, never null, when no editor is found.
            return editor != null ? editor.GetSymbolName() : string.Empty;
        }

        /// <summary>
        /// Returns null when the editor, the project or the selected symbol name is missing.
        /// </summary>
        protected VariableModel GetSelectedVariable(object parameter)
        {
            EditTL editor = GetEditorTL(parameter);
            if (editor == null)
                return null;

            ProjectModel project = GetProjectModelEx(parameter);
            if (project == null)
                return null;

            // The symbol lookup is handed the editor itself rather than the original parameter.
            string selectedSymbol = GetSelectedSymbol(editor);

            if (string.IsNullOrEmpty(selectedSymbol))
                return null;

            //Get Current program model name
            string currentProgramModelName = string.Empty;

            ProgramModel program = this.GetProgramModel(parameter);
            GraphicModel graphic = this.GetGraphicModel(parameter);
            // A program's name takes precedence over a graphic's. If neither is found, the name
            // stays empty.
            if (program != null)
            {
                currentProgramModelName = program.Name;
            }
            else if (graphic != null)
            {
                currentProgramModelName = graphic.Name;
            }

            // Global and retain variables are searched first. Only when that search returns null
            // is the group named after the current program or graphic searched.
            return VariableModel.FindVariableInGlobalOrRetain(selectedSymbol, project) ?? VariableModel.FindVariableInGroup(selectedSymbol, currentProgramModelName, project);
        }
    }

    /// <summary>
    /// Spylist Hexadecimal Display Command
    /// </summary>
    public class SpylistHexadecimalDisplayIECCommand : BaseSpylistIECCommand
    {
        #region Overrides of BaseCommand

        /// <summary>
        /// Only sets HexMode; any effect on DecMode is left to the project model.
        /// </summary>
        public override void Execute(object parameter)
        {
            ProjectModel project = GetProjectModelEx(parameter);
            if (project == null)
                return;

            project.HexMode = true;
        }

        #endregion

        #region Overrides of BaseSpyListCommand

        /// <summary>
        /// Offered only while the project is connected and in decimal mode. The decimal command
        /// mirrors this, so only one of the two is available at a time.
        /// </summary>
        public override bool InnerCanExecute(EditTL editor, ProjectModel project)
        {
            return project.IsProjectConnected && project.DecMode;
        }
        #endregion
    }

    /// <summary>
    /// Spylist Decimal Display Command
    /// </summary>
    public class SpylistDecimalDisplayIECCommand : BaseSpylistIECCommand
    {
        #region Overrides of BaseCommand

        /// <summary>
        /// Only sets DecMode; it does not touch HexMode itself.
        /// </summary>
        public override void Execute(object parameter)
        {
            ProjectModel project = GetProjectModelEx(parameter);
            if (project == null)
                return;

            project.DecMode = true;
        }

        #endregion

        #region Overrides of BaseSpyListCommand

        /// <summary>
        /// Offered only while the project is connected and in hex mode.
        /// </summary>
        public override bool InnerCanExecute(EditTL editor, ProjectModel project)
        {
            return project.IsProjectConnected && project.HexMode;
        }
        #endregion
    }

    /// <summary>
    /// Spylist Add Variable Command
    /// </summary>
    public class SpylistAddVariableIECCommand : BaseSpylistIECCommand
    {

        #region Overrides of BaseCommand

        public override void Execute(object parameter)
        {
            // Sends the Insert key so the spylist editor adds a variable through its own key
            // handling.
            SendKeyDownMessage(parameter,CWnd.VK_INSERT);
        }
        #endregion

        #region Overrides of BaseSpyListCommand

        public override bool InnerCanExecute(EditTL editor, ProjectModel project)
        {
            // Adding is allowed whenever the editor reports itself enabled; connection state is
            // not checked.
            return editor.IsEnable();
        }
        #endregion
    }

    /// <summary>
    /// Spylist Remove Variable Command
    /// </summary>
    public class SpylistRemveVariableIECCommand : BaseSpylistIECCommand
    {
        #region Overrides of BaseCommand

        public override void Execute(object parameter)
        {
            // Sends the Delete key so the editor removes the selection through its own key
            // handling.
            SendKeyDownMessage(parameter,CWnd.VK_DELETE);
        }
        #endregion

        #region Overrides of BaseSpyListCommand

        public override bool InnerCanExecute(EditTL editor, ProjectModel project)
        {
            // The editor's cut check serves as the gate for removing variables.
            return editor.CanCut();
        }
        #endregion
    }

    /// <summary>
    /// Spylist Sort Variables Command
    /// </summary>
    public class SpylistSortVariablesIECCommand : BaseSpylistIECCommand
    {
        /// <summary>
        /// Column index used both to test whether sorting is possible and to sort, so the check and
        /// the action always agree.
        /// </summary>
        private const int ColumnNumber = 0;

        #region Overrides of BaseCommand

        public override void Execute(object parameter)
        {
            EditTL editorTl = GetEditorTL(parameter);
            if (editorTl == null)
                return;

            // Sorts on the first column only.
            editorTl.Sort(ColumnNumber);
        }
        #endregion

        #region Overrides of BaseSpyListCommand

        public override bool InnerCanExecute(EditTL editor, ProjectModel project)
        {
            return editor.CanSort(ColumnNumber);
        }
        #endregion
    }
    #endregion

    #region Struct Manager

    /// <summary>
    /// Add Struct Command
    /// </summary>
    public class AddStructIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Inserts a struct and, only if the insert reports success, saves the project. The
        /// structures-update tree event is raised only when the project reports structures
        /// afterwards. A failed insert saves nothing and raises nothing.
        /// </summary>
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null)
                return;

            ProjectModel project = structModel.Project;
            if (project == null)
                return;

            if (structModel.InsertStruct())
            {
                project.SaveProject();
                if (project.HasStructuresEx)
                {
                    programming.FireProgrammingModelEventCrossThread(Model.Events.ProgrammingModelEventType.StructuresUpdateOnTree, project, true);
                }
            }
        }

        /// <summary>
        /// The struct commands share one gate: a programming model, a struct model and its project
        /// must exist, and the project must be neither read-only nor connected. Only then is the
        /// model's own check consulted.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project==null ||  structModel.Project.ReadOnly || structModel.Project.IsProjectConnected)
                return false;

            return structModel.CanInsertStruct();
        }
    }

    /// <summary>
    /// Remove Struct Command
    /// </summary>
    public class RemoveStructIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Deletes a struct and saves the project only on success.
        /// </summary>
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null)
                return; 

            ProjectModel project = structModel.Project;
            if (project == null)
                return;

            if (structModel.DeleteStruct())
            {
                project.SaveProject();
                // The function-block tree update is raised only when no structures remain after
                // the delete.
                if (!project.HasStructuresEx)
                {
                    programming.FireProgrammingModelEventCrossThread(Model.Events.ProgrammingModelEventType.FunctionBlockUpdateOnTree, project, true);
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project==null ||  structModel.Project.ReadOnly || structModel.Project.IsProjectConnected)
                return false;

            return structModel.CanDeleteStruct();
        }
    }

    /// <summary>
    /// Add struct variable command
    /// </summary>
    public class AddStructVariableIECCommand : BaseCommandEx
    {
        #region Overrides of BaseCommand

        /// <summary>
        /// Inserts a variable into the struct and saves on success. Unlike struct insertion, no
        /// tree event is raised.
        /// </summary>
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project == null)
                return;

            if (structModel.InsertVar())
            {
                structModel.Project.SaveProject();
            }
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project==null ||  structModel.Project.ReadOnly || structModel.Project.IsProjectConnected)
                return false;

            return structModel.CanInsertVar();
        }
        #endregion

    }
    
    /// <summary>
    /// Remove struct variable command
    /// </summary>
    public class RemoveStructVariableIECCommand : BaseCommandEx
    {
        #region Overrides of BaseCommand

        /// <summary>
        /// Deletes a struct variable and saves on success. No tree event is raised.
        /// </summary>
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project == null)
                return;

            if (structModel.DeleteVar())
            {
                structModel.Project.SaveProject();
            }
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            StructModel structModel = this.GetStructModel(parameter);
            if (structModel == null || structModel.Project==null ||  structModel.Project.ReadOnly || structModel.Project.IsProjectConnected)
                return false;

            return structModel.CanDeleteVar();
        }
        #endregion

    }
    #endregion

    #region Dictionary

    /// <summary>
    /// Cut Variable Command
    /// </summary>
    public class CutVariableIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Cuts from the dictionary's inner editor. This method does not check read-only or
        /// connected state; CanExecute does.
        /// </summary>
        public override void Execute(object parameter)
        {
            DictionaryControl dictionaryControl = GetDictionaryControl(parameter);
            if (dictionaryControl == null || dictionaryControl.InnerEditor == null)
                return;

            dictionaryControl.InnerEditor.Cut();
        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl dictionaryControl = GetDictionaryControl(parameter);
            // Cutting is refused on read-only or connected projects and when no inner editor is
            // attached, before the editor's own check runs.
            if (dictionaryControl == null || dictionaryControl.Project == null || dictionaryControl.Project.ReadOnly || dictionaryControl.Project.IsProjectConnected || dictionaryControl.InnerEditor == null)
                return false;

            return dictionaryControl.InnerEditor.CanCut();
        }

        /// <summary>
        /// Converts the parameter through the base Convert. The 'as' cast yields null when the
        /// result is not a DictionaryControl. Each dictionary command declares its own copy of this
        /// helper.
        /// </summary>
        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
    }

    /// <summary>
    /// Copy Variable Command
    /// </summary>
    public class CopyVariableIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.InnerEditor == null)
                return;

            control.InnerEditor.Copy();
        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            // Unlike the other dictionary commands, copy does not check the project, so it stays
            // available on read-only or connected projects.
            if (control == null || control.InnerEditor == null)
                return false;

            return control.InnerEditor.CanCopy();
        }


        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
    }

    /// <summary>
    /// Paste Variable Command
    /// </summary>
    public class PasteVariableIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.InnerEditor == null)
                return;

            control.InnerEditor.Paste();
        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            // Pasting changes the dictionary, so it gets the same read-only and connected checks
            // as cut.
            if (control == null || control.Project == null || control.Project.ReadOnly || control.Project.IsProjectConnected || control.InnerEditor == null)
                return false;

            return control.InnerEditor.CanPaste();
        }


        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
    }

    /// <summary>
    /// Undo Variable Command
    /// </summary> 
    public class UndoVariableIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.InnerEditor == null)
                return;

            control.InnerEditor.Undo();
        }

        /// <summary>
        /// Undo is gated like the other editing commands, then by the inner editor's own undo
        /// check.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.Project == null || control.Project.ReadOnly || control.Project.IsProjectConnected || control.InnerEditor == null)
                return false;

            return control.InnerEditor.CanUndo();
        }

        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
    }

    /// <summary>
    /// Redo command for the dictionary editor. It forwards to the inner editor and is gated like
    /// undo.
    /// </summary>
    public class RedoVariableIECCommand : BaseCommandEx
    {

        #region Overrides of BaseCommand

        public override void Execute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.InnerEditor == null)
                return;

            control.InnerEditor.Redo();
        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.Project == null || control.Project.ReadOnly || control.Project.IsProjectConnected || control.InnerEditor == null)
                return false;

            return control.InnerEditor.CanRedo();
        }

        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
        #endregion
    }

    /// <summary>
    /// Duplicate Variable Command
    /// </summary>
    public class DuplicateVariableIECCommand : BaseCommandEx
    {
        #region Overrides of BaseCommand

        /// <summary>
        /// Duplicates the selection by chaining the inner editor's Copy and Paste. Copy must run
        /// first so the paste inserts the current selection.
        /// </summary>
        public override void Execute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.InnerEditor == null)
                return;

            control.InnerEditor.Copy();
            control.InnerEditor.Paste();
        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl control = GetDictionaryControl(parameter);
            if (control == null || control.Project == null || control.Project.ReadOnly || control.Project.IsProjectConnected || control.InnerEditor == null)
                return false;

            // Availability uses the editor's CanCut check, not CanCopy or CanPaste, together with
            // the usual project checks.
            return control.InnerEditor.CanCut();
        }

        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }
        #endregion
    }
    #endregion
}
