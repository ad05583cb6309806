/*
 * Kinds of Modbus network event: timeout, disconnect, connect, wrong configuration.
 */
namespace SyreLio.Communication.GMAS
{
    public enum ModbusNetworkEventType
    {
        TIMEOUT,
        DISCONNECT,
        CONNECT,
        WRONGCONFIG,
    }
}
