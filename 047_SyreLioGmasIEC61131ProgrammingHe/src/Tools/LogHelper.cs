using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// A plain text log file: Open starts appending to a file, Print adds time-stamped lines, Read
    /// returns the file's lines. Made with a path, it reads an existing log without opening it.
    /// </summary>
    public class LogHelper
    {
        private readonly object sync = new object();
        private StreamWriter writer;

        public LogHelper()
        {
        }

        public LogHelper(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// The current time as "HH:mm:ss".
        /// </summary>
        public static string GetTime()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// The current date and time as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string GetDateTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Closes any file already open and appends to the given one from now on; false when it
        /// cannot be opened.
        /// </summary>
        public bool Open(string path)
        {
            lock (sync)
            {
                CloseWriter();
                Path = path;
                try
                {
                    var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    writer = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true };
                    return true;
                }
                catch (Exception)
                {
                    writer = null;
                    return false;
                }
            }
        }

        public void Close()
        {
            lock (sync)
            {
                CloseWriter();
            }
        }

        /// <summary>
        /// Appends "date time message" to the open file; nothing happens when no file is open.
        /// </summary>
        public void Print(string message)
        {
            lock (sync)
            {
                if (writer == null)
                {
                    return;
                }

                writer.WriteLine("{0} {1}", GetDateTime(), message);
            }
        }

        public void PrintIf(bool condition, string message)
        {
            if (condition)
            {
                Print(message);
            }
        }

        /// <summary>
        /// The lines of the log file, or null when there is no file or it cannot be read.
        /// </summary>
        public List<string> Read()
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(Path) || !File.Exists(Path))
                {
                    return null;
                }

                try
                {
                    var lines = new List<string>();
                    using (var stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lines.Add(line);
                        }
                    }

                    return lines;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private void CloseWriter()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }
    }
}
