/*
 * Carries a drive error code and a library error code, each with a description, and chooses which
 * pair to show to a user. Factory methods fill one pair and leave the other at 0 and empty, and a
 * DDLException can be copied in. The setters are internal, so code outside the assembly only reads
 * the values. GetRelevantDescription, which ToString also uses, prefers the drive pair whenever
 * its code is positive.
 */
using DraleLix.Drive.EASComponents.Properties;


namespace DraleLix.Drive.EASComponents
{
    public class DriveErrorObject : IDriveErrorObject
    {
        private int _errorCode;
        private int _libraryErrorCode;
        private string _errorDescription;
        private string _libraryErrorDescription;

        /// <summary>
        /// Leaves both codes at 0 and both descriptions null until the internal setters or a
        /// factory assign them.
        /// </summary>
        public DriveErrorObject()
        { }

        /// <summary>
        /// Copies all four values from the exception unchanged.
        /// </summary>
        public DriveErrorObject(DDLException exception)
        {
            ErrorCode = exception.ErrorCode;
            ErrorDescription = exception.ErrorDescription;
            LibraryErrorCode = exception.LibraryErrorCode;
            LibraryErrorDescription = exception.LibraryErrorDescription;
        }

        /// <summary>
        /// Fills only the drive pair; LibraryErrorCode is 0, so GetRelevantDescription picks the
        /// drive branch as long as errorCode is positive.
        /// </summary>
        public static DriveErrorObject CreateDriveErrorObject(int errorCode, string errorDescription)
        {
            return new DriveErrorObject
            {
                ErrorCode = errorCode,
                ErrorDescription = errorDescription,
                LibraryErrorCode = 0,
                LibraryErrorDescription = string.Empty
            };
        }

        public static DriveErrorObject CreateDriveLibraryErrorObject(int libraryErrorCode, string libraryErrorDescription)
        {
            return new DriveErrorObject
                   {
                       ErrorCode = 0,
                       ErrorDescription = string.Empty,
                       LibraryErrorCode = libraryErrorCode,
                       LibraryErrorDescription = libraryErrorDescription
                   };
        }

        /// <summary>
        /// Casts the enum to its integer value and delegates to the int overload.
        /// </summary>
        public static DriveErrorObject CreateDriveLibraryErrorObject(LibraryErrorCodes libraryErrorCode, string libraryErrorDescription)
        {
            return CreateDriveLibraryErrorObject((int)libraryErrorCode, libraryErrorDescription);
        }

        /// <summary>
        /// The description comes from the enum's GetDescription, so callers only need to pass the
        /// code.
        /// </summary>
        public static DriveErrorObject CreateDriveLibraryErrorObject(LibraryErrorCodes libraryErrorCode)
        {
            return new DriveErrorObject
            {
                ErrorCode = 0,
                ErrorDescription = string.Empty,
                LibraryErrorCode = (int)libraryErrorCode,
                LibraryErrorDescription = libraryErrorCode.GetDescription()
            };
        }

        /// <summary>
        /// Fills the same values as the enum overload above but builds a DriveBulkReadErrorObject.
        /// </summary>
        public static DriveBulkReadErrorObject CreateDriveBulkReadErrorObject(LibraryErrorCodes libraryErrorCode)
        {
            return new DriveBulkReadErrorObject
            {
                ErrorCode = 0,
                ErrorDescription = string.Empty,
                LibraryErrorCode = (int)libraryErrorCode,
                LibraryErrorDescription = libraryErrorCode.GetDescription()
            };
        }

        /// <summary>
        /// The four properties are plain wrappers over the backing fields; the internal setters
        /// restrict assignment to this assembly.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
            internal set
            {
                _errorCode = value;
            }
        }

        public int LibraryErrorCode
        {
            get
            {
                return _libraryErrorCode;
            }
            internal set
            {
                _libraryErrorCode = value;
            }
        }

        public string ErrorDescription
        {
            get
            {
                return _errorDescription;
            }
            internal set
            {
                _errorDescription = value;
            }
        }

        public string LibraryErrorDescription
        {
            get
            {
                return _libraryErrorDescription;
            }
            internal set
            {
                _libraryErrorDescription = value;
            }
        }

        /// <summary>
        /// Includes all four values whichever of them are set, unlike GetRelevantDescription.
        /// </summary>
        public string FullString()
        {
            return string.Format("Drive error code: {0}, drive error description: {1}, library error code: {2}, " +
                                 "library error description: {3}", ErrorCode, ErrorDescription, LibraryErrorCode, LibraryErrorDescription);
        }

        /// <summary>
        /// Get ready to print description or open message to user from IDriveErrorObject
        /// </summary>
        /// <returns>Readable Description</returns>
        public string GetRelevantDescription()
        {
            // A positive ErrorCode selects the drive branch: code 5 with a blank description gives
            // the DriveError text followed by 5, and a non-blank description is appended after ":
            // ". A zero or negative code falls to the library branch. That branch uses
            // LibraryErrorDescription, or, when it is blank, the description of LibraryErrorCode
            // cast to LibraryErrorCodes.
            return ErrorCode > 0
                       ? string.IsNullOrWhiteSpace(ErrorDescription)
                             ? string.Format("{0} {1}",
                                             LibraryErrorDescriptions.DriveError,
                                             ErrorCode)
                             : string.Format(
                                 "{0} {1}: {2}",
                                 LibraryErrorDescriptions.DriveError,
                                 ErrorCode,
                                 ErrorDescription)
                       : string.IsNullOrWhiteSpace(LibraryErrorDescription)
                             ? string.Format("{0} {1}",
                                             LibraryErrorDescriptions.LibraryError,
                                             ((LibraryErrorCodes) LibraryErrorCode).GetDescription())
                             : string.Format(
                                 "{0} {1}",
                                 LibraryErrorDescriptions.LibraryError,
                                 LibraryErrorDescription);
        }

        public override string ToString()
        {
            return GetRelevantDescription();
        }
    }
}
