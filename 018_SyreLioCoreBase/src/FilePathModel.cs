using System.IO;

namespace SyreLio.Core.Base
{
    /// <summary>
    /// this model represents a file path
    /// </summary>
    public class FilePathModel
    {
        #region Constructor

        /// <summary>
        /// FilePathModel default constructor
        /// </summary>
        public FilePathModel() { }

        #endregion

        #region Properties

        #region FileName
        private string _fileName;

        /// <summary>
        /// The file name
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        #endregion //FileName

        #region FileNameWithoutExtension
        /// <summary>
        /// The file name, without the extension
        /// </summary>
        public string FileNameWithoutExtension
        {
            get
            {
                // Returns empty rather than null when FileName is unset; "report.xml" gives
                // "report".
                return !string.IsNullOrEmpty(FileName)
                           ? Path.GetFileNameWithoutExtension(FileName)
                           : string.Empty;
            }
        }

        #endregion FileNameWithoutExtension

        #region FilePath
        private string _filePath;

        /// <summary>
        /// The file path
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }
        #endregion //FilePath

        #region IsSaved
        /// <summary>
        /// True if the file was saved on te disk, false otherwise
        /// </summary>
        private bool _isSaved;

        /// <summary>
        /// Nothing in this class updates the flag when FileName or FilePath changes.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                _isSaved = value;
            }
        }
        #endregion //IsSaved

        #region FullPath

        /// <summary>
        /// The full path of the file
        /// </summary>
        public string FullPath
        {
            get
            {
                // Empty unless both parts are set; "c:\data" with "a.xml" gives "c:\data\a.xml",
                // and a rooted FileName replaces FilePath.
                return !string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(FileName)
                           ? Path.Combine(FilePath, FileName)
                           : string.Empty;
            }
        }

        #endregion //FullPath

        #endregion //Properties
    }
}
