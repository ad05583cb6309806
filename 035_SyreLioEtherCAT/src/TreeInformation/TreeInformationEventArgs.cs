/*
 * Bundles per-slave tree entries with master diagnostic info; one constructor wraps given data
 * with GeneralError false, the other builds empty defaults with GeneralError true.
 */
using System.Collections.Generic;

namespace SyreLio.EtherCAT.TreeInformation
{
    public class TreeInformationEventArgs
    {
        public List<TreeInformation> List { get; set; }
        public MasterDiagnosticInfo MasterDiagnost { get; set; }
        public bool GeneralError { get; set; }

        public TreeInformationEventArgs(List<TreeInformation> list, MasterDiagnosticInfo masterDiagnost)
        {
            List = list;
            MasterDiagnost = masterDiagnost;
            GeneralError = false;
        }

        /// <summary>
        /// Filling in an empty list and new diagnostics keeps List and MasterDiagnost non-null even
        /// when there is no data to report.
        /// </summary>
        public TreeInformationEventArgs()
        {
            List = new List<TreeInformation>();
            MasterDiagnost = new MasterDiagnosticInfo();
            GeneralError = true;
        }
    }
}
