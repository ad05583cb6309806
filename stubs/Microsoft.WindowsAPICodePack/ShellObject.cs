// Stand-in for Microsoft.WindowsAPICodePack.Shell: an item of the file system named by its path.
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellObject
    {
        private ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        /// <summary>Full path of the file or folder.</summary>
        public string ParsingName { get; private set; }

        /// <summary>Throws FileNotFoundException when no file or folder has that path.</summary>
        public static ShellObject FromParsingName(string parsingName)
        {
            string full = Path.GetFullPath(parsingName);
            if (!File.Exists(full) && !Directory.Exists(full))
                throw new FileNotFoundException("No file or folder at this path.", full);
            return new ShellObject(full);
        }
    }
}
