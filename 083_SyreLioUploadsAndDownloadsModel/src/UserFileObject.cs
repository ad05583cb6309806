using System;

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// One user file listed on the GMAS (one line of its directory listing), offered for upload.
    /// </summary>
    public class UserFileObject
    {
        /// <summary>Permission flags as listed, for example "-rw-r--r--".</summary>
        public string Permissions { get; set; }

        /// <summary>Size as listed, with its unit ("1024B").</summary>
        public string FileSzie { get; set; }

        public DateTime Date { get; set; }

        public string FileName { get; set; }
    }
}
