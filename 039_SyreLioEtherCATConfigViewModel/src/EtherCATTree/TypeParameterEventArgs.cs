/*
 * Carries an input/output type and a flag; the quick-settings tree raises it with a node's type
 * and new checked state.
 */
using System;
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class TypeParameterEventArgs : EventArgs
    {
        public InOutputType Parameter { get; set; }

        public bool Value { get; set; }

        public TypeParameterEventArgs(InOutputType parameter, bool val)
        {
            Parameter = parameter;
            Value = val;
        }
    }
}
