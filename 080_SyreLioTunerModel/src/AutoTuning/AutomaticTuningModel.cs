using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Enums;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.Model.AutoTuning
{
    /// <summary>
    /// The auto tuning page's run: one AutomaticTuningForTarget per drive (its stages, status and
    /// abort flag), the one of the selected drive being the current run. The stages a drive does
    /// not need (commutation for a DC motor or a stepper, sensor calibration without an analog
    /// sensor, velocity and position in current operation) are hidden.
    /// </summary>
    public class AutomaticTuningModel
    {
        private readonly Dictionary<SingleAxisTargetModel, AutomaticTuningForTarget> _runs = new Dictionary<SingleAxisTargetModel, AutomaticTuningForTarget>();
        private AutomaticTuningForTarget _current;
        private StageModel _currentStage;

        public event EventHandler IsDoneEvent;

        public event EventHandler StatusChangedEvent;

        public TunerToolModel ToolModel { get; set; }

        public AutomaticTuningForTarget Current
        {
            get { return _current; }
        }

        public ProcessStatusEnum AutoTuningStatus
        {
            get { return _current != null ? _current.AutoTuningStatus : ProcessStatusEnum.Idle; }
            set
            {
                if (_current != null && _current.AutoTuningStatus != value)
                {
                    _current.AutoTuningStatus = value;
                    if (StatusChangedEvent != null)
                        StatusChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public bool IsAborting
        {
            get { return _current != null && _current.IsAborting; }
            set
            {
                if (_current != null)
                    _current.IsAborting = value;
            }
        }

        public StageModel CurrentStage
        {
            get { return _currentStage; }
            set { _currentStage = value; }
        }

        public IList<StageModel> StagesList
        {
            get { return _current != null ? _current.StagesList : null; }
        }

        /// <summary>
        /// Makes the given drive's run the current one, starting one for a drive seen first.
        /// </summary>
        public void LoadTuningForTarget(SingleAxisTargetModel target)
        {
            if (target == null)
            {
                _current = null;
                return;
            }
            if (!_runs.TryGetValue(target, out _current))
            {
                _current = new AutomaticTuningForTarget(target);
                _runs[target] = _current;
            }
            CheckCommutationNecessity();
            CheckSensorCalibrationNecessity();
            CheckVelocityPositionNecessity();
        }

        /// <summary>
        /// Starts the current drive's run afresh: its stages are all to do again.
        /// </summary>
        public void Reset()
        {
            if (_current == null)
                return;
            SingleAxisTargetModel target = _current.Target;
            _runs.Remove(target);
            _currentStage = null;
            LoadTuningForTarget(target);
        }

        /// <summary>
        /// Ends the run: it is done unless it was aborted, and IsDoneEvent is raised.
        /// </summary>
        public void End()
        {
            AutoTuningStatus = IsAborting ? ProcessStatusEnum.Closing : ProcessStatusEnum.Done;
            if (IsDoneEvent != null)
                IsDoneEvent(this, EventArgs.Empty);
        }

        public void CheckCommutationNecessity()
        {
            int motorType = GetParam("CA[28]");
            SetVisible(AutoTuningStageEnum.Commutation, !MotorTypeHelper.IsDCMotor(motorType) && !MotorTypeHelper.IsStepperMotor(motorType));
        }

        public void CheckSensorCalibrationNecessity()
        {
            bool analogSensor = Enumerable.Range(41, 4)
                .Select(i => (SensorID)GetParam("CA[" + i + "]"))
                .Any(id => id == SensorID.AnalogSinCosPortB || id == SensorID.ResolverPortB);
            SetVisible(AutoTuningStageEnum.SensorCalibration, analogSensor);
        }

        public void CheckVelocityPositionNecessity()
        {
            bool velocityPosition = ToolModel == null || ToolModel.AppConfigModel == null
                || ToolModel.AppConfigModel.OperationModeConfig != OperationModeEnum.Current;
            SetVisible(AutoTuningStageEnum.VPIdentification, velocityPosition);
            SetVisible(AutoTuningStageEnum.VPDesign, velocityPosition);
        }

        private int GetParam(string name)
        {
            return ToolModel != null ? ToolModel.GetBestParamValueAsInteger(name) : 0;
        }

        private void SetVisible(AutoTuningStageEnum stage, bool visible)
        {
            if (_current == null)
                return;
            StageModel model = _current.StagesList.FirstOrDefault(s => s.Stage == stage);
            if (model != null)
                model.IsVisible = visible;
        }
    }
}
