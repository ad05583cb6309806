/*
 * Holds the values shown on the state page for the slave currently selected in the tool model, and
 * raises PropertyChanged whenever a displayed property is assigned. SetRequestedState writes the
 * requested EtherCAT state into the selected slave's configuration and then mirrors it here for
 * the view.
 */
using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Enums;


namespace SyreLio.EtherCATConfig.Model
{
    public class StatePageModel: INotifyPropertyChanged
    {
        
        #region Member

        private EtherCATConfigToolModel etherCATToolModel;
        private EtherCATState currentState;

        private EtherCATState requestedState;

        private string dlStatus;
        private string aLStatusCodeAndDescription;
        private string offlineState;
        private string onlinePosition;
        private bool onlineState;

        #endregion // Member

        #region Public functions

        /// <summary>
        /// Must be set by the owner before SetRequestedState is called. Unlike the other
        /// properties, its setter raises no notification.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return this.etherCATToolModel; }
            set { etherCATToolModel = value; }
        }

        public EtherCATState CurrentState
        {
            get { return currentState; }
            // Notifies on every assignment, even when the value is unchanged; this holds for all
            // the setters below as well.
            set
            {
                currentState = value;

                OnPropertyChanged("CurrentState");
            }
        }

        public EtherCATState RequestedState
        {
            get { return requestedState; }
            set
            {
                requestedState = value;

                OnPropertyChanged("RequestedState");
            }
        }

        public string DlStatus
        {
            get { return dlStatus; }
            set
            {
                dlStatus = value;

                OnPropertyChanged("DlStatus");
            }
        }

        public string ALStatusCodeAndDescription
        {
            get { return aLStatusCodeAndDescription; }
            set
            {
                aLStatusCodeAndDescription = value;

                OnPropertyChanged("ALStatusCodeAndDescription");
            }
        }        

        public string OfflineState
        {
            get { return offlineState; }
            set
            {
                offlineState = value;

                OnPropertyChanged("OfflineState");
            }
        }

        public string OnlinePosition
        {
            get { return onlinePosition; }
            set
            {
                onlinePosition = value;

                OnPropertyChanged("OnlinePosition");
            }
        }

        public bool OnlineState
        {
            get { return onlineState; }
            set
            {
                onlineState = value;

                OnPropertyChanged("OnlineState");
            }
        }

        /// <summary>
        /// Unlike the diagnostic page, which applies the state to every slave, only
        /// SelectedSlaveConfig changes here. Both etherCATToolModel and its SelectedSlaveConfig
        /// must be non-null, or the first line throws NullReferenceException and RequestedState is
        /// left unchanged.
        /// </summary>
        public void SetRequestedState(EtherCATState masterState)
        {
            etherCATToolModel.SelectedSlaveConfig.SlaveMain.RequestedState = masterState;
            RequestedState = masterState;
        }

        #endregion // Public functions

        #region Notify Member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> OnPropertyChanged </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(String name)
        {
            // The local copy guards against the event being cleared between the check and the
            // call. Handler exceptions are logged and not rethrown, so a failing subscriber does
            // not stop the setter.
            try
            {
                PropertyChangedEventHandler handler = PropertyChanged;

                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        #endregion Notify Member  

        /// <summary> l.og </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(StatePageModel));
    }
}
