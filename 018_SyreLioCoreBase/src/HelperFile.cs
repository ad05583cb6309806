using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace SyreLio.Core.Base
{
    /// <summary>
    /// Helper file class
    /// </summary>
    public static class HelperFiles
    {
        /// <summary>
        /// Calcualtes the new fiel name according to the requierd file type to find
        /// </summary>
        /// <param name="newFileName">The file name</param>
        /// <param name="fileSuffix">the file prefix, prefered the extension (splitted with a dot)</param>
        /// <param name="fileModel">The file mode: 
        /// File path (calculated with the path string reource and a new temp name)
        /// The file name (calculated with the given name)
        /// AutoFileNameSuffix (calculated from the highest number in the file of this type+1, unless the user supplied a prefix in advance)
        /// </param>
        /// <example>
        /// The file {filePath = "c:\mydir", newFileName = "log", fileSuffix = ".xml", filemoel.Filename = <see cref="string.Empty"/>) 
        /// will be calculated
        /// </example>
        public static void NewFile(string newFileName, string fileSuffix, HelperFileModel fileModel)
        {
            int newIndex = 0;
            // Without an existing folder the stored counter is used directly, without the +1
            // applied below.
            if (!string.IsNullOrEmpty(fileModel.FilePath) && Directory.Exists(fileModel.FilePath))
            {

                // The wildcard matches any text between the base name and the suffix; middles that
                // are not numbers are skipped by the parse below.
                var file = Directory.GetFiles(fileModel.FilePath, newFileName + "*" + fileSuffix);
                var indexedFileSuffixes = new List<int>();
                foreach (var item in file)
                {
                    // Get the suffix number within the file.
                    var itemNum = item.Replace(Path.Combine(fileModel.FilePath, newFileName), string.Empty).Replace(fileSuffix, string.Empty);
                    int itemIndex = 0;
                    // Only remainders that parse as integers count; leading zeros are accepted, so
                    // "07" counts as 7.
                    if (int.TryParse(itemNum, out itemIndex))
                    {
                        indexedFileSuffixes.Add(itemIndex);
                    }
                }

                // Take the highest existing index
                if (indexedFileSuffixes.Count > 0)
                {
                    var max = indexedFileSuffixes.Max();
                    newIndex = max;
                }

                // Get the newIndex
                if (fileModel.CounterForFolder > 0 && newIndex < fileModel.CounterForFolder)
                {
                    newIndex = fileModel.CounterForFolder;
                }
                else
                {
                    fileModel.CounterForFolder = newIndex;
                }

                // One past the highest; files log01 and log03 with counter 0 give index 4, and the
                // counter ends at 4.
                newIndex++;
            }
            else
            {
                newIndex = fileModel.CounterForFolder;
            }

            // Runs in both branches; with no folder and counter 5, the name ends in 05 and the
            // counter becomes 6.
            fileModel.CounterForFolder++;

            // set the new file name
            var newFileNameSufix = newIndex.ToString().PadLeft(2, '0');
            // PadLeft only pads below 10, so 7 gives "07" and 123 stays "123"; fileSuffix is not
            // appended to FileName.
            fileModel.FileName = newFileName + newFileNameSufix;
        }
    }

    /// <summary>
    /// Helper file model
    /// </summary>
    public class HelperFileModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filePath">The sotred file path</param>
        /// <param name="fileName">The file name</param>
        /// <param name="counterForFolder">The counter for the specific folder, from the stored folder index</param>
        public HelperFileModel(string filePath, string fileName, int counterForFolder)
        {
            FilePath = filePath;
            FileName = fileName;
            CounterForFolder = counterForFolder;
        }

        /// <summary>
        /// Counter for the folder where the file should be completed
        /// </summary>
        public int CounterForFolder { get; set; }

        /// <summary>
        /// The file path
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The stored file name
        /// </summary>
        public string FileName { get; set; }
    }
}
