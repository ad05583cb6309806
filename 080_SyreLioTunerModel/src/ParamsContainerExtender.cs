/*
 * Extension helpers on ParametersContainer. One copies the entries whose name matches into a new
 * CommandsContainer, and the other removes a set of parameters by full name. Neither keeps any
 * state, and both work directly on the container passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model
{
    public static class ParamsContainerExtender
    {
        public static CommandsContainer GetParamsByName(this ParametersContainer container, string partialName)
        {
            CommandsContainer paramsContainer = new CommandsContainer();
            // Each key pairs a parameter name with an index, and the copied entry keeps that
            // index. Several keys with the same name and different indexes are therefore all
            // copied. The match is exact string equality.
            KeyValuePair<string, int>[] keysCollection = container.Params.Keys.ToArray();
            string currentParamName;
            foreach (var key in keysCollection)
            {
                currentParamName = key.Key;
                if (currentParamName.Equals(partialName))
                    paramsContainer.UpdateParam(currentParamName, key.Value, container.Params[key]);
            }
            return paramsContainer;
        }

        public static void RemoveSetOfParamsByFullName(this ParametersContainer container, HashSet<string> paramNames)
        {
            foreach (var param in paramNames)
            {
                container.RemoveByFullName(param,true);
            }
        }
    }
}
