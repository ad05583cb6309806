/*
 * Turns a drive's error reply into a filled DeviceErrorMessage by looking its codes up in the
 * drive personality for the target. CreateErrorFromDriveErrorId parses the reply into an error
 * code and copies that code's entry. It then passes the entry's ErrorRefCmd to
 * FindDescriptionResolution, which sends that command to the drive and reads the reply through the
 * extended-error ("EE") or exception-code ("MF") tables. Each matched entry can name a further
 * command, so the lookup recurses until an entry has none, a lookup fails or a reply won't parse.
 * DriveMFErrorAnalyze enters the same chain from a known MF value. Any failed lookup replaces the
 * message with a "see the documentation" text.
 */
using System;
using System.Linq;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.Properties;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using SyreLio.Controller.Command;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;
using Common.Logging;

namespace SyreLio.Target.Model.ErrorHandling
{
    /// <summary>
    /// This class convert driver failures in ErrorMessages.
    /// </summary>
    internal class PlatDriveErrorProcessor : DriveErrorProcessorBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PlatDriveErrorProcessor));

        public override void CreateErrorFromDriveErrorId(string errorId, string cmd, out DeviceErrorMessage deviceErrorMessage, SingleAxisTargetModel trg)
        {
            int errorCode = 0;

            // The message starts as an error with the generic drive-error title; later steps
            // overwrite details, resolution and code, and only MF entries or
            // PleaseSeeTheDocumentation replace the title.
            deviceErrorMessage = new DeviceErrorMessage
                    {
                        IsError = true,
                        ErrorMessage = DriveErrorsList.DriveError
                    };

            // When no code can be parsed from the reply, a default message quoting cmd is returned
            // and no personality is consulted.
            if (!ParseDriveReply(errorId, cmd, out errorCode))
            {
                deviceErrorMessage.CodeID = "Default";
                deviceErrorMessage.Details = string.Format(DriveErrorsList.DriveNoErrorCodeDetails, cmd);
                deviceErrorMessage.Resolution = DriveErrorsList.DriveResolution;
                return;
            }

            // The `as` cast yields null for a personality that isn't a drive personality, which is
            // then handled the same as a missing one.
            DrivePersonalityModel personality = PersonalitiesRepository.Instance.GetPersonality(trg) as DrivePersonalityModel;

            if (personality == null || personality.ErrorCodes.ContainsKey(errorCode) == false)
            {
                // A missing personality and a missing code both produce the documentation text
                // with "EC" and the code; only the log severity differs.
                PleaseSeeTheDocumentation(deviceErrorMessage, "EC", errorCode.ToString());

                if (personality == null)
                    log.Fatal("[PlatDriveErrorProcessor] Personality is null");
                else
                    log.Error("[PlatDriveErrorProcessor] personality.ErrorCodes[" + errorCode + "] doesn't exist.");
                return;
            }

            deviceErrorMessage.CodeID = personality.ErrorCodes[errorCode].CodeId;
            deviceErrorMessage.Details = personality.ErrorCodes[errorCode].Description;
            deviceErrorMessage.Resolution = personality.ErrorCodes[errorCode].Resolution;
            // DeviceFamilyType is set only on this success path.
            deviceErrorMessage.DeviceFamilyType = DeviceFamilyType.Drive;
            // If the entry's reference command is null or under two characters, the fields set
            // above stay as they are.
            FindDescriptionResolution(personality, trg, deviceErrorMessage, personality.ErrorCodes[errorCode].ErrorRefCmd);
        }

        /// <summary>
        /// Sends errorRefCmd to the drive and refines errMsg from the reply, with the command's
        /// first two characters choosing how the reply is read. It returns with errMsg unchanged
        /// when the command is too short, the send fails on a single-axis target, a network reply
        /// isn't an unsigned number, or the target is neither kind.
        /// </summary>
        public void FindDescriptionResolution(DrivePersonalityModel personality, TargetModel target, DeviceErrorMessage errMsg, string errorRefCmd)
        {
            if (errorRefCmd == null)
                return;

            errorRefCmd = errorRefCmd.Trim();
            // Substring(0, 2) below needs at least two characters.
            if (errorRefCmd.Length < 2)
                return;

            string response;
            string err;
            var trg = target as SingleAxisTargetModel;
            if (trg != null)
            {
                bool success = trg.SendCommandCheckErr(errorRefCmd, out response, out err, 500);
                // A failed send only logs the drive's error text.
                if (!success)
                {
                    log.Error("Error executing drive command " + errorRefCmd + " , the drive error:" + err);
                    return;
                }
            }
            else if (target is GMASNetworkTargetModel)
            {
                target.SendCommand(errorRefCmd, out response, 500);

                uint res;
                // On a network target, a reply that isn't an unsigned number ends the lookup.
                if(!uint.TryParse(response, out res))
                {
                    return;
                }
            }
            else
            {
                log.Error("Can't find out what the description and resolution is because the function FindDescriptionResolution supports only SingleAxisTargetModel , GMASNetworkTargetModel.");
                return;
            }

            int extendedErrIndex;
            uint mfResult;
            string ecStr = errorRefCmd.Substring(0, 2); //Get the first two letter.
            switch (ecStr)
            {
                case "EE":
                    // For EE commands, the reply is the row index into the extended-error table.
                    if (!Int32.TryParse(response, out extendedErrIndex))
                    {
                        log.Error("[PlatDriveErrorProcessor] Can't parse what we got back from the drive (" + response + ") the command executed " + errorRefCmd);
                        PleaseSeeTheDocumentation(errMsg, errorRefCmd, response);
                        return;
                    }
                    else
                    {
                        // go to the ecCodes in the personality and match the errorRefCmd= DriveCompiler. enum 
                        int ecNumIn = DraleLix.Drive.EASComponents.DriveCompiler.Utils.GetEnumIndex(errorRefCmd);
                        // GetEnumIndex maps the whole command text to a table number; -1 means the
                        // command is unknown.
                        if (ecNumIn == -1)
                        {
                            log.Error("[PlatDriveErrorProcessor] Can't figure out the enum index of ``" + errorRefCmd + "``");
                            PleaseSeeTheDocumentation(errMsg, errorRefCmd, response);
                            return;
                        }

                        if (personality.ExtendedErrors.ContainsKey(ecNumIn) == false)
                        {
                            log.Error("[PlatDriveErrorProcessor] personality.ExtendedErrors[" + ecNumIn + "] doesn't exist.");
                            PleaseSeeTheDocumentation(errMsg, errorRefCmd, response);
                            return;
                        }

                        // The lookup has two levels: for example, a command with enum index 7 and
                        // a drive reply of "3" reads ExtendedErrors[7][3].
                        if (personality.ExtendedErrors[ecNumIn].ContainsKey(extendedErrIndex) == false)
                        {

                            log.Error("[PlatDriveErrorProcessor] personality.ExtendedErrors[" + ecNumIn + "][" + extendedErrIndex + "] doesn't exist.");
                            PleaseSeeTheDocumentation(errMsg, errorRefCmd, response);
                            return;
                        }
                        errMsg.Details = personality.ExtendedErrors[ecNumIn][extendedErrIndex].Description;
                        errMsg.Resolution = personality.ExtendedErrors[ecNumIn][extendedErrIndex].Resolution;
                        errMsg.CodeID = personality.ExtendedErrors[ecNumIn][extendedErrIndex].CodeId;
                        // The matched entry can chain to another command, so details may be
                        // refined again.
                        FindDescriptionResolution(personality, target, errMsg, personality.ExtendedErrors[ecNumIn][extendedErrIndex].ErrorRefCmd);

                        return;
                    }
                case "MF": //to check if the result of error bit is 0
                    // The MF reply is read as an exception code and resolved by
                    // GetErrorDetailsMfCommand, which also recurses.
                    if (!UInt32.TryParse(response, out mfResult))
                    {
                        log.Error("[PlatDriveErrorProcessor] Can't parse what we got back from the drive (" + response + ") the command executed " + errorRefCmd);
                        PleaseSeeTheDocumentation(errMsg, errorRefCmd, response);
                        return;
                    }
                    else
                    {
                        GetErrorDetailsMfCommand(personality, target, errMsg, mfResult);
                    }
                    return;
            }

            // For any other prefix, a network target keeps its message, while a single-axis target
            // gets the raw reply as details and empty resolution and code.
            if (target is GMASNetworkTargetModel)
                return;

            errMsg.Details = response;
            errMsg.Resolution = "";
            errMsg.CodeID = "";
            return;
        }

        /// <summary>
        /// On a hit, copies all four fields including the title, fills placeholders for three codes
        /// with values read from the target, then follows the entry's ErrorRefCmd.
        /// </summary>
        private void GetErrorDetailsMfCommand(DrivePersonalityModel personality, TargetModel target, DeviceErrorMessage errMsg, uint mfResult)
        {
            if (personality.ExceptionCodes.ContainsKey(mfResult) == false)
            {
                log.Error("[PlatDriveErrorProcessor] personality.ExceptionCodes[" + mfResult + "] doesn't exist.");
                PleaseSeeTheDocumentation(errMsg, "MF", mfResult.ToString());

                return; 
            }
            else
            {
                errMsg.Details = personality.ExceptionCodes[mfResult].Description;
                errMsg.Resolution = personality.ExceptionCodes[mfResult].Resolution;
                errMsg.CodeID = personality.ExceptionCodes[mfResult].CodeId;
                errMsg.ErrorMessage = personality.ExceptionCodes[mfResult].Title;
                // For these codes the stored details text is a format string; 0x0000D000, for
                // example, takes two arguments, read from TI[1] and TI[2].
                switch (mfResult)
                {
                    case 0x00003000:
                        errMsg.Details = String.Format(errMsg.Details, getParameterValue(target, "WI[38]"));
                        break;
                    case 0x00005000:
                        errMsg.Details = String.Format(errMsg.Details, getParameterValue(target, "WI[36]"));
                        break;
                    case 0x0000D000:
                        errMsg.Details = String.Format(errMsg.Details, getParameterValue(target, "TI[1]"), getParameterValue(target, "TI[2]"));
                        break;
                }

                FindDescriptionResolution(personality, target, errMsg, personality.ExceptionCodes[mfResult].ErrorRefCmd);
            }
        }

        /// <summary>
        /// Blanks ErrorMessage as well, so the generic drive-error title set by the caller is lost.
        /// </summary>
        private void PleaseSeeTheDocumentation(DeviceErrorMessage errMsg, string errRefCmd, string response)
        {
            errMsg.Details = String.Format(Resources.PleaseSeeTheDocumentationErrDetails, errRefCmd, response);
            errMsg.Resolution = "";
            errMsg.CodeID = "";
            errMsg.ErrorMessage = "";
        }

        /// <summary>
        /// Single-axis targets use their own personality, other targets the "Default" drive
        /// personality. The method always returns true; dialogResetButtonRequired is always false
        /// and encoderSocket is left untouched.
        /// </summary>
        public override bool DriveMFErrorAnalyze(ref string error, ref string details, ref string resolution, ref string codeId, ref UInt32 encoderSocket, TargetModel target, uint res, out bool dialogResetButtonRequired)
        {
            dialogResetButtonRequired = false;

            DeviceErrorMessage errMsg = new DeviceErrorMessage();
            DrivePersonalityModel personality;
            if (target is SingleAxisTargetModel)
            {
                SingleAxisTargetModel singleAxis = target as SingleAxisTargetModel;
                personality = PersonalitiesRepository.Instance.GetPersonality(singleAxis) as DrivePersonalityModel;
            }
            else
            {
                personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Drive, "Default") as DrivePersonalityModel;
            }
            if (personality == null)
            {
                log.Fatal("[PlatDriveErrorProcessor] Personality is null");
                PleaseSeeTheDocumentation(errMsg, "MF", res.ToString());
            }
            else
                GetErrorDetailsMfCommand(personality, target, errMsg, res);

            // errMsg starts empty, so a missing personality yields an empty error title.
            error = errMsg.ErrorMessage;
            details = errMsg.Details;
            resolution = errMsg.Resolution;
            codeId = errMsg.CodeID;

            return true;
        }
    }
}
