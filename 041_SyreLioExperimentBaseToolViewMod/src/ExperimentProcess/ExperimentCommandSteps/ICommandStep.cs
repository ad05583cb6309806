/*
 * Defines one executable step of an experiment process: Execute runs it against a runtime model
 * and executor, and the step carries an ID, a description and a nullable pause flag.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using System;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{

    public interface ICommandStep
    {
        bool Execute(IExperimentRuntimeModel runtimeModel, ExperimentProcessExecutor experimentExecutor);
        bool? CanPause { get; set;}
        Guid ID { get; set; }
        string CommandDescription { get;}
    }
}
