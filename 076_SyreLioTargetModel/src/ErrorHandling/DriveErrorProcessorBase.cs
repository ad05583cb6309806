using System;
using System.Linq;
using System.Text.RegularExpressions;
using SyreLio.Communication.Base;
using SyreLio.ErrorProcessing;

namespace SyreLio.Target.Model.ErrorHandling
{
    public abstract class DriveErrorProcessorBase
    {
        private static readonly Common.Logging.ILog log =  Common.Logging.LogManager.GetLogger(typeof (DriveErrorProcessorBase));

        /// <summary>
        /// Parse an error id given as the first number in a drive reply, or an int encoded string, into an int.
        /// </summary>
        /// <param name="reply">Error the error string from the drive.</param>
        /// <param name="command">The command whose echo is stripped from the start of the reply.</param>
        /// <param name="res">The int value of error id if succeeded.</param>
        /// <returns>True if succeeded, false otherwise.</returns>
        public static bool ParseDriveReply(string reply, string command, out int res)
        {
           // Strips the echoed command so its digits are not taken for the error id, as with "ER
           // 12" after command "ER".
           if (reply.TrimStart().StartsWith(command.Trim())) reply = reply.TrimStart().Substring(command.Trim().Length);
           // A plain number such as " 42" parses directly; otherwise the first run of digits is
           // used.
           if (!Int32.TryParse(reply, out res))
           {
               // Takes the first digit run, as in "Err 17 at 3" giving 17; a run too large for int
               // fails in TryParse.
               string regex =  @"\D*(?<errorId>\d+)\D*";
               Regex rx = new Regex(regex);

               if (rx.IsMatch(reply))
               {
                   string drvErr = rx.Match(reply).Result("${errorId}");
                   bool errIDFail = false;
                   if (drvErr != null)
                   {
                       if (!Int32.TryParse(drvErr, out res))
                       {
                           errIDFail = true;
                       }
                   }
                   else
                   {
                       errIDFail = true;
                   }

                   if (errIDFail)
                   {
                       log.Error("CreateErrorFromDriveErrorString failed, error id is not int");
                       return false;
                   }
               }
               else
               {
                   log.Error("CreateErrorFromDriveErrorString failed, error id is not int");
                   return false;
               }
           }

           return true;
        }

        /// <summary>
        /// A reply that is neither an unsigned int nor a double, or a null reply, gives an empty
        /// string. The call waits up to 4000 for the reply.
        /// </summary>
        internal string getParameterValue(TargetModel target, string command)
        {
            string sRes = null;
            target.SendCommand(command, out sRes, 4000);
            uint d;
            if(UInt32.TryParse(sRes,out d))
                return sRes;
            else
            {
                double u;
                if(Double.TryParse(sRes, out u))
                    return sRes;
                return String.Empty;
            }
        }

        public abstract void CreateErrorFromDriveErrorId(string err, string command, out DeviceErrorMessage message,
                                                         TargetDevices.SingleAxisTargetModel target);
        /// <returns>true if successfull Drive MF Error handling, false if not.</returns>
        public abstract bool DriveMFErrorAnalyze(ref string error, ref string details, ref string resolution, ref string codeId,
            ref UInt32 encoderSocket, TargetModel target, UInt32 res, out bool dialogResetButtonRequired);
    }
}
