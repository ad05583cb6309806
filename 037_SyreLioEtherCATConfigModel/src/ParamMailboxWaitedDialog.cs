/*
 * Four parameter keys, implicitly numbered 0 to 3 in order.
 */
namespace SyreLio.EtherCATConfig.Model
{

    public enum ParamMailboxWaitedDialog
    {
        Start,
        Close,
        Value,
        MaxValue
    }
}
