/*
 * Reports progress and an estimated total time for automated identification runs. The constructor
 * either computes the estimate or, when it replaces an earlier manager, takes over that manager's
 * estimate and execution times. Every test progress model it creates wraps the same statistics
 * object in a StatisticsProgressModel. The estimate depends on the experiment type. Fast
 * identification uses fixed amounts. The sine-sweep and Bode runs use a base amount plus a time
 * per frequency, read from an XML resource and cached on the settings model. StopProgress also
 * aborts the identification process when the experiment is stopping.
 */
#region ••••••••••••••••••••••••••••••••• USING •••••••••••••••••••••••••••••••••

using System;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.Target.Model;
using SyreLio.Tuner.A.AG;
using System.Collections.Generic;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.Model;

#endregion

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess
{
    public class AutomatedIdentificationProcessProgressManager : ProcessProgressManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationProcessProgressManager));
        private ExperimentRuntimeModel _runtimeModel;
        private ExecutionStatisticsModel _executionStatistics = new ExecutionStatisticsModel();

        /// <summary>
        /// With no previous manager the estimate is computed from the settings. Otherwise the
        /// previous manager's EstimatedTime and ExecutionTimes are taken over, so a replacement
        /// keeps its timing history.
        /// </summary>
        public AutomatedIdentificationProcessProgressManager(ExperimentRuntimeModel runtimeModel, IProcessProgressManager oldProcessProgressManager)
            : base(runtimeModel, oldProcessProgressManager)
        {
            _runtimeModel = runtimeModel;
            if (oldProcessProgressManager == null)
            {
                _executionStatistics.EstimatedTime = CalculateEstimatedExperimentTime();
                return;
            }

            AutomatedIdentificationProcessProgressManager oldPManager = oldProcessProgressManager as AutomatedIdentificationProcessProgressManager;
            _executionStatistics.EstimatedTime = oldPManager._executionStatistics.EstimatedTime;
            _executionStatistics.ExecutionTimes = oldPManager._executionStatistics.ExecutionTimes;
        }

        /// <summary>
        /// Each progress model gets its own StatisticsProgressModel, but all of them wrap this
        /// manager's single _executionStatistics.
        /// </summary>
        protected override TestProgressModel CreateTestProgressModel(ExpStepModel experimentStep, IDictionary<ITargetModel, double> targetPositions)
        {
            AutomatedIdentificationTestProgressModel experimentProgressModel = base.CreateTestProgressModel(experimentStep, targetPositions) as AutomatedIdentificationTestProgressModel;
            experimentProgressModel.ActualExperimentProgress = new StatisticsProgressModel(_executionStatistics);
            return experimentProgressModel;
        }

        protected override TestProgressModel GetNewTestProgressModel()
        {
            return new AutomatedIdentificationTestProgressModel();
        }

        /// <summary>
        /// Returns the StatisticsProgressModel attached in CreateTestProgressModel, or null when no
        /// model is passed; currentRepetition and isBackDirection are not used.
        /// </summary>
        protected override ProgressBaseModel GetActualExperimentProgress(TestProgressModel testProgressModel, int currentRepetition = 0, bool isBackDirection = false)
        {
            ProgressBaseModel actualExperimentProgress = null;
            AutomatedIdentificationTestProgressModel autoIDTestProgressModel = testProgressModel as AutomatedIdentificationTestProgressModel;
            if (testProgressModel != null)
            {
                actualExperimentProgress = autoIDTestProgressModel.ActualExperimentProgress;
            }
            return actualExperimentProgress;
        }

        /// <summary>
        /// A stop requested by the user sets the Bode verification stop flag and aborts the process
        /// model before the base ends the progress; a normal completion goes straight to the base.
        /// </summary>
        public override void StopProgress(bool isCompleted)
        {
            if (RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.Stopping)
            {
                ((AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings).BodeVerificationData.IsStopping = true;
                ((AutomatedIdentificationExperimentProcessModel)this.RuntimeModel.ExperimentModel.ExperimentProcess).Abort();
            }

            base.StopProgress(isCompleted);
        }

        /// <summary>
        /// Builds the estimate from the experiment type. Fast identification gives 12000, or 12000
        /// + 16000 = 28000 when the excitation is not in the drive. Sine sweep starts at 2000, and
        /// every other type takes the Bode branch starting at 3000. Each frequency in the table
        /// then adds its time from the lookup. Any exception is logged and the amount summed so far
        /// is returned.
        /// </summary>
        private double CalculateEstimatedExperimentTime()
        {
            double estimatedTime = 0;
            try
            {
                AutomatedIdentificationExperimentSettingsModel experimentSetting = (AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings;
                if (experimentSetting.ExperimentType == ExperimentType.FastIdentification)
                {
                    estimatedTime = 12000;
                    if (experimentSetting.FastIdData.ExcitationInDrive == false)
                    {
                        estimatedTime = estimatedTime + 16000;
                    }
                }
                else
                {
                    VelocityPlantFrequencyTableClass frequencyTable = null;
                    Dictionary<int, int> idenTimeDictionary = null;
                    if (experimentSetting.ExperimentType == ExperimentType.SineSweepIdentification)
                    {
                        estimatedTime = 2000;
                        // A by-table sweep uses the selected plant's own frequency table;
                        // otherwise a table is built from the point count, start and end
                        // frequency.
                        if (experimentSetting.SineSweepData.ExperimentFrequencies.ByFrequencyTable)
                        {
                            frequencyTable = experimentSetting.SineSweepData.SelectedPlantItem.FrequencyTable;
                        }
                        else
                        {
                            frequencyTable = new VelocityPlantFrequencyTableClass(experimentSetting.SineSweepData.ExperimentFrequencies.NumberOfPoints, experimentSetting.SineSweepData.ExperimentFrequencies.StartFrequency, experimentSetting.SineSweepData.ExperimentFrequencies.EndFrequency, -1, false);
                        }
                        idenTimeDictionary = InitSineSweepExperimentTimes();
                    }
                    else
                    {
                        estimatedTime = 3000;
                        frequencyTable = new VelocityPlantFrequencyTableClass(experimentSetting.BodeVerificationData.ExperimentFrequencies.NumberOfPoints, experimentSetting.BodeVerificationData.ExperimentFrequencies.StartFrequency, experimentSetting.BodeVerificationData.ExperimentFrequencies.EndFrequency, -1, false);
                        idenTimeDictionary = InitBodeVerificationExperimentTimes();
                    }

                    foreach (double frequency in frequencyTable.Table.Keys)
                    {
                        // Convert.ToInt32 rounds to the nearest integer and sends halves to the
                        // even neighbour (10.5 becomes 10 and 11.5 becomes 12), and that integer
                        // is the lookup key.
                        int frequencyAsInt = Convert.ToInt32(frequency);
                        if (idenTimeDictionary.ContainsKey(frequencyAsInt))
                        {
                            estimatedTime += idenTimeDictionary[frequencyAsInt];
                        }
                        else
                        {
                            // A frequency missing from the table adds 350. For example, a sweep
                            // over 10, 20 and 30 with table times 100 and 200 for the first two
                            // gives 2000 + 100 + 200 + 350 = 2650.
                            log.Error("Could not find identification time for frequency " + frequencyAsInt);
                            estimatedTime += 350;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Calculate Estimated Experiment Time failed", e);
            }

            return estimatedTime;
        }

        /// <summary>
        /// Parses the sine-sweep section of the resource on first use and stores it on the settings
        /// model; later calls, including those from replacement managers, reuse the stored
        /// dictionary.
        /// </summary>
        private Dictionary<int, int> InitSineSweepExperimentTimes()
        {
            AutomatedIdentificationExperimentSettingsModel experimentSetting = (AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings;
            if (experimentSetting.SineSweepExperimentTimes == null)
            {
                XDocument doc = XDocument.Load(new System.IO.StringReader(Resources.FrequencyIdentificationTimes));
                XElement frequenciesNode = doc.Element("Frequencies").Element("Sine-Sweep-Experiment");
                experimentSetting.SineSweepExperimentTimes = LoadExperimentTimes(frequenciesNode);
            }

            return experimentSetting.SineSweepExperimentTimes;
        }

        /// <summary>
        /// Same caching as the sine-sweep lookup, but reads the Bode-verification section into its
        /// own field.
        /// </summary>
        private Dictionary<int, int> InitBodeVerificationExperimentTimes()
        {
            AutomatedIdentificationExperimentSettingsModel experimentSetting = (AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings;
            if (experimentSetting.BodeVerificationExperimentTimes == null)
            {
                XDocument doc = XDocument.Load(new System.IO.StringReader(Resources.FrequencyIdentificationTimes));
                XElement frequenciesNode = doc.Element("Frequencies").Element("Bode-Verification-Experiment");
                experimentSetting.BodeVerificationExperimentTimes = LoadExperimentTimes(frequenciesNode);
            }

            return experimentSetting.BodeVerificationExperimentTimes;
        }

        /// <summary>
        /// Maps each child's Number attribute to its Identification-Time attribute. A missing
        /// section yields an empty map, so every frequency then falls back to 350. A duplicate
        /// Number or a non-integer attribute throws, and CalculateEstimatedExperimentTime catches
        /// and logs it.
        /// </summary>
        private Dictionary<int, int> LoadExperimentTimes(XElement frequenciesNode)
        {
            Dictionary<int, int> idenTimeDictionary = new Dictionary<int, int>();
            if (frequenciesNode != null)
            {
                foreach (XElement frequencyNode in frequenciesNode.Elements())
                {
                    idenTimeDictionary.Add(int.Parse(frequencyNode.Attribute("Number").Value), int.Parse(frequencyNode.Attribute("Identification-Time").Value));
                }
            }

            return idenTimeDictionary;
        }
    }
}
