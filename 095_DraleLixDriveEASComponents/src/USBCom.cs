/*
 * Serial-port transport for a drive. Connect opens a SerialPort with strict ASCII decoding, and
 * every exchange first discards pending input, writes the command with a carriage return, then
 * reads the reply. Text commands are read up to the ';' terminator, with recovery paths for a read
 * that times out or hits a non-ASCII byte. Binary reads collect bytes through ActuallyReadBinary
 * until they reach a fixed size, a size taken from a BH header, or a size computed by an
 * IHeaderAnalyzer. When opening fails with an IOException or a send fails with
 * InvalidOperationException, matching USB devices are restarted through an external devcon process
 * and the step is tried again.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DraleLix.Drive.EASComponents.Properties;
using SerialPortObj.System.IO.Ports;
using System.Collections.Generic;
using DraleLix.Drive.EASComponents.Recording;
using System.Globalization;

namespace DraleLix.Drive.EASComponents
{
    
    internal class USBCom : IComType, IDisposable
    {

        /// <summary>
        /// Internal so DriveSerialCommunication can read its buffer sizes; it is null until
        /// CreateCommunication runs and again after Disconnect.
        /// </summary>
        internal  SerialPort _port;
        public bool Connected
        {
            get { return _connected; }
            private set { _connected = value; }
        }
        /// <summary>
        /// Created in the constructor; it makes devcon runs from different threads wait for one
        /// another.
        /// </summary>
        private object _devconLockObj;
        /// <summary>
        /// Starts devconPath with args and no window, then polls every 50 ms; once loop passes 400,
        /// about 20 seconds, the process is killed. Every exception, including a missing
        /// executable, is swallowed, so callers learn nothing about whether the restart worked.
        /// </summary>
        private void CallDevcon(String devconPath, String args)
        {
            lock (_devconLockObj)
            {
                try
                {
                    Process proc = new Process();

                    proc.StartInfo = new ProcessStartInfo(devconPath, args);
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    if (proc.Start())
                    {
                        //wait for 20 sec
                        int loop = 0;
                        while (!proc.HasExited)
                        {
                            if (loop > 400)
                            {
                                proc.Kill();
                                return;
                            }
                            loop++;
                            Thread.Sleep(50);
                        }
                    }
                }
                catch { }

            }

        }

        /// <summary>
        /// Keeps the most recent ErrorReceived event args, and each new event overwrites the last.
        /// </summary>
        SerialErrorReceivedEventArgs _serialError;

        /// <summary>
        /// Tries Open up to three times with a 1 s pause after each failure. After a success it
        /// waits another second before marking the port connected, so failing twice and then
        /// opening costs about 3 s.
        /// </summary>
        private bool ReOpenSerialCommDevEx()
        {
            Int32 ii = 3;
            while (ii > 0)
            {
                try
                {
                    _port.Open();
                }
                catch
                {
                    if (ii == 0)
                    {
                        return false;
                    }
                    Thread.Sleep(1000);
                    ii--;
                    continue;
                }

                Thread.Sleep(1000);

                Connected = true;
                return true;

            }
            // Reached only after three failed Open attempts.
            return false;
        }
        void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            _serialError = e;
        }
        private bool _connected;

        /// <summary>
        /// Each char is cast straight to a byte, which keeps only its low 8 bits, and a carriage
        /// return is appended, e.g. "PX" becomes 0x50 0x58 0x0D.
        /// </summary>
        private byte[] ConvertToCommandFormt(string command)
        {

            char[] cmdAsCharArr = command.ToCharArray();

            byte[] cmdAsByteArr = new byte[cmdAsCharArr.Length + 1];
            int i = 0;
            for (; i < cmdAsCharArr.Length; i++)
            {
                cmdAsByteArr[i] = (byte)cmdAsCharArr[i];
            }
            //last char is enter char - 13 in ascii
            cmdAsByteArr[i] = 13;
            return cmdAsByteArr;


        }

        private void InternalSendCommand(byte[] cmd, out string resp,int timeout)
        {
                 // Discarding first keeps bytes left over from an earlier exchange out of this
                 // reply.
                 _port.DiscardInBuffer();
        resp = null;
            _port.Write(cmd, 0, cmd.Length);
            // The read timeout is set on each call; the write still uses the 100 ms WriteTimeout
            // set when the port was created.
            _port.ReadTimeout = timeout;
            try
            {
                // ReadTo drops the ';' terminator, so it is added back and callers get a reply
                // ending in ';'.
                resp = _port.ReadTo(";") + ';';
            }
            catch (System.TimeoutException e)
            {
                //maybe BH - so it throw the exception
                //check if the exception contains valid data
                    _port.ReadTimeout = 100;
                // Bytes already in the buffer are taken as the reply if they contain ';', cut
                // after its first occurrence; otherwise the original timeout is rethrown.
                var realResult = _port.ReadExisting();
                if (!string.IsNullOrWhiteSpace(realResult) && realResult.Contains(';'))
                {
                    resp = realResult.Substring(0, realResult.IndexOf(';')) + ';';
                }
                else
                    throw e;
            }
            catch(System.Text.DecoderFallbackException e)
            {
                //we hit binary that cannot be decode to ASCII so we need to catch it and handle
                //the response the problem is that we already lost the real response and we need to recover 
                _port.ReadTimeout = 100;
                var origianlEncode = _port.Encoding;
                  // Encoding.ASCII turns bytes above 127 into '?' instead of throwing, so the rest
                  // of the buffer can be read; the strict encoding is put back right after.
                  _port.Encoding = Encoding.ASCII;
                var realResult = _port.ReadExisting();
          
                  _port.Encoding = origianlEncode;
                if (!string.IsNullOrWhiteSpace(realResult) && realResult.Contains(';'))
                {
                    resp = realResult.Substring(0, realResult.IndexOf(';')) + ';';
                    //we also need to fix the "?_Y" that can cause us problems
                    int index = 0;
                    // The last '?' is taken as the place where a byte was replaced. The character
                    // just before it is overwritten with the first byte the strict decoder
                    // rejected, e.g. in "AB?;" the '?' is at 2, so 'B' at 1 is replaced. A reply
                    // with no '?', or with '?' first, is treated as a timeout.
                    int tempIndex = resp.LastIndexOf('?');
                    index = tempIndex;
                    if (tempIndex != -1 && index > 0)
                    {
                        resp = resp.Remove(index - 1, 1);
                        resp = resp.Insert(index - 1, ((Char)e.BytesUnknown[0]).ToString(CultureInfo.InvariantCulture));
                    }
                    else
                        throw new System.TimeoutException();
                }
                else
                    throw new System.TimeoutException();


            }

        }


        /// <summary>
        /// Builds and opens the port from the connection settings. On success errorObj is null and
        /// Connected is true; on failure errorObj carries a ConnectionErrors entry with the
        /// exception message.
        /// </summary>
        private bool CreateCommunication(string port, uint baudrate, System.IO.Ports.Parity parity, out IDriveErrorObject errorObj)
        {
         

            string com = port;
            // A bare number gets the prefix, e.g. "5" becomes "COM5"; the check ignores case, so
            // "com5" is kept as given.
            if (!com.ToUpper().StartsWith("COM"))
            {
                com = "COM" + com;
            }
            _port = new SerialPort(com);
            // A baud rate of 0 falls back to 19200.
            _port.BaudRate = baudrate != 0 ? (int)baudrate : 19200;
            _port.Parity = parity;
            _port.StopBits = System.IO.Ports.StopBits.One;
            _port.WriteBufferSize = 1024;
            _port.ReadBufferSize = 65536;
       
            _port.NewLine = ";";
            _port.DataBits = 8;
            _port.Handshake = System.IO.Ports.Handshake.None;
    _port.ReadTimeout = 100;
    _port.WriteTimeout = 100;
            // Exception fallbacks make any non-ASCII byte raise DecoderFallbackException on reads,
            // which InternalSendCommand catches, and make writing non-ASCII text throw.
            _port.Encoding = Encoding.GetEncoding("us-ascii", new EncoderExceptionFallback(), new DecoderExceptionFallback()); 
            _port.ErrorReceived += new SerialErrorReceivedEventHandler(_port_ErrorReceived);
            try
            {
                _port.Open();
            }
            catch (System.IO.IOException e)
            {
                // An IOException on open leads to restarting the USB devices that match two
                // hardware-id patterns, then up to three reopen attempts. The IOException message
                // is reported only if those attempts also fail.
                CallDevcon(DevconResourcesHelper.GetRelevatDevconPath(), "restart *VID_03EB*Pid_6119* > \"C:\\Gallerex_restart.txt\"");
        

                CallDevcon(DevconResourcesHelper.GetRelevatDevconPath(), "restart *VID_2238* > \"C:\\Gallerex_restart.txt\"");
                if (!ReOpenSerialCommDevEx())
                {
                    errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.ConnectionErrors, e.Message);	
                    return false;
                }
               
            }
            catch (System.Exception e)
            {
                errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.ConnectionErrors,e.Message);
                return false;
            }

            errorObj = null;

            Connected = true;
            return true;

        }
        /// <summary>
        /// Shared by ReadComBinaryBH and the header-analyzer ReadComBinary, which each reset it at
        /// start and end, so overlapping calls on one instance would disturb each other's timing.
        /// </summary>
        Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Reads until at least size bytes have arrived. Once the timeout has passed, one more read
        /// is still allowed. The first read waits the full timeout and later reads wait 100 ms. A
        /// failed read returns false; with returnAllAnyway set, the bytes collected so far are returned.
        /// </summary>
        private bool ReadComBinary(out byte[] result, uint size, int timeout, bool returnAllAnyway = false)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            int currentTimeout = timeout;
            List<byte> data = new List<byte>();
            var retries = 1;

      
            while ((stopwatch.ElapsedMilliseconds < timeout || retries-- > 0))
            {
                // Each read asks for up to size bytes whatever is already held, so the total can
                // overshoot. For size 10 read as 6 then 8, 14 bytes arrive and the first 10 are
                // returned, unless returnAllAnyway keeps all 14.
                var bytes = ActuallyReadBinary(currentTimeout, size);
                if (bytes != null)
                    data = data.Concat(bytes).ToList();
                else
                {
                    result = returnAllAnyway ? data.ToArray() : new byte[] { };
                    return false;
                }
                if (data.Count >= size)
                {
                    if (returnAllAnyway)
                        result = data.ToArray();
                    else
                        result = data.Take((int)size).ToArray();
                    return true;
                }
                currentTimeout = 100;
                
                
            }

            if (returnAllAnyway)
                result = data.ToArray();
            else
                result = new byte[] { };
            return false;
        }

        private bool ReadComBinaryBH(out byte[] result, int timeout, int sizeHeaders, int echoSize)
        {
            // The first target is only the echo plus the header, because the payload size is
            // unknown until the header arrives.
            int readData = sizeHeaders + echoSize;
            // Uses the shared _stopwatch, which is reset here so each read starts timing from zero.
            _stopwatch.Reset();
            _stopwatch.Start();
            bool stop = false;
            int currentTimeout = timeout;
            result = new byte[] { };
            bool success = false;
            List<byte> data = new List<byte>();
            while (!stop)
            {
                var bytes = ActuallyReadBinary(currentTimeout, (uint)readData);
                if (bytes != null)
                    data = data.Concat(bytes).ToList();
                else
                {
                    result = new byte[] { };
                    return false;
                }

                if (data.Count >= sizeHeaders + echoSize)
                {
                    // The header is read after the echoed command, so readData counts echoSize
                    // too and the returned bytes begin with the echo.
                    var headers = GetHeaders(data.Skip(echoSize).ToList());
                    // Once the header is in, the expected total is the item count times the item
                    // size plus the header and the echo, e.g. 100 items of 4 bytes with a 12-byte
                    // header gives 412 plus the echo.
                    readData = headers.dataLength * headers.itemSize + sizeHeaders + echoSize;

                }
                if (data.Count >= readData)
                {
                    result = data.Take(readData).ToArray();
                    stop = true;
                    success=true;
                }
                else if (_stopwatch.ElapsedMilliseconds >= timeout)
                {
                    stop = true;
                    if (!success)
                    {
                        bytes = ActuallyReadBinary(100, (uint)readData);
                        if (bytes != null)
                            data = data.Concat(bytes).ToList();
                        else
                        {
                            result = new byte[] { };
                            return false;
                        }
                        if (data.Count >= readData)
                        {
                            result = data.Take(readData).ToArray();
                            success = true;
                        }

                    }

                }
                else
                    currentTimeout = 100;
            }
            _stopwatch.Reset();

            // True only when exactly readData bytes were taken; a timed-out read leaves result
            // empty.
            return result.Length == readData;

        }

        /// <summary>
        /// Decodes the 12-byte header: byte 0 is varType, byte 1 itemSize, bytes 2-5 an Int32
        /// dataLength, 6-7 an Int16 timeMultiplier and 8-11 a Single fFactor, all in the host's
        /// byte order through BitConverter. Fewer than 12 bytes throws ArgumentOutOfRangeException,
        /// which ReadBinaryBH turns into false.
        /// </summary>
        private BH_HEAD GetHeaders(List<byte> data)
        {
            BH_HEAD head;
            head.varType = data[0];
            head.itemSize = data[1];
            byte[] length = new byte[4];
            for (int i = 2,j=0; i < 6;i++,j++)
                length[j] = data[i];
            head.dataLength = BitConverter.ToInt32(length, 0);
            length = new byte[2];
            for (int i = 6, j = 0; i < 8; i++, j++)
                length[j] = data[i];
            head.timeMultiplier = BitConverter.ToInt16(length, 0);
            length = new byte[4];
            for (int i = 8, j = 0; i < 12; i++, j++)
                length[j] = data[i];
            head.fFactor = BitConverter.ToSingle(length, 0);
            return head;
        }
        /// <summary>
        /// Returns null on any failure, timeouts included. Callers treat null as an aborted read
        /// and drop any data already collected, unless a partial read was asked for.
        /// </summary>
        private byte[] ActuallyReadBinary(int timeout, uint maxSizeToRead)
        {
            try
            {
                byte[] buffer = new byte[maxSizeToRead];
                _port.ReadTimeout = timeout;
                // Read returns as soon as any bytes are available, so count can be anything from 1
                // up to maxSizeToRead.
                int count = _port.Read(buffer, 0, buffer.Length);
                return buffer.Take(count).ToArray();
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Sends the record text and maps the single reply byte: 'A' to 'F' each map to an
        /// acknowledgement, and anything else maps to Load_Fail. No reply within timeout makes
        /// ReadByte throw TimeoutException to the caller.
        /// </summary>
        internal void SendSimpliqRecords(string sstring, out SimpliqDownloadFirmwareAck ack,uint timeout)
        {
            _port.ReadTimeout = (int)timeout;
            _port.DiscardInBuffer();
            // Write(string) goes through the strict ASCII encoding, so a non-ASCII character
            // throws.
            _port.Write(sstring);
            var resp = (char)_port.ReadByte();
            switch (resp)
            {
                case 'A':
                    ack = SimpliqDownloadFirmwareAck.ACK;
                    break;
                case 'B':
                    ack = SimpliqDownloadFirmwareAck.NACK;
                    break;
                case 'C':
                    ack = SimpliqDownloadFirmwareAck.Load_Fail;
                    break;
                case 'D':
                    ack = SimpliqDownloadFirmwareAck.FLASH_ERR;
                    break;
                case 'E':
                    ack = SimpliqDownloadFirmwareAck.Load_State;
                    break;
                case 'F':
                    ack = SimpliqDownloadFirmwareAck.Load_Finish;
                    break;
                default:
                    ack = SimpliqDownloadFirmwareAck.Load_Fail;
                    break;



            }

        }

        internal USBCom()
        {
            // The port is not created here, so Connect must succeed before any send or read.
            Connected = false;
            _devconLockObj = new object();
        }

        /// <summary>
        /// Any error while unhooking or closing is swallowed, including the one from a null _port
        /// left by an earlier Disconnect, so calling it twice does no harm. Afterwards sends and
        /// reads fail until Connect runs again.
        /// </summary>
        public void Disconnect()
        {

            Connected = false;
            try
            {
                _port.ErrorReceived -= new SerialErrorReceivedEventHandler(_port_ErrorReceived);
                _port.Close();
            }
            catch
            {

            }
            _port = null;

        }

        /// <summary>
        /// Refuses to connect again while connected, and rejects missing info before any port is
        /// touched.
        /// </summary>
        public bool Connect(IDriveCommunicationInfo comInfo, out IDriveErrorObject errorObj)
        {
            if (Connected)
            {
                errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.ConnectionErrors, "Device already connected");
                return false;
            }
            if (comInfo == null)
            {
                errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.InvalidInputParameters, "CommunicationInfo is null");
                return false;
            }
            if (comInfo.SerialCommInfo == null)
            {
                errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.InvalidInputParameters, "CommunicationInfo.SerialCommInfo is null");
                return false;
            }
            return CreateCommunication(comInfo.SerialCommInfo.ComPort, comInfo.SerialCommInfo.Baudrate, comInfo.SerialCommInfo.Parity, out errorObj);
        }

        /// <summary>
        /// An InvalidOperationException on the first attempt triggers a device restart and one
        /// retry, whose exceptions reach the caller; timeouts are not retried.
        /// </summary>
        public void SendCommand(string command, out string response, int timeout)
        {
            var cmd = ConvertToCommandFormt(command);
            bool retry = false;
            try
            {
                InternalSendCommand(cmd, out response,timeout);

            }
            catch (InvalidOperationException)
            {
                //we might failed because the usb required to be restarted
                CallDevcon(DevconResourcesHelper.GetRelevatDevconPath(), "restart *VID_03EB*Pid_6119* >");

                CallDevcon(DevconResourcesHelper.GetRelevatDevconPath(), "restart *VID_2238* >");
                response = null;
                retry = true;
            }

            if(retry)
            {
                InternalSendCommand(cmd, out response,timeout);
            }
        }

        /// <summary>
        /// Sends the bytes as given, with no carriage return added, and waits for a ';'-terminated
        /// reply; any exception gives false and a null response.
        /// </summary>
        public bool SendBinary(byte[] data, int timeOut, out string response)
        {
            try
            {

                InternalSendCommand(data, out response, timeOut);
                return true;


            }
            catch (Exception )
            {
                response = null;
                return false;
            }
        }
        /// <summary>
        /// No echo length is subtracted here: the first sizeToRead bytes after the write are
        /// returned, whatever they contain.
        /// </summary>
        public bool ReadBinary(string command, uint sizeToRead, int timeOut, out byte[] Data)
        {
            try
            {


                _port.DiscardInBuffer();
                byte[] cmd = ConvertToCommandFormt(command);
                _port.Write(cmd, 0, cmd.Length);
                return ReadComBinary(out Data, sizeToRead, timeOut, false);

            }
            catch 
            {
                Data = new byte[] { };
                return false;
            }
           

        } 
        public ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data)
        {
            try
            {


                _port.DiscardInBuffer();
                byte[] cmd = ConvertToCommandFormt(command);
                _port.Write(cmd, 0, cmd.Length);
                // The echo is the command plus its carriage return, hence command.Length + 1.
                return ReadComBinary(out data,timeOut, headerAnalyzer, returnAlsoHeader, command.Length + 1); 

            }
            catch
            {
                data = new byte[] { };
                return ErrorType.CommandError;
            }
           

        }

        /// <summary>
        /// Reads an echo, a header and a payload whose size the analyzer works out from the header.
        /// </summary>
        private ErrorType ReadComBinary(out byte[] result, int timeout, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int echoSize)
        {
            int currDataSize = 0;
            int neededData = currDataSize + echoSize + headerAnalyzer.HeaderSize;
            _stopwatch.Reset();
            _stopwatch.Start();
            bool stop = false;
            int currentTimeout = timeout;
            result = new byte[] { };
            List<byte> data = new List<byte>();
            // left is how much to cut from the front: only the echo when the header is wanted,
            // otherwise the echo and the header.
            int left = returnAlsoHeader ? echoSize : echoSize + headerAnalyzer.HeaderSize;
            while (!stop)
            {
                var bytes = ActuallyReadBinary(currentTimeout, (uint)neededData);
                if (bytes != null)
                    data = data.Concat(bytes).ToList();
                else
                {
                    result = new byte[] { };
                    return ErrorType.Timeout;
                }
                //first data received - need to find out the amount of data to expect
                if (currDataSize == 0)
                {

                    // Until the echo and the header are both in, a reply ending in "?;" is taken
                    // as the drive rejecting the command.
                    if (data.Count >= neededData)
                    {
                        // The size is worked out once, when the first echo-and-header block is
                        // complete; if the analyzer returns 0 it is asked again on the next pass.
                        currDataSize = headerAnalyzer.CalculateActualSize(echoSize, data);
                        neededData = currDataSize + echoSize + headerAnalyzer.HeaderSize;

                    }
                    else if (data.Count > 1 && data[data.Count - 2] == '?' && data[data.Count - 1] == ';')
                        return ErrorType.CommandError;

                }
                // Completion waits for one byte beyond neededData. For echo 3, header 8 and
                // payload 100, neededData is 111, so 112 bytes are needed. Without the header, 100
                // bytes from offset 11 are returned; with it, 108 bytes from offset 3.
                if (data.Count >= neededData + 1)
                {
                    result = data.Skip(left).Take(neededData - left).ToArray();
                    stop = true;
                }
                else if (_stopwatch.ElapsedMilliseconds >= timeout)
                {
                    stop = true;
                    //this time lets try and wait all data if possible
                    bytes = ActuallyReadBinary(100, (uint)neededData);
                    if (bytes != null)
                        data = data.Concat(bytes).ToList();
                    else
                    {
                        result = new byte[] { };
                        return ErrorType.Timeout;
                    }

                    if (data.Count >= neededData + 1)
                    {
                        result = data.Skip(left).Take(neededData - left).ToArray();
                    }

                }
                else
                    currentTimeout = 100;
            }
            _stopwatch.Reset();

            // A timed-out read that still lacked neededData + 1 bytes leaves result empty and ends
            // here.
            if (result.Length != (neededData - left))
            {
                return ErrorType.Total_size_mismatch_during_read;
            }
            return ErrorType.AllOk;

        }
        /// <summary>
        /// Works like the fixed-size ReadBinary but keeps surplus bytes and, on failure, hands back
        /// whatever arrived.
        /// </summary>
        public bool ReadBinaryAllOrPartial(string command, uint sizeToRead, int timeOut, out byte[] Data)
        {
            try
            {


                _port.DiscardInBuffer();
                byte[] cmd = ConvertToCommandFormt(command);
                _port.Write(cmd, 0, cmd.Length);
                return ReadComBinary(out Data, sizeToRead, timeOut, true);

            }
            catch
            {
                Data = new byte[] { };
                return false;
            }
            

        }
        public bool ReadBinaryBH(string command, uint sizeHeadersToRead, int timeOut, out byte[] data)
        {
            try
            {


                _port.DiscardInBuffer();
                byte[] cmd = ConvertToCommandFormt(command);
                _port.Write(cmd, 0, cmd.Length);
                // The echo size again counts the command and its carriage return.
                return ReadComBinaryBH(out data, timeOut, (int)sizeHeadersToRead, command.Length + 1);

            }
            catch
            {
                data = new byte[] { };
                return false;
            }
            

        }

        #region IDisposable Members

        /// <summary>
        /// Disposing only disconnects, so Connect can still open the port again afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();
        }

        #endregion
    }
}
