using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// View model of the master's process image page.
    /// </summary>
    public class ProcessImagePageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProcessImagePageViewModel));

        private EtherCATConfigToolModel _etherCATToolModel;
        private bool _visible;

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
            get { return Properties.Resources.ProcessImagePageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.ProcessImage; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Set when the master was stopped: the page's reads of the process image must end.
        /// </summary>
        public bool CancelationUsed { get; set; }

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
