using System.Collections.Generic;

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// List of parameters that need to be uploaded in special ways
    /// </summary>
    static class AdditionalParametersToUpload
    {
        /// <summary>
        /// Parameters relevant only for WS connection.
        /// </summary>
        internal static List<string> USBAndUDPComParameters = new List<string>()
            {
                "AA[10]",
                "AA[11]",
                "AA[12]",
                "AA[13]",
                "AA[14]",
                "AA[30]"
            };

        /// <summary>
        /// List of parameters that need to be handled separately.
        /// </summary>
        internal static List<string> SpecialParameters = new List<string>()
            {
                "PC[1]",
                "CA[41]",
                "CA[42]",
                "CA[43]",
                "CA[44]",
                "EA[1]",
                "RM"
            };
    }
}
