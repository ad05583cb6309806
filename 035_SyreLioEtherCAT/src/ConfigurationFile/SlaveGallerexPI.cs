/*
 * Holds one slave's process-image variables: its Id, its input and output variable lists, which
 * start empty rather than null, and their sizes.
 */
using System.Collections.Generic;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class SlaveGallerexPI
    {
        public SlaveGallerexPI()
        {
            InputSize = 0;
            OutputSize = 0;
            InputList = new List<VariableGallerexPI>();
            OutputList = new List<VariableGallerexPI>();
        }

        public int Id { get; set; }
        public int InputSize { get; set; }
        public int OutputSize { get; set; }
        public List<VariableGallerexPI> InputList { get; set; }
        public List<VariableGallerexPI> OutputList { get; set; }
    }
}
