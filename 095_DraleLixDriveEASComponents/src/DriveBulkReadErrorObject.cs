using System.Linq;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Carries error details for a bulk read from drives, adding the failing command to the shared
    /// error fields.
    /// </summary>
    public class DriveBulkReadErrorObject : IDriveErrorObject
    {
        #region CTOR's
        public DriveBulkReadErrorObject()
        { }
        /// <summary>
        /// Copies only the four error fields from the source; problematicCommand stays null and
        /// must be set separately.
        /// </summary>
        public DriveBulkReadErrorObject(IDriveErrorObject errorObj)
        {
            ErrorCode = errorObj.ErrorCode;
            ErrorDescription = errorObj.ErrorDescription;
            LibraryErrorDescription = errorObj.LibraryErrorDescription;
            LibraryErrorCode = errorObj.LibraryErrorCode;
        }
        #endregion

        #region Properties
        /// <summary>
	    /// This property will hold any error code that has been return from the
	    /// command
	    /// </summary>
	    public int ErrorCode
        {get;internal set;}
	    /// <summary>
	    /// This property will hold any error code that has returned from the function itself.
	    /// </summary>
        public int LibraryErrorCode
        {get;internal set;}
	    /// <summary>
	    /// This property will hold any description from the returning error from the 
        /// command 
	    /// </summary>
        public string ErrorDescription
        { get;internal set; }
	    /// <summary>
	    /// This property will hold any description from the returning error from the 
	    /// funciton itself
	    /// </summary>
        public string LibraryErrorDescription
        { get;internal set; }
        #endregion

        /// <summary>
        /// Holds the command that failed during the bulk read; setters are internal, so only this
        /// library fills it.
        /// </summary>
        public string problematicCommand
        { get; internal set; }
    }
}
