/*
 * Context-menu command that opens a modal text editor for the variables of the item selected in a
 * dictionary control. CanExecute requires a writable, unconnected project and a selected variable,
 * program or project container. Execute maps that selection to an EditVariablesModel group and
 * passes it to ShowModal, which wraps a VarEditor in a VarEditorEx and hosts it in a dialog.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using System;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    public class EditVariablesAsTextIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            DictionaryControl dictionaryControl = GetDictionaryControl(parameter);
            if (dictionaryControl == null || dictionaryControl.DictionaryContext == null)
            {
                return;
            }
            // evModel stays null when the selection maps to no group, for example a variable that
            // is neither global, retain nor local, or a container whose name matches neither group
            // name; nothing is shown then.
            EditVariablesModel evModel = null;
            if (dictionaryControl.DictionaryContext is VariableModel)
            {
                VariableModel variable = dictionaryControl.DictionaryContext as VariableModel;
                ProjectModel project = variable.Project;
                if (variable.IsGlobalVariable)
                {
                    evModel = new EditVariablesModel(project, "(Global)");
                }
                else if (variable.IsRetainVariable)
                {
                    evModel = new EditVariablesModel(project, "(Retain)");
                }
                else if (variable.IsLocalVariable)
                {
                    evModel = new EditVariablesModel(project, variable.GroupName);
                }
            }
            // These type checks are separate ifs, not else-ifs, so an object matching a later
            // check would overwrite an evModel set by an earlier one.
            if (dictionaryControl.DictionaryContext is ProgramModel)
            {
                ProgramModel programModel = dictionaryControl.DictionaryContext as ProgramModel;
                evModel = new EditVariablesModel(programModel.Project, programModel.Name);
            }
            if (dictionaryControl.DictionaryContext is ProjectContainer)
            {
                ProjectContainer projectContainer = dictionaryControl.DictionaryContext as ProjectContainer;
                ProjectModel project = projectContainer.Project;
                // The comparison ignores letter case, so a container named with any casing of the
                // global or retain group name selects that group; any other container name leaves
                // evModel null.
                if (string.Compare(projectContainer.Name, VariableModel.GlobalVarsGrp, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    evModel = new EditVariablesModel(project, "(Global)");
                }
                else if (string.Compare(projectContainer.Name, VariableModel.RetainVarsGrp, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    evModel = new EditVariablesModel(project, "(Retain)");
                }
            }
            if (evModel != null)
            {
                ShowModal(dictionaryControl.ProgrammingModel, evModel);
            }

        }

        public override bool CanExecute(object parameter)
        {
            DictionaryControl dictionaryControl = GetDictionaryControl(parameter);
            if (dictionaryControl == null)
            {
                return false;
            }
            ProjectModel projectModel = dictionaryControl.Project;
            // The command is disabled for a read-only project or a connected project, the same
            // gate the SFC language commands apply.
            if (projectModel == null || projectModel.ReadOnly || projectModel.IsProjectConnected)
            {
                return false;
            }
            if (dictionaryControl.DictionaryContext != null)
            {
                if (dictionaryControl.DictionaryContext is VariableModel)
                {
                    return true;
                }
                else if (dictionaryControl.DictionaryContext is ProgramModel)
                {
                    return true;
                }
                else if (dictionaryControl.DictionaryContext is ProjectContainer)
                {
                    return true;
                }

            }

            return false;
        }

        public DictionaryControl GetDictionaryControl(object parameter)
        {
            return Convert(parameter, typeof(DictionaryControl), null) as DictionaryControl;
        }

        #region extra tools

        /// <summary>
        /// Returns true only when the hosted dialog reports IsOK; a null evModel returns false
        /// without opening a window. The requested width and height, 640 by 480 by default, are
        /// truncated to int before they are passed on.
        /// </summary>
        public static bool ShowModal(ProgrammingModel toolModel, EditVariablesModel evModel, double width = 640, double height = 480)
        {
            if (evModel == null)
            {
                return false;
            }
            VarEditor vEditor = new VarEditor(toolModel, evModel);
            VarEditorEx vex = new VarEditorEx(vEditor);
            return ControlHostWindow.ShowModal(vex, true, evModel.GroupTitle, (int)width, (int)height, 500, 350).IsOK;
        }
        #endregion extra tools


    }
}
