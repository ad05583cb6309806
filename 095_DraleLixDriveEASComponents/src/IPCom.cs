using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Diagnostics;


using BH_HEAD = DraleLix.Drive.EASComponents.Recording.BH_HEAD;

namespace DraleLix.Drive.EASComponents 
{
    /// <summary>
    /// Base for IP transports: subclasses provide the socket; this class builds the text command
    /// framing and the reply reading loops.
    /// </summary>
    internal abstract class IPCom: IComType, IDisposable
    {
        #region Fields

        protected Stopwatch _stopwatch = new Stopwatch();

        protected bool _connected;

        internal IPCom()
        {
            Connected = false;
        }
        
        /// <summary>
	    /// True if connected to device, otherwise false.
	    /// </summary>
        public bool Connected
        {
            get
            {
                return _connected;
            }
            private set
            {
                _connected = value;
            }
        }

        #endregion

        #region IComType

        /// <inheritdoc />
	    /// <summary>
	    /// Disconnects from device.
	    /// </summary>
        public void Disconnect()
        {
	        // Marked disconnected before the socket closes so a failing close still leaves the
	        // object reusable; close errors are ignored.
	        Connected = false;
	        try
	        {
				InternalDisconnect();
	        }
	        catch { }
        }

	    /// <inheritdoc />
	    /// <summary>
	    /// Connects to device by given communication information.
	    /// </summary>
	    /// <param name="comInfo"> Communication information of device.</param>
	    /// <param name="errorObj"> Error description object</param>
	    /// <returns>True if succeeded, otherwise false.</returns>
        public bool Connect(IDriveCommunicationInfo comInfo, out IDriveErrorObject errorObj)
        {
	        if (comInfo == null)
	        {
		        errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(8, "CommunicationInfo is null");
		        return false;
	        }
	        if (comInfo.IPCommInfo == null)
	        {
		        errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(8, "CommunicationInfo.IPCommInfo is null");
		        return false;
	        }
	        // A second Connect is refused rather than reopening the socket.
	        if (Connected)
	        {
		        errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(11, "Device already connected");
		        return false;
	        }
	        if (!SocketConnet(comInfo.IPCommInfo.Address, comInfo.IPCommInfo.HostAddress, comInfo.IPCommInfo.Port))
	        {
		        errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(11, "Destination unreachable");
		        return false;
	        }

            errorObj = null;
	        Connected = true;
            return Connected;
        }

        /// <summary>
        /// Performs the abstract socket connection.
        /// </summary>
        /// <param name="addr"> Drive IP address.</param>
        /// <param name="localAddr">Our IP address.</param>
        /// <param name="port">Port number for connection.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
        protected abstract bool SocketConnet(IPAddress addr, IPAddress localAddr, ushort port);
        
        /// <summary>
        /// Performs the abstract socket disconnect.
        /// </summary>
        protected abstract void InternalDisconnect();


        /// <inheritdoc />
        /// <summary>
        /// Sends a command to device and expect reading return value.
        /// </summary>
        /// <param name="command"> A command to send to the device.</param>
        /// <param name="response"> Value return from device.</param>
        /// <param name="timeout"> Timeout for sending the command.</param>
        public void SendCommand(string command, out string response, int timeout)
	    {
		    // Not connected returns an empty reply silently instead of throwing.
		    response = string.Empty;

		    if (!Connected)
				return;

		    string error;
		    bool succeed = WriteComString(command, out error, timeout);
		    if (!succeed)
			    throw new Exception(error);

		    // The reply length is ignored here, so a timeout yields a partial or empty response
		    // with no error.
		    ReadComString(out response, timeout);
        }

        /// <inheritdoc />
	    /// <summary>
	    /// Sends binary command to device.
	    /// </summary>
	    /// <param name="data"> The binary command to send to drive.</param>
        /// <param name="timeOut"> Timeout for command response.</param>
	    /// <param name="response"> The drive return value.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
	    public bool SendBinary(byte[] data, int timeOut, out string response)
	    {
		    // On write failure response holds the write error text; after a successful write it is
		    // overwritten with the reply.
		    if (WriteBinData(data, out response, timeOut))
		    {
			    var canRead = ReadComString(out response, timeOut) > 0;
			    if (canRead)
					return true;
			    response = string.Empty;
				return false;
		    }
			return false;
	    }

        /// <summary>
        /// Writes a binary data to drive.
        /// </summary>
        /// <returns>True if succeeded, otherwise false.</returns>
        protected abstract bool WriteBinData(byte[] data, out string error, int timeout);


        #endregion
		 
		#region string handshake

        /// <summary>
        /// writes a string terminated by a carriage return to the device
        /// </summary>
        /// <returns>True if succeeded, otherwise false.</returns>
        /// <param name="str"> The command.</param>
        /// <param name="error"> The error occurred.</param>
        /// <param name="timeout">the maximum time to read or write from socket</param>
        private bool WriteComString(string str, out string error, int timeout)
        {
	        if (string.IsNullOrEmpty(str))
	        {
				error = "Input is empty";
				return false;
	        }
			var data = str.ToCharArray();
            // One byte per char plus a trailing carriage return; chars above 255 are truncated by
            // the cast, e.g. "AB" becomes 3 bytes 'A','B','\r'.
            var bytes = new byte[data.Length + 1];
            int i = 0;
            for (i = 0; i < data.Length; i++)
	        {
                bytes[i] = (byte)data[i];
	        }
            bytes[i] = (byte)'\r';

            return WriteBinData(bytes, out error, timeout);
		}  
  
        /// <summary>
        /// reads an answer from "DA" and copies it to a given pointer
        /// </summary>
        /// <returns>number of characters read</returns>
        /// <param name="str"> The return value.</param>
        /// <param name="timeout">the maximum time to read or write from socket</param>
        private int ReadComString(out string str, int timeout)
	    {
		    // The shared stopwatch makes concurrent reads on one instance interfere; it is reset
		    // at the end of each read.
		    _stopwatch.Start();
		    bool finish = false;
		    bool eol = false;
		    int readTimeOut = timeout;
		    str = string.Empty;
		    while (!finish)
		    {
			    str += ActuallyRead(readTimeOut);
			    // A reply ends at the first ';'; anything after it in the same chunk is dropped.
			    if (!string.IsNullOrEmpty(str) && str.Contains(';'))
			    {
				    str = str.Substring(0, str.IndexOf(';')+1);
				    finish = true;
				    eol = true;
			    }
			    else if (_stopwatch.ElapsedMilliseconds >= timeout)
			    {
				    finish = true;
				    if (!eol)
				    {
					    str += ActuallyRead(100); //if string finished and ';' not found yet there is a chance that 
					    // the thread scheduler disrupted - to avoid it, finish this function quickly checking for a new read
					    if (!string.IsNullOrEmpty(str) && str.Contains(';'))
					    {
						    str = str.Substring(0, str.IndexOf(';')+1);
						    eol = true;
					    }
				    }
			    }
			    else
			    {
				    // The first read waits the full timeout, later reads only 100 ms, so the
				    // overall wait stays close to timeout.
				    readTimeOut = 100;//if there is still timeout then give it small timeout in order to not break the socket
			    }
		    }
		    _stopwatch.Reset();
            return str.Length;
	    }

        #endregion

        /// <param name="timeout">the maximum time to wait for the socket (i.e. continue by using thread.join(timeout)</param>
        protected abstract string ActuallyRead(int timeout);
		protected abstract byte[] ActuallyReadBinary(int timeout);

        protected abstract void ClearSocketBuffer();

        #region binary
         /// <summary>
        /// reads a binary answer of a given size
        /// </summary>
        /// <returns>True if the requested size was read, otherwise false.</returns>
        /// <param name="result"></param>
        /// <param name="size"></param>
        /// <param name="timeout">the maximum time to read or write from socket</param>

        private bool  ReadComBinary(out byte[] result, uint size, int timeout, bool returnAllAnyway = false)
        {
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
		    int readTimeOut = timeout;
			List<byte> resultStream = new List<byte>();
		    int retries = 1; // read every 100 ms no more than retries
			// retries gives one extra 100 ms read after the timeout has elapsed, so a reply
			// arriving right at the deadline is still collected.
			while (stopwatch.ElapsedMilliseconds < timeout || retries-- > 0)
	        {

				var data = ActuallyReadBinary(readTimeOut);
				if (data != null)
					resultStream = resultStream.Concat(data).ToList();
				// Without returnAllAnyway the result is cut to exactly size bytes; extra bytes are
				// discarded.
				if (resultStream.Count >= (int)size)
				{
					if (returnAllAnyway)
						result = resultStream.ToArray();
					else
							result = resultStream.Take((int)size).ToArray();
				    return true;

				}
				readTimeOut = 100;//if there is still timeout then give it small timeout in order to not break the socket

			}
			if (returnAllAnyway)
				result = resultStream.ToArray();
			else
				result = new byte[] { };
			return false;
        }
        
		/// <summary>
        /// reads an answer from binary response "BH" and copies it to a given pointer
        /// </summary>
        /// <returns>True if the whole response was read, otherwise false.</returns>
        /// <param name="result"> The return value.</param>
        /// <param name="timeout">the maximum time to read or write from socket</param>
        private bool ReadComBinaryBH(out byte[] result, int timeout, int sizeHeaders, int echoSize)
	    {
			// size begins as the echo plus header length and grows once the header is parsed, to
			// dataLength * itemSize + sizeHeaders + echoSize.
			int size = sizeHeaders + echoSize;
		    _stopwatch.Start();
		    bool finish = false;
		    bool end = false;
		    int readTimeOut = timeout;
			result = new byte[] {};
		    List<byte> resultStream = new List<byte>();
			while (!finish)
		    {
				var data = ActuallyReadBinary(readTimeOut);
				if (data != null)
					resultStream = resultStream.Concat(data).ToList();
				if (resultStream.Count >= sizeHeaders + echoSize)
				{
					// The command echo precedes the header, so it is skipped before decoding; e.g.
					// dataLength 10 and itemSize 4 with a 12-byte header give size 52 plus the echo.
					BH_HEAD headers = GetHeaders(resultStream.Skip(echoSize).ToList());
			
					size = (headers.dataLength) * headers.itemSize + sizeHeaders + echoSize;
				}
				if (resultStream.Count >= size)
				{
					result = resultStream.Take(size).ToArray();
					finish = true;
				    end = true;
			    }
			    else if (_stopwatch.ElapsedMilliseconds >= timeout)
			    {
				    finish = true;
				    if (!end)
				    {
						data = ActuallyReadBinary(100);
						if (data != null)
							resultStream = resultStream.Concat(data).ToList();
						if (resultStream.Count >= size)
						{
							result = resultStream.Take(size).ToArray();
							end = true;
						}
				    }
			    }
			    else
			    {
				    readTimeOut = 100;//if there is still timeout then give it small timeout in order to not break the socket
			    }
		    }
		    _stopwatch.Reset();
            // True only when exactly the computed size was collected.
            return result.Length == size;
	    }

        private ErrorType ReadComBinary(out byte[] result, int timeout, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int echoSize)
        {

            int actualResultSize = 0;
            int resultStreamSize = actualResultSize + echoSize + headerAnalyzer.HeaderSize;

	        _stopwatch.Start();
		    bool finish = false;
	        int readTimeOut = timeout;
			result = new byte[] {};
	        List<byte> resultStream = new List<byte>();
            // The echo is always stripped; the header is kept only when returnAlsoHeader is set.
            int startingIndex = returnAlsoHeader ? echoSize : echoSize + headerAnalyzer.HeaderSize;
			while (!finish)
	        {
				var data = ActuallyReadBinary(readTimeOut);
				if (data != null)
					resultStream = resultStream.Concat(data).ToList();
                // The real payload size is known only after the header arrives; until then, a
                // trailing "?;" means the drive rejected the command.
                if (actualResultSize == 0)
                {
                    if (resultStream.Count >= resultStreamSize)//. if first read- check what actual result size is  
                    {
                        actualResultSize = headerAnalyzer.CalculateActualSize(echoSize, resultStream);
        					resultStreamSize = actualResultSize + echoSize + headerAnalyzer.HeaderSize;
                    }
                    else if ((resultStream.Count > 1) && (resultStream[resultStream.Count - 2] == '?') && (resultStream[resultStream.Count - 1] == ';'))//command error- we didn't get the expected response size
                    {
                        _stopwatch.Reset();
                        return ErrorType.CommandError;
                    }
                }
                // One byte more than the counted size is required, so a read never completes until
                // a byte past the payload arrives.
                if (resultStream.Count >= resultStreamSize + 1)
				{
					result = resultStream.Skip(startingIndex).Take(resultStreamSize - startingIndex).ToArray();
					finish = true;
	            }
                else if (this._stopwatch.ElapsedMilliseconds >= timeout)
			    {
				    finish = true;
				    data = ActuallyReadBinary(100);
				    if (data != null)
						resultStream = resultStream.Concat(data).ToList();
                    if (resultStream.Count >= resultStreamSize + 1)
				    {
					    result = resultStream.Skip(startingIndex).Take(resultStreamSize - startingIndex).ToArray();
				    }
			    }
			    else
			    {
				    readTimeOut = 100;//if there is still timeout then give it small timeout in order to not break the socket
			    }
		    }
		    _stopwatch.Reset();
            // Any short or missing result, including a timeout, is reported as a size mismatch.
            if (result.Length != resultStreamSize - startingIndex)
            {
                return ErrorType.Total_size_mismatch_during_read;
            }
            return ErrorType.AllOk;
        }
		#endregion


		/// <summary>
		/// Header layout: byte 0 type, byte 1 item size, bytes 2-5 data length, 6-7 time
		/// multiplier, 8-11 float factor, decoded in machine byte order by BitConverter; needs at
		/// least 12 bytes.
		/// </summary>
		private BH_HEAD GetHeaders(List<byte> data)
		{
			BH_HEAD header;
			header.varType = data[0];
			header.itemSize = data[1];

			byte[] byteArray = new byte[4] { 0, 0, 0, 0 };
			for (int i = 2, j = 0; i < 6; i++, j++)
			{
				byteArray[j] = data[i];
			}
			header.dataLength = BitConverter.ToInt32(byteArray, 0);

			byteArray = new byte[2] { 0, 0 };
			for (int i = 6, j = 0; i < 8; i++, j++)
			{
				byteArray[j] = data[i];
			}
			header.timeMultiplier = BitConverter.ToInt16(byteArray, 0);

			byteArray = new byte[4] { 0, 0, 0, 0 };
			for (int i = 8, j = 0; i < 12; i++, j++)
			{
				byteArray[j] = data[i];
			}
			header.fFactor = BitConverter.ToSingle(byteArray, 0);
			return header;
		}

		#region ICommon

	    public ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data)
	    {
		    string error;
		    if (!WriteComString(command, out error, timeOut))
		    {
			    data = null;
				return ErrorType.CommandError;
		    }
		    // Echo size is the command length plus the carriage return added by WriteComString.
		    var retVal = ReadComBinary(out data, timeOut, headerAnalyzer, returnAlsoHeader, command.Length + 1);

		    return retVal;

	    }

		public bool ReadBinary(string command, uint SizeToRead, int TimeOut, out byte[] Data)
        {
	        string error;
	        if (!WriteComString(command, out error, TimeOut))
	        {
		        Data = null;
		        return false;
	        }
            var result = ReadComBinary(out Data, SizeToRead, TimeOut);
            return result;
        }

        public bool ReadBinaryAllOrPartial(string command, uint SizeToRead, int TimeOut, out byte[] Data)
        {
	        string error;
	        if (!WriteComString(command, out error, TimeOut))
	        {
		        Data = null;
		        return false;
	        }
            var result = ReadComBinary(out Data, SizeToRead, TimeOut, true);
            return result;
        }
	   
		public bool ReadBinaryBH(string command, uint sizeHeadersToRead, int timeOut, out byte[] data)
	    {
		    string error;
		    if (!WriteComString(command, out error, timeOut))
		    {
			    data = null;
				return false;
		    }
		    return ReadComBinaryBH(out data, timeOut, (int)sizeHeadersToRead, command.Length + 1);
	    }

	    #endregion

		#region IDisposable
		/// <inheritdoc />
		/// <summary>
		/// Disconnects.
		/// </summary>
		public void Dispose()
	    {
		    Disconnect();
	    }
		#endregion
    }

}
