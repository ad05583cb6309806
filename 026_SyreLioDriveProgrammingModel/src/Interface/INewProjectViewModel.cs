/*
 * Declares the inputs a new-project dialog collects (title, location, project and program names,
 * folder and empty-program options, save-as mode, compilation mode), plus read-only project folder
 * and program path values.
 */
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Model.Interface
{
    public interface INewProjectViewModel
    {
        string Title { get; set; }
        string Location { get; set; }
        string ProjectName { get; set; }
        string ProgramName { get; set; }
        bool CreateFolder { get; set; }
        bool CreateEmptyProgram { get; set; }
        bool ModeSaveAs { get; set; }
        bool Created { get; set; }
        string ProjectFolder { get; }
        string ProgramPath { get; }
        CompilationMode CompilationMode { get; set; }
    }
}
