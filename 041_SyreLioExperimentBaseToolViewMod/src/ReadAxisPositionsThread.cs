/*
 * Polls axis positions in the background and writes each result into the AxisPosition objects held
 * by ExperimentAxesPositions. A BackgroundWorker loops every THREAD_SLEEP (200) ms, gated by a
 * ManualResetEvent that Pause and Resume toggle. FirstRun starts the loop already paused, so
 * nothing is read until Resume is called. Each axis is read either from a GMAS network axis
 * through an MMC group-parameter read, or from a single-axis target through a "PU" command. A
 * successful read sets Position and HasPos to true, and any failure sets HasPos to false.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using SyreLio.ExperimentBaseTool.Model;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
    public class ReadAxisPositionsThread
    {
        private BackgroundWorker _worker;
        //Main Loop Timer
        private readonly int THREAD_SLEEP = 200;
        /// <summary>
        /// Created signalled, but FirstRun resets it before starting the worker, so the first pass
        /// blocks in WaitOne.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(true);
        public ExperimentAxesPositions ExperimentAxesPositions { get; set; }
        public ReadAxisPositionsThread()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += worker_DoWork;
            _worker.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// Pause must come before RunWorkerAsync so that the worker cannot read any positions
        /// before the caller invokes Resume.
        /// </summary>
        public void FirstRun()
        {
            Pause();
            _worker.RunWorkerAsync();
        }
        public void Pause()
        {
            _resetEvent.Reset();
        }
        public void Resume()
        {
            _resetEvent.Set();
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // A thread's name can be set only once, so it is assigned only when the pool thread
            // has none yet.
            if (String.IsNullOrEmpty(Thread.CurrentThread.Name))
                Thread.CurrentThread.Name = "Read Positions Experiment Tool";
            while (true)
            {
                try
                {
                    // Cancellation is checked before WaitOne. While the loop is paused it blocks
                    // in WaitOne, so a cancellation request is seen only after Resume.
                    if (worker != null && worker.CancellationPending)
                    {
                        e.Cancel = true;
                        e.Result = 0;
                        break;
                    }
                    _resetEvent.WaitOne();
                    // ExperimentAxesPositions is set from outside and may still be null. In that
                    // case the loop just sleeps and polls again.
                    if (ExperimentAxesPositions != null)
                    {
                        ReadAxisPositions();
                    }
                    Thread.Sleep(THREAD_SLEEP);
                }
                catch (Exception ex)
                {
                    
                }
            }
        }
        //Gets axis Positions
        private void ReadAxisPositions()
        {
            // Reads happen only while a WPF Application exists, so nothing is read after the
            // application has gone away.
            if (Application.Current != null)
            {
                if (ExperimentAxesPositions != null && ExperimentAxesPositions.AxesPositions != null)
                    foreach (var axisPosition in ExperimentAxesPositions.AxesPositions)
                    {
                        try
                        {
                            // Each axis is wrapped separately, so an exception on one axis clears
                            // only that axis's HasPos and the remaining axes are still read.
                            ReadAxisPosition(axisPosition);
                        }
                        catch (Exception)
                        {
                            if (axisPosition != null)
                                axisPosition.HasPos = false;
                        }
                    }
            }
        }
        private void ReadAxisPosition(AxisPosition axisPosition)
        {
            if (axisPosition != null)
            {
                var gmasAxis = axisPosition.Target as GMASNetworkTargetModel;
                if (gmasAxis != null)
                {
                    // A GMAS read needs the axis object and the shared GmasTarget on
                    // ExperimentAxesPositions to be connected. The axis's own Parent is not
                    // checked here.
                    if (gmasAxis.Axis != null && ExperimentAxesPositions.GmasTarget != null && ExperimentAxesPositions.GmasTarget.Connected)
                    {
                        axisPosition.Position = GetDoubleParamFromGmasAxis(gmasAxis, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION);
                        axisPosition.HasPos = true;
                    }
                    else
                    {
                        axisPosition.HasPos = false;
                    }
                }
                else
                {
                    // Any target that is neither a GMAS axis nor a connected SingleAxisTargetModel
                    // falls through to the HasPos = false branch.
                    var singleAxis = axisPosition.Target as SingleAxisTargetModel;
                    if (singleAxis != null && singleAxis.Connected)
                    {
                        string posRes, posError;
                        // Sends "PU" with a wait value of 1000. If the call reports failure,
                        // HasPos is cleared and the old Position is left as it was.
                        if (singleAxis.SendCommandCheckErr("PU", out posRes, out posError, 1000))
                        {
                            double pos;
                            // Platinum replies are parsed as double with the invariant culture and
                            // all others as Int32 with the current culture. An unparsable reply
                            // throws, and the caller then clears HasPos.
                            if (singleAxis.IsPlatinum)
                                pos = Double.Parse(posRes, CultureInfo.InvariantCulture);
                            else
                                pos = Int32.Parse(posRes);
                            axisPosition.Position = pos;
                            axisPosition.HasPos = true;
                        }
                        else
                        {
                            axisPosition.HasPos = false;
                        }
                    }
                    else
                    {
                        axisPosition.HasPos = false;
                    }
                }

            }
        }
        private bool GetPosBySocketNum(SingleAxisTargetModel axis, int socketNum, out string res)
        {
            string error;
            return axis.SendCommandCheckErr("FP[" + socketNum + "]", out res, out error, 500);
        }

        private double GetMeasurment(GMASNetworkTargetModel axis, out string relevantAxisName, out bool hasValue)
        {
            relevantAxisName = null;
            hasValue = false;
            double res = 0;
            if (axis != null)
            {
                relevantAxisName = axis.Name;
                if (axis.Axis != null && axis.Parent.Connected)
                {
                    var param = MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION;
                    res = GetDoubleParamFromGmasAxis(axis, param);
                    hasValue = true;
                }
            }
            return res;
        }

        private double GetDoubleParamFromGmasAxis(GMASNetworkTargetModel axis, MMC_PARAMETER_LIST_ENUM paramName)
        {
            // The read fills a one-element array, so a single parameter for a single axis is
            // returned in param[0].
            double[] param = new double[1];
            byte axesInError = 0;
            var list = new ReadGroupParametersArgs
            {
                uiParameterNumber = Convert.ToUInt32(paramName),
                iParameterIndex = -1,
                usAxisRef = axis.Axis.AxisReference
            };
            // The connection handle comes from the parent's communication object cast to
            // GMASCommunicationTCP.
            var communication = axis.Parent.Communication as SyreLio.Communication.GMAS.GMASCommunicationTCP;
            MMCConnection.ReadGroupParameters(communication.ConnectionHandle, new[] { list }, 1, ref param, ref axesInError);

            return param[0];
        }
    }
}
