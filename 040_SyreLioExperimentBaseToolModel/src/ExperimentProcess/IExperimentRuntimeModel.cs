using System.Collections.Generic;
using System.IO;
using System.Threading;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    /// <summary>
    /// Runtime state of one experiment run, as the experiment thread, executor and command steps use it.
    /// </summary>
    public interface IExperimentRuntimeModel
    {
        TargetModel SelectedTarget { get; set; }
        MaestroTargetModel SelectedMaestro { get; set; }
        ExperimentBaseModel ExperimentModel { get; set; }
        ProcessProgressRuntimeModel ProcessProgressRuntimeModel { get; set; }
        ExpStepResultModel CurrentExperimentStep { get; set; }
        ExpStepResultModel FirstExperimentStepOnResume { get; set; }
        ManualResetEvent ResetEvent { get; set; }
        IList<ITargetModel> AvailableTargets { get; set; }
        ExperimentAxesPositions ExperimentAxesPositions { get; set; }
        IList<ITargetModel> TargetsPoweredDuringExperiment { get; set; }
        IList<ITargetModel> TargetsPoweredOffFailed { get; set; }
        object ErrorHandlingLocker { get; }
        string ExperimentName { get; set; }
        TextWriter ExperimentDataWriter { get; set; }
        bool IsExperimentDataOpen { get; set; }
        bool IsExperimentDataCreated { get; set; }
        string ExperimentDataFilePath { get; set; }
        object ExperimentDataFileLocker { get; }
        ExperimentState GetState();
    }
}
