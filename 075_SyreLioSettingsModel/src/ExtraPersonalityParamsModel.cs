/*
 * Looks up personality parameters by name and turns their text into typed objects. A key is first
 * tried as a plain parameter name. If that fails, the drive-command pattern splits the key into a
 * command name and an index, and the command name is looked up among virtual array-like
 * parameters, whose indexer gives the value at that index. The stored type name is resolved with
 * Type.GetType, and a TypeDescriptor converter or StringHelper.StringToObject builds the typed
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using SyreLio.Core.Base.Strings;
using System.Globalization;

namespace SyreLio.Settings.Model
{
    public class ExtraPersonalityParamsModel
    {
        private Dictionary<string, ExtraPersonalityParam> _extraParams = new Dictionary<string, ExtraPersonalityParam>();
        private Dictionary<string, ExtraVirtualPersonalityParam> _extraVirtualParams = new Dictionary<string, ExtraVirtualPersonalityParam>();

        /// <summary>
        /// A direct name wins over a virtual one; the parsed index is discarded here, so any index
        /// counts as present once its command name exists.
        /// </summary>
        public bool Contains(string key)
        {
            bool result = _extraParams.ContainsKey(key);
            if (!result)
            {
                int indx = 1;
                var virtualKey = GeyVirtualKey(key, ref indx);
                result = _extraVirtualParams.ContainsKey(virtualKey);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the key is unknown, the type name does not resolve, the value is empty
        /// (an unset virtual index reads as empty) or the converter cannot read strings. Errors
        /// from ConvertFromInvariantString are not caught here, unlike in the two-argument
        /// overload.
        /// </summary>
        public object GetParamAsObject(string key)
        {
            object result = null;

            if (!Contains(key))
            {
                return result;
            }

            var value = GetValue(key);
            Type paramType  = GetType(key);
            if (paramType != null && !string.IsNullOrEmpty(value))
            {
                var paramConverter = TypeDescriptor.GetConverter(paramType);
                if (paramConverter.CanConvertFrom(typeof(string)))
                {                 
                    result = paramConverter.ConvertFromInvariantString(value);
                }
            }
            return result;
        }

        /// <summary>
        /// string.Empty means nothing matched or the virtual index was never set.
        /// </summary>
        private string GetValue(string key)
        {
            string result = string.Empty;
            if (_extraParams.ContainsKey(key))
            {
                result = _extraParams[key].Value;
            }
            else
            {
                int indx = 1;
                var virtalKey = GeyVirtualKey(key, ref indx);
                if (_extraVirtualParams.ContainsKey(virtalKey))
                {
                    var param = _extraVirtualParams[virtalKey];                    
                    result = param[indx];                    
                }
            }
            return result;
        }

        /// <summary>
        /// Converts caller-supplied text using the type of key, not its stored value, with
        /// invariant culture so "1.5" parses the same on any locale.
        /// </summary>
        public object GetParamAsObject(string key, string strVal)
        {
            object result = null;

            if (!Contains(key))
            {
                return result;
            }
    
            Type paramType = GetType(key);
            if (paramType == null)
            {
                return result;
            }
            var typeConverter = TypeDescriptor.GetConverter(paramType);
            if (typeConverter.CanConvertFrom(typeof(string)))
            {
                // we are trying now to update object with it's own value as a text data
                // if an error occures object value stays untouched (null)
                try
                {
                    StringHelper.StringToObject(strVal, paramType, out result, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve; callers treat null as not
        /// convertible.
        /// </summary>
        private Type GetType(string key)
        {
            Type result = null;
            if (_extraParams.ContainsKey(key))
            {
                return Type.GetType(_extraParams[key].Type);
            }
            int indx = 1;
            var virtalKey = GeyVirtualKey(key, ref indx);
            if (_extraVirtualParams.ContainsKey(virtalKey))
            {
                result = Type.GetType(_extraVirtualParams[virtalKey].Type);
            }
            return result;
        }

        /// <summary>
        /// When the pattern does not match, the result is empty and indx keeps the caller's value
        /// (1 in every caller here); when it matches but the Indx group is not a number,
        /// int.TryParse sets indx to 0.
        /// </summary>
        private string GeyVirtualKey(string key, ref int indx)
        {
            string result = string.Empty;
            Match m = Regex.Match(key, StringHelper.DriveCommandValidate);
            if (m.Success)
            {
                result = m.Groups["cmd"].Value;
                int.TryParse(m.Groups["Indx"].Value, out indx);
            }
            return result;
        }


    }
}
