/*
 * Appends timestamped lines to a text log and reads them back, with every public operation
 * serialized on one lock object. The path constructor opens the file immediately. Otherwise the
 * caller sets Path and then calls Open. Until a writer exists, Print does nothing, so messages
 * logged before Open, after Close or after a failed open are dropped rather than raising. The file
 * is opened for append with read-write sharing, which lets Read open a second handle on it while
 * the writer is still live.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace UninstallEAS
{
    public class LogHelper
    {
        /// <summary>
        ///   Locker
        /// </summary>
        protected readonly object Locker;

        protected Stream FileStream;
        /// <summary>
        /// IsOpened tests this field alone, and OpenFile leaves both stream fields set or both
        /// null.
        /// </summary>
        protected StreamWriter StreamWriter;

        /// <summary>
        /// Path
        /// </summary>
        public string Path { get; set;}

        public LogHelper()
        {
            Locker = new object();
        }

        public LogHelper(string path) : this()
        {
            this.Open(path);
        }

        /// <summary>
        /// Try to open file
        /// </summary>
        public bool Open()
        {
            lock (Locker)
            {
                if (OpenFile(this.Path))
                {
                    Print($"Open Session { this.Path } ");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool Open(string path)
        {
            this.Path = path;
            return this.Open();
        }

        /// <summary>
        /// Close Log
        /// </summary>
        public void Close()
        {
            lock (Locker)
            {
                Print($"Close Session");
                CloseFile();
            }
        }
        /// <summary>
        /// Log file Opened
        /// </summary>
        public bool IsOpened
        {
            get
            { lock (Locker) {return (StreamWriter != null); }}
        }

        /// <summary>
        /// Print into log
        /// </summary>
        public void Print(string message)
        {
            lock (Locker)
            {
                if (!IsOpened)
                    return;

                this.StreamWriter.WriteLine("{0} {1}", GetDateTime(), message);
                // Flushing after each line keeps the file complete even if the process ends
                // without reaching Close.
                this.StreamWriter.Flush();
            }
        }

        /// <summary>
        /// Print in log of condition is true
        /// </summary>
        public void PrintIf(bool condition, string message)
        {
            lock (Locker)
            {
                if (!IsOpened || !condition)
                    return;

                Print(message);
            }
        }

        /// <summary>
        /// Read entire log file data
        /// </summary>
        /// <returns>The entire log file data</returns>
        public List<string> Read()
        {
            lock (Locker)
            {
                // Null comes back both when the log is closed and when ReadFile fails, so callers
                // cannot tell the two cases apart.
                return (!IsOpened) ? null : ReadFile();
            }
        }

        protected bool OpenFile(string path)
        {
            try
            {
                // Append creates a missing file and positions at its end; FileShare.ReadWrite lets
                // ReadFile and other processes open the file at the same time.
                this.FileStream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                this.StreamWriter = new StreamWriter(FileStream);
            }
            catch
            {
                // Resetting both fields keeps IsOpened false after any failure in this block.
                FileStream = null;
                StreamWriter = null;
                return false;
            }

            return true;
        }

        protected void CloseFile()
        {
            if (this.StreamWriter != null)
            {
                // Flushing before Close gets buffered text into the file; the null checks make a
                // second Close harmless.
                this.StreamWriter.Flush();
                this.StreamWriter.Close();
                this.StreamWriter = null;
            }

            if (this.FileStream != null)
            {
                this.FileStream.Close();
                this.FileStream = null;
            }
        }

        private List<string> ReadFile()
        {
            try
            {
                List<string> rtv = new List<string>();
                // This is a separate read handle that starts at the beginning of the file and does
                // not disturb the append writer.
                using (Stream fileStream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            rtv.Add(reader.ReadLine());
                        }
                    }
                }
                return rtv;
            }
            catch
            {
                return null;
            }
        }

        public static string GetDateTime()
        {
            DateTime date = DateTime.Now;
            // Parts are not zero-padded and milliseconds follow a colon, so 9 h 5 min 3 s 7 ms
            // gives 9:5:3:7.
            return date.Year + "." + date.Month + "." + date.Day +
                " " + date.Hour + ":" + date.Minute + ":" + date.Second + ":" + date.Millisecond;
        }

        public static string GetTime()
        {
            DateTime date = DateTime.Now;
            // Uses the same time layout as GetDateTime, without the date part.
            return date.Hour + ":" + date.Minute + ":" + date.Second + ":" + date.Millisecond;
        }
    }
}
