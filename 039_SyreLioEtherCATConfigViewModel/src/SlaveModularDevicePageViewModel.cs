using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// View model of the modular device page, the last page of a slave with modules. Its slots
    /// can be changed only while the master is offline.
    /// </summary>
    public class SlaveModularDevicePageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveModularDevicePageViewModel));

        private EtherCATConfigToolModel _etherCATToolModel;
        private bool _isReadonly;

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set
            {
                _etherCATToolModel = value;
                OnPropertyChanged("EtherCATToolModel");
            }
        }

        public string Header
        {
            get { return Properties.Resources.SlaveModularDevicePageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.ModularDevice; }
        }

        /// <summary>
        /// Set while the master is online.
        /// </summary>
        public bool IsReadonly
        {
            get { return _isReadonly; }
            set
            {
                _isReadonly = value;
                OnPropertyChanged("IsReadonly");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion
    }
}
