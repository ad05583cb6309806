/*
 * Declares the progress-tracking contract for an experiment run: start, resume and stop the whole
 * run, open an activity with UpdateActivityStart, close it by passing that returned
 * ProgressBaseModel back to UpdateActivityEnd, and report test starts.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.Target.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    public interface IProcessProgressManager
    {
        void StartProgress();
        void ResumeProgress();
        void StopProgress(bool isCompleted);
        ProgressBaseModel UpdateActivityStart(ITargetModel target, ExperimentActivityType experimentActivityType, int currentRepetition = 0, bool isBackDirection = false);
        void UpdateActivityEnd(ProgressBaseModel activityProgress);
        void UpdateTestStart(ExpStepResultModel experimentStepResult);
    }
}
