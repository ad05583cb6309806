using SyreLio.Core.Base.Enums;

namespace SyreLio.EtherCAT.TreeInformation
{
    public class TreeInformation
    {
        /// <summary>
        /// The slave ID (name, position, and other default parameters) according to ETG2000.
        /// </summary>
        public int SlaveId { get; set; }

        /// <summary>
        /// The name of the slave
        /// </summary>
        public string SlaveName { get; set; }

        /// <summary>
        /// Whether the slave is present and in which state it is.
        /// "Undefined" means that it is not present.
        /// </summary>
        public TreeEtherCATStateBg SlaveState { get; set; }

        /// <summary>
        /// This object contains all diagnostic information for the specified slave. 
        /// It may be necessary to call some functions in a loop until ErrorFlag is false.
        /// This may be useful, for example, for displaying a slave list with entries in case of an error.
        /// </summary>
        public SlaveDiagnosticInfo SlaveInfo { get; set; }

        public EtherCATState State { get; set; }

        public string AlStatusCodeAndDescription { get; set; }
    }
}
