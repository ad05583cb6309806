/*
 * Static helpers for the automated identification tool write its settings to an .aix XML file and
 * save identified velocity plants with the drive's controllers and scheduled filters. They also
 * validate drives and maestro targets before an experiment, build the command for the chosen
 * experiment type, and send drive settings such as CA[68], motor state and motion parameters.
 * SaveSettingsFile builds its document through FillDocument and the two Serilize helpers.
 * UseOpMode is the shared decision: GetActualExperimentCommand and PowerOffDrive call it to choose
 * between the maestro's network axis and text commands sent straight to the drive. PrepareCA68
 * calls PowerOffDrive before it writes CA[68].
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Input;
using SyreLio.Tools.Action;


using Common.Logging;
using SyreLio.Controller.Action;
using System.Xml.Linq;
using System.IO;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.Tuner.A.AG;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.AutomatedIdentification.ViewModel.Commands.ActualCommands;
using System.Diagnostics;
using System.Windows;
using SyreLio.Core.Base.Elements;
using SyreLio.Workspace.Model.WorkspaceTree;
using DraleLix.Drive.EASComponents;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    /// <summary>
    /// Keeps no state except the logger: every method works only on the models passed in and on the
    /// global singletons it calls (MainModel, ErrorDispatchingService, PersonalitiesRepository,
    /// ActionsRepository).
    /// </summary>
    public static class AutomatedIdentificationCommandUtils
    {
        /// <summary>
        /// Shared by all helpers; the save paths log the technical reason before showing the
        /// user-facing message.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationCommandUtils));
        
        #region Public Methods

        /// <summary>
        /// Save the current settings to a file
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>true of file saved, false otherewise</returns>
        public static bool SaveSettingsFile(AutomatedIdentificationToolViewModel viewModel, string path)
        {
            // Check that path is valid
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                // An empty path, or one holding any character from Path.GetInvalidPathChars, is
                // rejected before any XML is built, so no document work is done for a path that
                // cannot be written.
                log.Error("The file path invalid");
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "InvalidPathWithParam", path);
                return false;
            }

            // Check that extension is valid
            string extension = Path.GetExtension(path);
            // The extension test lowercases first, so Settings.AIX passes, while settings.xml or a
            // path with no extension fails with the fileExtension message naming .aix.
            if (string.IsNullOrEmpty(extension) || !extension.ToLower().Equals(".aix"))
            {
                log.Error("The file suffix path isn't match");
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "fileExtension", ".aix");
                return false;
            }

            // Building and writing both sit inside the try. A null model, a step key that is not
            // an ExperimentBaseTarget, or an I/O error in Save therefore all end in the Critical
            // SaveFile message and a false result instead of an exception.
            try
            {
                //Create file structure
                XDocument dataDoc = new XDocument();
                bool saved = false;
                // FillDocument returns true whenever it finishes, so the file is written whenever
                // building the document did not throw.
                saved = FillDocument(viewModel, dataDoc);
                if (saved)
                {
                    // XDocument.Save replaces an existing file at the path; because it runs only
                    // after the whole tree is built, a half-built document never reaches disk.
                    dataDoc.Save(path);
                }
                return saved;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the user sees the generic SaveFile text
                // without details.
                log.Error(string.Format("Can't save file {0} : {1}", path, ex.Message));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "SaveFile");
                return false;
            }
        }

        /// <summary>
        /// Add data to the document
        /// </summary>
        private static bool FillDocument(AutomatedIdentificationToolViewModel viewModel, XDocument doc)
        {
            // Add settings
            AutomatedIdentificationExperimentSettingsModel settingsModel = viewModel.AutomatedIdentificationSettings;

            // Builds the whole tree in memory: the declaration, then one root holding
            // Experiment-Path, Process-Settings, Experiment-Settings and Experiment-Steps-List in
            // that order.
            doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XElement experimentSettings = new XElement("Experiment-Settings",
                                                       new XElement("Experiment-Type", settingsModel.ExperimentType),
                                                       SerilizeSpecificExperimentParameters(settingsModel));

            // Each ExpStepModel becomes one Experiment-Step wrapping a single Base-Points element,
            // with one Point per entry in its Values: target name, parent group and the position
            // read from the value's Value property. An empty step list yields an empty
            // Experiment-Steps-List.
            XElement expSteps = new XElement("Experiment-Steps-List");
            foreach (ExpStepModel expStepModel in settingsModel.ExperimentSteps)
            {
                XElement expStep = new XElement("Base-Points");
                foreach (var tagetValue in expStepModel.Values)
                {
                    // The as-cast yields null for a key that is not an ExperimentBaseTarget, and
                    // the next line then throws; SaveSettingsFile's catch turns that into the
                    // SaveFile error.
                    ExperimentBaseTarget experimentBaseTarget = tagetValue.Key as ExperimentBaseTarget;
                    expStep.Add(new XElement("Point",
                                             new XElement("TargetName", experimentBaseTarget.Target.Name),
                                             new XElement("Parent-Group-Name", experimentBaseTarget.ParentGroup),
                                             new XElement("Position", tagetValue.Value.Value)));
                }

                expSteps.Add(new XElement("Experiment-Step", expStep));
            }

            XElement root = new XElement("Automated-Identification-Experiment-Settings",
                                          new XElement("Experiment-Path", settingsModel.ExperimentPath),
                                          SerilizeProcessSettings(settingsModel, viewModel),
                                          experimentSettings,
                                          expSteps);

            doc.Add(root);

            return true;


        }

        /// <summary>
        /// Writes the identified velocity plants of the selected drive to filePath, together with
        /// the drive's current velocity, position and gantry controllers and its scheduled filters.
        /// It returns false after showing a message when the library call sets a nonzero error
        /// indication or throws. Reading the controllers and converting the plants happen before
        /// the try, so exceptions there reach the caller.
        /// </summary>
        public static bool SavePlantsFile(string filePath, SingleAxisTargetModel selectedDrive, List<VelocityPlantIdentWrapper> velocityPlants)
        {
            // Four controller objects are filled from the drive: the plain velocity and position
            // pair, and a second pair read through the gantry update methods that together form
            // the gantry struct.
            VelocityControllerClass velocityController = new VelocityControllerClass();
            SyreLio.Tuner.A.AF.PositionControllerClass positionController = new SyreLio.Tuner.A.AF.PositionControllerClass();
            VelocityControllerClass velocityGlobalController = new VelocityControllerClass();
            SyreLio.Tuner.A.AF.PositionControllerClass positionGlobalController = new SyreLio.Tuner.A.AF.PositionControllerClass();

            Tuner.Model.FiltersHelper.UpdateVelocityController(velocityController, selectedDrive);
            Tuner.Model.FiltersHelper.UpdatePositionController(positionController, selectedDrive);
            Tuner.Model.FiltersHelper.UpdateGantryVelocityController(velocityGlobalController, selectedDrive);
            Tuner.Model.FiltersHelper.UpdateGantryPositionController(positionGlobalController, selectedDrive);

            Tuner.A.AG.VelocityControllerStruct vcStruct = velocityController.ConvertToStruct();
            Tuner.A.AF.PositionControllerStruct pcStruct = positionController.ConvertToStruct();
            // The gantry struct takes the converted gantry velocity controller first and the
            // gantry position controller second.
            Tuner.A.AD.GantryControllerStruct gcStruct = new Tuner.A.AD.GantryControllerStruct(velocityGlobalController.ConvertToStruct(),
                                                                                               positionGlobalController.ConvertToStruct());

            Tuner.A.AB.FilterStruct[] scheduleLEAStruct, scheduleNLEAStruct, scheduleGantryFilterStruct;
            int scheduleLEACount, scheduleNLEACount, scheduleGantryFilterCount;
            // FillScheduledFilters hands back three filter arrays and their counts as out values;
            // each array goes to the save call with its own count.
            Tuner.Model.FiltersHelper.FillScheduledFilters(selectedDrive, out scheduleLEAStruct, out scheduleNLEAStruct, out scheduleGantryFilterStruct,
                                                                          out scheduleLEACount, out scheduleNLEACount, out scheduleGantryFilterCount);

            // Both arrays are sized to velocityPlants.Count and filled by the same index, so
            // plantsStructs[i] and plantsFrequenciesStructs[i] always describe the same plant. An
            // empty list gives two empty arrays and a count of 0.
            VelocityPlantIdentStruct[] plantsStructs = new VelocityPlantIdentStruct[velocityPlants.Count];
            VelocityPlantFrequencyTable[] plantsFrequenciesStructs = new VelocityPlantFrequencyTable[velocityPlants.Count];

            for (int i = 0; i < velocityPlants.Count; i++)
            {
                plantsStructs[i] = velocityPlants[i].Data.ConvertToStruct();
                plantsFrequenciesStructs[i] = velocityPlants[i].FrequencyTable.ConvertToStruct();
            }

            // Starts at 0; the save call signals failure by writing a nonzero value back through
            // ref.
            int errorIndication = 0;

            try
            {
                // The controller structs are passed by ref to match the library signature, and the
                // plant count passed is the same count used to size both arrays.
                Tuner.A.A20.VelPosPlantsSave(filePath, plantsStructs, plantsFrequenciesStructs, velocityPlants.Count,
                                                            ref vcStruct, ref pcStruct, ref gcStruct,
                                                            scheduleLEAStruct, scheduleLEACount, scheduleNLEAStruct, scheduleNLEACount, scheduleGantryFilterStruct, scheduleGantryFilterCount,
                                                            ref errorIndication);

                // A nonzero indication is shown as folderSave with only the directory part of
                // filePath; for Ident\axis1.plt the message names Ident.
                if (errorIndication != 0)
                {
                    // Error when try to save the file;
                    ErrorDispatchingService.Instance.ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Error, true, "folderSave", Path.GetDirectoryName(filePath));
                    return false;
                }
            }
            catch
            {
                // Any exception from the library call ends in the Critical SaveFile message, and
                // the exception itself is discarded.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "SaveFile");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create the actual experiment command according to the selected experiment type
        /// </summary>
        public static ICommand GetActualExperimentCommand(AutomatedIdentificationExperimentSettingsModel AISettings,
                                                          AutomatedIdentificationExperimentProcessModel processModel, 
                                                          bool independentExperiment)
        {
            // One configuration is built first and shared by whichever command is chosen.
            // Motor-off before execution, motor-off after execution and setting the unit mode
            // before execution all follow the single MotorOffBeforeExperiment flag.
            // SetTuningInProgress follows independentExperiment, and the default unit mode after
            // execution and the stop message are both switched off.
            VelocityExperimentConfigModel experimentConfig = new Tuner.Model.Velocity_Position.VelocityExperimentConfigModel(){
                                                                        IndependentExperiment = independentExperiment,
                                                                        SetDefaultUnitModeAfterExecute = false,
                                                                        SetMotorOffBeforeExceute = AISettings.MotorOffBeforeExperiment,
                                                                        SetMotorOffAfterExceute = AISettings.MotorOffBeforeExperiment,
                                                                        SetStopMessage = false,
                                                                        SetUnitModeBeforeExecute = AISettings.MotorOffBeforeExperiment,
                                                                        SetTuningInProgress = independentExperiment
                                                                    };
            // Configure operational mode data
            SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel networkOfSelectedDrive = null;
            uint axisStateParamNumber;
            // The out values from UseOpMode are copied into the configuration only when it returns
            // true; otherwise the configuration keeps its own values for the network and parameter
            // number.
            experimentConfig.UseOpMode = UseOpMode(AISettings, out networkOfSelectedDrive, out axisStateParamNumber);
            if (experimentConfig.UseOpMode)
            {
                experimentConfig.NetworkOfSelectedDrive = networkOfSelectedDrive;
                experimentConfig.AxisStateParamNumber = axisStateParamNumber;

                // Check that the selected maestro is not in motion - if we don't check here - the cleanup routine will prevent to know that maestro axis are still in motion.
                if (independentExperiment && !ExperimentBaseUtils.ValidateMaestro(AISettings.SelectedMaestro))
                {
                    // Null instead of a command tells the caller the maestro failed validation;
                    // this check runs only for independent experiments in op mode.
                    return null;
                }
            }


            // The switch has no default branch, so any experiment type other than the three
            // handled cases also returns null. Each command receives the process model's general
            // data and recorder along with the shared configuration.
            ICommand commandToRet = null;
            switch (AISettings.ExperimentType)
            {
                case ExperimentType.FastIdentification:
                    commandToRet = new VelocityFastIdActualCommand(processModel.VelocityGeneralData,
                                                                  AISettings.FastIdData,
                                                                  new VelocityFastIdModel(),
                                                                  processModel,
                                                                  processModel.RecorderModel,
                                                                  experimentConfig);
                            
                    break;

                case ExperimentType.SineSweepIdentification:
                    // Only the sine-sweep branch binds its new experiment model to the selected
                    // drive through TargetModel. Fast identification passes a fresh
                    // VelocityFastIdModel with no target set here, and bode verification takes no
                    // separate model.
                    VelocitySineSweepDataModel currentSineSweepModel = AISettings.SineSweepData;
                    VelocitySineSweepModel sineSweepModel = new VelocitySineSweepModel();
                    sineSweepModel.TargetModel = AISettings.SelectedDrive;

                    commandToRet = new VelocitySineSweepActualCommand(processModel.VelocityGeneralData,
                                                                    currentSineSweepModel,
                                                                    sineSweepModel,
                                                                    processModel,
                                                                    processModel.RecorderModel, 
                                                                    experimentConfig);
                            
                    break;

                case ExperimentType.ClosedLoopBodeVerification:
                    commandToRet = new VelocityPositionBodeVerificationActualCommand(processModel.VelocityGeneralData,
                                                                                    AISettings.BodeVerificationData,
                                                                                    processModel,
                                                                                    processModel.RecorderModel, 
                                                                                    experimentConfig);
                    break;
            }
            return commandToRet;
        }

                
        /// <summary>
        /// Returns true when the experiment must run through the maestro. That requires the drive
        /// to be in the OP fieldbus state, motion under maestro to be on, and the selected maestro
        /// to be the drive's parent. A matching network target must also be found under that
        /// maestro. Only then are the network target and the AXIS_STATE parameter number returned.
        /// Both outputs are reset first, so every false path leaves them at null and 0.
        /// </summary>
        public static bool UseOpMode(AutomatedIdentificationExperimentSettingsModel AISettings, out SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel networkOfSelectedDrive, out uint axisStateParamNumber)
        {
            axisStateParamNumber = 0;
            networkOfSelectedDrive = null;
            if (AISettings.SelectedDrive.FieldbusState == (byte)FieldbusState.OP &&
                AISettings.MotionUnderMaestro && 
                AISettings.SelectedMaestro != null && 
                AISettings.SelectedDrive.ParentGMASName == AISettings.SelectedMaestro.Name)
            {
                // Get the axis node from the selected maestro.
                
                // in order to get the network we should take the last part of the drive name..
                string networkName = AISettings.SelectedDrive.Name.Split('.').Last();
                // The network target is matched by the last dot-separated segment of the drive
                // name: a drive named Maestro1.Axis3 is looked up as Axis3 among the maestro's
                // network targets, and a name without dots is used whole.
                TargetModelsCollection collection = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroNetworkTargets(AISettings.SelectedMaestro.Name, ref collection);
                if (collection.Count > 0)
                {
                    // FirstOrDefault takes the first match, so when two network targets share a
                    // name the earlier one in the collection wins.
                    TargetModel networkTargetModel = collection.FirstOrDefault(x => x.Name == networkName);
                    if (networkTargetModel != null)
                    {
                        networkOfSelectedDrive = networkTargetModel as SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel;
                        DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality maestroPersonality =
                            PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.MAESTRO, AISettings.SelectedMaestro.Version) as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality;

                        // The AXIS_STATE parameter number comes from the personality of the
                        // selected maestro's version, so it follows that version rather than a
                        // fixed value.
                        axisStateParamNumber = Convert.ToUInt32((maestroPersonality.ParametersDictionary["AXIS_STATE"] as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroParameter).eNumNumber);

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks base targets and axis motion parameters before an experiment. Under the maestro,
        /// the maestro is validated and each base target is checked for motion through it, unless
        /// ValidateTargetsInMotion is false; a null selected maestro skips both checks. Without the
        /// maestro, each base target is checked as a drive. On every path that gets that far, the
        /// axes motion parameters are validated last, and the first failing check returns false.
        /// </summary>
        public static bool ValidateAIExperimentTargets(AutomatedIdentificationExperimentSettingsModel AISettings, bool ValidateTargetsInMotion = true)
        {
            if (AISettings.MotionUnderMaestro)
            {
                if (AISettings.SelectedMaestro != null)
                {
                    if (!ExperimentBaseUtils.ValidateMaestro(AISettings.SelectedMaestro))
                    {
                        return false;
                    }

                    if (ValidateTargetsInMotion && !ValidateMaestroChildrensBaseTargets(AISettings))
                    {
                        return false;
                    }
                }
            }
            else if (!ValidateDrivesBaseTargets(AISettings, ValidateTargetsInMotion))
            {
                return false;
            }

            if (!ExperimentBaseUtils.ValidateAxesMotionParams(AISettings))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the selected drive alone, in this order: it must be connected, have no user
        /// program running and no scope recording in progress, and may be in OP state only under
        /// its own selected parent maestro. Last, it must not be in motion. The first failing check
        /// returns false.
        /// </summary>
        public static bool ValidateDrive(AutomatedIdentificationExperimentSettingsModel AISettings)
        {
            SingleAxisTargetModel drive = AISettings.SelectedDrive;
            if (!drive.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "DeviceIsNotConnected", drive.Name);
                return false;
            }

            // Check user program is not running
            if (CommandUtils.CheckUserProgramRunning(drive))
                return false;

            // Check if scope recording is in progress
            if (!CommandUtils.CheckRecordingInProgress(drive, Properties.Resources.AutmatedIdentification))
                return false;

            // An OP drive passes only under the same maestro conditions UseOpMode checks before
            // looking up the network target; any other OP drive is rejected with
            // ExperimentWhileOPState.
            if (drive.FieldbusState == (byte)FieldbusState.OP)
            {
                // if the maestro is not in motion, it is OK to run the experiment.
                if (!AISettings.MotionUnderMaestro || AISettings.SelectedMaestro == null || drive.ParentGMASName != AISettings.SelectedMaestro.Name)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "ExperimentWhileOPState");
                    return false;
                }
                // treatment to the case where we should run automated identification under a selected maestro - after we stop it. Run the identification on the network axis.
            }

            // Check Axis not in motion
            if (!CheckDriveNotInMotion(drive))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the AXIS_STATE word of each base target through the maestro and reports
        /// AxisInMotion for the first target the bit tests mark. Network axes and groups are tested
        /// against different bits, and a target of any other type is never marked.
        /// </summary>
        private static bool ValidateMaestroChildrensBaseTargets(AutomatedIdentificationExperimentSettingsModel AISettings)
        {
            DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality maestroPersonality =
                PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.MAESTRO, AISettings.SelectedMaestro.Version) as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality;

            uint axisStateParamNumber = Convert.ToUInt32((maestroPersonality.ParametersDictionary["AXIS_STATE"] as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroParameter).eNumNumber);
            foreach (TargetModel target in AISettings.BaseTargetsView)
            {
                // For each target check that is not in motion.
                bool isInMotion = false;
                GMASNetworkTargetModel networkTargetModel = target as GMASNetworkTargetModel;
                if (networkTargetModel != null)
                {
                    uint axisState = networkTargetModel.Axis.GetBoolParameter(axisStateParamNumber);
                    // A network axis is marked when none of the bits 1024, 512 and 128 named in
                    // the comments below is set: a state of 1024 leaves it unmarked, while a state
                    // of 0 marks it.
                    if ((axisState & 1024) == 0 && //not in Profile Velocity Mode
                        (axisState & 512) == 0 && //not in Profile Torque Mode
                        (axisState & 128) == 0) //not in Homing Mode 
                    {
                        isInMotion = true;
                    }
                }
                else
                {
                    GMASGroupTargetModel gmasGroupTargetModel = target as GMASGroupTargetModel;
                    if (gmasGroupTargetModel != null)
                    {
                        uint axisState = gmasGroupTargetModel.MmcGroup.GetBoolParameter(axisStateParamNumber);
                        // Groups are tested the same way against bits 16384, 65536 and 131072: a
                        // group state of 16384 leaves it unmarked, while 0 or a value with only
                        // other bits set marks it.
                        if ((axisState & 16384) == 0 && //not in Profile Velocity Group Mode
                            (axisState & 65536) == 0 && //not in Profile Torque Mode
                            (axisState & 131072) == 0) //not in Homing Mode 
                        {
                            isInMotion = true;
                        }

                    }
                }

                if (isInMotion)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "AxisInMotion", target.Name);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks each base target as a drive and stops at the first failure. The foreach casts
        /// every element to SingleAxisTargetModel, so the view must hold only drives, or it throws
        /// InvalidCastException. Unlike ValidateDrive, OP state is always rejected here, and the
        /// motion check is skipped when ValidateTargetsInMotion is false.
        /// </summary>
        private static bool ValidateDrivesBaseTargets(AutomatedIdentificationExperimentSettingsModel AISettings, bool ValidateTargetsInMotion)
        {
            foreach (SingleAxisTargetModel drive in AISettings.BaseTargetsView)
            {
                if (!drive.Connected)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "DeviceIsNotConnected", drive.Name);
                    return false;
                }

                // Check Axis not in OP state
                if (drive.FieldbusState == (byte)FieldbusState.OP)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "DriveOnOpState", drive.Name);
                    return false;
                }

                // Check Axis not in motion
                if (ValidateTargetsInMotion && !CheckDriveNotInMotion(drive))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Queries the drive's motion status with MS. A failed send returns false with no message
        /// added here, and a reply of "2" is reported as AxisInMotion. Any other reply counts as
        /// not in motion.
        /// </summary>
        private static bool CheckDriveNotInMotion(SingleAxisTargetModel drive)
        {
            string result;
            if (!ExperimentUtils.SendCommandToDrive(drive, null, "MS", out result))
            {
                return false;
            }

            if (result == "2") //Trajectory generator active, axis in motion
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "AxisInMotion", drive.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set CA[68] to the value required by the experiment type.
        /// The previous value is returned in ca68Backup when it was changed.
        /// </summary>
        public static bool PrepareCA68(AutomatedIdentificationExperimentSettingsModel AISettings, out string ca68Backup, ExperimentRuntimeModel runtimeModel = null)
        {
            // The backup starts empty and is set only when CA[68] is about to change, so an empty
            // backup after a true result means the drive already held the required value.
            ca68Backup = string.Empty;
            string result;
            if (!ExperimentUtils.SendCommandToDrive(AISettings.SelectedDrive, runtimeModel, "CA[68]", out result))
            {
                return false;
            }

            // int.Parse throws on a reply that is not a plain integer, and nothing here catches
            // it.
            int currentValue = int.Parse(result);
            int requiredValue = 0;
            // The required value is 4 for closed-loop bode verification and 0 for every other
            // type. For example, a drive replying 0 before a bode verification gets ca68Backup =
            // "0", is powered off, and then receives CA[68]=4.
            if (AISettings.ExperimentType == ExperimentType.ClosedLoopBodeVerification)
            {
                requiredValue = 4;
            }

            if (currentValue != requiredValue)
            {
                // The backup is kept even if the power-off or the write below fails, so the caller
                // still learns the original reply.
                ca68Backup = result;
                // The drive is powered off before CA[68] is written, either through the maestro
                // axis or through MO, as UseOpMode decides.
                if (!PowerOffDrive(AISettings, runtimeModel))
                {
                    return false;
                }

                if (!ExperimentUtils.SendCommandToDrive(AISettings.SelectedDrive, runtimeModel, "CA[68]=" + requiredValue, out result))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the Process-Settings element from the selected drive name, dwell time, maestro
        /// flag and name, base targets, the motor-off flag, per-axis motion parameters and the
        /// checked state of the workspace maestro nodes. SelectedDrive must be non-null, while a
        /// null SelectedMaestro is written as an empty string.
        /// </summary>
        private static XElement SerilizeProcessSettings(AutomatedIdentificationExperimentSettingsModel settingsModel, AutomatedIdentificationToolViewModel viewModel)
        {
            // Add Base targets
            XElement baseTargets = new XElement("Base-Targets");
            foreach (TargetModel target in settingsModel.BaseTargets)
            {
                // Every base target is written with its name and an Is-Group flag; only
                // GMASGroupTargetModel targets also get an Axes-Name list with one Axis element
                // per key of their Axes collection.
                XElement targetXml = new XElement("Target", new XAttribute("Name", target.Name), new XAttribute("Is-Group", target.TargetType == TargetType.Group));

                GMASGroupTargetModel gmasTarget = target as GMASGroupTargetModel;
                if (gmasTarget != null)
                {
                    XElement axisNames = new XElement("Axes-Name");
                    foreach (string axis in gmasTarget.Axes.Keys.ToList())
                    {
                        axisNames.Add(new XElement("Axis", axis));
                    }
                    targetXml.Add(axisNames);
                }

                baseTargets.Add(targetXml);
            }

            // Add  Axes Motion Params
            XElement axesMotionParams = new XElement("Axes-Motion-Params");
            // One Axis-Motion-Params element per dictionary entry. The same Jerk value is written
            // as Jerk when motion is under the maestro and as Smooth-Factor otherwise, matching
            // SendDriveMotionParams, which sends Jerk to a drive as SF.
            foreach (KeyValuePair<ITargetModel, AxisMotionParams> pair in settingsModel.AxesMotionParamsDic)
            {
                axesMotionParams.Add(new XElement("Axis-Motion-Params",
                                        new XAttribute("Name", pair.Key.Name),
                                        new XAttribute("Is-Group", pair.Key.TargetType == TargetType.Group),
                                        new XElement("Acceleration", pair.Value.Acceleration),
                                        new XElement("Deceleration", pair.Value.Deceleration),
                                        new XElement("Velocity", pair.Value.Velocity),
                                        new XElement(settingsModel.MotionUnderMaestro ? "Jerk" : "Smooth-Factor", pair.Value.Jerk),
                                        new XElement("IsMsc", pair.Value.IsMcs)));
            }

            // Other nodes
            XElement otherNodes = new XElement("Other-Nodes");
            // Only top-level tree nodes of type GMAS are written, each with its target and checked
            // state. Their children are written one level deep, named after their NodeType and
            // carrying only a Checked attribute, so deeper nodes are not stored.
            foreach (WorkspaceTreeNodeModel node in viewModel.TreeList)
            {
                if (node.NodeType == TreeNodeType.GMAS)
                {
                    XElement nodeElement = new XElement("Maestro-Node",
                                        new XAttribute("TargetName", node.Target), 
                                        new XAttribute("Checked", node.IsChecked));
                    foreach (TreeNodeModel childNode in node.Children)
                    {
                        nodeElement.Add(new XElement(childNode.NodeType.ToString(), new XAttribute("Checked", childNode.IsChecked)));
                    }
                    otherNodes.Add(nodeElement);
                }
            }

            //Prepare all settings data
            XElement settings = new XElement("Process-Settings",
                                    new XElement("Selected-Drive", settingsModel.SelectedDrive.Name),
                                    new XElement("Dwell-Time", settingsModel.DwellTime),
                                    new XElement("Motion-Under-Maestro", settingsModel.MotionUnderMaestro),
                                    new XElement("Selected-Maestro", settingsModel.SelectedMaestro == null ? string.Empty : settingsModel.SelectedMaestro.Name),
                                    baseTargets,
                                    new XElement("Motor-Off-Before-Experiment", settingsModel.MotorOffBeforeExperiment),
                                    axesMotionParams,
                                    otherNodes);
            return settings;
        }

        /// <summary>
        /// Writes the parameters of the selected experiment type under Experiment-Parameters; a
        /// type outside the three cases yields an empty element. Sine sweep stores its frequency
        /// table and also its start, end and point-count settings, so both ways of choosing
        /// frequencies are kept whatever By-Frequency-Table says.
        /// </summary>
        private static XElement SerilizeSpecificExperimentParameters(AutomatedIdentificationExperimentSettingsModel settingsModel)
        {
            XElement parameters = new XElement("Experiment-Parameters");
            switch (settingsModel.ExperimentType)
            {
                case ExperimentType.SineSweepIdentification:
                    VelocitySineSweepDataModel sineSweepModel = settingsModel.SineSweepData;
                    XElement frequencyTable = new XElement("Frequency-Table");
                    // Each selected frequency becomes one item holding its frequency and
                    // amplitude, in the order of SelectedFrequencyList; the file contains the
                    // element name exactly as spelled here.
                    foreach (FrequencyItem item in sineSweepModel.SelectedFrequencyList)
                    {
                        frequencyTable.Add(new XElement("Freuency-Item",
                                                        new XElement("Frequency", item.Frequency),
                                                        new XElement("Amplitude", item.Amplitude)));
                    }
                    

                    parameters.Add(new XElement("Current-Level", sineSweepModel.CurrentLevel),
                                   new XElement("Current-Settings", sineSweepModel.CurrentSettings),
                                   new XElement("ER2", sineSweepModel.TrackingLimits.ER2),
                                   new XElement("ER3", sineSweepModel.TrackingLimits.MaxPositionErrorER3),
                                   new XElement("Selected-Controller-Mode", sineSweepModel.SelectedControllerMode),
                                   new XElement("Velocity-Controller-Gain", sineSweepModel.VelocityControllerGain),
                                   new XElement("Velocity-Controller-Zero", sineSweepModel.VelocityControllerZero),
                                   new XElement("Position-Controller-Gain", sineSweepModel.PositionControllerGain),
                                   new XElement("Lpf-Frequency", sineSweepModel.LpfFrequency),
                                   new XElement("Carrier-Level", sineSweepModel.CarrierLevel),
                                   new XElement("Carrier-Frequency", sineSweepModel.CarrierFrequency),
                                   new XElement("By-Frequency-Table", sineSweepModel.ExperimentFrequencies.ByFrequencyTable),
                                   new XElement("Start-Frequency", sineSweepModel.ExperimentFrequencies.StartFrequency),
                                   new XElement("End-Frequency", sineSweepModel.ExperimentFrequencies.EndFrequency),
                                   new XElement("Number-Of-Points", sineSweepModel.ExperimentFrequencies.NumberOfPoints),
                                   frequencyTable);
                    break;

                // Fast identification keeps its three band flags and current level. Like sine
                // sweep, it writes ER2 and ER3 tracking limits, with ER3 taken from
                // MaxPositionErrorER3.
                case ExperimentType.FastIdentification:
                    VelocityFastIdDataModel fastIdModel = settingsModel.FastIdData;
                    parameters.Add(new XElement("Is-Low-Frequncy", fastIdModel.IsLowFrequncy),
                                   new XElement("Is-Normal-Band", fastIdModel.IsNormalBand),
                                   new XElement("Is-Full-Band", fastIdModel.IsFullBand),
                                   new XElement("Current-Level", fastIdModel.FastCurrentLevel),
                                   new XElement("ER2", fastIdModel.TrackingLimits.ER2),
                                   new XElement("ER3", fastIdModel.TrackingLimits.MaxPositionErrorER3));
                    break;

                case ExperimentType.ClosedLoopBodeVerification:
                    VelocityPositionBodeVerificationDataModel verificationModel = settingsModel.BodeVerificationData;
                    parameters.Add(new XElement("Amplitude", verificationModel.Amplitude),
                                   new XElement("Is-Fixed-Amplitude", verificationModel.IsFixedAmplitude),
                                   new XElement("Current-Limit", verificationModel.CurrentLimit),
                                   new XElement("Start-Frequency", verificationModel.ExperimentFrequencies.StartFrequency),
                                   new XElement("End-Frequency", verificationModel.ExperimentFrequencies.EndFrequency),
                                   new XElement("Number-Of-Points", verificationModel.ExperimentFrequencies.NumberOfPoints));
                    break;
            }

            return parameters;


        }

        /// <summary>
        /// power off the drive either by the maestro axis in OP state or by the MO variable.
        /// returns true if everything went OK.
        /// </summary>
        public static bool PowerOffDrive(AutomatedIdentificationExperimentSettingsModel AISettings, ExperimentRuntimeModel runtimeModel = null)
        {
            SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel networkOfSelectedDrive;
            uint axisStateParamNumber;

            if (UseOpMode(AISettings, out networkOfSelectedDrive, out axisStateParamNumber))
            {
                uint axisState = networkOfSelectedDrive.Axis.GetBoolParameter(axisStateParamNumber);
                // For example, a state of 512 or 1024 counts as motion and the PowerOff call is
                // skipped, while a state with neither bit set lets it run.
                bool axisInMotion = (axisState & 512) != 0 || // Profile Torque 
                                    (axisState & 1024) != 0;  // Profile velocity 
                if (!axisInMotion)
                {
                    
                        log.Debug("Power Off target " + networkOfSelectedDrive.Name);
                        networkOfSelectedDrive.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                        log.Debug("Finish PowerOff target " + AISettings.SelectedDrive.Name);
                }
            }
            else
            {
                string result;
                if (!ExperimentUtils.SendCommandToDrive(AISettings.SelectedDrive, runtimeModel, "MO", out result))
                {
                    return false;
                }

                if (result == "1")
                {
                    log.Debug("----PowerOff target " + AISettings.SelectedDrive.Name + "----");
                    if (!ExperimentUtils.SendCommandToDrive(AISettings.SelectedDrive, runtimeModel, "MO=0", out result))
                    {
                        log.Debug("Failed PowerOff target " + AISettings.SelectedDrive.Name);
                        return false;
                    }
                    log.Debug("Finish PowerOff target " + AISettings.SelectedDrive.Name);
                }
            }
            return true;
        }

        /// <summary>
        /// Prepares a drive for motion and sends its motion parameters. When UnitMode is not
        /// already 5, it reads MO, runs the motor on/off action when MO reads 1, optionally waits
        /// on the runtime model's reset event, and then writes UM=5. It then sends AC, DC, SF from
        /// Jerk, SP and FS=0, plus MR[1]=0 for newer non-RINI firmware. The first failed send
        /// returns false, leaving earlier values applied.
        /// </summary>
        public static bool SendDriveMotionParams(SingleAxisTargetModel target, ExperimentBaseModel experimentModel, ExperimentRuntimeModel runtimeModel = null)
        {
            string result = null;

            if (target.UnitMode != 5)
            {
                // Send motor on if needed
                if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "MO", out result))
                {
                    return false;
                }

                if (result == "1")
                {
                    var cmd = (ActionsRepository.Instance.GetIAction(typeof(Tools.Action.DriveCommands.MotorOnOffAction)) as IActionBaseExt<SingleAxisTargetModel>);
                    cmd.Execute(target);
                }

                if (runtimeModel != null)
                {
                    // WaitOne blocks the calling thread until the reset event is signalled; after
                    // it resumes, a stopped experiment ends the sequence before the unit mode is
                    // changed.
                    runtimeModel.ResetEvent.WaitOne();
                    if (experimentModel.ExperimentProcess.IsExperimentStopped)
                    {
                        return false;
                    }
                }
                // Set Unit mode after making sure that the motor is on.
                if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "UM=5", out result))
                {
                    return false;
                }
            }

            // The target must have an entry in AxesMotionParamsDic, the same dictionary
            // SerilizeProcessSettings writes out.
            AxisMotionParams axisMotionParams = experimentModel.ExperimentSettings.AxesMotionParamsDic[target];

            // Send Acceleration
            if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "AC=" + axisMotionParams.Acceleration, out result))
            {
                return false;
            }
            // Send Deceleration
            if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "DC=" + axisMotionParams.Deceleration, out result))
            {
                return false;
            }
            // Send Jerk
            if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "SF=" + axisMotionParams.Jerk, out result))
            {
                return false;
            }
            // Send Velocity
            if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "SP=" + axisMotionParams.Velocity, out result))
            {
                return false;
            }

            // Send Forward Scale
            if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "FS=0", out result))
            {
                return false;
            }

            if (target.NGDriveType != HardwareType.RINI)
            {
                if (target.FirmwareMainVersion > new Version("01.01.04.60"))
                {
                    if (!ExperimentUtils.SendCommandToDrive(target, runtimeModel, "MR[1]=0", out result))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
