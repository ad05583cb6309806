/*
 * Holds a script parameter number plus separate flags marking it as boolean, array, axis, vector
 * or global; the flags are independent properties.
 */
namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public class ScriptParameterModel
    {
        public uint ParameterNumber { get; set; }

        public bool IsBoolParameter { get; set; }
        public bool IsArray { get; set; }
        public bool IsAxisParameter { get; set; }
        public bool IsVectorParameter { get; set; }
        public bool IsGlobalParameter { get; set; }
    }
}
