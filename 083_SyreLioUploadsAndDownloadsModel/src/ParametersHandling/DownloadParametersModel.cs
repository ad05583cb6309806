/*
 * Reads a parameter file line by line and sends each line's commands over the communication link,
 * reporting progress, per-command errors and completion through events. StartDownload first counts
 * the file's lines to get a total, then for each line calls RunCommandLine, which splits it on ';'
 * and passes each piece to SendCommand, and then updates DownloadPrecent, whose setter raises
 * DownloadProgressEvent. Error paths set LastError before raising CheckErrorEvent, so handlers can
 * read LastError. CancelDownload is polled between lines, and SendSV and SendLD each send one
 * command after the same connection check.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
    public class DownloadParametersModel : ICommutable
    {
        /// <summary>
        /// Timeout used for every command sent from a file line; SendSV and SendLD pass their own
        /// 10000 instead.
        /// </summary>
        private const int TimeOut = 1500;                                                                                                  //time to verify
        private static readonly global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(DownloadParametersModel));

        public ICommunication iCommunication;
        public DownloadType _downType;
        private int _downloadPrecent;

        public event EventHandler CheckErrorEvent;

        public event EventHandler DownloadProgressEvent;

        public event EventHandler EndDownloadEvent;

        public ErrorItem LastError { get; set; }

        public AutoRestore AutoRestore { get; set; }

        public string FileNameParameters { get; set; }

        public int NumRow { get; set; }

        public string TargetName { get; set; }

        public string Caption { get; set; }

        public bool CancelDownload { get; set; }

        public bool CannotReadtheFile { get; set; }

        /// <summary>
        /// The setter stores the value before raising DownloadProgressEvent, so handlers read the
        /// new percentage.
        /// </summary>
        public int DownloadPrecent
        {
            get
            {
                return _downloadPrecent;
            }
            set
            {
                _downloadPrecent = value;
                if (DownloadProgressEvent != null)
                    DownloadProgressEvent(this, EventArgs.Empty);
            }
        }

        public ICommunication Communication { get { return iCommunication; } set { iCommunication = value; } }

        #region Start and End Download

        public bool StartDownload()
        {
            // Cleared first so that a cancel left over from an earlier run does not stop this one
            // at its first line.
            CancelDownload = false;

            try
            {
                // The first pass only counts lines to get the denominator for the percentage; for
                // example, 200 lines means each line adds half a percent, shown in integer steps.
                int allLines = 0;
                using (StreamReader readerAllLength = new StreamReader(FileNameParameters))
                {
                    while (readerAllLength.ReadLine() != null)
                        allLines++;
                    readerAllLength.Close();
                }

                int allLinesMax = allLines;
                allLines = 0;
                using (StreamReader reader = new StreamReader(FileNameParameters))
                {
                    string readLine;
                    while ((readLine = reader.ReadLine()) != null)
                    {
                        // Checked before each line, so a cancel takes effect after the current
                        // line and still raises EndDownloadEvent.
                        if (CancelDownload)
                            return EndDown();

                        if (!RunCommandLine(readLine))
                            return false;

                        SetPersentAndColor(ref allLines, allLinesMax);

                        // Lines containing "PP[" get an extra 500 ms pause after they are sent.
                        if (readLine.Contains("PP["))
                            Thread.Sleep(500);
                    }
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                // An exception with exactly this message returns false without raising
                // EndDownloadEvent; any other exception sets CannotReadtheFile and ends through
                // EndDown, which returns true.
                if (!e.Message.Equals("Thread was being aborted."))
                {
                    CannotReadtheFile = true;
                    return EndDown();
                }
                return false;
            }
            return EndDown();
        }
        /// <summary>
        /// A null or offline link sets LastError to the not-connected message, raises
        /// CheckErrorEvent and returns false.
        /// </summary>
        private bool CheckCommunication()
        {
            if ((iCommunication != null) && (iCommunication.IsOnline()))
                return true;
            LastError = new ErrorItem(TargetName, Resources.TargetNotConnectedError, true);
            if (CheckErrorEvent != null)
                CheckErrorEvent(this, EventArgs.Empty);
            return false;
        }

        /// <summary>
        /// Returns true once the command is sent; the reply and error outputs are not examined.
        /// </summary>
        public bool SendSV()
        {
            if (!CheckCommunication())
                return false;
            string bf, error;
            iCommunication.SendCommandCheckErr("SV", out error, out bf, 10000);
            return true;
        }

        public bool SendLD()
        {
            if (!CheckCommunication())
                return false;

            string bf, error;
            iCommunication.SendCommandCheckErr("LD", out error, out bf, 10000);
            return true;
        }

        /// <summary>
        /// An empty error string means success; otherwise the message is logged, traced and stored
        /// in LastError before CheckErrorEvent fires.
        /// </summary>
        private void CheckError(string command, string error)
        {
            if (!error.Equals(string.Empty))
            {
                var errorMsg = string.Format(Resources.ParameterFailedError, command, error);
                log.Debug(errorMsg);
                Trace.WriteLine("\n" + DateTime.Now + " " + errorMsg);                
                LastError = new ErrorItem(TargetName, errorMsg, true);
                if (CheckErrorEvent != null)
                    CheckErrorEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises EndDownloadEvent and always returns true, so callers report success for cancelled
        /// or unreadable runs too.
        /// </summary>
        private bool EndDown()
        {
            if (EndDownloadEvent != null)
                EndDownloadEvent(this, EventArgs.Empty);
            Thread.Sleep(5);
            return true;
        }

        private void SetPersentAndColor(ref int percent, int maxPercent)                             // Sets the Persent And Color
        {
            percent++;
            DownloadPrecent = percent * 100 / maxPercent;
            Thread.Sleep(2);
        }

        /// <summary>
        /// Lines starting with "%" are skipped before the connection check. For example, "A;B;"
        /// splits into three pieces, the trailing empty one is dropped, and A and B are sent in
        /// order.
        /// </summary>
        private bool RunCommandLine(string command)                                                 //Gets string command and runs it
        {

            if (command.StartsWith("%"))
                return true;

            if (!CheckCommunication())
                return false;

            string[] commands = command.Split(';');
            if (commands.Length > 1)
            {
                int len = commands.Length;
                if (commands[len - 1].Length == 0) --len;

                for (int i = 0; i < len; i++)
                {
                    if (commands[i].Length > 0)
                        if (commands[i].Length > 0)
                            SendCommand(commands[i]);
                }
            }
            else
                if (command.Length > 0)
                    SendCommand(command);
            return true;
        }

        private void SendCommand(string command)
        {
            // Unless AutoRestore is FileContents, any command containing "PP" or "AA" anywhere is
            // skipped.
            if (AutoRestore != AutoRestore.FileContents)
            {
                if (command.Contains("PP") || command.Contains("AA"))
                    return;
            }
            command = command.Trim();
            string err, error;

            iCommunication.SendCommandCheckErr(command, out err, out error, TimeOut);
            CheckError(command, error);
            return;
        }
        #endregion
    }
}
