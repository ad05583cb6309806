using System;
using System.Collections.Generic;

namespace SyreLio.Settings.Model
{
    public class ExtraGoldTextualParamsModel
    {


        /// <summary>
        /// Null until assigned; GetParamAsObject needs it set.
        /// </summary>
        private Dictionary<string, string> _extraGoldTextualParams;
        public Dictionary<string, string> ExtraGoldTextualParams
        {
            get { return _extraGoldTextualParams; }
            set { _extraGoldTextualParams = value; }
        }
        /// <summary>
        /// This method is for Gold TEXTUAL param converting into String.
        /// TEXTUAL have types of all variations.
        /// </summary>
        public object GetParamAsObject(string key, string strVal)
        {
            object result = null;

            // Unknown keys give null; known keys return strVal unchanged, with no type conversion.
            if (!ExtraGoldTextualParams.ContainsKey(key))
            {
                return result;
            }

            result = strVal;
            return result;
        }
    }
}
