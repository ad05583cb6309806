// Stand-in for the Modbus master COM library (MODBUSMASTERLib): a plain class with the calls
// part 012's ModbusMaster makes. There is no network: a protocol handle connects to an in-memory
// Modbus slave that lives at the address a setting names (this machine by default), keeps what is
// written to it and answers reads from it. Values travel as comma-separated text, each read value
// followed by a comma; status 0 is success, other statuses are the library's error codes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Text;

namespace MODBUSMASTERLib
{
    public class Modbus
    {
        /// <summary>Environment variable that names the device's address; it wins over the app setting.</summary>
        public const string DeviceAddressVariable = "MODBUSMASTER_DEVICE_ADDRESS";

        /// <summary>appSettings key that names the device's address; without it the device is this machine (127.0.0.1).</summary>
        public const string DeviceAddressSetting = "MODBUSMASTERLib.DeviceAddress";

        private const int Success = 0;
        private const int IllegalArgument = 1;
        private const int IllegalState = 2;
        private const int PortAlreadyOpen = 0x43;
        private const int ConnectError = 0x44;
        private const int IllegalAddressResponse = 0xA2;
        private const int IllegalValueResponse = 0xA3;

        private sealed class Protocol
        {
            public IPAddress Address;
            public int Timeout = 1000;
            public int PollDelay;
            public int RetryCnt;
        }

        private static readonly Dictionary<uint, Protocol> Protocols = new Dictionary<uint, Protocol>();
        private static uint _lastHandle;

        public void CreateProtocol(out uint hndl, out int status)
        {
            lock (Protocols)
            {
                hndl = ++_lastHandle;
                Protocols[hndl] = new Protocol();
            }
            status = Success;
        }

        /// <summary>Connects when the address is the device's (see DeviceAddressSetting); any other address cannot be reached.</summary>
        public void OpenProtocol(ref uint hndl, string hostName, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            IPAddress address;
            if (!IPAddress.TryParse(hostName ?? string.Empty, out address)) { status = IllegalArgument; return; }
            if (protocol.Address != null) { status = PortAlreadyOpen; return; }
            var device = DeviceAddress();
            if (!address.Equals(device) && !(IPAddress.IsLoopback(address) && IPAddress.IsLoopback(device))) { status = ConnectError; return; }
            protocol.Address = device;
        }

        public void IsOpen(ref uint hndl, out byte open, out int status)
        {
            var protocol = Find(hndl, out status);
            open = (byte)(protocol?.Address != null ? 1 : 0);
        }

        public void CloseProtocol(ref uint hndl, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            if (protocol.Address == null) { status = IllegalState; return; }
            protocol.Address = null;
        }

        public void DestroyProtocol(ref uint hndl, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            if (protocol.Address != null) { status = IllegalState; return; }
            lock (Protocols) Protocols.Remove(hndl);
        }

        public void SetTimeout(ref uint hndl, int timeout, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            if (timeout < 1) { status = IllegalArgument; return; }
            protocol.Timeout = timeout;
        }

        public void GetTimeout(ref uint hndl, out int timeout, out int status)
        {
            var protocol = Find(hndl, out status);
            timeout = protocol?.Timeout ?? 0;
        }

        public void SetPollDelay(ref uint hndl, int delay, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            if (delay < 0) { status = IllegalArgument; return; }
            protocol.PollDelay = delay;
        }

        public void GetPollDelay(ref uint hndl, out int delay, out int status)
        {
            var protocol = Find(hndl, out status);
            delay = protocol?.PollDelay ?? 0;
        }

        public void SetRetryCnt(ref uint hndl, int count, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return;
            if (count < 0) { status = IllegalArgument; return; }
            protocol.RetryCnt = count;
        }

        public void GetRetryCnt(ref uint hndl, out int count, out int status)
        {
            var protocol = Find(hndl, out status);
            count = protocol?.RetryCnt ?? 0;
        }

        // Bit tables: coils (read/write) and discrete inputs (read only).

        public void ReadCoils(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadBits(hndl, slaveAddr, startRef, refCnt, d => d.Coils, out status);
        }

        public void ReadInputs(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadBits(hndl, slaveAddr, startRef, refCnt, d => d.Inputs, out status);
        }

        public void WriteCoil(ref uint hndl, int slaveAddr, int bitAddr, byte bitVal, out int status)
        {
            var device = Access(hndl, slaveAddr, bitAddr, 1, 1, 1, out status);
            if (device != null) lock (device) device.Coils[bitAddr] = bitVal != 0;
        }

        public void ForceCoils(ref uint hndl, int slaveAddr, int startRef, string values, int refCnt, out int status)
        {
            var bits = Parse(values, refCnt, s => int.Parse(s, CultureInfo.InvariantCulture) != 0, out status);
            if (bits == null) return;
            var device = Access(hndl, slaveAddr, startRef, refCnt, 1, 1968, out status);
            if (device != null) lock (device) bits.CopyTo(device.Coils, startRef);
        }

        // 16-bit tables: holding registers (read/write) and input registers (read only).

        public void ReadRegisters(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 1, d => d.Holding, w => w[0].ToString(CultureInfo.InvariantCulture), out status);
        }

        public void ReadInputRegisters(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 1, d => d.InputRegisters, w => w[0].ToString(CultureInfo.InvariantCulture), out status);
        }

        public void WriteSingleRegister(ref uint hndl, int slaveAddr, int regAddr, short regVal, out int status)
        {
            var device = Access(hndl, slaveAddr, regAddr, 1, 1, 1, out status);
            if (device != null) lock (device) device.Holding[regAddr] = regVal;
        }

        public void WriteRegisters(ref uint hndl, int slaveAddr, int startRef, string values, int refCnt, out int status)
        {
            WriteWords(hndl, slaveAddr, startRef, values, refCnt, 1, s => new[] { short.Parse(s, CultureInfo.InvariantCulture) }, out status);
        }

        // 32-bit items, each held in two consecutive registers, high word first.

        public void ReadLongInts(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 2, d => d.Holding, w => Join(w).ToString(CultureInfo.InvariantCulture), out status);
        }

        public void ReadInputLongInts(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 2, d => d.InputRegisters, w => Join(w).ToString(CultureInfo.InvariantCulture), out status);
        }

        public void WriteLongInts(ref uint hndl, int slaveAddr, int startRef, string values, int refCnt, out int status)
        {
            WriteWords(hndl, slaveAddr, startRef, values, refCnt, 2, s => Split(int.Parse(s, CultureInfo.InvariantCulture)), out status);
        }

        public void ReadFloats(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 2, d => d.Holding, w => ToFloat(w).ToString("R", CultureInfo.InvariantCulture), out status);
        }

        public void ReadInputFloats(ref uint hndl, int slaveAddr, int startRef, int refCnt, out string values, out int status)
        {
            values = ReadWords(hndl, slaveAddr, startRef, refCnt, 2, d => d.InputRegisters, w => ToFloat(w).ToString("R", CultureInfo.InvariantCulture), out status);
        }

        public void WriteFloats(ref uint hndl, int slaveAddr, int startRef, string values, int refCnt, out int status)
        {
            WriteWords(hndl, slaveAddr, startRef, values, refCnt, 2,
                s => Split(BitConverter.ToInt32(BitConverter.GetBytes(float.Parse(s, CultureInfo.InvariantCulture)), 0)), out status);
        }

        private static IPAddress DeviceAddress()
        {
            string setting = Environment.GetEnvironmentVariable(DeviceAddressVariable);
            if (string.IsNullOrEmpty(setting)) setting = ConfigurationManager.AppSettings[DeviceAddressSetting];
            IPAddress address;
            return !string.IsNullOrEmpty(setting) && IPAddress.TryParse(setting, out address) ? address : IPAddress.Loopback;
        }

        private static Protocol Find(uint hndl, out int status)
        {
            Protocol protocol;
            lock (Protocols) Protocols.TryGetValue(hndl, out protocol);
            status = protocol == null ? IllegalArgument : Success;
            return protocol;
        }

        /// <summary>The slave for an open handle, once the request's range and size are checked; null with the error status otherwise.</summary>
        private static Device Access(uint hndl, int slaveAddr, int startRef, int itemCount, int wordsPerItem, int maxItems, out int status)
        {
            var protocol = Find(hndl, out status);
            if (protocol == null) return null;
            if (protocol.Address == null) { status = IllegalState; return null; }
            if (slaveAddr < 0 || slaveAddr > 255) { status = IllegalArgument; return null; }
            if (itemCount < 1 || itemCount > maxItems) { status = IllegalValueResponse; return null; }
            if (startRef < 0 || (long)startRef + (long)itemCount * wordsPerItem > Device.TableSize) { status = IllegalAddressResponse; return null; }
            return Device.Get(protocol.Address, slaveAddr);
        }

        private static string ReadBits(uint hndl, int slaveAddr, int startRef, int count, Func<Device, bool[]> table, out int status)
        {
            var device = Access(hndl, slaveAddr, startRef, count, 1, 2000, out status);
            if (device == null) return string.Empty;
            var text = new StringBuilder();
            lock (device)
            {
                var bits = table(device);
                for (int i = 0; i < count; i++) text.Append(bits[startRef + i] ? "1," : "0,");
            }
            return text.ToString();
        }

        private static string ReadWords(uint hndl, int slaveAddr, int startRef, int count, int wordsPerItem, Func<Device, short[]> table, Func<short[], string> format, out int status)
        {
            var device = Access(hndl, slaveAddr, startRef, count, wordsPerItem, 125 / wordsPerItem, out status);
            if (device == null) return string.Empty;
            var text = new StringBuilder();
            lock (device)
            {
                var words = table(device);
                for (int i = 0; i < count; i++)
                {
                    var item = new short[wordsPerItem];
                    Array.Copy(words, startRef + i * wordsPerItem, item, 0, wordsPerItem);
                    text.Append(format(item)).Append(',');
                }
            }
            return text.ToString();
        }

        private static void WriteWords(uint hndl, int slaveAddr, int startRef, string values, int count, int wordsPerItem, Func<string, short[]> parse, out int status)
        {
            var items = Parse(values, count, parse, out status);
            if (items == null) return;
            var device = Access(hndl, slaveAddr, startRef, count, wordsPerItem, 123 / wordsPerItem, out status);
            if (device == null) return;
            lock (device)
            {
                for (int i = 0; i < count; i++) items[i].CopyTo(device.Holding, startRef + i * wordsPerItem);
            }
        }

        /// <summary>The count values of a comma-separated list; null with IllegalArgument when the list does not hold them.</summary>
        private static T[] Parse<T>(string values, int count, Func<string, T> parse, out int status)
        {
            status = IllegalArgument;
            var parts = (values ?? string.Empty).Split(',');
            if (count < 1 || parts.Length != count) return null;
            var result = new T[count];
            try
            {
                for (int i = 0; i < count; i++) result[i] = parse(parts[i].Trim());
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                return null;
            }
            status = Success;
            return result;
        }

        private static int Join(short[] words) => (words[0] << 16) | (ushort)words[1];

        private static short[] Split(int value) => new[] { (short)(value >> 16), (short)value };

        private static float ToFloat(short[] words) => BitConverter.ToSingle(BitConverter.GetBytes(Join(words)), 0);
    }

    /// <summary>An in-memory Modbus slave: its four tables, kept for the process's life, one per address and slave id.</summary>
    internal sealed class Device
    {
        public const int TableSize = 65536;

        private static readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();

        public readonly bool[] Coils = new bool[TableSize];
        public readonly bool[] Inputs = new bool[TableSize];
        public readonly short[] Holding = new short[TableSize];
        public readonly short[] InputRegisters = new short[TableSize];

        public static Device Get(IPAddress address, int slaveAddr)
        {
            string key = address + "/" + slaveAddr;
            lock (Devices)
            {
                Device device;
                if (!Devices.TryGetValue(key, out device)) Devices[key] = device = new Device();
                return device;
            }
        }
    }
}
