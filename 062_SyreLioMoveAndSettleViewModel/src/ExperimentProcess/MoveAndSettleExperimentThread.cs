/*
 * Drives a move-and-settle experiment run on top of the shared experiment thread, supplying the
 * before, per-test and after command steps and a move-and-settle progress manager. Before a start,
 * it sets each step's recording time and builds fresh result slots. On resume, it opens or reopens
 * the raw data file and marks the experiment Failed if that fails. Created and open flags on the
 * runtime model track the raw file across pause and resume, and writes to both data files are
 * guarded by lock objects held on that model.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

using Common.Logging;

using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.Model.ExperimentProcess;
using SyreLio.Recorder.Model;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess
{
	class MoveAndSettleExperimentThread : ExperimentThread
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleExperimentThread));

		protected override string GetThreadName()
		{
			return "M&S Experiment Thread";
		}

		protected override ICommandStep GetBeforeExperimentCommandStep()
		{
			return new ExperimentCommandSteps.MoveAndSettleBeforeExperimentCommandStep();
		}

		protected override ICommandStep GetTestProcessCommandStep()
		{
			return new MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps.TestProcessCommandStep();
		}
       
		protected override ICommandStep GetAfterExperimentCommandStep()
		{
			return new AfterExperimentCommandStep(); 
		}

		protected override bool OnResumeRunning()
		{
			MoveAndSettleExperimentRuntimeModel runtimeModel = RuntimeModel as MoveAndSettleExperimentRuntimeModel;
			bool baseResumed = base.OnResumeRunning();
			// The raw file is opened only when the base resume succeeded; if it cannot be opened,
			// the experiment turns to Failed and false is returned.
			if (baseResumed && !OpenRawDataFile(runtimeModel))
			{
				runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Failed;
				return false;
			}
			return baseResumed;
		}

		protected override void OnStopRunning()
		{
			base.OnStopRunning();
			// The recorder is stopped only when the experiment has left the NotRunning state.
			if (ExperimentModel.ExperimentProcess.ExperimentState != ExperimentState.NotRunning)
			{
				StopRecording();
			}
		}
        
		protected override bool OnBeforeStartRunning()
		{
			if (!base.OnBeforeStartRunning())
			{
				return false;
			}
			// Recording times are set on the settings steps before those steps are cloned into
			// result models.
			InitExperimentStepsRecordingTime();
			InitExperimentStepsResults();
			return true;
		}

		protected override IProcessProgressManager CreateProcessProgressManager(ExperimentRuntimeModel runtimeModel, IProcessProgressManager oldProcessProgressManager = null)
		{
			return new MoveAndSettleProcessProgressManager(runtimeModel, oldProcessProgressManager);
		}

		protected override void WriteExperimentDataColumnsHeaders()
		{
			char TAB = '\t';
			// Any write failure is swallowed, so a run can go on without a header line.
			try
			{
				lock (((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentDataFileLocker)
				{
					((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentDataWriter.WriteLine("Test No." + TAB + "Test Name" + TAB + "Target Name" + TAB + "Reps." + TAB
						+ "Start Pos." + TAB + "Relative Pos." + TAB + "Req. Time" + TAB + "Prof. Time" + TAB + "Min. MT" + TAB + "Max. MT" + TAB
						+ "Min. ST" + TAB + "Max. ST" + TAB + "Avg. MT" + TAB + "Avg. ST" + TAB + "% Pass");
				}
			}
			catch
			{ }
		}

		protected override void CloseFiles()
		{
			base.CloseFiles();
			try
			{
				MoveAndSettleExperimentRuntimeModel runtimeModel = RuntimeModel as MoveAndSettleExperimentRuntimeModel;
				if (runtimeModel.Is_RawData_Open)
				{
					// The open flag is cleared while Is_RawData_Created stays true, so the next
					// OpenRawDataFile reopens the same path instead of creating a new file.
					runtimeModel.Is_RawData_Open = false;
					lock (runtimeModel.RawDataFileLocker)
					{
						runtimeModel.RawData_tw.Close();
					}
				}
			}
			catch (Exception e)
			{
				log.Warn("Cannot close files at experiment end", e);
			}
		}

		private bool OpenRawDataFile(MoveAndSettleExperimentRuntimeModel runtimeModel)
		{
			// On the first open, the file name joins the experiment name and the current time, so
			// each new run gets its own file, and the header is written only here.
			if (runtimeModel.Is_RawData_Created == false)
			{
				runtimeModel.RawDataFilePath = Path.Combine(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath, string.Format("{0}_Raw_{1}.txt", runtimeModel.ExperimentName, DateTime.Now.ToString("yyyy-MM-dd hh_mm_ss", CultureInfo.InvariantCulture)));
				if (!Directory.Exists(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath))
				{
					Directory.CreateDirectory(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath);
				}
				runtimeModel.RawData_tw = OpenFile(runtimeModel.RawDataFilePath);
				if (runtimeModel.RawData_tw == null)
				{
					runtimeModel.Is_RawData_Created = false;
					return false;
				}
				WriteRawDataColumnsHeaders();
				runtimeModel.Is_RawData_Created = true;
			}
			else if (runtimeModel.Is_RawData_Open == false)
			{
				// Later opens, after CloseFiles, reuse the stored path without writing a header
				// again.
				runtimeModel.RawData_tw = OpenFile(runtimeModel.RawDataFilePath);
				if (runtimeModel.RawData_tw == null)
				{
					return false;
				}
			}
			(runtimeModel.RawData_tw as StreamWriter).AutoFlush = true;
			// If the file was already created and still open, neither branch runs, and the open
			// flag is simply set again.
			runtimeModel.Is_RawData_Open = true;
			return true;
		}

		private void InitExperimentStepsResults()
		{
			// Results are rebuilt from scratch at each start, and each settings step must be a
			// MoveAndSettleExpStepModel or the cast throws.
			RuntimeModel.ExperimentModel.ExperimentData = new ExperimentDataModel();
			ExperimentDataModel experimentData = RuntimeModel.ExperimentModel.ExperimentData;
			experimentData.ExperimentStepsResults = new ObservableCollection<ExpStepResultModel>();

			foreach (ExpStepModel expStep in RuntimeModel.ExperimentModel.ExperimentSettings.ExperimentSteps)
			{
				experimentData.ExperimentStepsResults.Add(new MoveAndSettleExpStepResultModel { ExpStepModel = (MoveAndSettleExpStepModel)expStep.Clone() });
			}
		}

		private void InitExperimentStepsRecordingTime()
		{
			if (ExperimentModel != null)
			{
				MoveAndSettleExperimentSettingsModel experimentSettings = ExperimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel;
				bool useRecording = experimentSettings != null && experimentSettings.RecordTests;

				foreach (MoveAndSettleExpStepModel step in (experimentSettings).ExperimentSteps)
				{
					// Without recording, every step gets a recording time of zero.
					int recordingTime = 0;
					if (useRecording)
					{
						uint recorderPeriodMs = base.ExperimentModel.ExperimentSettings.DwellTime;
						recordingTime = GetRecorderTime(recorderPeriodMs, step);
					}
					step.RecordingTime = recordingTime;
				}
			}
		}

		private static int GetRecorderTime(uint dwellTime, MoveAndSettleExpStepModel experimentStep)
		{
			int recordingTime = 0;
			if (experimentStep != null && experimentStep.SingleTestModel != null)
			{
				MoveAndSettleSingleTestModel singleTest = experimentStep.SingleTestModel as MoveAndSettleSingleTestModel;
				double targetTime = 0;
				if (singleTest != null)
				{
					targetTime = singleTest.TargetTime;
				}

				// dwellTime / 1000u is unsigned integer division, so the fraction is dropped. For
				// example, a dwell of 2500, a target time of 0.5 and 4 repetitions give (2 + 0.5)
				// * 2.2 * 4 = 22. Convert.ToInt32 rounds the product to the nearest integer, with
				// ties going to even.
				recordingTime = Convert.ToInt32(((dwellTime / 1000u) + targetTime) * 2.2 * singleTest.Repetitions);
			}
			return recordingTime;
		}

		private void WriteRawDataColumnsHeaders()
		{
			char TAB = '\t';
			try
			{
				lock (((MoveAndSettleExperimentRuntimeModel)RuntimeModel).RawDataFileLocker)
				{
					((MoveAndSettleExperimentRuntimeModel)RuntimeModel).RawData_tw.WriteLine("Test No." + TAB + "Test Name" + TAB + "Target axis (or group)" + TAB + "Rep." + TAB + "Abs. Pos." + TAB + "Relative Pos." + TAB + "Speed" + TAB + "Acc." + TAB + "Dec." + TAB + "Req. Time" + TAB + "Profile Time" + TAB + "Settling Time" + TAB + "Overall Motion Time" + TAB + "Pass/Failed");
				}
			}
			catch
			{ }
		}

		private void StopRecording()
		{
			MoveAndSettleExperimentSettingsModel experimentSettings = ExperimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel;
			bool useRecording = experimentSettings != null ? experimentSettings.RecordTests : false;
			IRecorderBL recorderBL = ((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel.RecorderBL;
			// The recorder is stopped only when recording is enabled and a recorder instance
			// exists.
			if (useRecording && recorderBL != null)
			{
				recorderBL.StopRecording();
			}
		}
	}
}
