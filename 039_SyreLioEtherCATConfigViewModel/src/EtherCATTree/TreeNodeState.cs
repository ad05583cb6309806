/*
 * Carries one slave's reported state, name, device type and status texts, which the tree model
 * uses to update the matching slave node's text and icon.
 */
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class TreeNodeState
    {
        public int SlaveId { get; set; }
        public string SlaveName { get; set; }
        public TreeEtherCATState SlaveState { get; set; }
        public string OperationString { get; set; }
        public string DeviceType { get; set; }
	    public string AlStatusCodeAndDescription { get; set; }

        public TreeNodeState()
        {
            OperationString = string.Empty;
        }
    }
}
