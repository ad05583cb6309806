/*
 * Backs the master's distributed-clock page. It mirrors a MasterDC from the tool model into
 * checkbox, radio-button and group flags, and each flag's setter writes the matching MasterDC
 * field, most of them also storing the object back into ConfigMain.Master.MasterDC. Assigning
 * EtherCATToolModel, or showing the page, runs UpdateSlaveList. That method sets the enable flags
 * from the online state, loads MasterDC through the Masterdc setter and refreshes the
 * reference-clock slave list and its selection. Because the flag setters write back, loading is
 * not read-only: the order of assignments in the Masterdc setter decides the values left in the
 * model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Logging;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using SyreLio.Target.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class DistributedClocksPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DistributedClocksPageViewModel));

#region Public Properties

        public string Header
        {
            get { return ViewModel.Properties.Resources.DistributedClocksPageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.MasterDistributedClocks; }
        }

        /// <summary>
        /// Assigning a model refreshes the whole page through UpdateSlaveList; no change
        /// notification is raised for this property itself.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set
            {
                _etherCATToolModel = value;
                UpdateSlaveList();

            }
        }

        /// <summary>
        /// Maps the loaded MasterDC onto the view flags, and the flag setters write into that same
        /// object as they run. A disabled config therefore always ends with ReferenceClock as first
        /// DC slave and MasterTimeAsRef as without master time, whatever they held before. A null
        /// value is stored but leaves every flag as it was.
        /// </summary>
        public MasterDC Masterdc
        {
            get { return _masterDc; }
            set
            {
                _masterDc = value;
                if (_masterDc == null) return;

                if (_masterDc.Enable)
                {
                    GroupBoxReferenceClocks = true;
                    CheckBoxEnable = true;
                    if (_masterDc.ReferenceClock == (int)RefClock.firstDCslave)
                    {
                        // Read before RadioButtonMaster = false resets MasterTimeAsRef.
                        bool writeMasterTime = _masterDc.MasterTimeAsRef != (int)WriteTime.WithoutMasterTime;
                        RadioButtonFirstDCSlave = true;
                        RadioButtonMaster = false;

                        // Example: a saved WithMasterTime gives writeMasterTime true;
                        // RadioButtonMaster = false just set WithoutMasterTime, and this
                        // assignment sets WithMasterTime again.
                        CheckBoxWriteMaster = writeMasterTime;
                    }
                    else
                    {
                        // Any reference clock other than first DC slave ends here, so
                        // ReferenceClock becomes master and MasterTimeAsRef becomes WithMasterTime
                        // through the two radio setters.
                        RadioButtonFirstDCSlave = false;
                        RadioButtonMaster = true;
                    }
                    // Any Type other than Line shows as checked; CheckBoxEnableDelay writes Type,
                    // as Ring or Line, only when the flag changes.
                    CheckBoxEnableDelay = _masterDc.Type != (int)TopologyType.Line;

                }
                else
                {
                    // CheckBoxEnable stores MasterDC back and sets GroupEnabled only when the flag
                    // actually changes.
                    CheckBoxEnable = false;
                    GroupBoxReferenceClocks = false;
                    CheckBoxEnableDelay = false;
                    RadioButtonFirstDCSlave = true;
                    RadioButtonMaster = false;
                }
            }
        }

        /// <summary>
        /// Writes Enable into MasterDC, stores it back and mirrors the state into GroupEnabled; an
        /// unchanged value does nothing. Masterdc and the tool model must be set first.
        /// </summary>
        public bool CheckBoxEnable
        {
            get { return _checkBoxEnable; }
            set
            {
                if (_checkBoxEnable != value)
                {
                    _checkBoxEnable = value;
                    OnPropertyChanged();
                    Masterdc.Enable = _checkBoxEnable;

                    _etherCATToolModel.ConfigMain.Master.MasterDC = _masterDc;
                    GroupEnabled = _checkBoxEnable;
                }
            }
        }

        public bool GroupEnabled
        {
            get { return _groupEnabled; }
            set
            {
                if (_groupEnabled != value)
                {
                    _groupEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool GroupBoxReferenceClocks
        {
            get { return _groupBoxReferenceClocks; }
            set
            {
                if (_groupBoxReferenceClocks != value)
                {
                    _groupBoxReferenceClocks = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// No change check, so every assignment sets ReferenceClock and stores MasterDC back,
        /// including those made by the Masterdc setter while loading.
        /// </summary>
        public bool RadioButtonFirstDCSlave
        {
            get { return _radioButtonFirstDCSlave; }
            set
            {
                _radioButtonFirstDCSlave = value;
                OnPropertyChanged();
                _masterDc.ReferenceClock = (int)(_radioButtonFirstDCSlave ? RefClock.firstDCslave : RefClock.master);
                _etherCATToolModel.ConfigMain.Master.MasterDC = _masterDc;
            }
        }
        /// <summary>
        /// Changes only MasterTimeAsRef on the MasterDC object and, unlike RadioButtonFirstDCSlave,
        /// does not assign it back to the model. False selects WithoutMasterTime.
        /// </summary>
        public bool RadioButtonMaster
        {
            get { return _radioButtonMaster; }
            set
            {
                _radioButtonMaster = value;
                _masterDc.MasterTimeAsRef = (int)(_radioButtonMaster ? WriteTime.WithMasterTime : WriteTime.WithoutMasterTime);
                OnPropertyChanged();
            }
        }

        public bool CheckBoxWriteMaster
        {
            get { return _checkBoxWriteMaster; }
            set
            {
                // Written also when unchanged, as loading the page resets it through RadioButtonMaster.
                _masterDc.MasterTimeAsRef = (int)(value ? WriteTime.WithMasterTime : WriteTime.WithoutMasterTime);
                if (_checkBoxWriteMaster != value)
                {
                    _checkBoxWriteMaster = value;
                    OnPropertyChanged();

                    _etherCATToolModel.ConfigMain.Master.MasterDC = _masterDc;
                }
            }
        }
        public bool CheckBoxEnableDelay
        {
            get { return _checkBoxEnableDelay; }
            set
            {
                if (_checkBoxEnableDelay != value)
                {
                    _checkBoxEnableDelay = value;
                    OnPropertyChanged();
                    _masterDc.Type = (int)(_checkBoxEnableDelay ? TopologyType.Ring : TopologyType.Line);

                    _etherCATToolModel.ConfigMain.Master.MasterDC = _masterDc;
                }
            }
        }

        /// <summary>
        /// Showing the page with a model reloads it through UpdateSlaveList. The list enable flag
        /// then follows OnlineMaster whether the page is shown or hidden, but a show with no model
        /// returns before reaching it.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (_visible)
                {
                    if (_etherCATToolModel == null)
                        return;
                    UpdateSlaveList();
                }
                EnabledListReferenceClockSlaves = !_etherCATToolModel.OnlineMaster;
            }
        }

        public List<string> ListReferenceClockSlaves
        {
            get { return _listReferenceClockSlaves; }
            set
            {
                _listReferenceClockSlaves = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every assignment, including null or the same name again, goes to SetSlaveDcCheckName, so
        /// the selection is stored in the tool model as soon as it is set.
        /// </summary>
        public string SelectReferenceClockSlaveItem
        {
            get
            {
                return _selectReferenceClockSlaveItem;
            }
            set
            {
                _selectReferenceClockSlaveItem = value;
                OnPropertyChanged();
                _etherCATToolModel.SetSlaveDcCheckName(_selectReferenceClockSlaveItem);
            }
        }

        public bool EnabledListReferenceClockSlaves
        {
            get { return _enabledListReferenceClockSlaves; }
            set
            {
                _enabledListReferenceClockSlaves = value;
                OnPropertyChanged();
            }
        }

        public bool EnableDCClockSelection
        {
            get { return _enableDCClockSelection; }
            set
            {
                _enableDCClockSelection = value;
                OnPropertyChanged();
            }
        }

        public bool EnableDCMasterClockSelection
        {
            get { return _enableDCMasterClockSelection; }
            set
            {
                _enableDCMasterClockSelection = value;
                OnPropertyChanged();
            }
        }

#endregion

#region Private Members

        private EtherCATConfigToolModel _etherCATToolModel;
        private MasterDC _masterDc;
        private bool _checkBoxEnable;
        private bool _groupEnabled;
        private bool _groupBoxReferenceClocks;
        private bool _radioButtonFirstDCSlave;
        private bool _radioButtonMaster;
        private bool _checkBoxWriteMaster;
        private bool _checkBoxEnableDelay;
        private bool _visible;
        private List<string> _listReferenceClockSlaves;
        private string _selectReferenceClockSlaveItem;
        private bool _enabledListReferenceClockSlaves;
        private bool _enableDCClockSelection;
        private bool _enableDCMasterClockSelection;

#endregion

#region INotifyPropertyChanged Members
            
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name. A handler exception is logged and
        /// swallowed, so the raising setter still goes on to write MasterDC back.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName]string name = null)
        {
            try
            {
                if ((PropertyChanged) != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})",  name), e);
                
            }
        }

#endregion

#region Private Functions

        /// <summary>
        /// Returns without change until the model, ConfigMain and Master are all present.
        /// EnableDCMasterClockSelection becomes true only when IsPMAS() is true and the master is
        /// offline; with no GMASTarget it keeps its previous value.
        /// </summary>
        private void UpdateSlaveList()
        {
            if (_etherCATToolModel == null || _etherCATToolModel.ConfigMain == null || _etherCATToolModel.ConfigMain.Master == null || _etherCATToolModel.ConfigMain.Master == null) 
                return;
            EnableDCClockSelection = !_etherCATToolModel.OnlineMaster;
            if (_etherCATToolModel.GMASTarget != null)
                EnableDCMasterClockSelection = _etherCATToolModel.GMASTarget.IsPMAS() && EnableDCClockSelection;

            Masterdc = _etherCATToolModel.ConfigMain.Master.MasterDC;

            // Read before the list is replaced, since a bound list control may push a changed
            // selection through SelectReferenceClockSlaveItem when its items change, and that
            // setter writes into the model.
            string checkedSlave = _etherCATToolModel.GetSlaveDcCheckName();
            ListReferenceClockSlaves = _etherCATToolModel.GetSlaveDcList();
            SelectReferenceClockSlaveItem = checkedSlave;
        }

#endregion

    }
}
