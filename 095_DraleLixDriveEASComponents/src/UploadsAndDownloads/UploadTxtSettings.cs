using System.Collections.Generic;

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// Represnts the settings for a upload operation to a .txt file.
    /// </summary>
    public class UploadTxtSettings
    {
        /// <summary>
        /// Never null. Each two-letter name is looked up with the first matching filter, so
        /// duplicates after it are ignored.
        /// </summary>
        private List<ParametersFilter> _paramFilters = new List<ParametersFilter>();
        private bool _createFoEXml;
        private bool _stopOnError;
        /// <summary>
        /// When LD fails, the upload stops before any parameter is read.
        /// </summary>
        private bool _loadToRAM;
        /// <summary>
        /// If set to true an xml file will be created with the parameters that are arranged automatically as FoE downloaded.
        /// </summary>
        public bool CreateFoEXml
        {
            get { return _createFoEXml; }
            set { _createFoEXml = value; }
        }
        /// <summary>
        /// If an error accoured and this parameter is true the operation will end immediately.
        /// </summary>
        public bool StopOnError
        {
            get { return _stopOnError; }
            set { _stopOnError = value; }
        }
        /// <summary>
        /// A filters collection that will be used to arrange simple arrays.
        /// If it's empty the simple arrays will be uploaded completely.
        /// </summary>
        public List<ParametersFilter> Filters { get { return _paramFilters; } }
        /// <summary>
        /// If set to true an LD command will be issued in order to load the saved parameters to ram before the upload operation starts.
        /// </summary>
        public bool LoadToRAM
        {
            get { return _loadToRAM; }
            set { _loadToRAM = value; }
        }
    }
}
