/*
 * Exposes a read-only string key, HelpKey, that implementers must supply.
 */
namespace SyreLio.Core.Model
{
    public interface IHelpService
    {
        string HelpKey { get; }
    }
}
