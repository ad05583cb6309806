/*
 * Describes one node by its node type, target and name. The first constructor takes the name from
 * the target, and the second stores an explicit name. IOModuleType and SignalSetups are set only
 * through their properties.
 */
using System.Collections.Generic;
using SyreLio.Core.Base.Elements;
using SyreLio.Target.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model
{
    public class GmasNodeDescription
    {
        public GmasNodeType NodeType { get; set; }
        public TargetModel Target { get; set; }
        public string Name { get; set; }
        public int IOModuleType { get; set; }
        public List<SignalSetup> SignalSetups { get; set; }
        public GmasNodeDescription(GmasNodeType nodeType, TargetModel target)
        {
            NodeType = nodeType;
            Target = target;
            // With a null target, Name is left null.
            if (target != null)
            {
                Name = target.Name;
            }
        }

        /// <summary>
        /// Stores the given name as is, even when it differs from target.Name, and accepts a null
        /// target.
        /// </summary>
        public GmasNodeDescription(GmasNodeType nodeType, TargetModel target, string name)
        {
            NodeType = nodeType;
            Target = target;
            Name = name;
        }
    }
}
