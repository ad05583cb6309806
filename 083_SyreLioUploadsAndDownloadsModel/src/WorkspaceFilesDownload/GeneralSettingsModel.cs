/*
 * Keeps four on/off choices for which parts of a download run, and all of them start on. Changing
 * any of them raises its property change, then the page's dirty notification, then
 * SelectedPhaseChanged, in that order. Setting a flag to its current value triggers none of these.
 */
using System;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class GeneralSettingsModel : WFDPageModelBase
    {
        private bool _isFirmware = true;
        private bool _isParametersHandling = true;
        private bool _isUserPrograms = true;
        private bool _isGmasUserFiles = true;

        /// <summary>
        /// This is a public delegate field rather than an event. Outside code can invoke it, and
        /// assigning with = replaces every handler already attached. The setters call it only when
        /// it is not null.
        /// </summary>
        public EventHandler SelectedPhaseChanged;

        public bool IsFirmware
        {
            get { return _isFirmware; }
            set
            {
                // For example, turning IsFirmware from true to false raises "IsFirmware", marks
                // the page dirty and fires SelectedPhaseChanged once. Setting it to false a second
                // time does nothing.
                if (_isFirmware != value)
                {
                    _isFirmware = value;
                    OnPropertyChanged("IsFirmware");
                    OnDirtyChanged();
                    if (SelectedPhaseChanged != null)
                    { SelectedPhaseChanged(this, EventArgs.Empty); }
                }
            }
        }

        public bool IsParametersHandling
        {
            get { return _isParametersHandling; }
            set
            {
                if (_isParametersHandling != value)
                {
                    _isParametersHandling = value;
                    OnPropertyChanged("IsParametersHandling");
                    OnDirtyChanged();
                    if (SelectedPhaseChanged != null)
                    { SelectedPhaseChanged(this, EventArgs.Empty); }
                }
            }
        }

        public bool IsUserPrograms
        {
            get { return _isUserPrograms; }
            set
            {
                if (_isUserPrograms != value)
                {
                    _isUserPrograms = value;
                    OnPropertyChanged("IsUserPrograms");
                    OnDirtyChanged();
                    if (SelectedPhaseChanged != null)
                    { SelectedPhaseChanged(this, EventArgs.Empty); }
                }
            }
        }

        public bool IsGmasUserFiles
        {
            get { return _isGmasUserFiles; }
            set
            {
                if (_isGmasUserFiles != value)
                {
                    _isGmasUserFiles = value;
                    OnPropertyChanged("IsGmasUserFiles");
                    OnDirtyChanged();
                    if (SelectedPhaseChanged != null)
                    { SelectedPhaseChanged(this, EventArgs.Empty); }
                }
            }
        }
    }
}
