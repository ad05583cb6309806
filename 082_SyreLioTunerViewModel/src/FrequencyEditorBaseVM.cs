using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// The identification frequencies editor: the plants whose frequencies can be measured again
    /// (and a new plant), the frequency list of the selected one, the amplitude range the drive
    /// allows and the experiment that measures the list.
    /// </summary>
    public abstract class FrequencyEditorBaseVM : INotifyPropertyChanged
    {
        private readonly ICommand _experimentCommand;
        private VelocitySineSweepDataModel _model;
        private bool _showCurrentCommandPlot;
        private double _minAmplitude;
        private double _maxAmplitude;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the frequency list changed and the charts should show it.
        /// </summary>
        public event EventHandler RefreshChartsEvent;

        protected FrequencyEditorBaseVM(ICommand experimentCommand)
        {
            _experimentCommand = experimentCommand;
            PlantItems = new ObservableCollection<VelocityPlantWithFrequencyList>();
        }

        public ICommand ExperimentCommand
        {
            get { return _experimentCommand; }
        }

        public ParametersToolModelWithPages ToolModel { get; set; }

        public RecorderToolModel RecorderModel { get; set; }

        public VelocityGeneralDataModel GeneralModel { get; set; }

        public VelocitySineSweepDataModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public ObservableCollection<VelocityPlantWithFrequencyList> PlantItems { get; private set; }

        public bool ShowCurrentCommandPlot
        {
            get { return _showCurrentCommandPlot; }
            set
            {
                if (_showCurrentCommandPlot != value)
                {
                    _showCurrentCommandPlot = value;
                    OnPropertyChanged("ShowCurrentCommandPlot");
                }
            }
        }

        public bool IsConnected
        {
            get { return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected; }
        }

        /// <summary>
        /// The position quality factor is measured only with dual feedback.
        /// </summary>
        public bool ShowPositionQualityFactor
        {
            get { return ToolModel != null && IsDualFeedback; }
        }

        public double MinAmplitude
        {
            get { return _minAmplitude; }
            private set { _minAmplitude = value; OnPropertyChanged("MinAmplitude"); }
        }

        public double MaxAmplitude
        {
            get { return _maxAmplitude; }
            private set { _maxAmplitude = value; OnPropertyChanged("MaxAmplitude"); }
        }

        /// <summary>
        /// Where the add and the edit dialogs were last placed.
        /// </summary>
        public double LastAddTop { get; set; }
        public double LastAddLeft { get; set; }
        public double LastEditTop { get; set; }
        public double LastEditLeft { get; set; }

        protected abstract bool IsDualFeedback { get; }

        protected abstract IEnumerable<VelocityPlantIdentWrapper> GetRelevantPlants();

        public abstract double GetBestParamValueAsDouble(string paramName);

        /// <summary>
        /// Amplitudes run from a hundredth of CL[1] (no less than 0.01) to CL[1].
        /// </summary>
        public void SetAmplitudeRange()
        {
            double cl = Math.Round(GetBestParamValueAsDouble("CL[1]"), 2);
            MinAmplitude = Math.Max(0.01, cl / 100);
            MaxAmplitude = Math.Max(MinAmplitude, cl);
        }

        /// <summary>
        /// Lists a new plant and every relevant identified plant with its frequencies, and selects
        /// the plant selected before (the new plant when it is gone).
        /// </summary>
        public void LoadPlantItems()
        {
            if (Model == null)
                return;

            string selectedName = Model.SelectedPlantItem != null ? Model.SelectedPlantItem.Name : null;
            PlantItems.Clear();
            PlantItems.Add(new VelocityPlantWithFrequencyList
            {
                Plant = new VelocityPlantIdentWrapper(VelocityPositionIdentificationModel.NEW_PLANT_NAME, new VelocityPlantIdentClass(), Colors.Black, false),
                FrequencyList = new NotifyDirtyCollection<FrequencyItem>()
            });
            foreach (VelocityPlantIdentWrapper plant in GetRelevantPlants())
            {
                PlantItems.Add(new VelocityPlantWithFrequencyList { Plant = plant, FrequencyList = FrequencyList(plant) });
            }

            Model.SetSelectedPlant(PlantItems.FirstOrDefault(p => p.Plant.Name == selectedName) ?? PlantItems[0]);
            OnPropertyChanged("PlantItems");
        }

        /// <summary>
        /// Adds rows to the selected list, kept in frequency order and numbered from 1.
        /// </summary>
        public void AddRows(List<FrequencyItem> rows)
        {
            foreach (FrequencyItem row in rows)
            {
                FrequencyItem item = (FrequencyItem)row.Clone();
                item.IsNew = true;
                Model.SelectedFrequencyList.Add(item);
            }
            Renumber();
            OnRefreshCharts();
        }

        /// <summary>
        /// Takes the edited amplitudes of the rows back into the selected list, row by number.
        /// </summary>
        public void UpdateRows(List<FrequencyItem> rows)
        {
            foreach (FrequencyItem row in rows)
            {
                FrequencyItem item = Model.SelectedFrequencyList.FirstOrDefault(x => x.Index == row.Index);
                if (item != null)
                    item.Amplitude = row.Amplitude;
            }
            OnRefreshCharts();
        }

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected void OnRefreshCharts()
        {
            if (RefreshChartsEvent != null)
                RefreshChartsEvent(this, EventArgs.Empty);
        }

        private void Renumber()
        {
            List<FrequencyItem> ordered = Model.SelectedFrequencyList.OrderBy(x => x.Frequency).ToList();
            for (int i = 0; i < ordered.Count; i++)
            {
                int at = Model.SelectedFrequencyList.IndexOf(ordered[i]);
                if (at != i)
                    Model.SelectedFrequencyList.Move(at, i);
                ordered[i].Index = i + 1;
            }
        }

        /// <summary>
        /// A plant's frequencies with their amplitudes and, where measured, its response there.
        /// </summary>
        private static NotifyDirtyCollection<FrequencyItem> FrequencyList(VelocityPlantIdentWrapper plant)
        {
            NotifyDirtyCollection<FrequencyItem> list = new NotifyDirtyCollection<FrequencyItem>();
            if (plant.FrequencyTable == null)
                return list;

            int index = 1;
            foreach (KeyValuePair<double, double> entry in plant.FrequencyTable.Table)
            {
                FrequencyItem item = new FrequencyItem { Index = index, IndexInPlant = index - 1, Frequency = entry.Key, Amplitude = entry.Value };
                IFreqResp response;
                if (plant.Data != null && plant.Data.PlantResponse.TryGetValue(new Freq(entry.Key), out response))
                {
                    item.Magnitude = response.Resp.Magnitude;
                    item.Phase = response.Resp.Phase;
                }
                list.Add(item);
                index++;
            }
            return list;
        }
    }
}
