using Common.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.UploadsAndDownloads.Model.Properties;
using BitArray = System.Collections.BitArray;

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// This are the verifications to use
    /// </summary>
    public static class GMASStateVerification
    {
        /// <summary>
        /// Log object
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GMASStateVerification));
        /// <summary>
        /// Text that should appear as message header
        /// </summary>
        private static string headingText = null;

        /// <summary>
        /// This method check for specific given list requirements that need to be fulled on the GMAS maestro before doing any corresponding call. 
        /// Return true if all verifications are met or it was successfully fixed in run time, false if not or in case of exception.
        /// If there is an verification that are not met, and user approves operational mode change will be enabled.
        /// The function not change communication mode, In case the function failed in order to log on maestro again.
        /// </summary>
        /// <param name="maestroTrg">maestro target</param>
        /// <param name="isCanceled">true if operation was canceled</param>
        /// <param name="maestroCommError"> an error in case of communication error </param>
        /// <param name="verificationsToCheck">list of verification to perform on the maestro <see cref="VerificationStates"/></param>
        /// <param name="heading">custom message heading</param>
        /// <returns>
        /// true if all verification defined in the verificationsToCheck are met else false
        /// In case of Core Network communication error return false and well updated "maestroCommError" with error information
        /// </returns>
        public static bool CheckMaestroStateUtil(MaestroTargetModel maestroTrg, out bool isCanceled, out DeviceErrorMessage maestroCommError, string heading = null,  params VerificationStates[] verificationsToCheck)
        {
            // The out values are reset first, so every return path, including the catch, leaves
            // them defined: not canceled and no communication error.
            isCanceled = false;
            maestroCommError = null;
            try
            {
                headingText = heading;
                var exceptions = new List<Tuple<TargetModel, VerificationStates>>();

                uint rID;
                GMAS_ERROR mmcError = new GMAS_ERROR();
                // A false return means the resource ID could not be read at all. That is reported
                // as a core network error in maestroCommError, and nothing is shown to the user
                // here.
                if (!maestroTrg.ReadResourceID(out rID, ref mmcError))
                {
                    maestroCommError = new DeviceErrorMessage
                    {
                        IsError = true,
                        CodeID = Resources.CoreNetworkErrorCodeID,
                        ErrorMessage = Resources.CoreNetworkErrorMessage,
                        Details = Resources.CoreNetworkDetails,
                        Resolution = Resources.CoreNetworkResolution
                    };
                    log.Error("Core Network Error. The Resource ID cannot be read");
                    return false;
                }

                // The read can succeed while the controller still reports an error code. Only an
                // error code of zero lets the resource IDs be compared.
                if (mmcError.errorID == 0)//MMC_OK
                {
                    // The resource ID is compared as text. For example, rID 17 must match the
                    // stored string "17" exactly, or the check stops before any verification runs.
                    if (maestroTrg.Parameters.ResID != rID.ToString())
                    {
                        log.Error("Cannot check Maestro state due to conflict between Maestro and EAS resources files");
                        return false;
                    }
                }
                else //Check error
                {
                    string maestroPer = maestroTrg.Version;
                    maestroCommError = new DeviceErrorMessage();
                    // Unlike the network error above, this error is also shown to the user right
                    // away, and it is still handed back through maestroCommError.
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(mmcError.errorID, maestroPer, out maestroCommError);
                    ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(maestroCommError);
                    return false;
                }

                // Each verification only adds entries to exceptions. The same target and state can
                // be added twice, for example when NoGEXERunning falls back to the runtime check.
                foreach (VerificationStates verification in verificationsToCheck)
                {
                    switch (verification)
                    {
                        case VerificationStates.AxesMotorIsOff:
                            VerifyAllMotorsOff(maestroTrg, exceptions);
                            break;
                        case VerificationStates.GMASIECRuntimeIsNotRunning:
                            VerifyIECRuntimeIsNotRunning(maestroTrg, exceptions);
                            break;
                        case VerificationStates.AxesClearErrorState:
                            VerifyAllAxesIsNotInError(maestroTrg, exceptions);
                            break;
                        case VerificationStates.GmasIsNotRecording:
                            VerifyMaestroIsNotRecording(maestroTrg, exceptions);
                            break;
                        case VerificationStates.NoGEXERunning:
                            if (IsSupportingGEXEStop(maestroTrg))
                            {
                                VerifyNoGEXEProgramRunning(maestroTrg, exceptions);
                            }
                            else //Old Personality - GEXE stop is not support
                            {
                                // When the caller also asked for the runtime check, that case adds
                                // the runtime entry itself, so this avoids listing it a second
                                // time.
                                bool isGmasIECRuntimeVerificationDone = verificationsToCheck.Contains(VerificationStates.GMASIECRuntimeIsNotRunning);

                                //For supporting backward compatibility
                                //If GEXE is not supported, IEC Runtime will be stopped,
                                //exception: GEXE stop implicity calls IEC Runtime stop so it will be done in any case regardless this check
                                if (!isGmasIECRuntimeVerificationDone)
                                    VerifyIECRuntimeIsNotRunning(maestroTrg, exceptions);
                            }
                            break;
                        default:
                            break;
                    }
                }

                // An empty or absent list of verifications gives no exceptions and returns true
                // straight away.
                if (exceptions.Count == 0)
                {
                    return true;//No exceptions. All verification states are met.
                }
                else if (BuildAndShowErrorMessage(exceptions))
                {
                    if (!FixExceptions(exceptions, maestroTrg))
                    {
                        return false;
                    }
                }
                else
                {
                    isCanceled = true;
                    return false;
                }
                // Reached only when the user approved and every fix was confirmed by the re-check.
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Exception = " + ex);
                return false;
            }
        }

        /// <summary>
        /// Util Method - Verify the given maestro state.
        /// Return true if given verifications are met or
        /// it was successfully fixed in run time, false if not or in case of exception
        /// </summary>
        /// <param name="maestroTrg">Maestro that need to verify the states</param>
        /// <param name="isCanceled">true if operation was canceled</param>
        /// <param name="maestroCommError"></param>
        /// <param name="verificationsToCheck">Verifications to be performed on the Maestro</param>
        /// <returns>
        /// true if all verification defined in the verificationsToCheck are met else false
        /// In case of Core Network communication error return false and well updated "maestroCommError" with error information
        /// </returns>
        public static bool CheckMaestroStateUtil(MaestroTargetModel maestroTrg, out bool isCanceled, out DeviceErrorMessage maestroCommError, params VerificationStates[] verificationsToCheck)
        {
            return CheckMaestroStateUtil(maestroTrg, out isCanceled, out maestroCommError, null, verificationsToCheck);
        }

        /// <summary>
        /// Cerify that all motors of given GMAS maestro state are off, if not motor off state will be added to the given exception list
        /// </summary>
        /// <param name="targetModel">GMAS maestro</param>
        /// <param name="exceptions">list to hold exceptions</param>
        public static void VerifyAllMotorsOff(MaestroTargetModel targetModel, List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            // A mask over the state bits of the status word. It is applied only when the enabled
            // bit is set. Otherwise axisState keeps the default value.
            const uint MC_STATE_OPERATION_ENABLED = 0x000007F8;
            const uint STATUS_ENABLED = 0x40000000;
            // axisState is declared outside the loops and reset for each axis. An axis whose
            // enabled bit is clear gets the default value.
            MC_STATE_SINGLE axisState = default(MC_STATE_SINGLE);

            var allMaestroTarColletion = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(targetModel.Name, ref allMaestroTarColletion);
            GMASNetworkTargetModel tempGmasTarge = null;
            foreach (TargetModel trg in allMaestroTarColletion)
            {
                foreach (TargetModel axesItem in targetModel.Axes)
                {
                    // Drive targets are matched to axes by substring, so one axis name can match
                    // more than one drive target. That axis can then be listed more than once.
                    if (trg.Name.Contains(axesItem.Name))
                    {
                        tempGmasTarge = axesItem as GMASNetworkTargetModel;
                        if (tempGmasTarge != null)
                        {
                            // Uses the status cached on the drive target, not a fresh read from
                            // the controller. The cast assumes every matched drive target is a
                            // GMASNetworkTargetModel.
                            uint allBits = (trg as GMASNetworkTargetModel).CurrentStatus.PLCStatus;
                            axisState = default(MC_STATE_SINGLE);
                            if ((allBits & STATUS_ENABLED) == STATUS_ENABLED)
                            {
                                uint stateOperation = allBits & MC_STATE_OPERATION_ENABLED;
                                axisState = (MC_STATE_SINGLE)stateOperation;
                            }

                            // A masked value that is not an enum member is treated as disabled, so
                            // unknown bit patterns never raise a motor-off exception.
                            if (!Enum.IsDefined(typeof(MC_STATE_SINGLE), axisState))
                            {
                                axisState = MC_STATE_SINGLE.MC_STATE_DISABLED;
                            }
                            // Only the disabled and error states count as motor off. Every other
                            // defined state is listed for power-off.
                            switch (axisState)
                            {
                                case MC_STATE_SINGLE.MC_STATE_DISABLED:
                                    break;
                                case MC_STATE_SINGLE.MC_STATE_ERROR:
                                    break;
                                default:
                                    exceptions.Add(new Tuple<TargetModel, VerificationStates>(tempGmasTarge, VerificationStates.AxesMotorIsOff));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verify that IEC runtime is not running for the state of given GMAS maestro, if not runtime off state will be added to the exceptions list
        /// </summary>
        /// <param name="targetModel">GMAS maestro</param>
        /// <param name="exceptions">List to hold exceptions</param>
        public static void VerifyIECRuntimeIsNotRunning(MaestroTargetModel targetModel, List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            IGMASCommunication communication = targetModel.Communication as IGMASCommunication;
            if (communication == null)
            {
                return;
            }

            // A connection that is not an IGMASCommunication is skipped without adding an
            // exception.
            var runtimeControlMmc = new MMCIECRuntimeControl(communication.ConnectionHandle);
            if (runtimeControlMmc.IsRuntimeStarted)
            {
                exceptions.Add(new Tuple<TargetModel, VerificationStates>(targetModel, VerificationStates.GMASIECRuntimeIsNotRunning));
            }
        }

        /// <summary>
        ///  Cerify that all axes of given GMAS maestro state are Not in Error, if not the motor off state will be added to the given exception list
        /// </summary>
        /// <param name="targetModel">GMAS maestro</param>
        /// <param name="exceptions">list to hold exceptions</param>
        public static void VerifyAllAxesIsNotInError(MaestroTargetModel targetModel, List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            var allMaestroTarColletion = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(targetModel.Name, ref allMaestroTarColletion);
            GMASNetworkTargetModel tempGmasTarge = null;
            foreach (TargetModel trg in allMaestroTarColletion)
            {
                foreach (TargetModel axesItem in targetModel.Axes)
                {
                    if (trg.Name.Contains(axesItem.Name))
                    {
                        tempGmasTarge = axesItem as GMASNetworkTargetModel;
                        if (tempGmasTarge != null)
                        {
                            uint allBits = (trg as GMASNetworkTargetModel).CurrentStatus.PLCStatus;
                            // Tests whether any bit of the error state value is present in the raw
                            // cached status, whether or not the enabled bit is set.
                            if ((allBits & (uint)MC_STATE_SINGLE.MC_STATE_ERROR) != 0)
                            {
                                exceptions.Add(new Tuple<TargetModel, VerificationStates>(tempGmasTarge, VerificationStates.AxesClearErrorState));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verify that GMAS maestro is not in recording mode, if not recording mode state will be added to the given exceptions list
        /// </summary>
        /// <param name="targetModel">GMAS maestro</param>
        /// <param name="exceptions">List to hold exceptions</param>
        public static void VerifyMaestroIsNotRecording(MaestroTargetModel targetModel, List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            if (targetModel.IsInRecordingMode)
            {
                exceptions.Add(new Tuple<TargetModel, VerificationStates>(targetModel, VerificationStates.GmasIsNotRecording));
            }
        }

        /// <summary>
        /// Verify that GMAS maestro is not running executable programs, if runs executable program, program run state will be added to the given exception list
        /// </summary>
        /// <param name="targetModel">maestro</param>
        /// <param name="exceptions">exception list</param>
        public static void VerifyNoGEXEProgramRunning(MaestroTargetModel targetModel, List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            IGMASCommunication communication = targetModel.Communication as IGMASCommunication;
            if ((communication == null))
            {
                return;
            }
            var userCommand = new MMCUserCommand(communication.ConnectionHandle);
            // Any non-blank answer from the controller counts as a running program.
            if (!string.IsNullOrWhiteSpace(userCommand.IsAnyGexeRunning()))
            {
                exceptions.Add(new Tuple<TargetModel, VerificationStates>(targetModel, VerificationStates.NoGEXERunning));
            }
        }

        /// <summary>
        /// Checks if given target have a personality that support GEXE stop feature.
        /// </summary>
        /// <param name="trg"></param>
        /// <returns></returns>
        public static bool IsSupportingGEXEStop(TargetModel trg)
        {
            //Uses the personality data held by the personalities repository rather than querying the maestro
            var personalityBase = PersonalitiesRepository.Instance.GetPersonality(
                DraleLix.Common.EASComponents.Personality.DeviceType.MAESTRO, trg.Version);

            //Filter non relevant personalities
            var personality = personalityBase as MaestroPersonality;
            // When no personality is found, or it is not a maestro personality, this returns false
            // and the caller falls back to stopping the IEC runtime.
            if (personality != null)
            {
                if (personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_IsExecutableRunning))
                    return true;
            }

            return false;

        }

        /// <summary>
        /// Build error message, if any
        /// </summary>
        /// <param name="exceptions"> List of exceptions</param>
        /// <param name="isFailedFixingMessage">true if failed to fix message</param>
        /// <returns>true if the user approval that we should try to fix the errors, else false</returns>
        private static bool BuildAndShowErrorMessage(List<Tuple<TargetModel, VerificationStates>> exceptions, bool isFailedFixingMessage = false)
        {
            string errorMessage = string.Empty;

            // Entries are joined with new lines, with no leading new line. States that have no
            // text here add only a blank line.
            foreach (Tuple<TargetModel, VerificationStates> exception in exceptions)
            {
                if (!errorMessage.Equals(string.Empty))
                {
                    errorMessage += Environment.NewLine;
                }
                switch (exception.Item2)
                {
                    case VerificationStates.AxesMotorIsOff:
                        errorMessage += string.Format("{0}: {1}", exception.Item1.Name, Resources.GmasStateVerificationTurnOffMotor);
                        break;
                    case VerificationStates.GMASIECRuntimeIsNotRunning:
                        errorMessage += string.Format("{0}: {1}", exception.Item1.Name, Resources.GmasStateVerificationTurnIECRuntimeOff);
                        break;
                    case VerificationStates.AxesClearErrorState:
                        errorMessage += string.Format("{0}: {1}", exception.Item1.Name, Resources.GmasStateVerificationResetAxisError);
                        break;
                    case VerificationStates.GmasIsNotRecording:
                        errorMessage += string.Format("{0}: {1}", exception.Item1.Name, Resources.GmasStateVerificationStopRecording);
                        break;
                    case VerificationStates.NoGEXERunning:
                        errorMessage += string.Format("{0}: {1}", exception.Item1.Name,
                            Resources.GmasStateVerificationStopRunningProgram);
                        break;
                    default:
                        break;
                }
            }


            // After a failed fix, the dialog is only informative and always returns true. The
            // caller ignores that value and returns false.
            if (isFailedFixingMessage)
            {
                string message = headingText ?? Resources.GmasStateVerificationFailedFixingHeader;
                MessagePanel.ShowInfoMessagePanel(message, string.Format(Resources.GmasStateVerificationFailedFixingBody, errorMessage).TrimEnd(), System.Windows.Forms.MessageBoxButtons.OK);
                return true;
            }
            else
            { 
                // Uses the custom heading when one was given. Otherwise it uses the default
                // header.
                string message = headingText ?? Resources.GmasStateVerificationHeader;
                var result = System.Windows.Forms.DialogResult.No;
                result = MessagePanel.ShowQuestionMessagePanel(message, string.Format(Resources.GmasStateVerificationBody, errorMessage).TrimEnd(), System.Windows.Forms.MessageBoxButtons.YesNo);
                return (result == System.Windows.Forms.DialogResult.Yes);
            }
        }

        /// <summary>
        /// Try to fix all exceptions for given maestro target.
        /// </summary>
        /// <param name="exceptions">list of exceptions to try to fix</param>
        /// <param name="maestroTrg">maestro target to fix error on</param>
        /// <returns>true if could fix all exceptions - else false</returns>
        private static bool FixExceptions(List<Tuple<TargetModel, VerificationStates>> exceptions, MaestroTargetModel maestroTrg)
        {
            // Each fix catches and logs its own failure and moves on. The only early exit is a
            // failed GEXE stop. The re-check at the end decides the final result.
            foreach (Tuple<TargetModel, VerificationStates> exception in exceptions)
            {
                switch (exception.Item2)
                {
                    case VerificationStates.AxesMotorIsOff:
                        try
                        {
                            ((exception.Item1 as GMASNetworkTargetModel).Axis).PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE_ENUM_ABORTING);
                            (exception.Item1 as GMASNetworkTargetModel).CurrentStatus.PLCStatus = 0;
                        }
                        catch (Exception)
                        {
                            log.Error(exception.Item1.Name + ", Cannot turn motor off");
                        }
                        break;
                    case VerificationStates.GMASIECRuntimeIsNotRunning:
                        try
                        {
                            var communication = exception.Item1.Communication as IGMASCommunication;

                            if (communication != null)
                            {
                                var runtimeControlMmc = new MMCIECRuntimeControl(communication.ConnectionHandle);
                                // StopRuntime is sent twice in a row. Then the code polls for the
                                // stopped state.
                                runtimeControlMmc.StopRuntime();
                                runtimeControlMmc.StopRuntime();
                                int i;
                                // Polls every 200 ms, ten times, so it waits up to about 2
                                // seconds. A timeout is only logged, and the re-check reports it.
                                for (i = 0; i < 10; i++)
                                {
                                    Thread.Sleep(200);
                                    if (runtimeControlMmc.IsRuntimeStopped)
                                        break;
                                }
                                if (i == 10)
                                {
                                    log.Error(exception.Item1.Name + ", Stop Runtime Timeout");
                                }
                            }
                            else
                            {
                                log.Error(exception.Item1.Name + ", Invalid communication type");
                            }
                        }
                        catch (Exception)
                        {
                            log.Error(exception.Item1.Name + ", Cannot turn IEC runtime off");
                        }
                        break;
                    case VerificationStates.AxesClearErrorState:
                        try
                        {
                            (exception.Item1 as GMASNetworkTargetModel).Reset();
                        }
                        catch (Exception)
                        {
                            log.Error(exception.Item1.Name + ", Cannot clear axis error");
                        }
                        break;
                    case VerificationStates.GmasIsNotRecording:
                        // Recording is stopped through a flag on the target rather than a direct
                        // command, so the loop below waits for the mode to change.
                        exception.Item1.StopRecordingFlag = true;
                        int attempts = 0;
                        // Polls every 100 ms. After about ten checks, around one second, it logs
                        // and stops waiting. The re-check then reports the recording if it is
                        // still on.
                        do
                        {
                            if (exception.Item1.IsInRecordingMode == true)
                            {
                                if (attempts < 10)
                                {
                                    Thread.Sleep(100);
                                }
                                else
                                {
                                    log.Error(exception.Item1.Name + ", Cannot stop the recording");
                                    break;
                                }
                            }
                            attempts++;
                        } while (exception.Item1.IsInRecordingMode == true);
                        break;
                    case VerificationStates.NoGEXERunning:
                        // A GEXE stop failure ends the fixing early, without the re-check and
                        // without the failed-fix dialog.
                        if (!StopGEXE_Running(exception.Item1))
                            return false;
                        break;

                    default:
                        break;
                }
            }


            //Verify that all exceptions were fixed 
            return CheckIfExceptionsFixed(exceptions);
        }

        /// <summary>
        /// After the "Fixing" process- check again if all exceptions was fixed.
        /// In case one or more exceptions failed to be fixed - present the user with those exceptions and exit.
        /// </summary>
        /// <param name="exceptions">list of exceptions to verify</param>
        /// <returns>true if could fix all exceptions - else false</returns>
        private static bool CheckIfExceptionsFixed(List<Tuple<TargetModel, VerificationStates>> exceptions)
        {
            // Waits three seconds before re-reading any state, so the fixes from FixExceptions
            // have time to take effect on the controller.
            Thread.Sleep(3000);
            var failedToFixExceptions = new List<Tuple<TargetModel, VerificationStates>>();
            
            //Verify that all exceptions were fixed 
            foreach (Tuple<TargetModel, VerificationStates> exception in exceptions)
            {
                switch (exception.Item2)
                {
                    case VerificationStates.AxesMotorIsOff:
                        {
                            uint allBits;
                            try
                            {
                                // Reads the status from the axis itself rather than the cache, so
                                // the re-check sees the controller's current state. A failed read
                                // counts as not fixed.
                                allBits = ((exception.Item1 as GMASNetworkTargetModel).Axis).ReadStatus();
                            }
                            catch (MMCException)
                            {
                                failedToFixExceptions.Add(exception);
                                break;
                            }

                            const uint MC_STATE_OPERATION_ENABLED = 0x000007F8;
                            const uint STATUS_ENABLED = 0x40000000;
                            MC_STATE_SINGLE axisStateMotorOff = MC_STATE_SINGLE.MC_STATE_DISABLED;
                            if ((allBits & STATUS_ENABLED) == STATUS_ENABLED)
                            {
                                uint stateOperation = allBits & MC_STATE_OPERATION_ENABLED;
                                axisStateMotorOff = (MC_STATE_SINGLE)stateOperation;
                            }
                            else
                            {
                                // Unlike VerifyAllMotorsOff, a status without the enabled bit
                                // counts here as not fixed.
                                failedToFixExceptions.Add(exception);
                                break;
                            }

                            switch (axisStateMotorOff)
                            {
                                case MC_STATE_SINGLE.MC_STATE_DISABLED:
                                    break;
                                case MC_STATE_SINGLE.MC_STATE_ERROR:
                                    break;
                                default:
                                    failedToFixExceptions.Add(exception);
                                    break;
                            }
                            break;
                        }
                    case VerificationStates.GMASIECRuntimeIsNotRunning:
                        {
                            var communication = exception.Item1.Communication as IGMASCommunication;
                            // A connection of the wrong type adds no failure, so that entry passes
                            // the re-check.
                            if (communication != null)
                            {
                                var runtimeControlMmc = new MMCIECRuntimeControl(communication.ConnectionHandle);
                                if (!runtimeControlMmc.IsRuntimeStopped)
                                {
                                    failedToFixExceptions.Add(exception);
                                }
                            }
                            break;
                        }
                    case VerificationStates.AxesClearErrorState:
                        
                        uint allBitsReadStatusClearErrorState;
                        try
                        {
                            allBitsReadStatusClearErrorState = ((exception.Item1 as GMASNetworkTargetModel).Axis).ReadStatus();
                        }
                        catch (MMCException)
                        {
                            failedToFixExceptions.Add(exception);
                            break;
                        }

                        const uint MC_STATE_OPERATION_ENABLED_ClearErrorState = 0x000007F8;
                        const uint STATUS_ENABLED_ClearErrorState = 0x40000000;
                        MC_STATE_SINGLE axisState = MC_STATE_SINGLE.MC_STATE_DISABLED;
                        if ((allBitsReadStatusClearErrorState & STATUS_ENABLED_ClearErrorState) == STATUS_ENABLED_ClearErrorState)
                        {
                            uint stateOperation = allBitsReadStatusClearErrorState & MC_STATE_OPERATION_ENABLED_ClearErrorState;
                            axisState = (MC_STATE_SINGLE)stateOperation;
                        }
                        else
                        {
                            failedToFixExceptions.Add(exception);
                            break;
                        }

                        // Only the error state counts as not cleared. An axis that is enabled and
                        // not in error counts as cleared.
                        if (axisState == MC_STATE_SINGLE.MC_STATE_ERROR)
                        {
                            failedToFixExceptions.Add(exception);
                            break;
                        }

                        break;
                    case VerificationStates.GmasIsNotRecording:
                        if (exception.Item1.IsInRecordingMode == true)
                        {
                            failedToFixExceptions.Add(exception);
                        }
                        break;

                    case VerificationStates.NoGEXERunning:
                        {
                            var communication = exception.Item1.Communication as IGMASCommunication;
                            if (communication != null)
                            {
                                var userCmdMmc = new MMCUserCommand(communication.ConnectionHandle);
                                if (!string.IsNullOrWhiteSpace(userCmdMmc.IsAnyGexeRunning()))//check verification if there is any Gexe that run
                                {
                                    failedToFixExceptions.Add(exception);
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            // Failures are shown as an information message, and the caller returns false without
            // setting isCanceled.
            if (failedToFixExceptions.Count != 0) //Case failed to fix
            {
                BuildAndShowErrorMessage(failedToFixExceptions, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop running GEXE that currently runs on given GMAS maestro target.
        /// </summary>
        /// <param name="target">GMAS maestro target to stop executable programs on</param>
        /// <returns>true if successfully stops all running programs</returns>
        public static bool StopGEXE_Running(TargetModel target)
        {
            try
            {
                var communication = target.Communication as IGMASCommunication;
                // communication is used without a null check. A wrong type ends in the catch
                // below, and the method returns false.
                var userCmd = new MMCUserCommand(communication.ConnectionHandle);
                int attempts = 0;
                // Up to five rounds. Each round stops the program reported as running and waits
                // for it to finish. A new program that starts in between triggers another round.
                do
                {
                    attempts++;
                    string runningExec;
                    bool isAnyGEXERunning;
                    short err = userCmd.IsAnyGexeRunning(out runningExec, out isAnyGEXERunning);
                    // Any non-zero error code from the query or the stop aborts the method with
                    // false.
                    if (err != 0)
                    {
                        log.Error(target.Name + ", Cannot stop the GEXE error= " + err);
                        return false;
                    }
                    if (isAnyGEXERunning == false)
                    {
                        break;
                    }
                    err = userCmd.StopProgram(runningExec);
                    if (err != 0)
                    {
                        log.Error(target.Name + ", Cannot stop the GEXE error= " + err);
                        return false;
                    }
                    int attemptsIsCompleted = 0;
                    // Waits in steps of 400 ms, five times, so up to about 2 seconds per program.
                    // Errors from these queries are not checked.
                    while (attemptsIsCompleted < 5 && isAnyGEXERunning != false)
                    {
                        attemptsIsCompleted++;
                        Thread.Sleep(400);
                        string currExecRun;
                        err = userCmd.IsAnyGexeRunning(out currExecRun, out isAnyGEXERunning);
                        //Case that last exe, was stop and new executable program have been start - break and try another attempt
                        if (currExecRun != runningExec)
                        {
                            break;
                        }
                    }
                //check that when we stop there is no other exe run next
                } while (attempts < 5);
            }
            catch (Exception ex)
            {
                log.Error(target.Name + ", Cannot stop the GEXE exception= " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns only real, non-virtual axes of the Gallerex drive type whose status word, read
        /// over SDO, has bits 0, 1 and 2 all set. Axes whose SDO read throws an MMCException are
        /// named in targetsFailedToRead. Other exceptions are only logged.
        /// </summary>
        public static List<TargetModel> GetAllTargesServoEnabledViaSDO(MaestroTargetModel maestroTarget, out List<string> targetsFailedToRead)
        {
            targetsFailedToRead = new List<string>();
            List<TargetModel> retVal = new List<TargetModel>();

            if (maestroTarget != null && maestroTarget.Axes != null)
            {
                foreach (TargetModel axesItem in maestroTarget.Axes)
                {
                    GMASNetworkTargetModel tempGmasTarge = axesItem as GMASNetworkTargetModel;
                    if (tempGmasTarge != null && tempGmasTarge.IsGallerexDrive == true && tempGmasTarge.IsVirtualDrive == false)
                    {
                        try
                        {
                            //Verify Servo State while On-line (via SDO)
                            if (tempGmasTarge.Axis != null)
                            {
                                ushort statusWord;
                                BitArray bitsStatusWord;
                                // Reads object 0x6041, subindex 0, with a timeout argument of
                                // 1000.
                                tempGmasTarge.Axis.UploadSDO(0x6041, 0, out statusWord, 1000);
                                // BitConverter uses the machine's byte order, little-endian on
                                // Windows, so Get(0) is the lowest bit of the status word.
                                bitsStatusWord = new BitArray(BitConverter.GetBytes(statusWord));
                                if (bitsStatusWord.Get(0) == true &&
                                    bitsStatusWord.Get(1) == true &&
                                    bitsStatusWord.Get(2) == true)
                                {
                                    retVal.Add(tempGmasTarge);
                                }
                            }
                            else
                            {
                                log.Error(string.Format("one of the axis of '{0}' is NULL", tempGmasTarge.Name));
                            }
                        }
                        catch (MMCException ex)
                        {
                            log.WarnFormat("read status word via SDO from axis {0} failed. ex = {1}", tempGmasTarge.Name, ex);
                            targetsFailedToRead.Add(tempGmasTarge.Name);
                        }
                        catch (Exception exx) //catch any other exception not listed above
                        {
                            log.Error(exx.ToString());
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// To be user ONLY in cases of "While-ish" response to user selection. As there is no verification made, this should be taken place only if user approve in GUI.
        /// </summary>
        /// <param name="maestro">GMAS maestro</param>
        /// <param name="verificationsToCheck">list of verification to perform on the maestro <see cref="VerificationStates"/></param>
        /// <returns>true if all verification will be executed, else false</returns>
        public static bool ForceHandelAllVerificationsWithoutCheckingMaestroState(MaestroTargetModel maestro, params VerificationStates[] verificationsToCheck)
        {
            //Build big message of all the operations you are going to execute
            string allWillBeDoneMsg = string.Empty;
            foreach (VerificationStates verification in verificationsToCheck)
            {
                switch (verification)
                {
                    case VerificationStates.AxesMotorIsOff:
                        allWillBeDoneMsg += string.Format("{0}: {1}", maestro.Name, Resources.GmasStateVerificationTurnOffAllMotors) + Environment.NewLine;
                        break;
                    case VerificationStates.GMASIECRuntimeIsNotRunning:
                        allWillBeDoneMsg += string.Format("{0}: {1}", maestro.Name, Resources.GmasStateVerificationTurnIECRuntimeOff) + Environment.NewLine;
                        break;
                    case VerificationStates.AxesClearErrorState:
                        allWillBeDoneMsg += string.Format("{0}: {1}", maestro.Name, Resources.GmasStateVerificationResetAllAxesError) + Environment.NewLine;
                        break;
                    default:
                        break;
                }
            }

            //Show the big message + ask user for approval
            string message2 = headingText ?? Resources.GmasStateVerificationFailedFixingHeader;
            var result = System.Windows.Forms.DialogResult.No;
            result = MessagePanel.ShowQuestionMessagePanel(message2, string.Format(Resources.GmasStateVerificationBody, allWillBeDoneMsg).TrimEnd(), System.Windows.Forms.MessageBoxButtons.YesNo);
            if (result != System.Windows.Forms.DialogResult.Yes)
            {
                return false;
            }

            //Start to run all verifications mentioned
            log.Debug(maestro.Name + ", due to conflict between EAS resources file and maestro resource file running incrementally  over all axes ref that posible");
            bool isIECTurnedOff = false;
            // Works through axis references from 0 up to 253 and stops at the first reference
            // whose axis cannot be created. The cast assumes the connection is a
            // GMASCommunication.
            for (ushort axisRef = 0; axisRef < 254 /* 254 the maximum number of axes*/; axisRef++)
            {
                MMCSingleAxis tempMmcSingleAxis;
                try
                {
                    tempMmcSingleAxis = new MMCSingleAxis("", ((maestro.Communication as GMASCommunication).ConnectionHandle), axisRef);
                }
                catch (Exception ex)
                {
                    log.Error(maestro.Name + ", cannot create mmcSingleAxis probably because of axisRef not exist. stop incrementally send commands. axisRef =  " + axisRef + " ex= " + ex);
                    break;
                }

                // Once a power-off succeeds for this axis, the rest of the verification list is
                // skipped for it. Verifications listed after motor off then run only on axes where
                // power-off failed.
                bool singleExecTempVer = false;
                foreach (VerificationStates verification in verificationsToCheck)
                {
                    if (singleExecTempVer)
                        break;
                    switch (verification)
                    {
                        case VerificationStates.AxesMotorIsOff:
                            try
                            {
                                tempMmcSingleAxis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE_ENUM_ABORTING);
                                singleExecTempVer = true;
                            }
                            catch (Exception)
                            {
                                log.Error(maestro.Name + " AxisRef = " + axisRef + " , Cannot turn motor off");
                            }
                            break;
                        case VerificationStates.GMASIECRuntimeIsNotRunning:
                            // The runtime is stopped once for the whole controller. After a
                            // timeout, isIECTurnedOff stays false, so the next axis tries again.
                            if (!isIECTurnedOff)
                            {

                                try
                                {
                                    var communication = maestro.Communication as IGMASCommunication;

                                    if (communication != null)
                                    {
                                        var runtimeControlMmc = new MMCIECRuntimeControl(communication.ConnectionHandle);
                                        runtimeControlMmc.StopRuntime();
                                        runtimeControlMmc.StopRuntime();
                                        int i;
                                        for (i = 0; i < 10; i++)
                                        {
                                            Thread.Sleep(200);
                                            if (runtimeControlMmc.IsRuntimeStopped)
                                            {
                                                isIECTurnedOff = true;
                                                break;
                                            }
                                        }
                                        if (i == 10)
                                        {
                                            isIECTurnedOff = false;
                                            log.Error(maestro.Name + ", Cannot turn IEC runtime off, Timeout");
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    log.Error(maestro.Name + ", Cannot turn IEC runtime off");
                                }
                            }
                            break;
                        case VerificationStates.AxesClearErrorState:
                            try
                            {
                                tempMmcSingleAxis.Reset();
                                // Sets the event mask after each axis reset.
                                maestro.SetEventMask();
                            }
                            catch (Exception)
                            {
                                log.Error(maestro.Name + " AxisRef = " + axisRef + " , Cannot clear axis error");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // Returns true whenever the user approved, whatever happened to the individual
            // commands.
            return true;
        }


        /// <summary>
        /// Allow to force the axes to be off.
        /// </summary>
        /// <param name="targetModel">Maestro to force</param>
        /// <param name="title">Window title</param>
        /// <returns>The result if the user mind to force it</returns>
        [Obsolete("Not used anymore")]
        public static System.Windows.Forms.DialogResult TryToForceAllMotorOff(TargetModel targetModel, string title)
        {
            // Assumes the target is a MaestroTargetModel. When the axes list is null, the user is
            // told and the controller is disconnected.
            var axesList = (targetModel as MaestroTargetModel).Axes;

            if (axesList == null)
            {
                MessagePanel.ShowErrorMessagePanel(title, Resources.GmasStateVerificationTurnOffAllMotorsNew, System.Windows.Forms.MessageBoxButtons.OK);
                (targetModel as MaestroTargetModel).Disconnect();
                return System.Windows.Forms.DialogResult.No;
            }

            var result = MessagePanel.ShowQuestionMessagePanel(title, Resources.GmasStateVerificationToChangeOperationalModeText, System.Windows.Forms.MessageBoxButtons.YesNo);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                const uint MC_STATE_OPERATION_ENABLED = 0x000007F8;
                const uint STATUS_ENABLED = 0x40000000;
                MC_STATE_SINGLE axisState = default(MC_STATE_SINGLE);

                var allMaestroTarColletion = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(targetModel.Name, ref allMaestroTarColletion);
                GMASNetworkTargetModel tempGmasTarge = null;
                foreach (TargetModel trg in allMaestroTarColletion)
                {
                    foreach (TargetModel axesItem in axesList)
                    {
                        if (trg.Name.Contains(axesItem.Name))
                        {
                            tempGmasTarge = axesItem as GMASNetworkTargetModel;
                            if (tempGmasTarge != null)
                            {
                                uint allBits = tempGmasTarge.AxisStatus;
                                if ((allBits & STATUS_ENABLED) == STATUS_ENABLED)
                                {
                                    uint stateOperation = allBits & MC_STATE_OPERATION_ENABLED;
                                    axisState = (MC_STATE_SINGLE)stateOperation;
                                }

                                // Compares against the disabled state's bits. The axis is powered
                                // off when any of those bits are missing from the state.
                                if (((int)axisState & (int)MC_STATE_SINGLE.MC_STATE_DISABLED) != (int)MC_STATE_SINGLE.MC_STATE_DISABLED)
                                {
                                    try
                                    {
                                        tempGmasTarge.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE_ENUM_ABORTING);
                                    }
                                    catch (MMCException ex)
                                    {
                                        log.Error("Error Axis.PowerOff-", ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        [Obsolete("Not used anymore")]
        public static string GetAllMotorOn(TargetModel targetModel)
        {
            string powerOnMessage = string.Empty;
            const uint MC_STATE_OPERATION_ENABLED = 0x000007F8;
            const uint STATUS_ENABLED = 0x40000000;
            MC_STATE_SINGLE axisState = default(MC_STATE_SINGLE);

            var allMaestroTarColletion = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(targetModel.Name, ref allMaestroTarColletion);
            var axesList = (targetModel as MaestroTargetModel).Axes;
            GMASNetworkTargetModel tempGmasTarge = null;
            foreach (TargetModel trg in allMaestroTarColletion)
            {
                foreach (TargetModel axesItem in axesList)
                {
                    if (trg.Name.Contains(axesItem.Name))
                    {
                        tempGmasTarge = axesItem as GMASNetworkTargetModel;
                        if (tempGmasTarge != null)
                        {
                            uint allBits = tempGmasTarge.AxisStatus;
                            if ((allBits & STATUS_ENABLED) == STATUS_ENABLED)
                            {
                                uint stateOperation = allBits & MC_STATE_OPERATION_ENABLED;
                                axisState = (MC_STATE_SINGLE)stateOperation;
                            }

                            // Same test as the forced power-off: an axis is reported as powered
                            // when it lacks any bit of the disabled state. Names are joined with
                            // ", ".
                            if (((int)axisState & (int)MC_STATE_SINGLE.MC_STATE_DISABLED) != (int)MC_STATE_SINGLE.MC_STATE_DISABLED)
                            {
                                if (powerOnMessage.Equals(string.Empty))
                                {
                                    powerOnMessage = trg.Name;
                                }
                                else
                                {
                                    powerOnMessage += ", " + trg.Name;
                                }
                            }
                        }
                    }
                }
            }
            return powerOnMessage;
        }
    }
}
