/*
 * Identifies a simulation target by its target model plus group and ACS-mode flags, and serves as
 * the dictionary key for per-target simulator configs, blocks and point counts.
 */
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class SimulationTarget
    {
        public TargetModel Target { get; set; }
        public bool IsGroup { get; set; }
        public bool IsACS_Mode { get; set; }
        public List<string> AxesName { get; set; }

        public SimulationTarget(TargetModel target, bool isGroup, bool isACS_Mode)
        {
            Target = target;
            IsGroup = isGroup;
            IsACS_Mode = isACS_Mode;
        }

        public override bool Equals(object obj)
        {
            bool retVal = false;
            var simulationTarget = obj as SimulationTarget;
            if (simulationTarget != null)
            {
                if (simulationTarget.IsGroup == this.IsGroup &&
                    simulationTarget.IsACS_Mode == this.IsACS_Mode &&
                    simulationTarget.Target.Equals(this.Target))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        public override int GetHashCode()
        {
            // Hashes the flags with Target.DictionaryName while Equals uses Target.Equals, so
            // equal targets must share a DictionaryName for lookups to work; AxesName takes no
            // part in either.
            return String.Format("{0}_{1}_{2}", IsGroup, IsACS_Mode, Target.DictionaryName).GetHashCode();
        }
    }
}
