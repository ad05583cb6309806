/*
 * Keeps a tree of plant entries in step with two lists of identified plants, one for current-loop
 * plants and one for velocity or position plants, and shows only the entries whose identification
 * type fits the chosen PlantsType. Setting either list or PlantsCurrType rebuilds PlantsTree on
 * the UI thread and subscribes to each entry's check event. When an entry is checked or unchecked,
 * the new state is written back to the matching wrapper, and then PlantsChangedEvent and
 * SelectedPlantChangedEvent are raised. The remove commands delete wrappers and tree entries by
 * name, and selection changes report both the new and the previous plant name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Core.UI.DynamicDialog;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Tuner.ViewModel
{
    public class PlantsControlViewModel : INotifyPropertyChanged
    {
        #region Fields

        private List<CurrentPlantIdentWrapper> _currentPlantIdents = new List<CurrentPlantIdentWrapper>();
        private ObservableCollection<PlantModel> _plantsTree = new ObservableCollection<PlantModel>();
        private ObservableCollection<PlantModel> _selectedPlants = new ObservableCollection<PlantModel>();

        /// <summary>
        /// Each flag is set only while PlantModel_CheckedChanged raises its events. While a flag is
        /// set, the matching list setter ignores assignments.
        /// </summary>
        private bool _isOnVelocityPlantCheckedChanged = false;
        private bool _isOnCurrentPlantCheckedChanged = false;

        #endregion Fields

        #region Delegate And Events

        /// <summary>
        /// Raised after a check toggle or a removal; it carries no data, so listeners read the
        /// lists themselves.
        /// </summary>
        public event EventHandler PlantsChangedEvent;

        public event EventHandler<SelectedPlantChangedEventArgs> SelectedPlantChangedEvent;

        #endregion Delegate And Events

        #region Properties

        /// <summary>
        /// The first three values select the current-loop list, as IsCurrent shows. All other
        /// values select the velocity list, and GetVelocityRelevantPlantTypes maps each of them to
        /// a set of VelocityPlantIdentType values.
        /// </summary>
        public enum PlantsType
        {
            CurrentIdentification,
            CurrentVerification,
            CurrentAll,
            Velocity,
            Gantry,
            VelocityVerification,
            VelocityVerificationWithDesign,
            PositionVerification,
            PositionVerificationWithDesign
        }

        public ICommand RemoveSelectedPlantsCommand { get; set; }
        public ICommand RemoveAllPlantsCommand { get; set; }

        /// <summary>
        /// Defaults to CurrentIdentification, so before any assignment the tree shows current
        /// plants of type Initial.
        /// </summary>
        private PlantsType _plantsCurrType;

        public PlantsType PlantsCurrType
        {
            get
            {
                return _plantsCurrType;
            }
            set
            {
                // Rebuilds only on a real change; assigning the same type leaves the tree and its
                // subscriptions untouched.
                if(_plantsCurrType != value)
                {
                    _plantsCurrType = value;
                    SetPlantsTree();
                }
            }
        }

        private bool IsCurrent
        {
            get
            {
                switch(PlantsCurrType)
                {
                    case PlantsType.CurrentIdentification:
                    case PlantsType.CurrentVerification:
                    case PlantsType.CurrentAll:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public List<CurrentPlantIdentWrapper> CurrentPlantIdents
        {
            get
            {
                return _currentPlantIdents;
            }
            set
            {
                // A list handed in by a PlantsChangedEvent listener during a check toggle is
                // dropped, so SetPlantsTree cannot clear PlantsTree while the toggled entry's
                // event is still being handled.
                if (!_isOnCurrentPlantCheckedChanged)
                {
                    // The list is kept by reference, so later Clear and Remove calls in this class
                    // change the caller's list as well.
                    _currentPlantIdents = value;
                    OnPropertyChanged("CurrentPlantIdents");
                    SetPlantsTree();
                }
            }
        }

        private List<VelocityPlantIdentWrapper> _velocityPlantIdents = new List<VelocityPlantIdentWrapper>();

        public List<VelocityPlantIdentWrapper> VelocityPlantIdents

        {
            get
            {
                return _velocityPlantIdents;
            }
            set
            {
                if (!_isOnVelocityPlantCheckedChanged)
                {
                    _velocityPlantIdents = value;
                    OnPropertyChanged("VelocityPlantIdents");
                    SetPlantsTree();
                }
            }
        }

        public ObservableCollection<PlantModel> PlantsTree
        {
            get
            {
                return _plantsTree;
            }
            set
            {
                _plantsTree = value;
                OnPropertyChanged("PlantsTree");
            }
        }
        private PlantModel _selectedPlant;
        public PlantModel SelectedPlant
        {
            get
            {
                return _selectedPlant;
            }
            set
            {
                // The old name is captured before it is overwritten so the event can report both
                // names. The event fires on every assignment, even when the same plant is set
                // again.
                var prevSelectedPlantName =  _selectedPlant == null ? null : _selectedPlant.Name;
                _selectedPlant = value;
                OnSelectedPlantChanged(prevSelectedPlantName);
                OnPropertyChanged("SelectedPlant");
            }
        }

        public ObservableCollection<PlantModel> SelectedPlants
        {
            get
            {
                return _selectedPlants;
            }
            set
            {
                _selectedPlants = value;
                OnPropertyChanged("SelectedPlants");
            }
        }

        #endregion Properties

        #region Construction

        public PlantsControlViewModel()
        {
            RemoveAllPlantsCommand = new RelayCommand(RemoveAllPlantsCommandExec);
            RemoveSelectedPlantsCommand = new RelayCommand(RemoveSelectedPlantsCommandExec);
        }

        #endregion Construction

        #region Methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion INotifyPropertyChanged Members

        private void SetPlantsTree()
        {
            // Dispatcher.Invoke runs the rebuild synchronously on the UI thread and blocks the
            // calling thread until it has finished.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(SetPlantsTree);
                return;
            }
            
            // Handlers are detached from the old entries first; otherwise discarded entries would
            // keep calling PlantModel_CheckedChanged.
            PlantsTree.ToList().ForEach(p=>p.CheckedChangedEvent -= PlantModel_CheckedChanged);
            PlantsTree.Clear();
            
            if (IsCurrent)
            {
                var plantTypes = GetCurrentRelevantPlantTypes();
                // Entries are added sorted by name. Each PlantModel gets its IsChecked in AddPlant
                // before any handler is attached, so building the tree raises no toggles here.
                CurrentPlantIdents.Where(x => plantTypes.Contains(x.Data.IdentType)).OrderBy(x=>x.Name).ToList()
                .ForEach(plantIdent => AddPlant(plantIdent.Name, plantIdent.Checked, plantIdent.Color));
            }
            else
            {
                var plantTypes = GetVelocityRelevantPlantTypes();
                // Data must be a VelPosBasePlantIdentClass, or the cast throws
                // InvalidCastException. Example: for VelocityVerificationWithDesign, wrappers of
                // type Initial, Design and Verification are shown and Gantry wrappers are not.
                VelocityPlantIdents.Where(x => plantTypes.Contains(((VelPosBasePlantIdentClass) x.Data).IdentType)).OrderBy(x=>x.Name).ToList()
                .ForEach(plantIdent => AddPlant(plantIdent.Name, plantIdent.Checked, plantIdent.Color));
            }

            // Handlers are attached only after every entry has been added, so the rebuild itself
            // triggers no write-backs.
            PlantsTree.ToList().ForEach(model=>model.CheckedChangedEvent += PlantModel_CheckedChanged);
        }
        private void OnPlantsChange()
        {
            if (PlantsChangedEvent != null)
            {
                PlantsChangedEvent(this, new EventArgs());
            }
            // The current selection is reported again with no unselected name, so listeners to
            // SelectedPlantChangedEvent also learn of list changes.
            OnSelectedPlantChanged(null);
        }

        private void OnSelectedPlantChanged(string unSelectedPlantName)
        {
            if (SelectedPlantChangedEvent != null)
            {
                // Either name may be null: null means there is no current selection, or nothing
                // was selected before.
                var selectedPlantChangedEventArgs = new SelectedPlantChangedEventArgs(SelectedPlant == null ? null : SelectedPlant.Name, unSelectedPlantName);
                SelectedPlantChangedEvent(this, selectedPlantChangedEventArgs);
            }
        }

        private void PlantModel_CheckedChanged(object sender, EventArgs e)
        {
            // Senders that are not PlantModel are ignored.
            var plantModel = sender as PlantModel;
            if (plantModel != null)
            {
                if (IsCurrent)
                {
                    // The lookup uses First, so a tree entry with no matching wrapper throws
                    // InvalidOperationException. Events are raised only when the wrapper's value
                    // actually differs from the entry's.
                    var currentPlantWrapper = GetCurrentPlantWrapperByName(plantModel.Name);
                    if (currentPlantWrapper.Checked != plantModel.IsChecked)
                    {
                        currentPlantWrapper.Checked = plantModel.IsChecked;
                        // The flag stays set only for the duration of OnPlantsChange, and the
                        // matching list setter ignores any assignment while it is set.
                        _isOnCurrentPlantCheckedChanged = true;
                        OnPlantsChange();
                        _isOnCurrentPlantCheckedChanged = false;
                    }
                }
                else
                {
                    var velocityPlantWrapper = GetVelocityPlantWrapperByName(plantModel.Name);
                    if (velocityPlantWrapper.Checked != plantModel.IsChecked)
                    {
                        velocityPlantWrapper.Checked = plantModel.IsChecked;
                        _isOnVelocityPlantCheckedChanged = true;
                        OnPlantsChange();
                        _isOnVelocityPlantCheckedChanged = false;
                    }
                }
            }

        }

        private VelocityPlantIdentWrapper GetVelocityPlantWrapperByName(string name)
        {
            var plantTypes = GetVelocityRelevantPlantTypes();
            // Matches both the name and the active type filter. With duplicate names the first
            // matching wrapper wins, and if nothing matches First throws.
            return VelocityPlantIdents.First(p => p.Name == name && plantTypes.Contains(((VelPosBasePlantIdentClass) p.Data).IdentType));
        }

        /// <summary>
        /// CurrentIdentification, and any non-current type, fall to the default, which is Initial
        /// only.
        /// </summary>
        private CurrentPlantIdentType[] GetCurrentRelevantPlantTypes()
        {
            switch(PlantsCurrType)
            {
                case PlantsType.CurrentVerification:
                    return new[] { CurrentPlantIdentType.Verification };
                case PlantsType.CurrentAll:
                    return new[] { CurrentPlantIdentType.Initial, CurrentPlantIdentType.Verification };
                default:
                    return new[] { CurrentPlantIdentType.Initial };
            }
        }

        /// <summary>
        /// Name and Text both get the plant name; Name is the key used by every later lookup and
        /// removal.
        /// </summary>
        private void AddPlant(string name, bool isChecked, System.Windows.Media.Color color)
        {
            PlantsTree.Add(new PlantModel { Name = name, Text = name, Color = color, IsChecked = isChecked });
        }

        /// <summary>
        /// Velocity falls to the default, which shows Initial and Design. Gantry shows both
        /// DesignGantry and Gantry.
        /// </summary>
        private VelocityPlantIdentType[] GetVelocityRelevantPlantTypes()
        {
            switch(PlantsCurrType)
            {
                case PlantsType.Gantry:
                    return new[] { VelocityPlantIdentType.DesignGantry, VelocityPlantIdentType.Gantry };
                case PlantsType.VelocityVerification:
                    return new[] { VelocityPlantIdentType.Verification };
                case PlantsType.VelocityVerificationWithDesign:
                    return new[] { VelocityPlantIdentType.Initial, VelocityPlantIdentType.Design, VelocityPlantIdentType.Verification };
                case PlantsType.PositionVerification:
                    return new[] { VelocityPlantIdentType.VelCtrlPositionVerification };
                case PlantsType.PositionVerificationWithDesign:
                    return new[] { VelocityPlantIdentType.Initial, VelocityPlantIdentType.Design, VelocityPlantIdentType.VelCtrlPositionVerification };
                default:
                    return new[] { VelocityPlantIdentType.Initial, VelocityPlantIdentType.Design };
            }
        }

        private CurrentPlantIdentWrapper GetCurrentPlantWrapperByName(string name)
        {
            var plantTypes = GetCurrentRelevantPlantTypes();
            return CurrentPlantIdents.First(p => p.Name == name && plantTypes.Contains(p.Data.IdentType));
        }

        /// <summary>
        /// The whole list, including wrappers the tree does not show, is cleared only when the user
        /// answers Yes. The question is asked only for CurrentIdentification with at least one
        /// Verification plant, or for Velocity with at least one plant that is neither Initial nor
        /// Design. In every other case, including a No answer, only the plants now shown in the
        /// tree are removed by name.
        /// </summary>
        private void RemoveAllPlantsCommandExec()
        {
            bool removeNow = false;
            if (IsCurrent)
            {
                if (PlantsCurrType == PlantsType.CurrentIdentification)
                {
                    if (CurrentPlantIdents.Any(x => x.Data.IdentType == CurrentPlantIdentType.Verification) &&
                        MessagePanel.ShowQuestionMessagePanel(Resources.RemoveAllPlantsTitle, Resources.RemoveAllCurrentPlantsText, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // This clears the held list itself, so hidden Verification plants are
                        // removed too, not only the visible Initial ones.
                        CurrentPlantIdents.Clear();
                        removeNow = true;
                    }
                }
            }
            else
            {
                if (PlantsCurrType == PlantsType.Velocity)
                {
                    if (VelocityPlantIdents.Any(x => ((VelPosBasePlantIdentClass) x.Data).IdentType != VelocityPlantIdentType.Initial && 
                        ((VelPosBasePlantIdentClass) x.Data).IdentType != VelocityPlantIdentType.Design) &&
                        MessagePanel.ShowQuestionMessagePanel(Resources.RemoveAllPlantsTitle, Resources.RemoveAllVelocityPlantsText, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        VelocityPlantIdents.Clear();
                        removeNow = true;
                    }
                }
            }

            if (removeNow)
            {
                // Unsubscribe before clearing so removed entries no longer call
                // PlantModel_CheckedChanged.
                foreach (var model in PlantsTree)
                {
                    model.CheckedChangedEvent -= PlantModel_CheckedChanged;
                }
                PlantsTree.Clear();
                OnPlantsChange();
            }
            else
            {
                // Names are copied to a list first because RemovePlantByNames removes from
                // PlantsTree while it works through them.
                var plantNames = PlantsTree.Select(p => p.Name).ToList();
                RemovePlantByNames(plantNames);
            }
        }
        
        private void RemoveSelectedPlantsCommandExec()
        {
            if (SelectedPlants != null && SelectedPlants.Count > 0)
            {
                // The names are copied before RemovePlantByNames changes PlantsTree.
                var plantNames = SelectedPlants.Cast<PlantModel>().Select(p => p.Name).ToList();
                RemovePlantByNames(plantNames);
            }
        }

        /// <summary>
        /// Each name must match both a wrapper under the active type filter and a tree entry when
        /// it is reached, because both lookups use First and throw otherwise. PlantsChangedEvent is
        /// raised once after all names are handled, not once per name.
        /// </summary>
        private void RemovePlantByNames(List<string> plantNames)
        {
            if (IsCurrent)
            {
                foreach (var plantName in plantNames)
                {
                    CurrentPlantIdents.Remove(GetCurrentPlantWrapperByName(plantName));
                    var plantModel = PlantsTree.First(p => p.Name == plantName);
                    if (plantModel != null)
                    {
                        // The handler is detached before removal so the removed entry no longer
                        // writes back into the wrapper lists.
                        plantModel.CheckedChangedEvent -= PlantModel_CheckedChanged;
                        PlantsTree.Remove(plantModel);
                    }
                }
            }
            else
            {
                foreach (var plantName in plantNames)
                {
                    VelocityPlantIdents.Remove(GetVelocityPlantWrapperByName(plantName));
                    var plantModel = PlantsTree.First(p => p.Name == plantName);
                    if (plantModel != null)
                    {
                        plantModel.CheckedChangedEvent -= PlantModel_CheckedChanged;
                        PlantsTree.Remove(plantModel);
                    }
                }
            }

            OnPlantsChange();
        }

        /// <summary>
        /// An unknown name yields null and clears the selection. This still raises
        /// SelectedPlantChangedEvent, carrying the previous plant name.
        /// </summary>
        public void SelectPlant(string plantName)
        {
            SelectedPlant = PlantsTree.FirstOrDefault(p => p.Name == plantName);
        }

        #endregion Methods
    }

    /// <summary>
    /// Carries plant names rather than PlantModel objects; either name may be null.
    /// </summary>
    public class SelectedPlantChangedEventArgs : EventArgs
    {
        public string SelectedPlantName { get; set; }
        public string UnSelectedPlantName { get; set; }

        public SelectedPlantChangedEventArgs(string selectedPlantName, string unSelectedPlantName)
        {
            SelectedPlantName = selectedPlantName;
            UnSelectedPlantName = unSelectedPlantName;
        }
    }

}
