/*
 * Holds one message produced during compilation, identified by an Id fixed at construction, and
 * renders it as a single line from its response kind, path, message, line and error code.
 */
using System.IO;
using DraleLix.Drive.EASComponents.Properties;


namespace DraleLix.Drive.EASComponents.DriveCompiler
{
    public class CompileResponse
    {


        public CompileResponse(int id)
        {
            // -1 means there is no line number, and ToString then leaves the line out of the
            // source suffix.
            Line = -1;
            Id = id;
        }

        public ResponseType Response { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public int Line { get; set; }
        public int ErrorCode { get; set; }

        public override string ToString()
        {
            string strResponse = string.Empty;
            string strSource = string.Empty;

            // The suffix depends on which values are set: a line other than -1 together with a
            // non-zero code uses both, otherwise whichever one is set, and neither gives an empty
            // suffix.
            if (Line != -1 && ErrorCode != 0)
            {
                strSource = string.Format(LibraryErrorDescriptions.LineErrorCode, Line, ErrorCode);
            }
            else if (Line != -1)
            {
                strSource = string.Format(LibraryErrorDescriptions.Line, Line);
            }
            else if (ErrorCode != 0)
            {
                strSource = string.Format(LibraryErrorDescriptions.ErrorCode, ErrorCode);
            }

            if (Response == ResponseType.Error)
            {
                strResponse = LibraryErrorDescriptions.Error;
            }

            // Only the file name of Path is shown, so a path ending in "\src\main.x" appears as
            // 'main.x'.
            return string.IsNullOrEmpty(Path)
                ? string.Format("{0}  {1} {2}", strResponse, Message, strSource)
                : string.Format("{0} '{1}' {2} {3} ", strResponse, ShortPath(Path), Message, strSource);
        }

        private string ShortPath(string path)
        {
            return System.IO.Path.GetFileName(path);
        }
        public object ExtraData { get; set; }


        /// <summary>
        /// specifies message is from which stage of compilation
        /// </summary>
        public string Tag { get; set; }

        public int Id { get; private set; }


    }
}
