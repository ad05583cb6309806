/*
 * Pairs a variable name and its kind with an unsigned 32-bit value.
 */
namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public class ScriptVariable
    {
        public VariableType VariableType { get; set; }
        public string VariableName { get; set; }
        public uint VariableValue { get; set; }
    }
}
