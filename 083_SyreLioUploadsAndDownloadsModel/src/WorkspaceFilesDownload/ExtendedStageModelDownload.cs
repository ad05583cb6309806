namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// Represents a stage in the download process's progress bar
    /// </summary>
    public class ExtendedStageModelDownload : StageModelDownload
    {
        #region Private Members
        /// <summary>
        /// Failure flags that change silently; they raise no property notification, so bindings
        /// will not refresh from them.
        /// </summary>
        private bool _currentPartError;
        private bool _processFailed;
        #endregion

        #region Constructor
        public ExtendedStageModelDownload(){}

        public ExtendedStageModelDownload(DownloadStageEnum stage) : base(stage) { }
        #endregion

        #region Public Properties
        
        /// <summary>
        /// Indicates current operation has failed
        /// </summary>
        public bool CurrentPartError
        {
            get { return _currentPartError; }
            set { _currentPartError = value; }
        }

        /// <summary>
        /// Indicates process has failed
        /// </summary>
        public bool ProcessFailed
        {
            get { return _processFailed; }
            set { _processFailed = value; }
        }
     
        /// <summary>
        /// Indicates stage process has failed
        /// </summary>
        override public bool Error
        {
            get { return base.Error; }
            set 
            { 
                base.Error = value;
                CurrentPartError=value;
            }
        }


        #endregion
    }
}
