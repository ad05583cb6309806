using System.Linq;

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// Represnts the settings for a download operation from a .txt file.
    /// </summary>
    public class DownloadTxtSettings
    {
        /// <summary>
        /// Default is the enum's zero value; only DoNotReatin causes PP and AA lines to be skipped.
        /// </summary>
        private DownloadComTxtParamsType _retainCommunicationParams;
        /// <summary>
        /// False keeps sending the following lines after a parameter is rejected. A communication
        /// failure always stops the run.
        /// </summary>
        private bool _stopOnError;
        /// <summary>
        /// Has no effect when the connection has no personality model loaded.
        /// </summary>
        private bool _filterParametersByPersonality;
        /// <summary>
        /// After saving, LD is always sent as well, even when SV fails.
        /// </summary>
        private bool _saveToFlash;
        /// <summary>
        /// Determines whether the communication parameters PPxx or AAxx are ignored during a download operation.
        /// </summary>
        public DownloadComTxtParamsType RetainCommunicationParams
        {
            get { return _retainCommunicationParams; }
            set { _retainCommunicationParams = value; }
        }
        /// <summary>
        /// If a error will be accoured and this parameter is true the operation will stop.
        /// </summary>
        public bool StopOnError
        {
            get { return _stopOnError; }
            set { _stopOnError = value; }
        }
        /// <summary>
        /// If set to true the operation will filter parameters that are not in personality
        /// </summary>
        public bool FilterParametersByPersonality
        {
            get { return _filterParametersByPersonality; }
            set { _filterParametersByPersonality = value; }
        }
        /// <summary>
        /// If set to true the operation will save the parameters to flash after download completed and reload the parameters to ram.
        /// </summary>
        public bool SaveToFlash
        {
            get { return _saveToFlash; }
            set { _saveToFlash = value; }
        }
    }
}
