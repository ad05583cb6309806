using System;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Tuner.A.AC;


namespace SyreLio.Tuner.Model.CurrentLoop
{/// <summary>
/// Model for the Ident Stage of Closed Loop Initial Identification - 
/// </summary>
    public class CurrentPlantClosedLoopIdentModel : CurrentPlantIdentModel
    {
        private CurrentControllerClass currentController;
        public double[] CurrentExpPoints;
        public int[] CurrentExpPointsLow;
        public int[] CurrentExpPointsHigh;
        public CurrentControllerClass InitialCurrentController
        {
            get { return currentController; }
            set { currentController = value; }
        }
        /// <summary>
        /// Trim the plat in degree in the low frequency area 
        /// </summary>
        public double MaxGain { get; protected set; }
        /// <summary>
        /// High boarder of the current Cammand [0-100].
        /// </summary>
        public double HighScaling { get; protected set; }
        /// <summary>
        /// Leo boarder of the current Cammand [0-100].
        /// </summary>
        public double LowScaling { get; private set; }

        /// <summary>
        /// High boarder of the average current [0-100]% of the HighScaling.
        /// </summary>
        public double HighLimitStd { get; private set; }
        /// <summary>
        /// Low boarder of the average current [0-100]% of the LowScaling..
        /// </summary>
        public double LowLimitStd { get; private set; }
        /// <summary>
        /// Init exp length.
        /// </summary>
        public int InitialExperimentCapacity { get; private set; }
        /// <summary>
        /// Command Voltage for PWM Resolution.
        /// </summary>
        public int VoltageCommandExpCapacity { get; private set; }
        /// <summary>
        /// PWM frequency that is needed to cover the resolution.
        /// </summary>
        public int PAResolution { get; private set; }
        /// <summary>
        /// Phase margin for voltage command generation
        /// </summary>
        public double VoltagePhaseMarginRad
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.VoltagePM * Math.PI / 180; }
        }
        /// <summary>
        /// Bandwidth for voltage command generation
        /// </summary>
        public double VoltageBandwidth
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.VoltageBW * 2 * Math.PI; }
        }
        /// <summary>
        /// Voltage amplitude limit 
        /// </summary>
        public double VoltageAmpLimit { get; private set; }
        /// <summary>
        /// Kp Start value in between the expriments. if 0 the Kp will calculated
        /// </summary>
        public double KpStart
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.KpStart; }
        }
        /// <summary>
        /// Ki Start value in between the expriments. if 0 the Ki will calculated
        /// </summary>
        public double KiStart
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.KiStart; }
        }

        /// <summary>
        /// First frequency for voltage command generation - starting voltage frequency
        /// </summary>
        public double VoltageFirstFreq
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.VoltageFirstFreq; }
        }
        /// <summary>
        /// Use the plant curve that was extracted in the Initial Identification, and skip the at least one experiment.
        /// But in the end there will be tow more identifications - to make sure the plant will not be changed.
        /// </summary>
        public bool PlantByInitialIdent
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings.PlantByInitialIdent; }
        }
        /// <summary>
        /// Motor inductance calculated during voltage profile 
        /// </summary>
        public double VoltageL { get; set; }
        /// <summary>
        /// Motor resistance calculated during voltage profile 
        /// </summary>
        public double VoltageR { get; set; }
        /// <summary>
        /// Voltage profile identification result factor.
        /// </summary>
        public int VoltageFactor { get; set; }
        /// <summary>
        /// Voltage profile identification result frequency.
        /// </summary>
        public double VoltageFreq { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        public CurrentPlantClosedLoopIdentModel()
        {

            var sett = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings;
            FrequencyArrayCapacity = sett.FrequencyArrayCapacity;
            MinFrequency = sett.MinFrequency;
            MaxFrequency = sett.MaxFrequency;
            MainExperimentCapacity = sett.MainExperimentCapacity;
            MaxGain = sett.MaxGain;
            HighScaling = sett.HighScaling;
            LowScaling = sett.LowScaling;
            HighLimitStd = sett.HighLimitStd;
            LowLimitStd = sett.LowLimitStd;
            InitialExperimentCapacity = sett.InitialExperimentCapacity;
            PAResolution = sett.PAResolution;
            // The configured amplitude limit is scaled by 0.005, so a setting of 200 gives a limit
            // of 1.0.
            VoltageAmpLimit = 0.005 * sett.VoltageAmplitudeLimit;
        }

        /// <summary>
        /// Fhase naming
        /// </summary>
        public string[] PhaseName = {"A", "B", "C"};


        public override bool Init(int expNumber, double currentMinLevel)
        {
            // Both parameter sets are cleared and rebuilt on every Init, so repeated runs do not
            // carry entries over.
            CurrentControllerParams.Clear();
            ProfileParams.Clear();
            InitCurrentControllerParams();
            if (!InitProfileParams())
                return false;

            // The number of experiments is capped at 16; zero or a negative number is rejected
            // further down.
            ExperimentsNumber = Math.Min(expNumber, 16);
            // The excitation buffer must hold the longer of the voltage command profile and the
            // main experiment.
            CalculateVoltageCommandArray(VoltageFirstFreq);
            if (VoltageCommandExpCapacity > MainExperimentCapacity)
            {
                CurrentExpExcitation = new int[VoltageCommandExpCapacity];
            }
            else
            {
                CurrentExpExcitation = new int[MainExperimentCapacity];
            }
            // Both current levels are entered as percentages and stored here as fractions, so 80
            // becomes 0.8.
            DesiredCurrentMaxLevel = IdentData.MaxCurrentLevel / 100.0;
            DesiredCurrentMinLevel = currentMinLevel / 100;
            IdentifiedPhases = new bool[3] ;
            IdentifiedPhases[0] = IdentData.PhaseA;
            IdentifiedPhases[1] = IdentData.PhaseB;
            IdentifiedPhases[2] = IdentData.PhaseC;
            //Calculate the number of the phases
            PhasesNumber = 0;
            for (int i = 0; i < 3; i++) {
                if (IdentifiedPhases[i]) PhasesNumber++; 
            }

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

        public void CalculateVoltageCommandArray(double freq)
        {
            int TS = TargetModel.GetBestParamValueAsInteger("TS");
            int motorType = TargetModel.GetBestParamValueAsInteger("CA[28]");
            bool isDc = MotorTypeHelper.IsDCMotor(motorType);
            // The length is one period in samples, assuming TS is given in microseconds, and is
            // doubled for a non-DC motor. For example, freq 100 and TS 50 give 1e6/5000 = 200
            // samples, or 400 for an AC motor. A freq or TS of 0 makes the division fail.
            VoltageCommandExpCapacity = Convert.ToInt32(1e6 / (freq * TS)) * (isDc? 1: 2);
        }
        protected void InitCurrentControllerParams()
        {
            // A socket of 0 means there is no analog sensor socket to back up or clear; otherwise
            // the parameter name is built from it, so socket 2 gives "CA[42]".
            int socket = GetAnalogSensorSocketForDC();
            bool flute = ModelUtils.IsFluteDrive(TargetModel);

            if (socket != 0)
                CurrentControllerParamsBackup.CreateWithDefaultValue($"CA[4{socket}]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("TS");
            CurrentControllerParamsBackup.CreateWithDefaultValue("KP[1]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("KI[1]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("XP[5]");
            CurrentControllerParamsBackup.CreateWithDefaultValue("XP[6]");
            if (_targetModel.FirmwareMainVersion >= Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion)
                CurrentControllerParamsBackup.CreateWithDefaultValue("RM");
            CurrentControllerParamsBackup.CreateWithDefaultValue("CA[17]");
            if (!DalvedexFirmwareVersion)
            {
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[68]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[69]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("CA[70]");
                CurrentControllerParamsBackup.CreateWithDefaultValue("MR[1]");
            }
            if (TargetModel != null && TargetModel.Connected)
            {
                // Backup values are read from the drive before any preset is applied, so the
                // values kept are the drive's own. Without a connection the backup keeps only its
                // constructed defaults.
                CurrentControllerParamsBackup.ReadAllFromDrive();
            }

            if (socket != 0)
                CurrentControllerParams.UpdateParamWithNumber($"CA[4{socket}]", 0);
            if (flute)
                CurrentControllerParams.UpdateParamWithNumber("CA[28]", 0);
            CurrentControllerParams.CreateWithDefaultValue("KP[1]");
            CurrentControllerParams.CreateWithDefaultValue("KI[1]");
            // XP[5] is preset to 15 for the experiment; the other controller gains start from
            // their type defaults.
            CurrentControllerParams.UpdateParamWithNumber("XP[5]", 15);
            CurrentControllerParams.CreateWithDefaultValue("XP[6]");
            if (_targetModel.FirmwareMainVersion >= Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion)
                CurrentControllerParams.CreateWithDefaultValue("RM");
            // Reads the backup, so the decision depends on the CA[17] value read from the drive
            // above.
            if (CurrentControllerParamsBackup.GetValueAsInt("CA[17]") == 1 && TargetModel != null && TargetModel.Connected)
            {
                if (TargetModel.FirmwareMainVersion < Core.Base.Strings.NotationConventions.CommutationMethodFirmwareVersion)
                {
                    // Only on firmware older than the commutation-method version, and only when
                    // CA[20] on the drive is 0, is CA[17] switched from 1 to 2.
                    if ((int)TargetModel.GetValueOfParam("CA", 20, false) == 0)
                        CurrentControllerParams.UpdateParamWithNumber("CA[17]", 2);
                }
            }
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
