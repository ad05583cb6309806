using System.Collections.Generic;

namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// Which nodes of the workspace tree are expanded: the workspace node and, per controller,
    /// its node, its gateway, groups and device network nodes and each of its groups.
    /// </summary>
    public class WorkspaceExpandModel
    {
        public string WorkspaceName { get; set; }

        public bool IsExpand { get; set; }

        /// <summary>
        /// Per controller, whether its own node is expanded.
        /// </summary>
        public Dictionary<GmasExpandModel, bool> GmasExpandModelDictionary { get; set; }
    }

    /// <summary>
    /// The expand state of the nodes under one controller.
    /// </summary>
    public class GmasExpandModel
    {
        public string Name { get; set; }

        public bool GateWay { get; set; }

        public bool Groups { get; set; }

        public bool DeviceNetWork { get; set; }

        /// <summary>
        /// Per group name, whether the group node is expanded.
        /// </summary>
        public Dictionary<string, bool> GroupsDictionary { get; set; }
    }
}
