/*
 * Releases the drive's free socket number from three selector variables and then from its paired
 * CA slot. It reads CA[68], CA[69] and a reference variable that depends on the firmware version.
 * Each of these that holds the free socket number is written back to 0. Then CA[socket+40] is
 * cleared when it reads 8. Reads go through GetValueFromDrive, and every send uses the drive
 * timeout from the current general settings. Any failed read or write ends the method early.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// SineResetAction
    /// </summary>
    public class SineResetAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SineResetAction));
        /// <summary>
        /// Single axis target module to be used
        /// </summary>
        public SingleAxisTargetModel TargetModel { get; set; }

        /// <summary>
        /// Holds the name of the reference variable chosen on each run, CA[70] or CA[26]; it is
        /// read again when that variable is cleared.
        /// </summary>
        private string _currentRefCommandName;
        /// <summary>
        /// Execute drive command
        /// </summary>
        public void Execute()
        {
            log.Info("Sine Reset");
            if (TargetModel != null)
            {
                if (TargetModel.Connected)
                {
                    // Only a known firmware version below GantrySineSweepEnabled selects CA[70]; a
                    // null version falls to CA[26].
                    if (TargetModel.FirmwareMainVersion != null &&
                        TargetModel.FirmwareMainVersion < NotationConventions.GantrySineSweepEnabled)
                    {
                        _currentRefCommandName = "CA[70]";
                    }
                    else
                    {
                        _currentRefCommandName = "CA[26]";
                    }

                    // Socket numbers of 1 or less skip all reads and writes.
                    if (TargetModel.FreeSocketNumber > 1)
                    {
                        string respond;
                        string devError;
                        
                        // All three values are read before any write, so a failed read leaves the
                        // drive unchanged.
                        string enable1 = GetValueFromDrive("CA[68]");
                        if (enable1 == null)
                        {
                            return;
                        }
                        
                        string enable2 = GetValueFromDrive("CA[69]");
                        if (enable2 == null)
                        {
                            return;
                        }

                        string enable3 = GetValueFromDrive(_currentRefCommandName);
                        if (enable3 == null)
                        {
                            return;
                        }

                        // Matching is an exact string comparison with the socket number's ToString
                        // text, so a reply with padding or another number format is not cleared.
                        if (enable1 == TargetModel.FreeSocketNumber.ToString())
                        {   
                            if (!TargetModel.SendCommandCheckErr("CA[68]=0", out respond, out devError, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                            {
                                return;
                            }
                        }
                        
                        if (enable2 == TargetModel.FreeSocketNumber.ToString())
                        {
                            if (!TargetModel.SendCommandCheckErr("CA[69]=0", out respond, out devError, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                            {
                                return;
                            }
                        }
                        if (enable3 == TargetModel.FreeSocketNumber.ToString())
                        {
                            if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=0", out respond, out devError, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                            {
                                return;
                            }
                        }


                        // The paired slot is 40 above the socket number; socket 3, for example,
                        // reads and may clear CA[43].
                        string freeNumberInString = (TargetModel.FreeSocketNumber + 40).ToString();
                        if (!TargetModel.SendCommandCheckErr("CA[" + freeNumberInString + "]", out respond, out devError, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                        {
                            return;
                        }

                        // Only the exact reply "8" clears the slot; the result of this last write
                        // is not checked.
                        if (respond == "8")
                        {
                            TargetModel.SendCommandCheckErr("CA[" + freeNumberInString + "]=0", out respond, out devError, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the drive's reply text for a variable, or null when the send fails, so callers
        /// treat null as a failed read.
        /// </summary>
        private string GetValueFromDrive(string variableName) 
        {
            string respond;
            string devError;
            if (!TargetModel.SendCommandCheckErr(variableName, out respond,
                                                       out devError,
                                                       EASApplicationContext.GetInstance().CurrentSettingsModel.
                                                           GeneralSettings.DriveTimeout))
            {
                return null;
            }
            return respond;
        }

    }
}
