/*
 * Maps logical output-compare setting names to a device command mnemonic and a base index, filled
 * once in the constructor. Callers look up a name to get the index or the command string. Unknown
 * names log a warning and return -1 or an empty string, which callers must check for.
 */
using System.Collections.Generic;
using Common.Logging;

namespace SyreLio.ApplicationTools.Model.OutputCompare {
    public class CommandsMapping
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CommandsMapping));

        private Dictionary<string, CommandAndIndx> _CommandsMap;

        public CommandsMapping()
        {
            _CommandsMap = new Dictionary<string, CommandAndIndx>();

            //Common
            Add("Mode","ZI",8); 

            //OC Cmd
            Add("ModeOC", "OC",  1);
            // These indexes are base values; OutputCompareModelBase adds a per-output offset
            // before building a code such as "OC[3]".
            Add("StartAbsolutePosition", "OC", 2);
            Add("DeltaPosition", "OC", 3);
            Add("PulseDuration", "OC", 4);
            Add("NumberOfPulses", "OC",  5);
            Add("SensorSelectionItem", "OC",  6);
            Add("TableSelect", "OC",  7);
            Add("TableFirstIndex", "OC",  8);
            Add("TableLastIndex", "OC", 9 );
            Add("AxisDirection", "OC",  10);
            Add("ConvertTablePositions", "OC",  11);
            Add("PulsesGenerated", "OC",  12);
            //Special configuration
            Add("SocketNumberForPositionLoop", "CA", 45); 
        }

        private void Add(string name, string cmd, int indx)
        {
            // Dictionary.Add throws on a duplicate key, so each name can be registered only once.
            _CommandsMap.Add(name, new CommandAndIndx(cmd, indx));
        }

        public int GetCmdIndex(string name) {
            // -1 marks an unknown name; every registered index is positive.
            int ret = -1;
            
            if (_CommandsMap.ContainsKey(name))
            {
                ret = _CommandsMap[name].Index;
            } else
            {
                log.Warn("Command related to the Name '" + name + "' does not exist");
            }

            return ret;
        }
        
        public string GetCommandString(string name)
        {
            string ret = string.Empty;

            if (_CommandsMap.ContainsKey(name))
            {
                ret = _CommandsMap[name].Command;
            } 
            else
            {
                log.Warn("Command related to the Name '" + name + "' does not exist");
            }

            return ret;
        }

    }

    public class CommandAndIndx{
        public CommandAndIndx(string cmd, int index) { Command = cmd; Index = index; }
        public string Command { get; private set; }
        public int Index { get; private set; }

    }
}
