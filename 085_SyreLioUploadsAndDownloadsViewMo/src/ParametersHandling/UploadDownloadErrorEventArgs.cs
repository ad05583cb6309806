/*
 * Wraps one ErrorItem as event arguments; it is set in the constructor and handlers can only read
 * it.
 */
using System;

using SyreLio.UploadsAndDownloads.Model;

namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    public class UploadDownloadErrorEventArgs : EventArgs
    {
        public UploadDownloadErrorEventArgs(ErrorItem error)
        {
            Error = error;
        }

        public ErrorItem Error { get; private set; }
    }
}
