/*
 * Builds a dictionary of personality parameters from an existing dictionary, then adds 2048
 * generated GP entries typed as System.Double with value "0". ExtraPersonalityParam holds a value
 * string and a type name, and its setter turns short C# keywords into full .NET type names.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.Settings.Model
{
    public class ExtraParamsParameters : Dictionary<string, ExtraPersonalityParam>
    {
        private ExtraParamsParameters(Dictionary<string, ExtraPersonalityParam> dic)
        {
            foreach (KeyValuePair<string, ExtraPersonalityParam> keyValuePair in dic)
            {
                this.Add(keyValuePair.Key, keyValuePair.Value);
            }

            // All 2048 GP keys point to this one instance, so a Value set through any of them is
            // seen through every other.
            ExtraPersonalityParam gpParam = new ExtraPersonalityParam() { Type = typeof(Double).ToString(), Value = "0" };
            for (int i = 1; i <= 2048; i++)
            {
                // Keys run from "GP[1]" to "GP[2048]"; Add throws ArgumentException if the source
                // dictionary already held one of them.
                this.Add(string.Format("GP[{0}]", i), gpParam);
            }
        }
    }

    public class ExtraPersonalityParam
    {
        public string Value;
        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                // For example "double" becomes "System.Double"; any other text, such as
                // "System.String" or an unknown name, is stored unchanged.
                switch (value)
                {
                    case "int":
                        _type = typeof(Int32).ToString();
                        return;
                    case "short":
                        _type = typeof(Int16).ToString();
                        return;
                    case "float":
                        _type = typeof(Single).ToString();
                        return;
                    case "double":
                        _type = typeof(Double).ToString();
                        return;
                    default:
                        _type = value;
                        return;
                }
            }
        }
    }
}
