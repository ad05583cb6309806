/*
 * Wraps the container's stored POU as a program model, returning an empty name or null editor
 * context when no program is held.
 */
using SyreLio.GmasIEC61131Programming.Helper;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ProgramContainer : POUContainer, IProgramContainer
    {
        public ProgramContainer(string name, ProgramModel program) : base(name, program) { }

        public ProgramModel Program
        {
            // The cast yields null for any POU that isn't a ProgramModel, which triggers both
            // fallbacks below.
            get { return POU as ProgramModel; }
            // Only "Program" is announced, not ProgramName or EditorContext.
            set { POU = value; OnPropertyChanged("Program"); }
        }
        
        public string ProgramName
        {
            get { return (Program != null) ? Program.Name : string.Empty; }
        }

        public IEditorContext EditorContext
        {
            get { return (Program != null) ? Program.EditorContext : null; }
        }
    }
}
