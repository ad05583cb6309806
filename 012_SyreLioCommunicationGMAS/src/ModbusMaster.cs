/*
 * Wraps a Modbus object from MODBUSMASTERLib behind one protocol handle and turns its text-based
 * reads and writes into typed arrays and bool results. A caller runs Init to create and open the
 * protocol for one IP address and slave, then uses the read, write and settings calls, then
 * CloseProtocol, and only after that DestroyProtocol. SlaveID doubles as the connected flag that
 * gates most of these steps. Every library status code passes through AnalizeRetunValue, which
 * raises OnModbusNetworkEvent for known failure codes. Reads split a comma-separated reply into
 * the caller's array, and writes join values into such a string.
 */
using System;
using System.Net;
using MODBUSMASTERLib;

using Common.Logging;

using SyreLio.Core.Base.Strings;


namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// One instance owns one library object and one handle, so talking to a second device needs a
    /// second ModbusMaster.
    /// </summary>
    public class ModbusMaster
    {
        /// <summary>
        /// Listeners receive the event kind plus the address and slave ID held at the moment the
        /// event is raised.
        /// </summary>
        public delegate void ModbusNetworkDelegate(ModbusNetworkEventType eventType, IPAddress addr, int slaveID);

        /// <summary>
        /// Raised synchronously on the calling thread, from Init, from CloseProtocol and from every
        /// status check in AnalizeRetunValue.
        /// </summary>
        public event ModbusNetworkDelegate OnModbusNetworkEvent;

        /// <summary>
        /// Init sets this and a successful CloseProtocol clears it. The data calls, IsOpen and
        /// CloseProtocol return false while it is 0, whereas DestroyProtocol runs only while it is
        /// 0.
        /// </summary>
        public int SlaveID { get; private set; }           // 0 indicates that a connection is not available

        /// <summary>
        /// Set only when OpenProtocol succeeds, and kept after CloseProtocol, so later events still
        /// report the last address.
        /// </summary>
        public IPAddress Address { get; private set; }         // target IP address

        /// <summary>
        /// Separator between values in the library's read replies; the write methods hard-code the
        /// same comma when building their strings.
        /// </summary>
        readonly char delim = ',';

        private Modbus	mdbMaster;
	    /// <summary>
	    /// Library handle. It is 0 until CreateProtocol fills it, and it is passed by ref to every
	    /// library call.
	    /// </summary>
	    private uint	hndl;

       #region Ctor
        public ModbusMaster()
        {
            // The library object exists from construction on, but no protocol handle is created
            // until Init.
            this.mdbMaster = new Modbus();

            this.SlaveID = 0;
            this.hndl = 0;
        }
       #endregion

       #region Modbus basic comm Api
        public bool Init(int SlaveAddr, IPAddress ipAddr)
        {
            // Once CloseProtocol resets SlaveID, Init may run again. Passing 0 as SlaveAddr leaves
            // SlaveID at 0, so every gated method still treats the object as unconnected.
            if (this.SlaveID != 0) return false;       // could be init only once
            // On failure, SlaveID stays 0, no CONNECT event is raised, and the status code is not
            // passed to AnalizeRetunValue.
            if (this.OpenProtocol(ipAddr) == false) return false;

            this.SlaveID = SlaveAddr;

            // Raised only after both Address and SlaveID are set, so handlers see the new values.
            if (OnModbusNetworkEvent != null)
                OnModbusNetworkEvent(ModbusNetworkEventType.CONNECT, this.Address, this.SlaveID);

            return true;
        }

        private bool OpenProtocol(IPAddress ipAddr)
        {
            int status;

            // CreateProtocol writes the new handle into hndl. A non-zero status returns false
            // before Address is touched.
            mdbMaster.CreateProtocol(out this.hndl, out status);
            if(status != 0) return false;

            // The address reaches the library as the text from IPAddress.ToString. Address is
            // recorded only after this open succeeds.
            mdbMaster.OpenProtocol(ref this.hndl, ipAddr.ToString(), out status);
            if (status != 0) return false;

            this.Address = ipAddr;
            return true;
        }

        public bool IsOpen()
        {
            // Without a slave, the library is not queried at all.
            if (this.SlaveID == 0) return false;

            int status;
            byte open = 0;

            // The library reports the open state as a byte. A value below 1 counts as closed, and
            // so does a non-zero status.
            this.mdbMaster.IsOpen(ref this.hndl, out open, out status);
            this.AnalizeRetunValue(status);
            if (status != 0 || open < 1) return false;

            return true;
        }

        public bool CloseProtocol()
        {
            // Closing needs an active slave, so a second call returns false without touching the
            // library.
            if (this.SlaveID == 0) return false;
            
            int status;
            this.mdbMaster.CloseProtocol(ref this.hndl, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            // Cleared only after the library confirms the close, which is what allows
            // DestroyProtocol and a fresh Init.
            this.SlaveID = 0;

            // SlaveID is already 0 at this point, so handlers receive 0 rather than the ID of the
            // slave that was closed.
            if (OnModbusNetworkEvent != null)
                OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
            return true;
        }

        public bool DestroyProtocol()
        {
            // Refuses while a slave is set, which forces CloseProtocol to come before
            // DestroyProtocol; hndl keeps its old value afterwards.
            if (this.SlaveID != 0) return false;

            int status;
            this.mdbMaster.DestroyProtocol(ref this.hndl, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        void AnalizeRetunValue(int Value)
        {
            // With no subscribers the code is not examined, so this method only raises events and
            // never changes any state.
            if (OnModbusNetworkEvent == null) return;

            // The raw int is cast to ModbusTalkEnum. Codes that match no case below raise nothing.
            ModbusTalkEnum status = (ModbusTalkEnum)Value;
            switch (status)
            {
                case ModbusTalkEnum.FTALK_NO_DATA_TABLE_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);    //There is a networking problem, as we fail to perform the device's negotiation process
                    break;
                case ModbusTalkEnum.FTALK_ILLEGAL_SLAVE_ADDRESS:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_OPEN_ERR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID); //There is a time out problem. The device might be out of network
                    break;
                case ModbusTalkEnum.FTALK_PORT_ALREADY_OPEN:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_TCPIP_CONNECT_ERR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_CONNECTION_WAS_CLOSED:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_SOCKET_LIB_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);   // networking wasnt initialized
                    break;
                case ModbusTalkEnum.FTALK_PORT_ALREADY_BOUND:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_LISTEN_FAILED:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);   // Might be networking error -> messaging timeout!
                    break;
                case ModbusTalkEnum.FTALK_FILEDES_EXCEEDED:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_PORT_NO_ACCESS:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_PORT_NOT_AVAIL:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_BUS_PROTOCOL_ERROR_CLASS:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_CHECKSUM_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_INVALID_FRAME_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.WRONGCONFIG, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_INVALID_REPLY_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);  //We received a corrupted packed
                    break;
                case ModbusTalkEnum.FTALK_REPLY_TIMEOUT_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);   //We timed out while awaiting for response to command directed to the slave
                    break;
                case ModbusTalkEnum.FTALK_SEND_TIMEOUT_ERROR:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);  //we timed out while trying to issue the command to the device
                    break;
                case ModbusTalkEnum.FTALK_MBUS_EXCEPTION_RESPONSE:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_MBUS_ILLEGAL_ADDRESS_RESPONSE:
                    OnModbusNetworkEvent(ModbusNetworkEventType.WRONGCONFIG, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_MBUS_ILLEGAL_VALUE_RESPONSE:
                    OnModbusNetworkEvent(ModbusNetworkEventType.TIMEOUT, this.Address, this.SlaveID);
                    break;
                case ModbusTalkEnum.FTALK_MBUS_SLAVE_FAILURE_RESPONSE:
                    OnModbusNetworkEvent(ModbusNetworkEventType.DISCONNECT, this.Address, this.SlaveID);
                    break;
            }
        }
       #endregion

       #region Modbus basic operations
        // Public level API
        // Retrieve the desired information from the device
        // startRef - zero based refereence to read coils from
        // resArr - an array to fill the returned data into, after doing the appropriate retrieve operation - data should be accessible in it.
        // num - number of items to retrieve
        // if 'num' is smaller then the size of the resultant array, than only the first 'num' items will be returned with the array.
        public bool ReadCoils(int startRef, int num, ref byte[] resArr, out int res)
        {
            // A false result with res still 0 means a local check or token parsing failed. A false
            // result with a non-zero res carries the library's status code.
            res = 0;
            // num must not exceed the array length. A null resArr throws here instead of returning
            // false.
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadCoils(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            int val;
            int count = 0;

            // The reply is comma-separated text; for example, "1,0,1," with num 3 yields "1", "0"
            // and "1" at indexes 0 to 2. The do loop reads a token before testing, so a reply with
            // no comma makes Substring(0, -1) throw. A last value with no comma after it is never
            // stored, so "1,0,1" fills only two entries.
            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                // On a token that fails to parse, false is returned with the earlier entries of
                // resArr already overwritten.
                if (StringHelper.TryParseInt32(sub, out val) == false) return false;

                // In the default unchecked context the cast keeps only the low 8 bits, so a parsed
                // 257 becomes 1.
                resArr[count] = (byte)val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;
        }

        /// <summary>
        /// Same checks, parsing and byte cast as ReadCoils, but through the library's ReadInputs
        /// call.
        /// </summary>
        public bool ReadInputs(int startRef, int num, ref byte[] resArr, out int res)
        {
            res = 0;
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadInputs(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index = retString.IndexOf(delim);
            int count = 0;
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                int val;
                if (StringHelper.TryParseInt32(sub, out val) == false) return false;

                resArr[count] = (byte)val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;
        }

        // writing discrete values
        // We can either write a coil (which returns status in "res") or the whole array. 
        // startRef in all methods is zero based referenece to start from
        public bool WriteCoil(int startRef, byte value, out int res)
        {
            res = 0;

            // Only the slave check is made; the byte goes to the library unchanged.
            if (this.SlaveID == 0) return false;

            mdbMaster.WriteCoil(ref this.hndl, this.SlaveID, startRef, value, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }

        public bool ForceCoils(int startRef, byte[] vals, out int res)
        {
            res = 0;
            // A null array fails locally. An empty array passes, which sends an empty string with
            // a count of 0.
            if (this.SlaveID == 0 || vals == null) return false;

            string inParamString = string.Empty;

            int i;
            // Builds "v0,v1,...,vn" with commas only between values, so {1,0,1} becomes "1,0,1".
            // The break before the last comma is what keeps a trailing separator off the string.
            for (i = 0; i < vals.Length; ++i)
            {
                inParamString +=  StringHelper.ToString(vals[i]);
                if (i == vals.Length - 1) break;

                inParamString += ",";
            }

            // vals.Length is sent as the item count, which matches the number of values joined
            // into the string.
            mdbMaster.ForceCoils(ref this.hndl, this.SlaveID, startRef, inParamString , vals.Length, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }

        // registers
        public bool ReadRegisters(int startRef, int num, ref short[] resArr, out int res)
        {
            res = 0;
            // Same reply rules as ReadCoils, but each token goes through
            // StringHelper.TryParseInt16 and is stored as a short without any cast.
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadRegisters(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            short val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseInt16(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;

        }

        /// <summary>
        /// Input-register counterpart of ReadRegisters, with identical checks and parsing.
        /// </summary>
        public bool ReadInputRegisters(int startRef, int num, ref short[] resArr, out int res)
        {
            res = 0;
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadInputRegisters(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            short val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseInt16(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;
        }

        // writing resigters
        // We can either write a single register (which returns status in "res") or the whole array. 
        // startRef in all methods is zero based referenece to start from - note that all values will be put into register n times (each in starRef+n position)
        public bool WriteSingleRegister(int startRef, short value, out int res)
        {
            res = 0;

            // A single register write sends the short directly rather than building a string.
            if (this.SlaveID == 0) return false;

            mdbMaster.WriteSingleRegister(ref this.hndl, this.SlaveID, startRef, value, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }

        public bool WriteRegisters(int startRef, short[] vals, out int res)
        {
            res = 0;
            // Same null check and comma joining as ForceCoils, with each short formatted by
            // StringHelper.ToString.
            if (this.SlaveID == 0 || vals == null) return false;

            string inParamString = string.Empty;

            int i;
            for (i = 0; i < vals.Length; ++i)
            {
                inParamString +=  StringHelper.ToString(vals[i]);
                if (i == vals.Length - 1) break;

                inParamString += ",";
            }

            mdbMaster.WriteRegisters(ref this.hndl, this.SlaveID, startRef, inParamString, vals.Length, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }
        #endregion

       #region Noncomplying Modbus operations handled in vendor specific manner
        // Reading/writing << long >>    items (4 bytes total)
        // reading
        public bool ReadLongInts(int startRef, int num, ref int[] resArr, out int res)
        {
            res = 0;
            // Each token is parsed as a full Int32 and stored as is, so unlike ReadCoils nothing
            // is truncated.
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadLongInts(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            int val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseInt32(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;

        }

        /// <summary>
        /// Input counterpart of ReadLongInts, with the same checks and parsing.
        /// </summary>
        public bool ReadInputLongInts(int startRef, int num, ref int[] resArr, out int res)
        {
            res = 0;
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadInputLongInts(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            int val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseInt32(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;

        }

        // writing
        public bool WriteLongInts(int startRef, int[] vals, out int res)
        {
            res = 0;
            // As with the other array writes, null fails here, and an empty array sends an empty
            // string with a count of 0.
            if (this.SlaveID == 0 || vals == null) return false;

            // Justification for the construction used:
            // sending an array of (int)ints will cause the lib to parse the values as bytes, negative values will be tereated as such
            // => The value that will be returned is (256 + val) which isnt what we meant

            string inParamString = string.Empty;
            int i;
            for (i = 0; i < vals.Length; ++i)
            {
                inParamString += StringHelper.ToString(vals[i]);
                if (i == vals.Length - 1) break;

                inParamString += ",";
            }


            mdbMaster.WriteLongInts(ref this.hndl, this.SlaveID, startRef, inParamString , vals.Length, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }

        public bool WriteSingleLongInt(int startRef, int value, out int res)
        {
            res = 0;

            // Checked here as well as in WriteLongInts, so no array is built while unconnected.
            if (this.SlaveID == 0) return false;

            var vals = new int[] { value };

            // WriteLongInts has already passed res through AnalizeRetunValue, so a mapped failure
            // code raises its network event a second time here.
            var status = this.WriteLongInts(startRef, vals, out res);
            this.AnalizeRetunValue(res);
            return status;
        }

        // Reading/writing __Single Precission Float__    items (4 bytes total)
        // reading
        public bool ReadFloats(int startRef, int num, ref float[] resArr, out int res)
        {
            res = 0;
            // Tokens go through StringHelper.TryParseFloat. Because a comma always ends a token,
            // any number text that contained a comma would be split into two tokens.
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadFloats(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            float val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseFloat(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;

        }

        /// <summary>
        /// Input counterpart of ReadFloats, with the same checks and parsing.
        /// </summary>
        public bool ReadInputFloats(int startRef, int num, ref float[] resArr, out int res)
        {
            res = 0;
            if (this.SlaveID == 0 || num > resArr.Length) return false;

            string retString;
            mdbMaster.ReadInputFloats(ref this.hndl, this.SlaveID, startRef, num, out retString, out res);
            this.AnalizeRetunValue(res);
            if (res != 0) return false;

            int index;
            float val;
            int count = 0;

            index = retString.IndexOf(delim);
            do
            {
                string sub;

                sub = retString.Substring(0, index);

                if (StringHelper.TryParseFloat(sub, out val) == false) return false;

                resArr[count] = val;
                ++count;

                retString = retString.Substring(index + 1, retString.Length - index - 1);
                index = retString.IndexOf(delim);
            } while (index != -1 && count < num);

            return true;

        }

        // writing
        public bool WriteFloats(int startRef, float[] vals, out int res)
        {
            res = 0;
            if (this.SlaveID == 0 || vals == null) return false;

            string inParamString = string.Empty;

            int i;
            // Commas separate the values in this string, so StringHelper.ToString must produce
            // float text without commas for the count and the values to line up.
            for (i = 0; i < vals.Length; ++i)
            {
                inParamString += StringHelper.ToString(vals[i]);
                if (i == vals.Length - 1) break;

                inParamString += ",";
            }

            mdbMaster.WriteFloats(ref this.hndl, this.SlaveID, startRef, inParamString, vals.Length, out res);
            this.AnalizeRetunValue(res);

            if (res != 0) return false;

            return true;
        }
       #endregion

       #region Modbus lib parameters
        public bool SetTimeout(int timeout)
        {
            // Values below 1 are refused before reaching the library. None of the settings methods
            // check SlaveID, so they act on whatever hndl holds, including 0 before Init.
            if (timeout < 1) return false;

            int status;
            this.mdbMaster.SetTimeout(ref this.hndl, timeout, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        public bool GetTimeout(out int timeout)
        {
            int status;
            // The out value should be used only when this returns true, meaning the library
            // reported success.
            this.mdbMaster.GetTimeout(ref this.hndl, out timeout, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        public bool SetPollDelay(int delay)
        {
            // Same lower bound of 1 as SetTimeout, applied before the library call.
            if (delay < 1) return false;

            int status;
            this.mdbMaster.SetPollDelay(ref this.hndl, delay, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        public bool GetPollDelay(out int delay)
        {
            int status;
            this.mdbMaster.GetPollDelay(ref this.hndl, out delay, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        public bool SetRetryCnt(int count)
        {
            // Counts below 1, including 0, are refused without calling the library.
            if (count < 1) return false;

            int status;
            this.mdbMaster.SetRetryCnt(ref this.hndl, count, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }

        /// <summary>
        /// This reads the value through GetRetryCnt.
        /// </summary>
        public bool GetRetryCnt(out int count)
        {
            int status;
            // As with the other getters, count should be used only when this returns true.
            this.mdbMaster.GetRetryCnt(ref this.hndl, out count, out status);
            this.AnalizeRetunValue(status);
            if (status != 0) return false;

            return true;
        }
       #endregion

       #region individual float write
        public bool WriteSingleFloat(int startRef, float value, out int res)
        {
            res = 0;

            if (this.SlaveID == 0) return false;

            // Wraps the value in a one-element array and reuses WriteFloats. As in
            // WriteSingleLongInt, res is analyzed twice, so a mapped failure raises its event
            // twice.
            var vals = new float[] { value };

            var status = this.WriteFloats(startRef, vals, out res);
            this.AnalizeRetunValue(res);
            return status;
        }
       #endregion
    }
}
