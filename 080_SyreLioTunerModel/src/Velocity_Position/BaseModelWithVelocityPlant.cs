/*
 * Keeps the velocity-plant state shared by the loop models: a backup and a working set of drive
 * controller parameters, plus the plant currently identified. Setting the target or progress
 * accessor forwards it to both parameter containers, so they address the same drive the model
 * uses. The AddVelocityPlantIdent overloads run PreparePlant, then wrap the plant and append it.
 * PreparePlant enforces a 64-plant cap, picks a name and colour from existing plants, and rejects
 * plants with missing or NaN data. RestoreBackupParams writes the backed-up values back to the
 * drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Core.Base.Utils;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using IdentTypes = SyreLio.Tuner.A.AG.VelocityAndPositionLoopTunerPlantIdentMethods;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public abstract class BaseModelWithVelocityPlant : BaseLoopModel
    {
        #region ===> Fields and Properties

        /// <summary>
        /// Values read from the drive before tuning changes them; RestoreBackupParams sends exactly
        /// this set back.
        /// </summary>
        protected CommandsContainer controllerParamsBackup;
        /// <summary>
        /// Parameters staged with the values the tuning run works with, kept apart from the backup.
        /// </summary>
        protected CommandsContainer controllerParams;
        /// <summary>
        /// Plant used by the instance AddVelocityPlantIdent overloads; the static overload takes
        /// its plant as an argument instead.
        /// </summary>
        protected VelocityPlantIdentClass plant;

        public override SingleAxisTargetModel TargetModel
        {
            get
            {
                return _targetModel;
            } 
            
            set
            {
                // The base setter runs first, then both containers are pointed at the same target
                // so they never address a different drive than the model.
                base.TargetModel = value;
                controllerParamsBackup.Target = value;
                controllerParams.Target = value;
            }
        }

        public override IProgressAccessor ProgressAccessor
        {
            get
            {
                return base.ProgressAccessor;
            }
            set
            {
                // Both containers receive the same accessor the model uses.
                base.ProgressAccessor = value;
                controllerParams.ProgressAccessor = value;
                controllerParamsBackup.ProgressAccessor = value;
            }
        }
        public CommandsContainer ControllerParamsBackup
        {
            get { return controllerParamsBackup; }
            set { controllerParamsBackup = value; }
        }
        public CommandsContainer ControllerParams
        {
            get { return controllerParams; }
            set { controllerParams = value; }
        }

        public VelocityPlantIdentClass Plant
        {
            get { return plant; }
            set { plant = value; }
        }
        public virtual VelocityPlantFrequencyTableClass FrequencyTable { get; set; }
        public bool InvalidPlant { get; set; }

        #endregion

        #region ===> Constructor

        public BaseModelWithVelocityPlant()
        {
            // The TargetModel and ProgressAccessor setters dereference both containers, so these
            // must exist before either property is assigned.
            controllerParamsBackup = new CommandsContainer();
            controllerParams = new CommandsContainer();
        }
        #endregion

        #region ===> Methods

        /// <summary>
        /// Validates and names the current plant, wraps it with the given frequency table and
        /// appends it. Returns the new wrapper, or null with the list unchanged when PreparePlant
        /// refuses it; the model's progress accessor is told before an error is shown.
        /// </summary>
        public VelocityPlantIdentWrapper AddVelocityPlantIdent(List<VelocityPlantIdentWrapper> VelocityPlantIdents, VelocityPlantFrequencyTableClass frequencyTable)
        {
            Color plantColor;
            string name;
            if (!PreparePlant(VelocityPlantIdents, plant, out name, out plantColor, ProgressAccessor))
            {
                return null;
            }

            var plantWrapper = new VelocityPlantIdentWrapper(name, plant, frequencyTable, plantColor, true);
            VelocityPlantIdents.Add(plantWrapper);

            return plantWrapper;
        }

        /// <summary>
        /// Same flow as the frequency-table overload, but the wrapper is built with a
        /// continuous-current level instead.
        /// </summary>
        public VelocityPlantIdentWrapper AddVelocityPlantIdent(List<VelocityPlantIdentWrapper> VelocityPlantIdents, double continiousCurrentLevel)
        {
            Color plantColor;
            string name;
            if (!PreparePlant(VelocityPlantIdents, plant, out name, out plantColor, ProgressAccessor))
            {
                return null;
            }

            var plantWrapper = new VelocityPlantIdentWrapper(name, plant, continiousCurrentLevel, plantColor, true);
            VelocityPlantIdents.Add(plantWrapper);

            return plantWrapper;
        }

        /// <summary>
        /// Static variant for a plant the caller supplies. No progress accessor is passed, so
        /// errors are shown without BeforeHandleError, and the result is only success or failure.
        /// </summary>
        public static bool AddVelocityPlantIdent(List<VelocityPlantIdentWrapper> VelocityPlantIdents, VelocityPlantIdentClass plant, VelocityPlantFrequencyTableClass frequencyTable)
        {
            Color plantColor;
            string name;
            if (!PreparePlant(VelocityPlantIdents, plant, out name, out plantColor))
            {
                return false;
            }

            VelocityPlantIdents.Add(new VelocityPlantIdentWrapper(name, plant, frequencyTable, plantColor, true));
            return true;
        }

        /// <summary>
        /// Decides whether plant may join the list and computes its display name and colour. On
        /// refusal it shows an error and returns false; when the count check fails, name stays
        /// empty and color stays white.
        /// </summary>
        private static bool PreparePlant(List<VelocityPlantIdentWrapper> velocityPlantIdents, VelocityPlantIdentClass plant, out string name, out Color color, IProgressAccessor progressAccessor = null)
        {
            name = string.Empty;
            color = Colors.White;

            // At most 64 plants: with 64 already in the list the next one is refused before any
            // naming work.
            if (velocityPlantIdents.Count >= 64)
            {
                if (progressAccessor != null)
                {
                    // When a progress dialog is present, it is notified before the error message
                    // is raised.
                    progressAccessor.BeforeHandleError();
                } 

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NumOfPlants");
                return false;
            }

            bool isTorqueMotor = false;
            bool isSinositdalIdTest = false;
            bool isAnotchOnlyIdTest = false;

            IEnumerable<string> chirpPlantNames = new List<string>();
            // By default, naming uses the names of existing chirp and frequency-response plants;
            // anti-resonant plants use only the names of existing anti-resonant plants.
            IdentTypes[] relevantIDTypes = { IdentTypes.Chirp, IdentTypes.FreqResp };
            // Ident types other than the four listed keep the defaults: all three flags false and
            // the chirp/frequency-response set.
            switch (plant.IdentType)
            {
                case IdentTypes.AntiResonantChirp:
                case IdentTypes.AntiResonantSpectrumAnalyzer:
                    isAnotchOnlyIdTest = true;
                    relevantIDTypes = new IdentTypes[] { IdentTypes.AntiResonantChirp, IdentTypes.AntiResonantSpectrumAnalyzer};
                    break;

                case IdentTypes.InspectionType2:
                    isSinositdalIdTest = true;
                    break;

                case IdentTypes.QuasiStatic:
                    isTorqueMotor = true;
                    break;
            }

            // Deferred query over the current list; ToList materialises it at the naming call,
            // after the switch has fixed relevantIDTypes.
            chirpPlantNames = velocityPlantIdents.Where(p => relevantIDTypes.Contains(p.Data.IdentType)).
                                                   Select(x => x.Name);
            if (isAnotchOnlyIdTest)
            {
                // Anti-resonant plants pass only the relevant names, with no inspection or
                // quasi-static lists and both flags false.
                name = VelocityPlantIdentWrapper.PreparePlantName(chirpPlantNames.ToList(), out color, null, null, false, false);
            }
            else
            {
                // Other plants also pass the names of existing InspectionType2 and QuasiStatic
                // plants, plus the flags set by the switch.
                List<string> inspectionSinePlantNames = velocityPlantIdents.Where(p => p.Data.IdentType == IdentTypes.InspectionType2).
                                                                 Select(x => x.Name).ToList();
                List<string> quasiStaticPlantNames = velocityPlantIdents.Where(p => p.Data.IdentType == IdentTypes.QuasiStatic).
                                                                 Select(x => x.Name).ToList();

                name = VelocityPlantIdentWrapper.PreparePlantName(chirpPlantNames.ToList(), out color, inspectionSinePlantNames, quasiStaticPlantNames, isTorqueMotor, isSinositdalIdTest);
            }

            // Validity is checked after naming so the error message can carry the plant's name.
            if (!IsValidPlant(plant))
            {
                if (progressAccessor != null)
                {
                    progressAccessor.BeforeHandleError();
                }

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "CalculationData", name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A plant is invalid when it has size zero or no response map. It is also invalid when any
        /// entry has a NaN frequency, or a NaN magnitude or phase in the velocity,
        /// velocity-to-position or position response. Infinite values pass. With a non-zero size
        /// and an empty map the loop does nothing and the plant counts as valid.
        /// </summary>
        public static bool IsValidPlant(VelocityPlantIdentClass val)
        {
            if (val.PlantSize == 0 || val.PlantResponse == null)
            {
                return false;
            }
            foreach (var signal in val.PlantResponse)
            {
                if (double.IsNaN(signal.Key.F))
                {
                    return false;
                }
                else if (double.IsNaN(signal.Value.Resp.Magnitude))
                {
                    return false;
                }
                else if (double.IsNaN(signal.Value.Resp.Phase))
                {
                    return false;
                }
                else if (double.IsNaN((signal.Value as VelPlantFreqResponse).RespVelPos.Magnitude))
                {
                    return false;
                }
                else if (double.IsNaN((signal.Value as VelPlantFreqResponse).RespVelPos.Phase))
                {
                    return false;
                }
                else if (double.IsNaN((signal.Value as VelPlantFreqResponse).RespPosition.Magnitude))
                {
                    return false;
                }
                else if (double.IsNaN((signal.Value as VelPlantFreqResponse).RespPosition.Phase))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Velocity-loop sample time for the current target; the gantry fast-ID model overrides
        /// this with the gantry loop.
        /// </summary>
        public override int GetTimeStep()
        {
            return TunerParamsModel.GetSampleTime(Loop.Velocity, _targetModel);
        }

        #region ===> Backup and restore

        /// <summary>
        /// Writes every backed-up value to the drive and returns whether the send succeeded.
        /// </summary>
        public bool RestoreBackupParams()
        {
            if (!controllerParamsBackup.SendAllParametersToDrive())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Passes the socket parameter name together with both containers to the three-argument
        /// FindFreeSocket.
        /// </summary>
        public bool FindFreeSocket(string freeSocketParamName)
        {
            return FindFreeSocket(freeSocketParamName, controllerParamsBackup, controllerParams);
        }
        #endregion
    }
}
