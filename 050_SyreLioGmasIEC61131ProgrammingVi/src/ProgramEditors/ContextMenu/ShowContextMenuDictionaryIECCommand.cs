/*
 * Shows the dictionary context menu and sets each item's visibility from what its CommandParameter
 * resolves to. The menu opens only when a project can be obtained from the parameter and the base
 * class also allows it. UpdateContexMenuItemVisibility runs independent type checks on each item's
 * Command, so an item whose command matches no group keeps its current visibility.
 * Program-parameter items depend on the kind of program resolved, program and variable items on
 * whether such a model is found, and struct-related items on whether a struct model is present.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.Menu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;


namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    [AssociatedContextMenuResource("GmasIECProgrammingContextMenuDictionary")]
    public sealed class ShowContextMenuDictionaryIECCommand
                    : ContextMenuShowCommand
    {
        public ShowContextMenuDictionaryIECCommand()
            :        base("GmasIECProgrammingContextMenuDictionary")
        {
        }


        public override bool CanShowContextMenu(object parameter)
        {
            // Do not show context menu if there is no project in the parameter
            if (GetProjectModelEx(parameter) == null)
            {
                // Returning false here means the base check never runs for a parameter without a
                // project.
                return false;
            }

            return base.CanShowContextMenu(parameter);
        }


        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            if (itemModel == null)
            {
                return;
            }


            // LEVEL TWO
            // AddNewProgramInputParameter / AddNewProgramOutputParameter / EditProgramParameters  / RemoveProgramParameter 
            if ((itemModel.Command is AddNewProgramInputParameterIECCommand) ||
                (itemModel.Command is AddNewProgramOutputParameterIECCommand) ||
                (itemModel.Command is EditProgramParametersIECCommand))
            {
                // A parameter that is not itself a program may be a variable; its GroupName is
                // then used to look up the owning program in the variable's project.
                ProgramModel program = GetProgramModelEx(itemModel.CommandParameter);

                // See if this is variable within program
                if (program == null)
                {
                    VariableModel variable = GetVariableModel(itemModel.CommandParameter);
                    if ((variable != null) && (variable.Project != null))
                    {
                        program = variable.Project.GetProgram(variable.GroupName);
                    }
                }

                if (program != null)
                {
                    if (itemModel.Command is EditProgramParametersIECCommand)
                    {
                        EditProgramParamsVisibility(itemModel, program);
                    }
                    else
                    {
                        // Adding input or output parameters is offered only for sub-programs and
                        // UDFBs; other programs hide the item.
                        itemModel.IsVisible = program.IsSubProgram() || program.IsUDFB();
                    }
                }
                else
                {
                    // Hidden when neither a program nor a variable with a project can be resolved
                    // from the parameter.
                    itemModel.IsVisible = false;
                }
            }


            // LEVEL TWO
            // EditProgramPropergieIEC / RenameProgram / REMOVE PROGRAM 
            if ((itemModel.Command is EditProgramPropertiesIECCommand) ||
                (itemModel.Command is RenameProgramIECCommand) ||
                (itemModel.Command is RemoveProgramIECCommand))
            {
                ProgramModel programModel = GetProgramModelEx(itemModel.CommandParameter);
                // These program items are visible whenever a program resolves, whatever its kind.
                itemModel.IsVisible = programModel != null;
            }



            // LEVEL TWO
            // CopyVariableIECCommand / RemoveVariableIECCommand / DuplicateVariableIECCommand / EditVariablePropertiesIECCommand 
            if ((itemModel.Command is CopyVariableIECCommand) ||
                (itemModel.Command is RemoveVariableIECCommand) ||
                (itemModel.Command is DuplicateVariableIECCommand) ||
                (itemModel.Command is EditVariablePropertiesIECCommand))
            {
                // Variable items are visible whenever a variable model resolves from the
                // parameter.
                VariableModel variable = GetVariableModelEx(itemModel.CommandParameter);
                itemModel.IsVisible = variable != null;
            }



            // LEVEL TWO
            // AddNewVariableIECCommand
            if (itemModel.Command is AddNewVariableIECCommand)
            {
                // Hide this when in struct
                StructModel sModel = GetStructModel(itemModel.CommandParameter);

                // Disable for struct
                itemModel.IsVisible = (sModel == null);
            }

            // LEVEL TWO
            // AddStructIECCommand / RemoveStructIECCommand / AddStructVariableIECCommand / RemoveStructVariableIECCommand
            if ((itemModel.Command is AddStructIECCommand) ||
                (itemModel.Command is RemoveStructIECCommand) ||
                (itemModel.Command is AddStructVariableIECCommand) ||
                (itemModel.Command is RemoveStructVariableIECCommand))
            {
                // Hide this when not in struct
                StructModel sModel = GetStructModel(itemModel.CommandParameter);
                // These items mirror the add-variable, data-types and edit-as-text items: they
                // show only when a struct model is found, so inside a struct the others hide and
                // these appear.
                itemModel.IsVisible = (sModel != null);
            }


            // OpenDataTypesEditorIECCommand / EditVariablesAsText
            // Hide this when in struct
            if ((itemModel.Command is OpenDataTypesEditorIECCommand) ||
                (itemModel.Command is EditVariablesAsTextIECCommand))
            {
                // Hide this when in struct
                StructModel sModel = GetStructModel(itemModel.CommandParameter);

                // Disable for struct
                itemModel.IsVisible = (sModel == null);
            }
        }




        /// <summary>
        /// Sets the item's text as well as its visibility, so one command reads as sub-program or
        /// UDFB parameters depending on the program. A program that is both gets the sub-program
        /// text because that check comes first.
        /// </summary>
        private void EditProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            // The following commands can be applied for both Level two and one programs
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
                // For any other program the item is hidden and its text is left unchanged.
                itemModel.IsVisible = false;
            }
        }
    }
}
