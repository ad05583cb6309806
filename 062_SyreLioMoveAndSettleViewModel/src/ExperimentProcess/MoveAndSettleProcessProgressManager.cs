/*
 * Builds and looks up progress tracking for move-and-settle experiment steps on top of the shared
 * progress manager. When a step's progress model is created, it gets a scaled recording time and a
 * tree of child progress entries, two per repetition: one for the normal direction and one for the
 * back direction. GetActualExperimentProgress later rebuilds the same string key to find the child
 * for the current repetition and direction.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.Model.ExperimentProcess;
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess
{
    internal class MoveAndSettleProcessProgressManager : ProcessProgressManager
    {
        public MoveAndSettleProcessProgressManager(ExperimentRuntimeModel runtimeModel, IProcessProgressManager oldProcessProgressManager)
            : base(runtimeModel, oldProcessProgressManager)
        {
        }

        /// <summary>
        /// Supplies the move-and-settle subtype, which the cast in CreateTestProgressModel expects.
        /// </summary>
        protected override TestProgressModel GetNewTestProgressModel()
        {
            return new MoveAndSettleTestProgressModel();
        }

        protected override TestProgressModel CreateTestProgressModel(ExpStepModel experimentStep, IDictionary<ITargetModel, double> targetPositions)
        {
            MoveAndSettleTestProgressModel testProgressModel = base.CreateTestProgressModel(experimentStep, targetPositions) as MoveAndSettleTestProgressModel;
            MoveAndSettleExpStepModel moveAndSettleExpStepModel = experimentStep as MoveAndSettleExpStepModel;
            if (moveAndSettleExpStepModel != null)
            {
                // Scaled by 1000, so a recording time of 2.5 becomes 2500.
                testProgressModel.RecordingTime = (float)(moveAndSettleExpStepModel.RecordingTime * 1000);
                // The child tree is only built for move-and-settle steps; for other steps
                // TestedTargetProgress stays unset and lookups return null.
                testProgressModel.TestedTargetProgress = CreateTestedTargetProgressModel(experimentStep);
            }
            return testProgressModel;
        }

        protected override ProgressBaseModel GetActualExperimentProgress(TestProgressModel testProgressModel, int currentRepetition = 0, bool isBackDirection = false)
        {
            ProgressBaseModel actualExperimentProgress = null;
            MoveAndSettleTestProgressModel moveAndSettleTestProgressModel = testProgressModel as MoveAndSettleTestProgressModel;
            // The key is the repetition number followed by 1 for normal or 2 for back direction.
            // For example, repetition 3 going back gives "32". The default repetition 0 yields
            // "01" or "02", which never match because children start at repetition 1.
            string key = string.Concat(currentRepetition.ToString(),isBackDirection? 2:1);
            // Returns null when there is no child tree or no entry for this repetition and
            // direction.
            if (moveAndSettleTestProgressModel.TestedTargetProgress != null && moveAndSettleTestProgressModel.TestedTargetProgress.ChildrenProgress.ContainsKey(key))
            {
                actualExperimentProgress = moveAndSettleTestProgressModel.TestedTargetProgress.ChildrenProgress[key];
            }
            return actualExperimentProgress;
        }

        private MultiRepetitionsProgressModel CreateTestedTargetProgressModel(ExpStepModel experimentStep)
        {

            if (experimentStep == null)
            {
                throw new ArgumentNullException("experimentStep");
            }

            MoveAndSettleExpStepModel expStepModel= experimentStep as MoveAndSettleExpStepModel;
            ITargetModel target = expStepModel.Target;
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            SingleTestModel testModel = expStepModel.SingleTestModel;
            double? distance = null;
            IList<double> distList = null;

            var axisMotionParams = MoveAndSettleUtils.GetTestModelMotionParams(testModel);

            // A group target uses the absolute value of every listed distance; otherwise only the
            // absolute relative position is used, so exactly one of distance and distList is
            // non-null.
            if (testModel.IsGroupTarget)
            {
                distList = new List<double>();
                foreach (var dist in testModel.Distance)
                {
                    distList.Add(Math.Abs(dist));
                }
            }
            else
            {
                distance = Math.Abs(testModel.RelativePosition);
            }

            // One statistics model is computed from the motion parameters and shared by the parent
            // and every child entry.
            MovementStatisticsModel statisticsModel = CreateProgressTimeStatisticsModel(target, distance, distList, axisMotionParams);
            var repetitionsProgressModel = new MultiRepetitionsProgressModel(statisticsModel, testModel.Repetitions);
            //Fot eachrepetition create one in normal and one in back direction
            for (int repetition = 1; repetition <= testModel.Repetitions; repetition++)
            {
                // With 2 repetitions the keys are "11", "12", "21" and "22". Zero repetitions
                // leaves the dictionary empty.
                StatisticsProgressModel progressTimeStatisticsModel = new
                        StatisticsProgressModel(statisticsModel);
                repetitionsProgressModel.ChildrenProgress.Add(string.Concat(repetition.ToString(),1), progressTimeStatisticsModel);
                StatisticsProgressModel progressTimeStatisticsModel2 = new
                       StatisticsProgressModel(statisticsModel);
                repetitionsProgressModel.ChildrenProgress.Add(string.Concat(repetition.ToString(), 2), progressTimeStatisticsModel2);
            }
            return repetitionsProgressModel;
        }
    }
}
