/*
 * Backs the EEPROM page by holding an EepromPageModel created in the constructor, passing the tool
 * model on to it and asking it to refresh its data each time the page is shown.
 */
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using Common.Logging;
using System;
using System.ComponentModel;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class EepromPageViewModel : IEtherCATConfigPageViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DiagnosticPageViewModel));

        #region Public Properties

        /// <summary>
        /// Forwards to the current EepromPageModel only; a model assigned later through
        /// EepromPageModel gets the tool model only if this setter runs again.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel 
        {
            get { return _etherCATToolModel; }
            set 
            {
                _etherCATToolModel = value;
                _eepromPageModel.EtherCATToolModel = _etherCATToolModel;
            }
        }
        public string Header
        {
            get { return ViewModel.Properties.Resources.EepromPageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.Eeprom; }
        }

        public EepromPageModel EepromPageModel
        {
            get { return _eepromPageModel; }
            set
            {
                _eepromPageModel = value;
                OnPropertyChanged("EepromPageModel");
            }
        }

        /// <summary>
        /// Each show calls UpdateEepromVData, even if the page was already visible; hiding only
        /// records the flag.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (_visible)
                {
                    _eepromPageModel.UpdateEepromVData();
                }
            }
        }

#endregion

#region Private Members
        private EtherCATConfigToolModel _etherCATToolModel;
        private EepromPageModel _eepromPageModel;
        private bool _visible;
#endregion //Private Members

#region Constructor
        /// <summary>
        /// Created first so the EtherCATToolModel setter always has a model to forward to.
        /// </summary>
        public EepromPageViewModel()
        {
            _eepromPageModel = new EepromPageModel();
        }
#endregion

#region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A handler exception is logged and not rethrown, so the setter that raised the event
        /// still completes.
        /// </summary>
        private void OnPropertyChanged(string name)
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

#endregion INotifyPropertyChanged Members
    }
}
