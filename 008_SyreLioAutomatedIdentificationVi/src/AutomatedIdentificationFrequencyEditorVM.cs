using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.AutomatedIdentification.ViewModel
{
    /// <summary>
    /// The frequency editor of the automated identification: the plants its experiments identified
    /// and the manual (new) plant, whose frequency list a loaded settings file gives. Parameters
    /// are read from the drive the experiment identifies.
    /// </summary>
    public class AutomatedIdentificationFrequencyEditorVM : FrequencyEditorBaseVM
    {
        private readonly AutomatedIdentificationToolViewModel _toolViewModel;

        public AutomatedIdentificationFrequencyEditorVM(ICommand experimentCommand, AutomatedIdentificationToolViewModel toolViewModel)
            : base(experimentCommand)
        {
            _toolViewModel = toolViewModel;
        }

        /// <summary>
        /// Two feedbacks when the drive's CA[45] and CA[46] differ.
        /// </summary>
        protected override bool IsDualFeedback
        {
            get
            {
                SingleAxisTargetModel drive = _toolViewModel.SelectedDrive;
                return drive != null && drive.GetValueOfParamAsInteger("CA[45]", false) != drive.GetValueOfParamAsInteger("CA[46]", false);
            }
        }

        protected override IEnumerable<VelocityPlantIdentWrapper> GetRelevantPlants()
        {
            if (GeneralModel == null || GeneralModel.VelocityPlantIdents == null)
            {
                return Enumerable.Empty<VelocityPlantIdentWrapper>();
            }
            return GeneralModel.VelocityPlantIdents;
        }

        public override double GetBestParamValueAsDouble(string paramName)
        {
            SingleAxisTargetModel drive = _toolViewModel.SelectedDrive;
            return drive == null ? 0 : drive.GetBestParamValueAsDouble(paramName);
        }

        /// <summary>
        /// The manual plant takes the list and becomes the selected plant, so the sine sweep runs
        /// on it.
        /// </summary>
        public void SetManualPlant(NotifyDirtyCollection<FrequencyItem> frequencyList)
        {
            if (Model == null)
            {
                return;
            }
            LoadPlantItems();
            // LoadPlantItems lists the new plant first.
            VelocityPlantWithFrequencyList manualPlant = PlantItems[0];
            manualPlant.FrequencyList = frequencyList;
            Model.SetSelectedPlant(manualPlant);
            OnRefreshCharts();
        }
    }
}
