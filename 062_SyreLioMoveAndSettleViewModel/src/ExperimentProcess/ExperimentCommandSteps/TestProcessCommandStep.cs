/*
 * Runs one test of the current experiment step. It marks the step Running through the dispatch
 * service and reports the test start to the progress manager. It then builds an ordered list of
 * sub-steps and hands that list to the executor, whose result becomes this step's result.
 */
using System.Collections.Generic;
using System.Windows;
using SyreLio.Core.Base.Threading;

using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.MoveAndSettle.Model;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
	public class TestProcessCommandStep : CommandStep
	{
		protected override bool ExecuteStep()
		{
			MoveAndSettleExperimentSettingsModel expSettings = ExperimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel;
			// Settings of another type, or no settings, mean the test is not recorded.
			bool recordTests = expSettings != null ? expSettings.RecordTests : false;

			ExpStepResultModel expStep = RuntimeModel.CurrentExperimentStep;

            IList<ICommandStep> subSteps = new List<ICommandStep>();

			DispatchService.Invoke(() => SetStepState(expStep, TestProcessState.Running));

			((ProcessProgressManager)ExperimentExecutor.ProcessProgressManager).UpdateTestStart(expStep);

			subSteps.Add(new MoveToBasePositionsCommandStep());				

			// Recorder setup and start sit between the base move and the target move, so recording
			// covers the target move, and saving comes after it.
			if (recordTests)
			{
				subSteps.Add(new InitRecorederForTestProcessCommandStep());
				subSteps.Add(new StartRecordingCommandStep());
			}

			subSteps.Add(new MoveTargetCommandStep());

            if (recordTests)
			{
				subSteps.Add(new SaveRecordingCommandStep());
			}

			return ExperimentExecutor.RunCommandSteps(subSteps);
		}	  
	}
}
