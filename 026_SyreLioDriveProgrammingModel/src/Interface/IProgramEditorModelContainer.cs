/*
 * Declares a holder of one editor model that can close itself, all others, or all.
 */
namespace SyreLio.DriveProgramming.Model.Interface
{
    public interface IProgramEditorModelContainer
    {
        IProgramEditorModel ProgramEditorModel { get; }
        void Close();
        void CloseAllButThis();
        void CloseAll();
    }
}
