/*
 * Seven named choices, numbered 0 through 6 in declaration order.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public enum Accept
    {
        None,
        Existing,
        Scaning,
        Cancel,
        ConfigurationNotChange,
        Abort,
        Yes
    };
}
