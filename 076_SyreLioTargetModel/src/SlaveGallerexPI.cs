/*
 * Groups one device's process-data variables into input and output lists, starting empty with zero
 * sizes. GetPIVar finds a variable in either list by Alias.
 */
using System.Collections.ObjectModel;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// One device's process-data variables; Id comes from the GallerexPI slave ID attribute.
    /// </summary>
    public class SlaveGallerexPI
    {
        public int Id { get; set; }

        public int InputSize { get; set; }

        public int OutputSize { get; set; }

        public ObservableCollection<VariableGallerexPIEx> InputList { get; set; }

        public ObservableCollection<VariableGallerexPIEx> OutputList { get; set; }

        public SlaveGallerexPI()
        {
            InputSize = 0;
            OutputSize = 0;
            InputList = new ObservableCollection<VariableGallerexPIEx>();
            OutputList = new ObservableCollection<VariableGallerexPIEx>();
        }

        /// <summary>
        /// Matches by Alias only, searching inputs before outputs, so an alias present in both
        /// returns the input; a null argument or no match returns null, and a null Alias matches
        /// another null Alias.
        /// </summary>
        public VariableGallerexPIEx GetPIVar(VariableGallerexPIEx variableGallerexPIEx)
        {
            if (variableGallerexPIEx != null)
            {
                foreach (var t in InputList)
                {
                    if (t.Alias == variableGallerexPIEx.Alias)
                    {
                        return t;
                    }
                }

                foreach (var t in OutputList)
                {
                    if (t.Alias == variableGallerexPIEx.Alias)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
