/*
 * Static helpers for the experiment flow: polling waits, single-parameter reads from a GMAS axis
 * or group over its TCP connection, status reads, sending a drive command, and central error
 * handling. Both HandleError overloads set IsStopping to false and the state to Error on the WPF
 * dispatcher thread, then log and show the error through ErrorDispatchingService. The exception
 * overload serializes callers on the runtime model's error locker and returns early once the state
 * is Error, so later exceptions in the same run are not reported again by it.
 */
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using System;
using System.Threading;
using System.Windows;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    public static class ExperimentUtils
    {
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(ExperimentUtils));

        /// <summary>
        /// Sleeps once, then counts the wait only when a limit is given, and returns false when the
        /// count reaches that limit. With limit 3 and a counter at 0, three calls return true, true
        /// and then false, after three sleeps. Without a limit it always returns true.
        /// </summary>
        public static bool Wait(int MillisecondsBetweenWhileIterations,
                                                                            ref int currentIteration,
                                                                            int? maxAllowedIterations)
        {
            Thread.Sleep(MillisecondsBetweenWhileIterations); // Imitates burden

            if (maxAllowedIterations != null)
            {
                currentIteration++;
                if (currentIteration == maxAllowedIterations)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true as soon as the condition is false, without sleeping if it is false on the
        /// first check. Returns false with timeOutOccured set when the limit is reached. With 50 ms
        /// and a limit of 20 it gives up after roughly one second. With no limit it waits for as
        /// long as the condition holds.
        /// </summary>
        public static bool WaitWhileCondition(Func<bool> condition, out bool timeOutOccured, int MillisecondsBetweenWhileIterations = 50,
                                                                            int? maxAllowedIterations = null)
        {
            int currentIteration = 0;
            timeOutOccured = false;

            while (condition.Invoke())
            {
                bool res = Wait(MillisecondsBetweenWhileIterations, ref currentIteration, maxAllowedIterations);

                if (!res)
                {
                    timeOutOccured = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a one-element ReadGroupParameters request for the parameter at index -1 on the
        /// axis reference of the target. The request goes over the connection handle of the
        /// parent's TCP communication, and the first returned value is the result.
        /// </summary>
        public static double GetDoubleParamFromGmasAxis(GMASNetworkTargetModel axis, MMC_PARAMETER_LIST_ENUM paramName)
        {
            ReadGroupParametersArgs args = new ReadGroupParametersArgs();
            double[] returnValues = new double[1]; //temporary array to hold the returned values
            byte numFailed = 0; //the number of failed parameter reads
            args.uiParameterNumber = Convert.ToUInt32(paramName);
            args.iParameterIndex = -1;

            args.usAxisRef = axis.Axis.AxisReference;
            var comm = axis.Parent.Communication as GMASCommunicationTCP;
            MMCConnection.ReadGroupParameters(comm.ConnectionHandle, new ReadGroupParametersArgs[] { args }, 1, ref returnValues, ref numFailed); //read the value
            return returnValues[0];
        }

        /// <summary>
        /// Same request as the axis version, but the axis reference comes from the group's
        /// MmcGroup.
        /// </summary>
        public static double GetDoubleParamFromGmasGroup(GMASGroupTargetModel axis, MMC_PARAMETER_LIST_ENUM paramName)
        {
            ReadGroupParametersArgs args = new ReadGroupParametersArgs();
            double[] returnValues = new double[1]; //temporary array to hold the returned values
            byte numFailed = 0; //the number of failed parameter reads
            args.uiParameterNumber = Convert.ToUInt32(paramName);
            args.iParameterIndex = -1;

            args.usAxisRef = axis.MmcGroup.AxisReference;
            var comm = axis.Parent.Communication as GMASCommunicationTCP;
            MMCConnection.ReadGroupParameters(comm.ConnectionHandle, new ReadGroupParametersArgs[] { args }, 1, ref returnValues, ref numFailed); //read the value
            return returnValues[0];
        }

        private static void DisplayError(string errorID, params string[] detailsParams)
        {
            // An empty errorID falls back to GeneralFailureExperiment; the message is always shown
            // in the hardware-failure category.
            if (errorID == string.Empty)
            {
                errorID = "GeneralFailureExperiment";
            }
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HardwareFailure, true, errorID, detailsParams);
        }

        /// <summary>
        /// return false if result is error
        /// </summary>
        public static bool HandleError(Exception ex, IExperimentRuntimeModel runtimeModel, ICommandStep commandStep = null,
                                        string errorID = "", bool referWarningAsError = false, params string[] detailsParams)
        {
            // The result is false when the error stopped the experiment or the state was already
            // Error. It is true only for an MMCException that produced no device error while
            // referWarningAsError is false, so callers can continue after a warning.
            bool isHandled = false;
            lock (runtimeModel.ErrorHandlingLocker)
            {
                if (runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.Error)
                {
                    return false;
                }

                if (ex is MMCException && runtimeModel != null)
                {
                    MMCException mmc_ex = ex as MMCException;
                    DeviceErrorMessage errorObj;
                    var createSucceeded = DeviceErrorProcessor.Instance.CreateMaestroError(mmc_ex,
                                                                    runtimeModel.SelectedMaestro.Version, out errorObj);

                    // An MMCException counts as an error only when the processor built a message
                    // for the selected Maestro version and marked it as an error.
                    // referWarningAsError sends warnings down the same path.
                    isHandled = createSucceeded && errorObj.IsError;
                    if (isHandled || referWarningAsError)
                    {
                        // Dispatcher.Invoke blocks until the UI thread has applied the change, so
                        // the state is already Error when this method goes on to show the message.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            runtimeModel.ExperimentModel.ExperimentProcess.IsStopping = false;
                            runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Error;
                        });

                        errorObj.ErrorMessage = "Experiment Failed, " + errorObj.ErrorMessage;
                        var textDetails = errorObj.Details;

                        var detailsText = @"";

                        // For a step described as "Homing" on target "a01", the details read
                        // "Experiment failed during Homing, Target name: a01", followed by the
                        // processor's original details.
                        if (commandStep != null && !string.IsNullOrEmpty(commandStep.CommandDescription))
                        {
                            detailsText = string.Format("Experiment failed during {0}", commandStep.CommandDescription);
                        }
                        else
                        {
                            detailsText = @"Experiment failed";
                        }

                        if ((!string.IsNullOrEmpty(mmc_ex.AxisName)))
                        {
                            detailsText += string.Format(", Target name: {0}", mmc_ex.AxisName);
                        }

                        errorObj.Details = detailsText + textDetails;

                        runtimeModel.ExperimentModel.ExperimentProcess.IsStopping = false;
                        // Marked as an error even when it began as a warning, since
                        // referWarningAsError routed it here.
                        errorObj.IsError = true;
                        isHandled = true;
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorObj);
                        log.Error("Experiment Failure, the exception: ", ex);
                    }
                    else
                    {
                        log.Warn(errorObj.ErrorMessage, mmc_ex);
                    }
                }
                else
                {
                    // Any non-MMC exception is always treated as an error and shown through
                    // DisplayError with the caller's errorID and detail parameters.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        runtimeModel.ExperimentModel.ExperimentProcess.IsStopping = false;
                        runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Error;
                    });
                    log.Error(String.Format("Experiment Failure, the exception: "), ex);
                    DisplayError(errorID, detailsParams);
                    isHandled = true;
                }
            }

            return !isHandled;
        }

        /// <summary>
        /// Takes a ready-made device error message. Unlike the exception overload, it takes no
        /// error lock and does not check for an existing Error state. With a null runtime model it
        /// only logs and shows the message.
        /// </summary>
        public static void HandleError(SyreLio.ErrorProcessing.DeviceErrorMessage err, ExperimentRuntimeModel runtimeModel)
        {
            if (runtimeModel != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    runtimeModel.ExperimentModel.ExperimentProcess.IsStopping = false;
                    runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Error;
                });
            }

            log.Error("Experiment Failure, The error: " + err.ErrorMessage);
            ErrorDispatchingService.Instance.ShowErrorMessage(err);
        }

        public static uint GetStatus(GMASNetworkTargetModel axisTarget, uint axisStateParamNumber)
        {
            // Returns the raw value of the given parameter number as read by GetBoolParameter.
            uint axisState = axisTarget.Axis.GetBoolParameter(axisStateParamNumber);
            return (axisState);
        }

        public static uint GetStatus(GMASGroupTargetModel groupTarget, uint axisStateParamNumber)
        {
            uint axisState = groupTarget.MmcGroup.GetBoolParameter(axisStateParamNumber);
            return (axisState);
        }

        /// <summary>
        /// Sends the text command with the given timeout. On failure the returned error message
        /// goes to the device-error HandleError, which puts the experiment in Error, and false is
        /// returned. result holds whatever SendCommandCheckErr set.
        /// </summary>
        public static bool SendCommandToDrive(SingleAxisTargetModel _target, ExperimentRuntimeModel runtimeModel, string command, out string result, int timeout = 1000)
        {
            DeviceErrorMessage errorObj;

            if (!_target.SendCommandCheckErr(command, out result, out errorObj, timeout))
            {
                HandleError(errorObj, runtimeModel);
                return false;
            }

            return true;
        }
    }
}
