/*
 * Model for a sine test on a control loop. It holds amplitude, frequency, offset and step-mode
 * settings, plus a Running flag that notifies when it changes. SaveTestParams must run before
 * RestoreTestParams, because restoring writes back the CA value and socket that saving captured.
 */
using System;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model
{
    public class SineTestModel : BaseLoopModel
    {
        private bool _running = false;
        #region Properties
        public double Amplitude { get; set; }
        public double Frequency { get; set; }
        public double Offset { get; set; }
        public bool IsStepMode { get; set; }

        public bool Running
        {
            get { return _running; }
            set
            {
                // The event fires only on an actual change, so setting the same value twice
                // notifies once.
                if (_running != value)
                {
                    _running = value;
                    // raise an event
                    if (RunningChangedEvent != null)
                        RunningChangedEvent(this, EventArgs.Empty);
                }
            }
        }



        #endregion Properties

        #region Events
        public event EventHandler RunningChangedEvent;

        #endregion Events

        private int ca_fs;
        private int freeSocketNum;
        public void SaveTestParams(int socketNum)
        {
            if (!TargetModel.Connected) return;
            freeSocketNum = socketNum;
            // Reads CA at index 40 plus the socket; for example, socket 2 reads CA[42]. A null
            // reply falls back to 8.
            object res = TargetModel.GetValueOfParam("CA", 40 + socketNum, false);
            ca_fs = res != null ? (int)res : 8;
        }

        public void RestoreTestParams()
        {
            if (!TargetModel.Connected) return;
            // Builds, for example, "CA[42]=8" from the saved socket and value. If SaveTestParams
            // returned early, both fields are still 0 and "CA[40]=0" is sent.
            string
                szCommand = "CA[" + (40 + freeSocketNum) + "]=" + ca_fs,
                inresp,
                eresp;
            TargetModel.SendCommandCheckErr(szCommand, out inresp, out eresp, 500);
        }



        /// <summary>
        /// The time step is the sample time of the current loop, read through the target model.
        /// </summary>
        public override int GetTimeStep()
        {
            return TunerParamsModel.GetSampleTime(Loop.Current, _targetModel);
        }
    }
}
