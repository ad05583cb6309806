/*
 * Prepares a program for renaming in the projects tree. Execute saves the program's file, cleans
 * its project and then asks the programming model to rename the tree item. CanExecute allows this
 * only for a writable project that reports itself not connected.
 */
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class RenameProgramIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null || program.Project == null)
                return;

            // The file is saved before the project is cleaned and before the tree rename is
            // requested. A program without a project stops the command before any of these steps.
            programming.FireSaveFile(program);
            program.Project.CleanProject();
            programming.FireRenamehProjectsTreeItem(program);
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null)
                return false;

            ProjectModel project = program.Project;
            if (project == null || project.ReadOnly)
                return false;
            return project.IsProjectNotConnected;
        }

    }
}
