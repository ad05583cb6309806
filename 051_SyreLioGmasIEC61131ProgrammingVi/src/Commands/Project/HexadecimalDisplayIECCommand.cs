/*
 * Lets the user switch the active project's value display to hexadecimal. The command is enabled
 * only for an active project whose application is running and which is in decimal mode. Execute
 * sets HexMode on that project.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.UI.Actions;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Switches the active project to hexadecimal display. </summary>
    public class HexadecimalDisplayIECCommand : BaseCommandEx
    {
        #region ICommand implementation

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }
            // Sets HexMode without firing an accessibility update, unlike the decimal command.
            programmingModel.ActiveProject.HexMode = true;
        }

        /// <summary>
        /// Method to determine if the command can be executed
        /// </summary>
        public override Boolean CanExecute(Object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }
            if (programmingModel.ActiveProject == null)
            {
                return false;
            }
            // Switching is only offered while the project's application is running.
            if (!programmingModel.ActiveProject.IsProjectApplicationRun)
            {
                return false;
            }

            // Mirrors DecimalDisplayIECCommand: the command is enabled only while the project
            // reports DecMode.
            return programmingModel.ActiveProject.DecMode;
        }

        #endregion // ICommand implementation
            
    }
}
