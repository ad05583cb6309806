using System.Collections;
using System.Collections.Generic;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// What the record variables mapping dialog edits: the global variables of the compiled
    /// program that may be chosen, the ones chosen for recording, and whether the user accepted
    /// the dialog. A project keeps one (DriveProjectModel.MapDataObject); the dialog works on a
    /// copy that replaces it only when accepted.
    /// </summary>
    public class RecordVariableMapContext
    {
        public RecordVariableMapContext()
        {
            MappedVariables = new List<string>();
        }

        /// <summary>
        /// Copies the choices of <paramref name="other"/>; a null source gives an empty mapping.
        /// The copy starts not accepted.
        /// </summary>
        public RecordVariableMapContext(RecordVariableMapContext other) : this()
        {
            if (other != null)
            {
                GlobalVariables = other.GlobalVariables;
                MappedVariables.AddRange(other.MappedVariables);
            }
        }

        /// <summary>
        /// Names of the program's global variables offered for mapping.
        /// </summary>
        public IEnumerable GlobalVariables { get; set; }

        /// <summary>
        /// Names of the variables chosen for recording, in recording order.
        /// </summary>
        public List<string> MappedVariables { get; private set; }

        public bool IsAccepted { get; set; }
    }
}
