/*
 * Holds the velocity and position controller design settings for data binding, raising
 * PropertyChanged whenever a setter stores a new value. The four stability margins are also kept
 * in three-slot arrays, one slot per margin index. Each slot is chosen from the scheduling
 * selection, so switching the selection reloads that slot's margins, and editing a margin saves it
 * back into the current slot. The class also turns the scheduling selection into an index for the
 * velocity controller's scheduled gains. It checks those gains against fixed limits, prepares
 * cloned velocity plants for the position design through A25.A25_M1, and makes the phase of their
 * position responses continuous.
 */
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Core.UI;
using SyreLio.Core.Model;
using System.Linq;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using SyreLio.Tuner.A;
    using SyreLio.Tuner.Model.AdvancedFilters;

    public class VelPosDesignDataModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Bounds used by VerifyVelocityControllerData: Kp and Ki must be above the Min value and
        /// may equal the Max value.
        /// </summary>
        private const double KpVelMax = 1e12d;
        private const double KpVelMin = 1e-13d;
        private const double KiVelMax = 1e4d;
        private const double KiVelMin = 1e-13d;
        private const double KpPosMax = 1e7d;
        private const double KpPosMin = 1e-13d;

        public const double VelocityControllerLowPathParam0 = 8e+2;
        public const double VelocityControllerLowPathParam1 = 0.6;

        /// <summary>
        /// Each array has three slots, indexed by GetSpecificMarginIndex or by the row-derived
        /// index in OnSelectedRowIndexChanged. Slot 2 is the default slot.
        /// </summary>
        private int[] _velocityPhaseMarginBS;
        private int[] _velocityGainMarginBS;
        private int[] _positionPhaseMarginBS;
        private int[] _positionGainMarginBS;

        private VelocityDesignObjective _selectedObjective = VelocityDesignObjective.PosErrorMin;
        private VelocityDesignScheduling _selectedScheduling;
        private ComboBoxItem _selectedScheduling2;
        /// <summary>
        /// Starts at the MaxBandwidth from the global settings model, so that context must exist
        /// when an instance is built.
        /// </summary>
        private int _bandwidth = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityPositionDesignSettings.MaxBandwidth;
        private int _velocityPhaseMargin = 50;
        private int _velocityGainMargin = 10;
        private int _positionPhaseMargin = 50;
        private int _positiongainMargin = 10;
        /// <summary>
        /// While true, the margin setters change only the visible values and leave the slot arrays
        /// alone.
        /// </summary>
        private bool updatingSelectedRow;
        private float _ff1;
        private float _ff2 = 1;

        public VelPosDesignDataModel()
        {
            // Field initializers have already run, so all three slots start from 50/10/50/10.
            this._velocityPhaseMarginBS = new int[] {this.VelocityPhaseMargin, this.VelocityPhaseMargin, this.VelocityPhaseMargin};
            this._velocityGainMarginBS = new int[] {this.VelocityGainMargin, this.VelocityGainMargin, this.VelocityGainMargin};
            this._positionPhaseMarginBS = new int[] {this.PositionPhaseMargin, this.PositionPhaseMargin, this.PositionPhaseMargin};
            this._positionGainMarginBS = new int[] {this.PositionGainMargin, this.PositionGainMargin, this.PositionGainMargin};
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VelocityDesignObjective SelectedObjective
        {
            get { return this._selectedObjective; }
            set
            {
                if (this._selectedObjective != value)
                {
                    this._selectedObjective = value;
                    OnPropertyChanged("SelectedObjective");
                }
            }
        }

        public VelocityDesignScheduling SelectedScheduling
        {
            get { return this._selectedScheduling; }
            set
            {
                if (this._selectedScheduling != value)
                {
                    this._selectedScheduling = value;
                    OnPropertyChanged("SelectedScheduling");
                }
            }
        }

        /// <summary>
        /// The getter creates an item with Index 0 on first read, so callers never see null. Index
        /// 0 means automatic in IsSchedulingIndexAuto and selects slot 2 in GetSpecificMarginIndex.
        /// </summary>
        public ComboBoxItem SelectedScheduling2
        {
            get
            {
                if (this._selectedScheduling2 == null)
                {
                    this._selectedScheduling2 = new ComboBoxItem { Index = 0 };
                }

                return this._selectedScheduling2;
            }

            set
            {
                if (this._selectedScheduling2 != value)
                {
                    this._selectedScheduling2 = value;
                    // Loads the new slot's margins before SelectedScheduling2 is announced, so
                    // listeners see the margins already switched. Changing SelectedScheduling
                    // alone does not reload the margins.
                    this.OnSelectedSchedulingIndexChanged();
                    OnPropertyChanged("SelectedScheduling2");
                }
            }
        }

        public int Bandwidth
        {
            get { return this._bandwidth; }
            set
            {
                if (this._bandwidth != value)
                {
                    this._bandwidth = value;
                    OnPropertyChanged("Bandwidth");
                }
            }
        }

        public int VelocityPhaseMargin
        {
            get { return this._velocityPhaseMargin; }
            set
            {
                if (this._velocityPhaseMargin != value)
                {
                    this._velocityPhaseMargin = value;
                    if (!this.updatingSelectedRow)
                    { 
                        // Saves the edit into the slot for the current selection. For example,
                        // with BestSettling and Index 62, the value goes to slot 1.
                        this._velocityPhaseMarginBS[this.GetSpecificMarginIndex()] = this._velocityPhaseMargin;
                    }

                    OnPropertyChanged("VelocityPhaseMargin");
                }
            }
        }

        public int VelocityGainMargin
        {
            get { return this._velocityGainMargin; }
            set
            {
                if (this._velocityGainMargin != value)
                {
                    this._velocityGainMargin = value;
                    if (!this.updatingSelectedRow)
                    { 
                        this._velocityGainMarginBS[this.GetSpecificMarginIndex()] = this._velocityGainMargin;
                    }

                    OnPropertyChanged("VelocityGainMargin");
                }
            }
        }

        public int PositionPhaseMargin
        {
            get { return this._positionPhaseMargin; }
            set
            {
                if (this._positionPhaseMargin != value)
                {
                    this._positionPhaseMargin = value;
                    if (!this.updatingSelectedRow)
                    { 
                        this._positionPhaseMarginBS[this.GetSpecificMarginIndex()] = this._positionPhaseMargin;
                    }

                    OnPropertyChanged("PositionPhaseMargin");
                }
            }
        }

        public int PositionGainMargin
        {
            get { return this._positiongainMargin; }
            set
            {
                if (this._positiongainMargin != value)
                {
                    this._positiongainMargin = value;
                    if (!this.updatingSelectedRow)
                    {
                        this._positionGainMarginBS[this.GetSpecificMarginIndex()] = this._positiongainMargin;
                    }

                    OnPropertyChanged("PositionGainMargin");
                }
            }
        }

        public float FF1
        {
            get { return this._ff1; }
            set
            {
                if (this._ff1 != value)
                {
                    this._ff1 = value;
                    OnPropertyChanged("FF1");
                }
            }
        }

        public float FF2
        {
            get { return this._ff2; }
            set 
            {
                if (this._ff2 != value)
                {
                    this._ff2 = value;
                    OnPropertyChanged("FF2");
                }
            }
        }

        public bool VelocityDesignSuccees { get; set; }

        public bool PositionDesignSuccees { get; set; }

        private int _paramChangingByLoading;

        /// <summary>
        /// Acts as a nesting counter rather than a flag. Each true adds one and each false removes
        /// one, never going below zero. The getter stays true until every true has been matched by
        /// a false.
        /// </summary>
        public bool ParamChangingByLoading
        {
            get { return this._paramChangingByLoading > 0; }
            set
            {
                if (value)
                {
                    this._paramChangingByLoading++;
                }
                else
                {
                    if (this._paramChangingByLoading > 0)
                    {
                        this._paramChangingByLoading--;
                    }
                }
            }
        }

        /// <summary>
        /// Without an argument, the slot follows the current selection. Assigning through the
        /// setters raises PropertyChanged for each margin that actually differs.
        /// </summary>
        private void OnSelectedSchedulingIndexChanged(int marginIndex=-1)
        {
            if (marginIndex == -1)
            {
                marginIndex = this.GetSpecificMarginIndex();
            }

            // When updatingSelectedRow is false, each setter writes the value back into the same
            // slot it was read from, so the arrays stay consistent.
            this.VelocityPhaseMargin = this._velocityPhaseMarginBS[marginIndex];
            this.VelocityGainMargin = this._velocityGainMarginBS[marginIndex];
            this.PositionPhaseMargin = this._positionPhaseMarginBS[marginIndex];
            this.PositionGainMargin = this._positionGainMarginBS[marginIndex];
        }

        /// <summary>
        /// Shows the margins for a table row without changing the saved slots. With BestSettling
        /// and a row above 60, the row picks the slot, so row 63 gives slot 2. Any other case uses
        /// slot 2.
        /// </summary>
        public void OnSelectedRowIndexChanged(int rowIndex, VelocityDesignScheduling scheduling)
        {
            int marginIndex = 2; //By PDO-HB
            if (scheduling == VelocityDesignScheduling.BestSettling && rowIndex > 60)
            {
                marginIndex = rowIndex - 61;
            }

            // Set around the load so the setters do not copy this row's margins into the slot of
            // the current SelectedScheduling2.
            this.updatingSelectedRow = true;
            OnSelectedSchedulingIndexChanged(marginIndex);
            this.updatingSelectedRow = false;
        }

        private int GetSpecificMarginIndex()
        {
            // Only BestSettling with a non-zero Index picks a slot from the index. Index 61, 62
            // and 63 map to slots 0, 1 and 2.
            if (this.SelectedScheduling != VelocityDesignScheduling.BestSettling || this.SelectedScheduling2.Index == 0)
            {
                return 2; // By HB
            }

            return this.SelectedScheduling2.Index - 61;
        }

        /// <summary>
        /// Returns true only for the five scheduling modes listed when the second selection is
        /// still at Index 0. Manual and unlisted values return false.
        /// </summary>
        public bool IsSchedulingIndexAuto()
        {
            int item = this.SelectedScheduling2.Index;
            switch (this.SelectedScheduling)
            {
                case VelocityDesignScheduling.Manual:
                    return false;
                case VelocityDesignScheduling.BySpeed: 
                case VelocityDesignScheduling.ByPosition:
                case VelocityDesignScheduling.BestSettling:
                case VelocityDesignScheduling.ByPDOLowBits:  
                case VelocityDesignScheduling.ByPDOHighBits:
                    return item == 0;
                default: 
                    return false;
            }
        }

        /// <summary>
        /// Converts the one-based Index into a zero-based position in the scheduled gain arrays, so
        /// Index 5 gives 4. Manual always subtracts one, so Index 0 gives -1 there.
        /// </summary>
        public int GetSchedulingIndex()
        {
            int item = this.SelectedScheduling2.Index;
            switch (this.SelectedScheduling)
            {
                case VelocityDesignScheduling.Manual:
                    return item - 1;
                case VelocityDesignScheduling.BySpeed:
                case VelocityDesignScheduling.ByPosition:
                case VelocityDesignScheduling.BestSettling:
                case VelocityDesignScheduling.ByPDOLowBits:
                case VelocityDesignScheduling.ByPDOHighBits:
                    if (item > 0)
                    {
                        return item - 1;
                    }

                    return 62; //scheduling C_SCHEDULING_FOR_SCHEDULING_PDO_HB

                default:
                    return 62; //scheduling C_SCHEDULING_FOR_SCHEDULING_PDO_HB
            }
        }

        /// <summary>
        /// Picks one Kp/Ki pair and checks both against the velocity limits. A null controller
        /// fails at once.
        /// </summary>
        public bool VerifyVelocityControllerData(VelocityControllerClass velocityController)
        {
            //Verify velocity controller
            if (velocityController == null)
            {
                return false;
            }

            double kp;
            double ki;
            switch (velocityController.Scheduling)
            {
                // Scheduling 1 reads entry 0 of the scheduled arrays.
                case 1:
                    kp = velocityController.KpScheduled[velocityController.Scheduling - 1];
                    ki = velocityController.KiScheduled[velocityController.Scheduling - 1];
                    break;
                case 64:
                case 65:
                case 66:
                case 67:
                case 68:
                    // Values 64 through 68 read the entry chosen by the current scheduling
                    // selection through GetSchedulingIndex. Any other value uses the plain Kp and
                    // Ki.
                    kp = velocityController.KpScheduled[this.GetSchedulingIndex()];
                    ki = velocityController.KiScheduled[this.GetSchedulingIndex()];
                    break;

                default:
                    kp = velocityController.Kp;
                    ki = velocityController.Ki;
                    break;
            }
            
            // NaN fails this test because every comparison with it is false. For example, kp 0.5
            // with ki 2e4 fails because ki exceeds 1e4.
            if (!(kp > KpVelMin && kp <= KpVelMax && ki > KiVelMin && ki <= KiVelMax))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false without touching the stored plants when no axis was cloned, when the
        /// controller fails verification, or when A25_M1 reports a non-zero status. The last case
        /// also shows an internal error message.
        /// </summary>
        public bool PreparePositionPlants(TunerToolModel toolModel, bool isGantry)
        {
            List<VelocityPlantIdentClass> velocityPlants;
            // The returned count is tested only for zero; the cloned list is what later gets
            // stored.
            int axisNum = toolModel.ParamsModel.CloneVelocityPlants(out velocityPlants, isGantry);

            VelocityControllerClass controller;
            if (isGantry)
            {
                controller = toolModel.GenericModel.GantryVelocityController;
            }
            else
            {
                controller = toolModel.GenericModel.VelocityController;
            }

            if (axisNum == 0 || !this.VerifyVelocityControllerData(controller))
            {
                return false;
            }

            int status = 0;

            // The scheduling index passed here is the same one used by
            // VerifyVelocityControllerData for scheduled controllers.
            A25.A25_M1(controller, velocityPlants, this.GetSchedulingIndex(), ref status);

            if (status != 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Internal, true, "PreparePosPlants");
                return false;
            }

            int index = 0;
            var plants = toolModel.ParamsModel.GetVelocityPlants(isGantry);

            // Pairs plants purely by position: the i-th entry from GetVelocityPlants receives the
            // i-th cloned plant, after that plant's phase has been unwrapped.
            foreach (var item in plants)
            {
                UnwrapPhasePosition(velocityPlants[index]);
                item.Data = velocityPlants[index];
                index++;
            }
            
            return true;
        }


        /// <summary>
        /// Walks the responses in the order of PlantResponse.Keys and reads each value as a
        /// VelPlantFreqResponse. Fewer than two entries leave it unchanged.
        /// </summary>
        public static void UnwrapPhasePosition(VelocityPlantIdentClass plant)
        {
            Freq[] freqList = plant.PlantResponse.Keys.ToArray();
            for (int i = 1; i < freqList.Length; i++)
            {
                var resp = (plant.PlantResponse[freqList[i]] as VelPlantFreqResponse).RespPosition;
                var respA = (plant.PlantResponse[freqList[i - 1]] as VelPlantFreqResponse).RespPosition;

                // The previous phase has already been updated in the prior pass, so corrections
                // build up along the sweep.
                double deltaPhase = resp.Phase - respA.Phase;

                // Brings the step into the range -180 to 180. For example, a previous phase of 170
                // and a raw phase of -170 give a step of -340, which becomes 20, so the stored
                // phase becomes 190.
                while (deltaPhase > 180d)
                {
                    deltaPhase = deltaPhase - 360;
                }

                while (deltaPhase < -180d)
                {
                    deltaPhase = deltaPhase + 360;
                }

                resp.Phase = respA.Phase + deltaPhase;
            }
        }

        /// <summary>
        /// Raises the event only when there are subscribers.
        /// </summary>
        public void OnPropertyChanged(string name, bool validate = true)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
