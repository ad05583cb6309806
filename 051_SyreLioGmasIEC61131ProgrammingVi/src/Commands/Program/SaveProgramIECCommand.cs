/*
 * Saves the file of an IEC program through the programming model. Execute and CanExecute find the
 * program the same way: from a program model in the parameter, or else from a program container's
 * Program. Execute only raises FireSaveFile, and the conditions that make saving possible are
 * checked solely in CanExecute.
 */
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class SaveProgramIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc == null)
                    return;
                program = pc.Program;
            }

            // This check is needed because a container can hold no program.
            if (program == null)
                return;   

            programming.FireSaveFile(program);
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model
           
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc == null)
                    return false;
                program = pc.Program;
            }

            // Saving needs a writable project that is not connected. It also needs an editor
            // context that is both modified and able to save, so an unmodified program leaves the
            // command disabled.
            if (program == null 
                || program.Project == null 
                || program.Project.ReadOnly
                || program.Project.IsProjectConnected)
                return false;

            return program.EditorContext != null && program.EditorContext.IsModified && program.EditorContext.CanSave;
        }
    }
}
