/*
 * Data holders for a simulation grouped by wait level. SimulationBlock carries a list of function
 * block commands, and GroupSimulationBlock adds an axis count and a coordinate system. A
 * SimulationLevel maps each SimulationTarget to one block and lists the targets it waits for.
 */
using System.Collections.Generic;
using SyreLio.GmasScriptManager.Model.Commands;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class SimulationBlockBase
    {
        public int WaitLevel { get; set; }
    }

    public class SimulationBlock : SimulationBlockBase
    {
        public IList<FunctionBlockDependentCommand> FunctionBlocks { get; set; }

        /// <summary>
        /// The list is created here so FunctionBlocks starts empty rather than null.
        /// </summary>
        public SimulationBlock()
        {
            FunctionBlocks = new List<FunctionBlockDependentCommand>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the list exists before WaitLevel is set.
        /// </summary>
        public SimulationBlock(int waitLevel) : this()
        {
            WaitLevel = waitLevel;
        }
    }

    public class GroupSimulationBlock : SimulationBlock
    {
        public int NumOfAxes { get; set; }
        public MC_COORD_SYSTEM_ENUM CoordSystem { get; set; }

        public GroupSimulationBlock(int waitLevel, int numOfAxes, MC_COORD_SYSTEM_ENUM coordSystem)
            : base(waitLevel)
        {
            NumOfAxes = numOfAxes;
            CoordSystem = coordSystem;
        }
    }

    public class SimulationLevel
    {
        public int WaitLevel { get; set; }
        
        /// <summary>
        /// Unlike SimulationBlocks, this list is not created by the constructor and stays null
        /// until assigned.
        /// </summary>
        public List<SimulationTarget> WaitForTargets { get; set; }
        /// <summary>
        /// As a dictionary, it holds at most one block per target on a level; the value is typed as
        /// the base so any block type can be stored.
        /// </summary>
        public Dictionary<SimulationTarget, SimulationBlockBase> SimulationBlocks { get; set; }

        public SimulationLevel()
        {
            SimulationBlocks = new Dictionary<SimulationTarget, SimulationBlockBase>();
        }
    }
}
