/*
 * Prepares open-loop current-plant identification. The constructor copies five values from the
 * default open-loop settings. Init allocates the excitation buffer, rebuilds the controller
 * parameter sets and profile parameters, caps the experiment count, converts percentage levels to
 * fractions and counts the selected phases. It returns false with an error message when there are
 * no experiments or no phases. InitCurrentControllerParams fills the backup container with
 * default-valued entries and the working container with the values used during the experiment.
 */
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A.AC;


namespace SyreLio.Tuner.Model.CurrentLoop
{
    public class CurrentPlantOpenLoopIdentModel : CurrentPlantIdentModel
    {
        public double BootStrapTime { get; private set; }
        
        public CurrentPlantOpenLoopIdentModel()
        {
            var sett = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CurrentOpenLoopIdSettings;
            FrequencyArrayCapacity = sett.FrequencyArrayCapacity;
            MinFrequency = sett.MinFrequency;
            MaxFrequency = sett.MaxFrequency;
            MainExperimentCapacity = sett.MainExperimentCapacity;
            BootStrapTime = sett.BootStrapTime;
        }

        public override bool Init(int expNumber, double currentMinLevel)
        {
            // The excitation buffer is sized from MainExperimentCapacity. Only
            // CurrentControllerParams is cleared here; entries are added to the backup container
            // without clearing it first.
            CurrentExpExcitation = new int[MainExperimentCapacity];
            CurrentControllerParams.Clear();
            ProfileParams.Clear();
            InitCurrentControllerParams();
            if (!InitProfileParams())
                return false;
            // The count is capped at 16, so 20 becomes 16, while 0 or a negative value passes
            // through and is rejected below.
            ExperimentsNumber = expNumber < 16 ? expNumber : 16;
            DesiredCurrentMaxLevel = IdentData.MaxCurrentLevel / 100.0;
            // Percent becomes a fraction: a MaxCurrentLevel of 80 gives 0.8. Because
            // currentMinLevel is a double, 5 gives 0.05 with no integer truncation.
            DesiredCurrentMinLevel = currentMinLevel / 100;
            IdentifiedPhases = new bool[3];
            IdentifiedPhases[0] = IdentData.PhaseA;
            IdentifiedPhases[1] = IdentData.PhaseB;
            IdentifiedPhases[2] = IdentData.PhaseC;
            //Calculate the number of the phases
            PhasesNumber = 0;
            // Counts the selected phases; with A and C selected the result is 2.
            for (int i = 0; i < 3; i++)
                if (IdentifiedPhases[i]) PhasesNumber++;

            // Check the parameters
            if (ExperimentsNumber < 1)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.NonCritical, true, "NumOfExperiments");
                return false;
            }
            if (PhasesNumber == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.NonCritical, true, "PhasesSelection");
                return false;
            }
            return true;
        }

        protected void InitCurrentControllerParams()
        {
            // Backup entries are only created with default values here; nothing in this method
            // reads them from the drive.
            CurrentControllerParamsBackup.CreateWithDefaultValue("TS");
            CurrentControllerParamsBackup.CreateWithDefaultValue("KP[1]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("KI[1]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("XP[2]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("XP[5]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("XP[6]");
            // In both containers, RM is added only when the firmware main version is at or above
            // the reference-mode version constant, and the CA[68..70] and MR[1] entries only when
            // DalvedexFirmwareVersion is false.
            if (_targetModel.FirmwareMainVersion >= Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion)
                CurrentControllerParamsBackup.CreateWithDefaultValue("RM");
            if (!DalvedexFirmwareVersion)
            {
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[68]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[69]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[70]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("MR[1]");
            }
            // The working set forces XP[2] to 2 and XP[5] to 15, while KP[1], KI[1] and XP[6] get
            // default instances of their parameter types.
            CurrentControllerParams.CreateWithDefaultValue("KP[1]");
            CurrentControllerParams.CreateWithDefaultValue("KI[1]");
            CurrentControllerParams.UpdateParamByFullName("XP[2]", 2);
            CurrentControllerParams.UpdateParamByFullName("XP[5]", 15);
            CurrentControllerParams.CreateWithDefaultValue("XP[6]");
            if (_targetModel.FirmwareMainVersion >= Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion)
                CurrentControllerParams.CreateWithDefaultValue("RM");
            if (!DalvedexFirmwareVersion)
            {
                CurrentControllerParams.CreateWithDefaultValue("CA[68]");
                CurrentControllerParams.CreateWithDefaultValue("CA[69]");
                CurrentControllerParams.CreateWithDefaultValue("CA[70]");
                CurrentControllerParams.CreateWithDefaultValue("MR[1]");
            }
        }
    }
}
