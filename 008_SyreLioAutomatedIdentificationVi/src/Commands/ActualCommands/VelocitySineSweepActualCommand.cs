using System;
using System.Linq;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands.ActualCommands
{
    /// <summary>
    /// Sine sweep identification: at each frequency of the experiment (its frequency table, or the
    /// points between its start and end frequency) the drive's sine generator excites the axis
    /// with that frequency's current (SE[2] frequency, SE[3] amplitude, SE[5] on), and the drive's
    /// measured components of the current (WS[91], WS[92]), the position (WS[93], WS[94]) and the
    /// velocity (WS[95], WS[96]) give the plant's response there. An abort ends the sweep without
    /// a plant.
    /// </summary>
    public class VelocitySineSweepActualCommand : VelocityActualCommand
    {
        private readonly VelocitySineSweepDataModel _sineSweepData;
        private readonly VelocitySineSweepModel _sineSweepModel;

        public VelocitySineSweepActualCommand(VelocityGeneralDataModel generalData, VelocitySineSweepDataModel sineSweepData, VelocitySineSweepModel sineSweepModel,
                                              AutomatedIdentificationExperimentProcessModel processModel, RecorderToolModel recorderModel,
                                              VelocityExperimentConfigModel config)
            : base(generalData, processModel, recorderModel, config)
        {
            _sineSweepData = sineSweepData;
            _sineSweepModel = sineSweepModel;
        }

        protected override VelocityPlantIdentWrapper RunExperiment(SingleAxisTargetModel target)
        {
            VelocityPlantFrequencyTableClass table = GetFrequencyTable();
            if (table.Table.Count == 0)
            {
                ProcessModel.SetError(Properties.Resources.ExecuteExperiment);
                return null;
            }

            VelocitySineSweepModel sweep = _sineSweepModel;
            bool motorOn = target.GetMotorStatus();
            sweep.TargetModel = target;
            sweep.ProgressAccessor = ProcessModel;
            bool ready = sweep.Init(_sineSweepData, table, 2 * target.GetBestParamValueAsDouble("CL[1]"), 1, false, false)
                && sweep.InitControllerParamsBackup(motorOn)
                && sweep.InitControllerParams(motorOn)
                && (motorOn || MotorOn(target));

            bool aborted = !ready;
            if (ready)
            {
                foreach (double frequency in table.Table.Keys.ToList())
                {
                    if (ProcessModel.IsAborting || !sweep.BeforeFreqExperiment(frequency))
                    {
                        aborted = true;
                        break;
                    }

                    VelPlantFreqResponse response;
                    if (SyreLio.Tuner.Command.VelocityPosition.VelocitySineSweepExperimentCommand.Measure(target, frequency, table.Table[frequency], out response))
                    {
                        if (sweep.IsNeedUnwrap)
                        {
                            sweep.UnwrapVandVP(response);
                        }
                        sweep.Plant.PlantResponse[new Freq(frequency)] = response;
                        sweep.OnFrequencyExperimentSucceded(frequency);
                    }
                    else
                    {
                        sweep.OnFrequencyExperimentFailed(frequency);
                    }
                }
                CommandUtils.SendCommand(target, "SE[5]=0");
            }
            sweep.RestoreBackupParams();

            if (aborted)
            {
                return null;
            }

            sweep.SyncPlantAndTable();
            sweep.Plant.IdentType = VelocityAndPositionLoopTunerPlantIdentMethods.FreqResp;
            sweep.Plant.SampleTime = sweep.GetTimeStep();
            sweep.Plant.DualLoop = sweep.DualLoop;
            VelocityPlantIdentWrapper newPlant = sweep.AddVelocityPlantIdent(GeneralData.VelocityPlantIdents, sweep.FrequencyTable);
            if (newPlant != null)
            {
                _sineSweepData.OnFrequencyExperimentDone(newPlant, true);
            }
            return newPlant;
        }

        /// <summary>
        /// The frequency table's frequencies with their currents, or the experiment's points
        /// between its start and end frequency, whose current the sweep chooses (-1).
        /// </summary>
        private VelocityPlantFrequencyTableClass GetFrequencyTable()
        {
            VelocityExperimentFrequenciesModel frequencies = _sineSweepData.ExperimentFrequencies;
            if (!frequencies.ByFrequencyTable)
            {
                return new VelocityPlantFrequencyTableClass(frequencies.NumberOfPoints, frequencies.StartFrequency, frequencies.EndFrequency, -1, false);
            }

            VelocityPlantFrequencyTableClass table = new VelocityPlantFrequencyTableClass(0, 0, 0, 0, true);
            table.Table.Clear();
            if (_sineSweepData.SelectedFrequencyList != null)
            {
                foreach (FrequencyItem item in _sineSweepData.SelectedFrequencyList.OrderBy(x => x.Frequency))
                {
                    table.Table[item.Frequency] = item.Amplitude;
                }
            }
            return table;
        }
    }
}
