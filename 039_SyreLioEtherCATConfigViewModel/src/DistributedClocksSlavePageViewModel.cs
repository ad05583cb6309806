/*
 * Backs the slave distributed-clock page by handing the tool model to a
 * DistributedClocksSlaveModel created in the constructor and driving that model from Visible. Each
 * show derives EnabledView from the online state and the master's DC enable. It then pushes the
 * enable flags and the master cycle time into the slave model and reruns SetOperationMode only
 * when the cycle time or the selected slave differs from the last run. ChangedConfigurationValid
 * is false while SetOperationMode runs and while the page is hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Logging;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class DistributedClocksSlavePageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DistributedClocksSlavePageViewModel));

        #region Public Properties

        /// <summary>
        /// Forwards only a different model; DSSlaveModel already exists here because the
        /// constructor creates it.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set
            {
                var oldModel = _etherCATToolModel;
                if (oldModel != value)
                {
                    _etherCATToolModel = value;
                    DSSlaveModel.EtherCATToolModel = _etherCATToolModel;
                }
            }
        }

        public DistributedClocksSlaveModel DSSlaveModel
        {
            get { return _dSSlaveModel; }
            set
            {
                _dSSlaveModel = value;
                OnPropertyChanged("DSSlaveModel");
            }
        }

        /// <summary>
        /// Requires a selected slave with Device.Dc set; the oversampling suffix is added only when
        /// the active operation mode has at least one SmDcList entry.
        /// </summary>
        public string Header
        {
            get { 
                if (_etherCATToolModel.SelectedSlaveConfig.SlaveMain.Device.Dc.ActiveOpMode != null && _etherCATToolModel.SelectedSlaveConfig.SlaveMain.Device.Dc.ActiveOpMode.SmDcList != null && _etherCATToolModel.SelectedSlaveConfig.SlaveMain.Device.Dc.ActiveOpMode.SmDcList.Count>0)
                    return ViewModel.Properties.Resources.DistributedClocksPageHeader + ViewModel.Properties.Resources.__Oversampling;
                else
                    return ViewModel.Properties.Resources.DistributedClocksPageHeader;
            }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.SlaveDistributedClocks; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                // With no model or selected slave the call only logs, so ChangedConfigurationValid
                // keeps its previous value even when the page is being hidden.
                if (_etherCATToolModel == null || _etherCATToolModel.SelectedSlaveConfig == null)
                {
                    Log.Error("_etherCATToolModel == null || _etherCATToolModel.SelectedSlaveConfig == null");
                    return;
                }
                if (_visible)
                {
                    // The view is editable only offline and with distributed clocks enabled on the
                    // master.
                    if (_etherCATToolModel.OnlineMaster || !_etherCATToolModel.ConfigMain.Master.MasterDC.Enable)
                    {
                        EnabledView = false;
                    }
                    else
                        EnabledView = true;

                    DSSlaveModel.EnabledListOperationMode = EnabledView;

                    DSSlaveModel.EnabledComboListOperationMode = EnabledView && !DSSlaveModel.UserDefined;

                    DSSlaveModel.CycleTimeText = EtherCATToolModel.ConfigMain.Master.CycleTime;

                    // Example: shown with cycle time 1000 for slave A, then again with 1000 and A,
                    // SetOperationMode is skipped; a change to 2000 or to slave B reruns it. The
                    // null check makes the first show always run, even if the cycle time equals
                    // the initial 0 of _oldCycleTime.
                    if (_oldCycleTime == EtherCATToolModel.ConfigMain.Master.CycleTime && _oldSelectedSlaveConfig != null && _oldSelectedSlaveConfig == _etherCATToolModel.SelectedSlaveConfig)
                    {
                        DSSlaveModel.ChangedConfigurationValid = true;
                        return;
                    }
                    // Recorded before SetOperationMode so the next show compares against this run.
                    _oldCycleTime = EtherCATToolModel.ConfigMain.Master.CycleTime;
                    _oldSelectedSlaveConfig = _etherCATToolModel.SelectedSlaveConfig;

                    DSSlaveModel.ChangedConfigurationValid = false;
                    _dSSlaveModel.SetOperationMode();
                    DSSlaveModel.ChangedConfigurationValid = true;
                }
                else
                {
                    DSSlaveModel.ChangedConfigurationValid = false;
                }
            }
        }
        public bool EnabledView
        {
            get { return _enabledView; }
            set
            {
                _enabledView = value;
                OnPropertyChanged("EnabledView");
            }
        }
        
        #endregion

        private EtherCATConfigToolModel _etherCATToolModel;
        private DistributedClocksSlaveModel _dSSlaveModel;
        /// <summary>
        /// Slave config and cycle time of the last SetOperationMode run, which Visible compares
        /// against to skip repeated work.
        /// </summary>
        private SlaveConfig _oldSelectedSlaveConfig;
        private int _oldCycleTime;
        private bool _visible;
        private bool _enabledView;

        #region Constructor
        public DistributedClocksSlavePageViewModel()
        {
            DSSlaveModel = new DistributedClocksSlaveModel()
            {
                ListOperationMode = new ObservableCollection<string>(),
                ChangedConfigurationValid = false
            };
            Log.Debug("New ListOperationMode");
            _oldSelectedSlaveConfig = null;
        }
        #endregion
		#region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            try
            {
                if ((PropertyChanged) != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
