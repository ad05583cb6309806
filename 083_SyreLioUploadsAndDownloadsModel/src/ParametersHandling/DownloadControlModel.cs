using SyreLio.Communication.Base;
using DraleLix.Drive.EASComponents;
using Common.Logging;
using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{   
    /// <summary>
    /// Class represents the Download control model
    /// </summary>
    public class DownloadControlModel : ControlLoadToolModelBase
    {
        private SingleAxisDownloadDialogModel _toolModel;

        /// <summary>
        /// Gets or sets the DownloadDialogModel tool model
        /// </summary>
        public SingleAxisDownloadDialogModel ToolModel
        {
            get
            {
                if (_toolModel == null)
                {
                    // Created lazily on first read, so the getter never returns null unless null
                    // was assigned and read back the same call.
                    _toolModel = new SingleAxisDownloadDialogModel();
                }
                return _toolModel;
            }
            set
            {
                _toolModel = value;
            }
        }
    }
}
