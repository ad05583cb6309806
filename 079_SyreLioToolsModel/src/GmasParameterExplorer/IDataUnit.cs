/*
 * Value-filling contracts. ISubDataContainer adds a settable Parent and returns its sub-data as a
 * non-generic list.
 */
using System;
using System.Collections;

namespace SyreLio.Tools.Model.GMASParameterExplorer
{
    public interface IValueFiller
    {
        void FillValues(Array arr);
    }

    public interface ISubDataContainer : IValueFiller
    {
        IDataUnit Parent { get; set; }

        IList GetSubData();
    }
}
