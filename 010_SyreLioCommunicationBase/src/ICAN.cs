/*
 * Contract for sending CAN object data, with false plus error text on failure, and for receiving
 * it.
 */
namespace SyreLio.Communication.Base
{
    public interface ICAN
    {
        bool VirtualTransmit(can_object_data cObj, out string errorText);

        bool VirtualReceive(ref can_object_data cObj);
    }
}
