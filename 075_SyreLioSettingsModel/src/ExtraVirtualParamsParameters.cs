/*
 * Dictionary of virtual personality parameters, filled by copying every entry of a given
 * dictionary.
 */
using System.Collections.Generic;

namespace SyreLio.Settings.Model
{  
    public class ExtraVirtualParamsParameters : Dictionary<string, ExtraVirtualPersonalityParam>
    {
        private ExtraVirtualParamsParameters(Dictionary<string, ExtraVirtualPersonalityParam> dic)
        {
            foreach (KeyValuePair<string, ExtraVirtualPersonalityParam> keyValuePair in dic)
            {
                this.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
    }
}
