/*
 * Classifies data direction; the implicit values run from 0 to 3 in declared order.
 */
namespace SyreLio.EtherCAT.Slave_XML
{
    public enum InOutputType
    {
        Output,
        Input,
        None,
        UserInit
    }
}
