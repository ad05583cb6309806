/*
 * Backs a ribbon tab for a Modbus configuration tool model: it exposes command bindings and the
 * enabled and visible states of buttons. Each command either calls the model directly or fetches a
 * command or action by type from a repository and runs it against the current ToolModel. Button
 * states are recomputed by Init and by focused helpers. Those helpers are driven by tool model
 * events, by the selected Maestro target's DisablePollingThreads flag and by CommunicationEvent
 * messages delivered on the UI thread. OnToolModelChanging removes the handlers that
 * OnToolModelChanged adds. SelectedMaestroChanging and SelectedMaestroChanged move the collection
 * and selection handlers from the old SelectedGmas to the new one.
 */
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Perspectives.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Command.ModbusConfiguration;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Threading;
using System.Windows.Controls;



namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    class ModbusToolsRibbonVM : DynamicToolVM
    {
        #region Fields

        /// <summary>
        /// Toggles between the Play and Stop buttons: true shows Play, false shows Stop.
        /// </summary>
        private bool _playButtonIsVisible;
        private bool _hexButtonIsVisible;
        private bool _playButtonIsEnabled;
        private bool _deleteButtonIsEnabled;
        private bool _refreshIsChecked;
        private bool _deleteAllButtonIsEnabled;
        private string _rateTextBoxText;

        // 1.6.2.34 - disable by disable polling threads
        private bool _enableByDisablePollingThreads = true;

        // 1.6.2.38 - disable add button by disable polling threads
        private bool _addButtonIsEnabled = true;

        #endregion Fields

        #region Properties

        public bool PlayButtonIsVisible
        {
            get { return _playButtonIsVisible; }
            set
            {
                _playButtonIsVisible = value;
                OnPropertyChanged("PlayButtonIsVisible");
            }

        }
        public bool HexButtonIsVisible
        {
            get
            {
                return _hexButtonIsVisible;
            }
            set
            {
                _hexButtonIsVisible = value;
                OnPropertyChanged("HexButtonIsVisible");
            }
        }

        // 1.6.2.34 - disable by disable polling threads
        public bool EnableByDisablePollingThreads
        {
            get
            {
                return _enableByDisablePollingThreads;
            }
            set
            {
                _enableByDisablePollingThreads = value;
                OnPropertyChanged("EnableByDisablePollingThreads");
            }
        }

        public bool PlayButtonIsEnabled
        {
            get
            {
                return _playButtonIsEnabled;
            }
            set
            {
                _playButtonIsEnabled = value;
                OnPropertyChanged("PlayButtonIsEnabled");
            }
        }

        // 1.6.2.38 - disable add button by disable polling threads
        public bool AddButtonIsEnabled
        {
            get
            {
                return _addButtonIsEnabled;
            }
            set
            {
                _addButtonIsEnabled = value;
                OnPropertyChanged("AddButtonIsEnabled");
            }
        }

        public bool DeleteButtonIsEnabled
        {
            get
            {
                return _deleteButtonIsEnabled;
            }
            set
            {
                _deleteButtonIsEnabled = value;
                OnPropertyChanged("DeleteButtonIsEnabled");
            }
        }

        /// <summary>
        /// Mirrors the refresh toggle; RefreshExec copies it into the model's IsRefreshMode.
        /// </summary>
        public bool RefreshIsChecked
        {
            get
            {
                return _refreshIsChecked;
            }
            set
            {
                _refreshIsChecked = value;
                OnPropertyChanged("RefreshIsChecked");
            }
        }

        public bool DeleteAllButtonIsEnabled
        {
            get
            {
                return _deleteAllButtonIsEnabled;
            }
            set
            {
                _deleteAllButtonIsEnabled = value;
                OnPropertyChanged("DeleteAllButtonIsEnabled");
            }
        }

        public string RateTextBoxText
        {
            get
            {
                return _rateTextBoxText;
            }
            set
            {
                _rateTextBoxText = value;
                OnPropertyChanged("RateTextBoxText");
            }
        }

        #region Commands

        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand LoadCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand RateCommand { get; set; }
        public RelayCommand PlayCommand { get; set; }
        public RelayCommand StopCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand DeleteAllCommand { get; set; }
        public RelayCommand AddCommand { get; set; }
        public RelayCommand HexCommand { get; set; }

        #endregion Commands

        #endregion Properties

        #region Ctor

        /// <summary>
        /// Shows the target panel only when the tool is floating; OnToolModelChanged later takes
        /// the value from the model.
        /// </summary>
        public ModbusToolsRibbonVM()
        {
            ShowTargetPanel = IsInFloating;
            RefreshCommand = new RelayCommand(RefreshExec);
            LoadCommand = new RelayCommand(LoadExec);
            SaveCommand = new RelayCommand(SaveExec);
            RateCommand = new RelayCommand(RateExec);
            PlayCommand = new RelayCommand(PlayExec);
            StopCommand = new RelayCommand(StopExec);
            DeleteCommand = new RelayCommand(DeleteExec);
            DeleteAllCommand = new RelayCommand(DeleteAllExec);
            AddCommand = new RelayCommand(AddExec);
            HexCommand = new RelayCommand(HexExec);

            // Prism's UIThread option delivers the communication messages on the UI thread.
            Messenger.Instance.GetEvent<CommunicationEvent>().
                Subscribe(oldMaestro_CommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }
        #endregion Ctor

        #region Private Methods

        #region Command execution methods

        /// <summary>
        /// Does nothing when ToolModel is not a Modbus configuration model.
        /// </summary>
        private void RefreshExec()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            if (toolModel != null)
            {
                toolModel.IsRefreshMode = RefreshIsChecked;
            }
        }
        /// <summary>
        /// Fetches the shared command by type from the repository and runs it with the current
        /// model.
        /// </summary>
        private void LoadExec()
        {
            LoadFromFileCommand loadCommand = CommandRepository.Instance.GetCommand(typeof(LoadFromFileCommand)) as LoadFromFileCommand;
            loadCommand.Execute(ToolModel);
        }
        private void SaveExec()
        {
            SaveGmasCommand saveCommand = CommandRepository.Instance.GetCommand(typeof(SaveGmasCommand)) as SaveGmasCommand;
            saveCommand.Execute(ToolModel);
        }
        /// <summary>
        /// Applies the typed refresh rate only when it parses as an integer. For example, "250"
        /// sets RefreshRate to 250, while "abc", "1.5" or an empty box show an error and keep the
        /// old rate.
        /// </summary>
        private void RateExec()
        {
            int rate;
            if (Int32.TryParse(RateTextBoxText, out rate))
            {
                ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
                toolModel.SelectedGmas.RefreshRate = rate;

                // 1.6.2.38 - set rate, pulse & notify
                lock (toolModel.thisTimeLock)
                {
                    System.Threading.Monitor.Pulse(toolModel.thisTimeLock);
                }
            }
            else
            {
                MessagePanel.ShowErrorMessagePanel(Properties.Resources.InvalidNumber, Properties.Resources.RefreshRateInvalidNumber, MessageBoxButtons.OK);
            }
        }
        /// <summary>
        /// Runs the play action and then hides Play, which shows Stop.
        /// </summary>
        private void PlayExec()
        {
            PlayAction playCommand = ActionsRepository.Instance.GetIAction(typeof(PlayAction)) as PlayAction;
            playCommand.Execute(ToolModel as ModbusConfigurationToolModel);
            PlayButtonIsVisible = false;

        }

        /// <summary>
        /// Runs the stop action and then shows Play again.
        /// </summary>
        private void StopExec()
        {
            StopAction stopCommand = ActionsRepository.Instance.GetIAction(typeof(StopAction)) as StopAction;
            stopCommand.Execute(ToolModel as ModbusConfigurationToolModel);
            PlayButtonIsVisible = true;
        }

        /// <summary>
        /// The command is used through its base type, so no cast to DeleteDataCommand is needed.
        /// </summary>
        private void DeleteExec()
        {
            var delCommand = CommandRepository.Instance.GetCommand(typeof(DeleteDataCommand));
            delCommand.Execute(ToolModel as ModbusConfigurationToolModel);
        }

        private void DeleteAllExec()
        {
            DeleteAllAction deleteAllCommand = ActionsRepository.Instance.GetIAction(typeof(DeleteAllAction)) as DeleteAllAction;
            deleteAllCommand.Execute(ToolModel as ModbusConfigurationToolModel);
        }

        private void AddExec()
        {
            GetDataAction addCommand = ActionsRepository.Instance.GetIAction(typeof(GetDataAction)) as GetDataAction;
            addCommand.Execute(ToolModel as ModbusConfigurationToolModel);
        }

        /// <summary>
        /// Toggles hex mode only when a Modbus model with a selected data set exists. The button
        /// state is refreshed in every case.
        /// </summary>
        private void HexExec()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            if (toolModel != null && toolModel.SelectedGmas != null)
            {
                toolModel.IsHexMode = !toolModel.IsHexMode;
            }
            ChangeHexStatus();
        }

        #endregion Command execution methods

        #region ToolMode Handling

        /// <summary>
        /// After the base class has swapped the model, refreshes every button state and then
        /// subscribes to the new model. Both VisibleChanged and ActiveChanged lead to a full Init.
        /// </summary>
        protected override void OnToolModelChanged()
        {
            base.OnToolModelChanged();
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            if (toolModel != null)
            {
                Init();
                toolModel.SelectedMaestroChanged  += toolModel_SelectedMaestroChanged;
                toolModel.ServerActiveChanged += toolModel_ServerActiveChanged;
                toolModel.VisibleChanged += new EventHandler(toolModel_ActiveVisibleChanged);
                toolModel.ActiveChanged += new EventHandler(toolModel_ActiveVisibleChanged);
                toolModel.SelectedMaestroChanging += new EventHandler(toolModel_SelectedMaestroChanging);
                toolModel.SelectedTargetChanged += toolModel_SelectedTargetChanged;

                // Handlers are attached to the current SelectedGmas instance; the SelectedMaestro
                // changing and changed handlers move them when that instance is replaced.
                toolModel.SelectedGmas.SelectedItemsChanged += new EventHandler(SelectedMaestro_SelectedItemChanged);
                toolModel.SelectedGmas.Data.CollectionChanged += new NotifyCollectionChangedEventHandler(Data_CollectionChanged);

                ShowTargetPanel = toolModel.IsFloating;
            }
        }

        /// <summary>
        /// Recomputes all button states from the current model; each helper expects a Modbus model
        /// with a SelectedGmas.
        /// </summary>
        private void Init()
        {
            EnableDisablePlayStop();
            EnableDeleteButton();
            EnableDeleteAll();
            UpdateRefreshRate();
            ChangeHexStatus();
        }

        private void toolModel_ActiveVisibleChanged(object sender, EventArgs e)
        {
            Init();
        }
        /// <summary>
        /// The hex button is shown only while hex mode is off.
        /// </summary>
        private void ChangeHexStatus()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            HexButtonIsVisible = !toolModel.IsHexMode;
        }

        /// <summary>
        /// Fills the rate box from the selected data set, so the box shows the model's value after
        /// a model or Maestro switch.
        /// </summary>
        private void UpdateRefreshRate()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            RateTextBoxText = toolModel.SelectedGmas.RefreshRate.ToString();
        }

        /// <summary>
        /// Delete All is enabled only when the data collection holds at least one item.
        /// </summary>
        private void EnableDeleteAll()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            DeleteAllButtonIsEnabled = (toolModel.SelectedGmas.Data.Count > 0);
        }

        /// <summary>
        /// Moves the DisablePollingThreads listener from the old target to the new one. When the
        /// new target is not a Maestro, the polling-driven states stay as they were, but Play and
        /// Stop are still recomputed.
        /// </summary>
        private void toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            MaestroTargetModel oldMaestro = eventArgs.OldTarget as MaestroTargetModel;
            if (oldMaestro != null)
                oldMaestro.PropertyChanged -= newMaestro_PropertyChanged;

            MaestroTargetModel newMaestro = eventArgs.NewTarget as MaestroTargetModel;
            if (newMaestro != null)
            {
                newMaestro.PropertyChanged += newMaestro_PropertyChanged;
                EnableByDisablePolling(newMaestro);
            }

            // Modbus work with 2 Maestro's on the same machine does not work
            // if connect to another Maestro, without reenabling the tool panel, Mtransaction was not allowed.
            EnableDisablePlayStop();
        }

        // 1.6.2.34 - disable by disable polling threads
        private void EnableByDisablePolling(MaestroTargetModel newMaestro)
        {
            // When the flag is true, all four controls are disabled. When it is false, all four
            // are enabled, and Delete is set to true even if nothing is selected, until
            // EnableDeleteButton runs again.
            EnableByDisablePollingThreads = !newMaestro.DisablePollingThreads;
            DeleteAllButtonIsEnabled = !newMaestro.DisablePollingThreads;
            DeleteButtonIsEnabled = !newMaestro.DisablePollingThreads;


            // 1.6.2.38 - disable add button by disable polling threads+
            AddButtonIsEnabled = !newMaestro.DisablePollingThreads;
        }

        /// <summary>
        /// Reads the current selected target rather than the sender, so it always applies the state
        /// of the target now selected.
        /// </summary>
        private void newMaestro_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisablePollingThreads")
            {
                MaestroTargetModel newMaestro = ToolModel.SelectedTarget as MaestroTargetModel;
                if (newMaestro != null)
                {
                    //1.6.2.34 - disable by disable polling threads 
                    EnableByDisablePolling(newMaestro);
                }
            }
        }

        /// <summary>
        /// Ignores messages for any target other than the one this tool has selected, and ignores
        /// them while no model is set.
        /// </summary>
        private void oldMaestro_CommunicationEvent(CommunicationEventData data)
        {
            if (ToolModel != null && data.TargetModel != null && data.TargetModel == ToolModel.SelectedTarget)
            {
                OnCommunicationChanged();
            }
        }

        /// <summary>
        /// Marshals synchronously to the UI thread because this path is also reached from
        /// ServerActiveChanged, whose thread is not fixed here.
        /// </summary>
        private void OnCommunicationChanged()
        {
            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate
            {
                EnableDisablePlayStop();
            });
        }

        /// <summary>
        /// Detaches from the SelectedGmas that is about to be replaced. Removal with a new delegate
        /// works because delegates compare equal when their target and method match.
        /// </summary>
        void toolModel_SelectedMaestroChanging(object sender, EventArgs e)
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            toolModel.SelectedGmas.SelectedItemsChanged -= new EventHandler(SelectedMaestro_SelectedItemChanged);
            toolModel.SelectedGmas.Data.CollectionChanged -= new NotifyCollectionChangedEventHandler(Data_CollectionChanged);
        }

        /// <summary>
        /// Delete is enabled only when a selection exists and is non-empty; a null selection counts
        /// as empty.
        /// </summary>
        private void EnableDeleteButton()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            DeleteButtonIsEnabled = (toolModel.SelectedGmas.SelectedItems != null && toolModel.SelectedGmas.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Undoes the subscriptions made in OnToolModelChanged while ToolModel still refers to the
        /// outgoing model.
        /// </summary>
        protected override void OnToolModelChanging()
        {
            base.OnToolModelChanging();
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            if (toolModel != null)
            {
                toolModel.VisibleChanged -= new EventHandler(toolModel_ActiveVisibleChanged);
                toolModel.ActiveChanged -= new EventHandler(toolModel_ActiveVisibleChanged);
                toolModel.SelectedMaestroChanged  -= toolModel_SelectedMaestroChanged;
                toolModel.ServerActiveChanged -= toolModel_ServerActiveChanged;
                toolModel.SelectedMaestroChanging -= new EventHandler(toolModel_SelectedMaestroChanging);
                toolModel.SelectedTargetChanged -= toolModel_SelectedTargetChanged;
                toolModel.SelectedGmas.SelectedItemsChanged -= new EventHandler(SelectedMaestro_SelectedItemChanged);

                toolModel.SelectedGmas.Data.CollectionChanged -= new NotifyCollectionChangedEventHandler(Data_CollectionChanged);
            }
        }

        /// <summary>
        /// Recomputes the Play and Stop state together because both depend on the same model.
        /// </summary>
        private void EnableDisablePlayStop()
        {
            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            PlayButtonEnabled(toolModel);
            StopRefreshButtonEnabled(toolModel);
        }



        private void toolModel_ServerActiveChanged(object sender, EventArgs e)
        {
            OnCommunicationChanged();
        }

        /// <summary>
        /// Refreshes the rate and delete states for the newly selected data set and then attaches
        /// the collection and selection handlers to it.
        /// </summary>
        private void toolModel_SelectedMaestroChanged(object sender, EventArgs e)
        {
            UpdateRefreshRate();
            EnableDeleteButton();
            EnableDeleteAll();

            ModbusConfigurationToolModel toolModel = ToolModel as ModbusConfigurationToolModel;
            toolModel.SelectedGmas.SelectedItemsChanged += new EventHandler(SelectedMaestro_SelectedItemChanged);
            toolModel.SelectedGmas.Data.CollectionChanged += new NotifyCollectionChangedEventHandler(Data_CollectionChanged);
        }

        void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EnableDeleteAll();
        }

        void SelectedMaestro_SelectedItemChanged(object sender, EventArgs e)
        {
            EnableDeleteButton();
        }

        /// <summary>
        /// Play is enabled only for a connected Maestro target. Its visibility follows the server
        /// state: when the server is active, Play is hidden and Stop is shown.
        /// </summary>
        private void PlayButtonEnabled(ModbusConfigurationToolModel toolModel)
        {
            PlayButtonIsEnabled = SelectedMaestroConnected(toolModel);
            if (toolModel.IsServerActive == false)
            {
                PlayButtonIsVisible = true;
            }
            else { PlayButtonIsVisible = false; }
        }

        private void StopRefreshButtonEnabled(ModbusConfigurationToolModel toolModel)
        {
            // Sets the backing field directly, so no PropertyChanged notification is raised for
            // RefreshIsChecked. The value is true only when a data set exists and refresh mode is
            // on.
            _refreshIsChecked = (toolModel.SelectedGmas != null && toolModel.IsRefreshMode);
        }

        /// <summary>
        /// Determines whether the selected target is a connected Maestro.
        /// </summary>
        /// <param name="toolModel">The tool model.</param>
        /// <returns>
        ///   <c>true</c> if the selected target is a connected Maestro; otherwise, <c>false</c>.
        /// </returns>
        private bool SelectedMaestroConnected(ModbusConfigurationToolModel toolModel)
        {
            // The type test comes first, so a null or non-Maestro target gives false without
            // Connected being read.
            return (toolModel.SelectedTarget is MaestroTargetModel && toolModel.SelectedTarget.Connected);
        }

        #endregion ToolMode Handling

        #endregion Private Method

        #region DynamicToolRibbonVM Implemented abstract methods

        /// <summary>
        /// Constant key used to look up the Modbus tab's help topic.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "EASII_Infrastructure_Ribbon_ModbusTab";
            }
        }

        #endregion
    }
}
