/*
 * Starts the project export assistant for the project given in the parameter or, failing that, the
 * active project. The project is saved before the assistant runs, and the main WPF window's Win32
 * handle, obtained through WindowInteropHelper, is passed to it. CanExecute only needs such a
 * project to exist.
 */
using System;
using System.ComponentModel.Composition;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Actions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Runs the project export assistant. </summary>
    public class ExportProjectAssistantIECCommand : BaseCommandEx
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
            // A project in the parameter wins; otherwise the active project is used.
            ProjectModel project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;

            if (project == null)
                return;

            //Make sure parameters changed on close project
            project.SaveProject();
            // The handle is taken from MainWindowHolder's main window at the moment of the call.
            project.ExportAssistant(new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle);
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

            ProjectModel project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;

            if (project == null)
                return false;
            // Any resolved project qualifies; unlike the import assistant, neither connection nor
            // open state is checked.
            return true;
        }

        #endregion // ICommand implementation
            
    }
}
