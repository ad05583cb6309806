using System.Linq;

namespace SyreLio.Communication.Base
{
    #region IUpDownCheckContents

    /// <summary>
    ///Interface for Upload and Download checking activity
    /// </summary>
    public interface IUpDownCheckContents
    {
        /// <summary>
        /// Checks The contents check if the object has been changed before downloading 
        /// not storing at the pc and copying the file from the pc before uploading
        /// </summary>
        /// <returns>The result of the check IF Nothing has been changed the returned result is True</returns>
        bool CheckContents();
    }
    #endregion
}
