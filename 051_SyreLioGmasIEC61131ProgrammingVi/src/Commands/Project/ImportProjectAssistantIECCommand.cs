/*
 * Starts the project import assistant for the parameter's project or the active one. The project
 * is saved first, and the main window's Win32 handle is passed to the assistant. After the
 * assistant call, the project is refreshed through the programming model. CanExecute requires the
 * project to be not connected.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Actions;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Runs the project import assistant. </summary>
    public class ImportProjectAssistantIECCommand : BaseCommandEx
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

            // A project carried by the parameter takes precedence over the active project.
            ProjectModel project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;

            if (project == null)
                return;

            //Make sure parameters changed on close project
            project.SaveProject();
            // The handle comes from the main WPF window through WindowInteropHelper.
            project.ImportAssistant(new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle);
            // The refresh follows the assistant call, so the project is reloaded through the model
            // after any changes the assistant made.
            project.RefreshProject(programmingModel);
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
            // Unlike the export assistant, a connected project disables this command.
            return project.IsProjectNotConnected;
        }
        #endregion // ICommand implementation
            
    }
}
