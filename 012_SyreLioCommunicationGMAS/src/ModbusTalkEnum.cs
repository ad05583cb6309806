/*
 * Numeric result codes for Modbus talk operations: zero means success, and failures fall into
 * blocks of general, I/O, bus protocol and Modbus exception-response errors.
 */
namespace SyreLio.Communication.GMAS
{
    public enum ModbusTalkEnum
    {
        FTALK_SUCCESS = 0,

        FTALK_ILLEGAL_ARGUMENT_ERROR = 1,

        FTALK_ILLEGAL_STATE_ERROR = 2,

        FTALK_EVALUATION_EXPIRED = 3,

        FTALK_NO_DATA_TABLE_ERROR = 4,

        FTALK_ILLEGAL_SLAVE_ADDRESS = 5,

        /// <summary>
        /// I/O errors occupy 0x40 to 0x4B; each block's CLASS value is its lowest code.
        /// </summary>
        FTALK_IO_ERROR_CLASS = 0x40,

        FTALK_IO_ERROR = 0x41,

        FTALK_OPEN_ERR = 0x42,

        FTALK_PORT_ALREADY_OPEN = 0x43,

        FTALK_TCPIP_CONNECT_ERR = 0x44,

        FTALK_CONNECTION_WAS_CLOSED = 0x45,

        FTALK_SOCKET_LIB_ERROR = 0x46,

        FTALK_PORT_ALREADY_BOUND = 0x47,

        FTALK_LISTEN_FAILED = 0x48,

        FTALK_FILEDES_EXCEEDED = 0x49,

        FTALK_PORT_NO_ACCESS = 0x4A,

        FTALK_PORT_NOT_AVAIL = 0x4B,

        /// <summary>
        /// Bus protocol errors occupy 0x80 to 0x85, e.g. reply timeout 0x84.
        /// </summary>
        FTALK_BUS_PROTOCOL_ERROR_CLASS = 0x80,

        FTALK_CHECKSUM_ERROR = 0x81,

        FTALK_INVALID_FRAME_ERROR = 0x82,

        FTALK_INVALID_REPLY_ERROR = 0x83,

        FTALK_REPLY_TIMEOUT_ERROR = 0x84,

        FTALK_SEND_TIMEOUT_ERROR = 0x85,

        /// <summary>
        /// Exception responses from the slave occupy 0xA0 to 0xA4.
        /// </summary>
        FTALK_MBUS_EXCEPTION_RESPONSE = 0xA0,

        FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE = 0xA1,

        FTALK_MBUS_ILLEGAL_ADDRESS_RESPONSE = 0xA2,

        FTALK_MBUS_ILLEGAL_VALUE_RESPONSE = 0xA3,

        FTALK_MBUS_SLAVE_FAILURE_RESPONSE = 0xA4
    }
}
