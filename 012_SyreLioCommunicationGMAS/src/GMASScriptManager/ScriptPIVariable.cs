/*
 * Describes one PI variable of a script target: its name, index, display type, and the MMC
 * library's variable and large-variable type.
 */
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public class ScriptPIVariable
    {
        public string Name { get; set; }
        public uint Index { get; set; }
        public string DisplayType { get; set; }
        public VAR_TYPE VarType { get; set; }
        public LARGE_VAR_TYPE LargeVarType { get; set; }
    }
}
