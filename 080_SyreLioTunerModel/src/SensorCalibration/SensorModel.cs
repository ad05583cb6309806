/*
 * Sensor calibration model built on the recorder-enabled tuner base. It exposes two completion
 * events, which callers fire through the matching On methods. It also holds an excitation
 * calibration status, a success flag and a hold-state flag, all of which are set from outside.
 */
using System;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Communication.Drive;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Recorder.Model;


namespace SyreLio.Tuner.Model.SensorCalibration
{
    public class SensorModel : TunerBaseModelWithRecorder
    {
        public event EventHandler ResolverPreProcessingDoneEvent;

        /// <summary>
        /// Raises the event only when something has subscribed. The sender is this model and no
        /// data is passed.
        /// </summary>
        public void OnResolverPreProcessingDone()
        {
            if (ResolverPreProcessingDoneEvent != null)
                ResolverPreProcessingDoneEvent(this, EventArgs.Empty);
        }


        public event EventHandler SensorCalibrationDoneEvent;

        public void OnSensorCalibrationDone()
        {
            if (SensorCalibrationDoneEvent != null)
                SensorCalibrationDoneEvent(this, EventArgs.Empty);
        }


        #region Properties


        /// <summary>
        ///  Excitation calibration status as received from Target
        /// </summary>
        public ExcitationCalibrationStatus ExcitationCalibrationStatus { get; set; }

        /// <summary>
        /// IsHoldState only wraps this field and raises no notification. IsSucceeded is likewise a
        /// plain auto-property.
        /// </summary>
        private bool _isHoldState = false;
        public bool IsSucceeded { get; set; }


        public bool IsHoldState
        {
            get { return _isHoldState; }
            set { _isHoldState = value; }
        }
        #endregion Properties

        public SensorModel()
            : base()
        { }



    }
}
