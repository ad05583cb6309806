/*
 * Caches script parameter models by parameter number so each parameter is built once from its
 * library description. `GetParameter` returns the cached model or creates and stores one, and
 * `ClearParameters` empties the cache so that later requests build fresh models.
 */
using System;
using System.Collections.Generic;
using SyreLio.Communication.GMAS.GMASScriptManager;
using DraleLix.GMAS.MMCLibDotNET.Personality;
namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class ScriptParametersManager
    {
        private Dictionary<int, ScriptParameterModel> _parameters = new Dictionary<int, ScriptParameterModel>();

        public ScriptParameterModel GetParameter(MaestroParameter param)
        {
            // A cached entry is returned as is, even if the passed parameter differs in its other
            // fields.
            if (_parameters.ContainsKey(param.eNumNumber))
            {
                return _parameters[param.eNumNumber];
            }

            // A negative number makes `Convert.ToUInt32` throw an `OverflowException` before
            // anything is cached.
            uint number = Convert.ToUInt32(param.eNumNumber);

            // A value type of the string "0" marks a boolean parameter, and only an array size
            // above 1 counts as an array, so sizes 0 and 1 are both scalar.
            var parameter = new ScriptParameterModel
            {
                ParameterNumber   = number,
                IsBoolParameter   = param.ValueType == "0",
                IsArray           = param.ArraySize > 1,
                IsAxisParameter   = param.IsAxisParameter,
                IsGlobalParameter = param.IsGlobalParameter,
                IsVectorParameter = param.IsVectorParameter
            };
            _parameters.Add(param.eNumNumber, parameter);
            return parameter;
        }

        public void ClearParameters()
        {
            _parameters.Clear();
        }
    }
}
