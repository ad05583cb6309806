/*
 * Wraps a failed drive exchange in an exception that records the communicating object, the inner
 * exception, the command sent, the raw response, the drive's error code and text, and a library
 * error code and text. Both constructors are private, so instances come only from the static Throw
 * overloads, and each of those throws and never returns normally. The shorter overloads look up
 * the library description in the LibraryErrorCodes enum through EnumHelper.GetDescription. Every
 * recorded value is then exposed through read-only properties.
 */
using System;
using DraleLix.Drive.EASComponents.Properties;
namespace DraleLix.Drive.EASComponents
{
    public class DDLException : Exception
    {
        private DDLException(IDriveCommunication sender, Exception core, string command, string response, int errCode, string errDescription, int libErrCode, string libErrDescription)
        {
            _sender = sender;
            _coreException = core;
            _cmd = command;
            _response = response;
            _errCode = errCode;
            _errorDescription = errDescription;
            _libErrorCode = libErrCode;
            // libErrDescription must not be null, because Trim is called on it; the drive's own
            // description is stored untrimmed.
            _libErrorDescription = libErrDescription.Trim();
        }

        /// <summary>
        /// Stores no descriptions, so ErrorDescription and LibraryErrorDescription stay null for
        /// instances built by this constructor.
        /// </summary>
        private DDLException(IDriveCommunication sender, Exception core, string command, string response, int errCode, int libErrCode)
        {
            _sender = sender;
            _coreException = core;
            _cmd = command;
            _response = response;
            _errCode = errCode;
            _libErrorCode = libErrCode;
        }


        public static void Throw(IDriveCommunication sender, Exception core, string command, string response, int errCode, string errDescription, int libErrCode, string libErrDescription)
        {
            throw new DDLException(sender, core, command, response, errCode, errDescription, libErrCode, libErrDescription);
        }

        public static void Throw(IDriveCommunication sender, Exception core, string command, string response, int errCode, int libErrCode)
        {

            // The int code is cast to LibraryErrorCodes to look up its description, and the drive
            // description is passed as an empty string rather than null.
            throw new DDLException(sender, core, command, response, errCode, string.Empty, libErrCode, EnumHelper.GetDescription((LibraryErrorCodes)libErrCode));
        }

        public static void Throw(IDriveCommunication sender,string command, LibraryErrorCodes libErrCode)
        {

            // For errors raised by the library itself: there is no inner exception and no
            // response, and -1 is passed as the drive error code.
            DDLException.Throw(sender, null, command, string.Empty, -1, string.Empty,(int)libErrCode, EnumHelper.GetDescription(libErrCode));
        }

        IDriveCommunication _sender;
        Exception _coreException;
        string _cmd;
        string _response;
        int _errCode;
        int _libErrorCode;
        string _libErrorDescription;
        string _errorDescription;

        public IDriveCommunication Sender
        {
            get
            {
                return _sender;
            }
        }
        public Exception CoreException
        {
            get
            {
                return _coreException;
            }
        
        }

        public string Command
        {
            get
            {
                return _cmd;
            }
        
        }

        public string Response
        {
            get
            {
                return _response;
            }

           
        }

        public int ErrorCode
        {
            get
            {
                return _errCode;
            }

           
        }

        public int LibraryErrorCode
        {
            get
            {
                return _libErrorCode;
            }

           
        }

        public string LibraryErrorDescription
        {
            get
            {
                return _libErrorDescription;
            }


        }

        public string ErrorDescription
        {
            get 
            { 
                return _errorDescription; 
          
            }
        }
    }
}
