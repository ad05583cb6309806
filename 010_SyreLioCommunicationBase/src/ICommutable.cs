/*
 * Contract for any type that exposes a settable ICommunication object.
 */
namespace SyreLio.Communication.Base
{
    public interface ICommutable
    {
        ICommunication Communication { get; set; }
    }
}
