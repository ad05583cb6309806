using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common.Logging;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// View model of the selected slave's start-up commands page: the slave's init commands and
    /// the user's mailbox commands. While it is shown, the ribbon's start-up command commands
    /// apply (EtherCATConfigViewModel tells the tool model), and the lists are read again when
    /// those commands or another page change the slave's commands.
    /// </summary>
    public class InitCommandsPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InitCommandsPageViewModel));

        private EtherCATConfigToolModel _etherCATToolModel;
        private bool _visible;
        private List<InitCmd> _initCmds = new List<InitCmd>();
        private List<InitCmdsMailbox> _userInitCmds = new List<InitCmdsMailbox>();

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set
            {
                if (_etherCATToolModel == value)
                {
                    return;
                }
                if (_etherCATToolModel != null)
                {
                    _etherCATToolModel.InitialinitCommandsEvent -= ToolModelInitCommandsChanged;
                    _etherCATToolModel.ApplyInitUserCommandEvent -= ToolModelInitCommandsChanged;
                    _etherCATToolModel.DeleteAllInitUserCommandEvent -= ToolModelInitCommandsChanged;
                }
                _etherCATToolModel = value;
                if (_etherCATToolModel != null)
                {
                    _etherCATToolModel.InitialinitCommandsEvent += ToolModelInitCommandsChanged;
                    _etherCATToolModel.ApplyInitUserCommandEvent += ToolModelInitCommandsChanged;
                    _etherCATToolModel.DeleteAllInitUserCommandEvent += ToolModelInitCommandsChanged;
                }
            }
        }

        public string Header
        {
            get { return Properties.Resources.InitCommandsPageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.InitCommands; }
        }

        /// <summary>
        /// Showing the page reads the selected slave's commands.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (_visible)
                {
                    UpdateInitCommands();
                }
            }
        }

        /// <summary>
        /// The selected slave's init commands, in the order of their keys.
        /// </summary>
        public List<InitCmd> InitCmds
        {
            get { return _initCmds; }
            set
            {
                _initCmds = value;
                OnPropertyChanged("InitCmds");
            }
        }

        /// <summary>
        /// The mailbox commands the user added to the selected slave.
        /// </summary>
        public List<InitCmdsMailbox> UserInitCmds
        {
            get { return _userInitCmds; }
            set
            {
                _userInitCmds = value;
                OnPropertyChanged("UserInitCmds");
            }
        }

        private void ToolModelInitCommandsChanged(object sender, EventArgs e)
        {
            // Another slave's commands leave the lists as they are.
            var slaveArgs = e as SlaveConfigEventArgs;
            if (slaveArgs != null && slaveArgs.SlaveConfig != _etherCATToolModel.SelectedSlaveConfig)
            {
                return;
            }
            if (_visible)
            {
                UpdateInitCommands();
            }
        }

        private void UpdateInitCommands()
        {
            var initCmds = new List<InitCmd>();
            var userInitCmds = new List<InitCmdsMailbox>();
            SlaveConfig slaveConfig = _etherCATToolModel != null ? _etherCATToolModel.SelectedSlaveConfig : null;
            if (slaveConfig != null)
            {
                var keys = new List<int>(slaveConfig.InitCmdsList.Keys);
                keys.Sort();
                foreach (int key in keys)
                {
                    initCmds.Add(slaveConfig.InitCmdsList[key]);
                }
                userInitCmds.AddRange(slaveConfig.SlaveMailbox.InitCmdsListUser.Values);
            }
            InitCmds = initCmds;
            UserInitCmds = userInitCmds;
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
