/*
 * Lets the user switch the active project's value display to decimal. CanExecute enables the
 * command only when there is an active project whose application is running and which is in hex
 * mode. Execute sets DecMode and then asks the model to update command accessibility.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.UI.Actions;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Switches the active project to decimal display. </summary>
    public class DecimalDisplayIECCommand : BaseCommandEx
    {
        #region ICommand implementation

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            // A parameter that yields no programming model makes Execute do nothing.
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            programmingModel.ActiveProject.DecMode = true;

            // Asks the model to update accessibility, so that enabled states depending on HexMode
            // and DecMode can be recomputed after the change.
            programmingModel.FireUpdateAccessibility();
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
            // The display mode can only be switched while the project's application is running.
            if (!programmingModel.ActiveProject.IsProjectApplicationRun)
            {
                return false;
            }

            // The result follows HexMode, so the command is disabled whenever the project is not
            // showing hexadecimal values.
            return programmingModel.ActiveProject.HexMode;
        }

        #endregion // ICommand implementation
            
    }
}
