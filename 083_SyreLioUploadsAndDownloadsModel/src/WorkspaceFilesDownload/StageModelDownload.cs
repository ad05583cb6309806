/*
 * Tracks one download stage for a progress display: which stage it is, whether it is chosen to
 * run, and whether it has been downloaded. DownloadThisPhase starts true, and changing it fires
 * DownloadThisPhaseChanged after the property notification.
 */
using System;
using SyreLio.Tools.Model;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// Represents a stage in the download process's progress bar
    /// </summary>
    public class StageModelDownload : StageModelBase
    {
        private DownloadStageEnum _stage;
        private bool _phaseDownloaded;

        private bool _downloadThisPhase = true;
        /// <summary>
        /// This is a public delegate field, not an event, so assigning with = drops any handlers
        /// already attached.
        /// </summary>
        public EventHandler DownloadThisPhaseChanged;

        /// <summary>
        /// The parameterless constructor leaves Stage at the enum's default value.
        /// </summary>
        public StageModelDownload() { }

        public StageModelDownload(DownloadStageEnum stage) { Stage = stage; }

        public DownloadStageEnum Stage
        {
            get { return _stage; }
            set
            {
                if (_stage != value)
                {
                    _stage = value;
                    OnPropertyChanged("Stage");
                }
            }
        }

        public bool DownloadThisPhase
        {
            get { return _downloadThisPhase; }
            set
            {
                if (_downloadThisPhase != value)
                {
                    _downloadThisPhase = value;
                    OnPropertyChanged("DownloadThisPhase");
                    if (DownloadThisPhaseChanged != null)
                    { DownloadThisPhaseChanged(this, EventArgs.Empty); }
                }
            }
        }

        public bool PhaseDownloaded
        {
            get { return _phaseDownloaded; }
            set
            {
                if (_phaseDownloaded != value)
                {
                    _phaseDownloaded = value;
                    OnPropertyChanged("PhaseDownloaded");
                }
            }
        }

        public override string ToString()
        {
            // Returns the enum member's name, so a stage displays as its identifier.
            return Stage.ToString();
        }
    }
}
