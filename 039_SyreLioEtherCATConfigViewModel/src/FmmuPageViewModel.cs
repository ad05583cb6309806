using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// View model of the selected slave's FMMU page. While it is shown, the ribbon's FMMU
    /// template commands apply (EtherCATConfigViewModel tells the tool model).
    /// </summary>
    public class FmmuPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FmmuPageViewModel));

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
            get { return Properties.Resources.FmmuPageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.FMMU; }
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
