using SyreLio.Core.Base.Interfaces;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// One line found by the search model: the file, the line (from 1) and column (from 0) where
    /// the searched text starts, and the line's text. As an <see cref="ILocationInFile"/> it is
    /// published with GoToLineNotification so the editor jumps to it. An empty path marks the
    /// "not found" entry.
    /// </summary>
    public class SearchResult : ILocationInFile
    {
        public SearchResult(string path, uint lineNumber, uint column, string text)
        {
            Path = path;
            LineNumber = (int)lineNumber;
            Column = (int)column;
            Text = text;
        }

        public string Path { get; set; }

        public int LineNumber { get; set; }

        public int Column { get; set; }

        public string Text { get; set; }

        public string FileName
        {
            get { return string.IsNullOrEmpty(Path) ? string.Empty : System.IO.Path.GetFileName(Path); }
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Path))
                return Text;
            return string.Format("{0}({1}): {2}", Path, LineNumber, Text);
        }
    }
}
