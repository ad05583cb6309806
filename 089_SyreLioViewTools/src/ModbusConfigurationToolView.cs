/*
 * A WPF user control that shows a Modbus configuration tool model in a data presenter and keeps it
 * in step with the device through two background workers. The update worker loops on
 * UpdateDataAction while refresh mode is on, and the status worker runs ChangeServerActivation
 * every 100 ms while the tool is active and visible. The status worker is stopped whenever the
 * update worker runs, so only one loop drives the server at a time. Setting ToolModel moves event
 * subscriptions to the new model, and its events then start or cancel the workers, open or close
 * the Modbus protocol and save the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xaml;
using System.Xml;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.ModbusConfiguration;
using SyreLio.Tools.Command.ModbusConfiguration;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.View.Model;
using SyreLio.View.Tools.Properties;
using CommandRepository = SyreLio.Controller.Command.CommandRepository;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// Interaction logic for ModbusConfigurationToolView
    /// </summary>
    public class ModbusConfigurationToolView : UserControl, IToolView, IHelpService
    {
        #region Members

        /// <summary>
        /// Null when ToolModel was set to something that is not a ModbusConfigurationToolModel;
        /// most handlers dereference it without a check.
        /// </summary>
        private ModbusConfigurationToolModel _toolModel;
        private ModbusGridTreeModel gridModel;
        /// <summary>
        /// One instance shared by both workers: the status loop and the update loop (when the
        /// selected model has no data) both execute it.
        /// </summary>
        private ChangeServerActivation changeServerCommand;
        private IContainer components;
        private DataPresenter data;
        /// <summary>
        /// Refresh loop; its completion handler closes the server if a close was requested and
        /// re-evaluates the status worker.
        /// </summary>
        private BackgroundWorker bwUpdateData;
        /// <summary>
        /// Polling loop for server status; only runs while the update worker is idle.
        /// </summary>
        private BackgroundWorker bwCheckServerStatus;

        private void ChangeServerStatusThreadMode(bool updateThreadBusy)
        {
            
            // The update worker already executes ChangeServerActivation when there is no data, so
            // the status loop is cancelled rather than running alongside it.
            if (updateThreadBusy)
            {
                if (bwCheckServerStatus.IsBusy)
                {
                    bwCheckServerStatus.CancelAsync(); 
                }
            }
            else if (_toolModel.Active && _toolModel.Visible)
            {

                // RunWorkerAsync throws InvalidOperationException on a busy worker, hence the
                // IsBusy check before starting.
                if (!bwCheckServerStatus.IsBusy)
                {
                    bwCheckServerStatus.RunWorkerAsync();
                }
            }
                
            else if (bwCheckServerStatus.IsBusy)
            {
                bwCheckServerStatus.CancelAsync();
            }

        }

        /// <summary>
        /// bwCheckServerStatus_DoWork method
        /// </summary>
        private void bwCheckServerStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is only seen between iterations, so a stop takes up to one 100 ms sleep
            // plus one command execution.
            while (!bwCheckServerStatus.CancellationPending)
            {
                changeServerCommand.Execute(ToolModel);
                System.Threading.Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Workspace_LoadedChanged method
        /// </summary>
        private void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            // Closing here also cancels the update worker and saves the current model through
            // SaveCommand.
            this.CloseAsinc();
        }

        /// <summary>
        /// data_Delete method
        /// </summary>
        private void data_Delete(object sender, ExecutedRoutedEventArgs e)
        {
            ICommand deleteCommand = CommandRepository.Instance.GetCommand(typeof (DeleteDataCommand));
            deleteCommand.Execute(this._toolModel);
        }


        private void Workspace_RemoveTargetEvent(object sender, TargetModelEventArgs e)
        {
            MaestroTargetModel target = e.Target as MaestroTargetModel;
            // Only Maestro targets have per-target models; other target types are ignored.
            if (target != null)
            {
                if (_toolModel.GmasModels.ContainsKey(target))
                {
                    // The selection is cleared before removal so the tool model no longer points
                    // at the removed target's data.
                    if (_toolModel.SelectedGmas != null && _toolModel.SelectedGmas.Target == target)
                    {
                        _toolModel.ChangeSelectedTarget(null);
                    }

                    // The model's Target is detached before its dictionary entry is removed.
                    _toolModel.GmasModels[target].Target = null;
                    _toolModel.GmasModels.Remove(target);
                    
                }
                 
            }
        }

        /// <summary>
        /// data_CellEditEnding method
        /// </summary>
        private void data_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only a committed, uncancelled edit in the Value column with a selected item triggers
            // a device write; the header is compared by reference against the resource object.
            if (e.Cancel == false && e.EditAction == DataGridEditAction.Commit &&
                e.Column.Header == (object) Properties.Resources.Value && this._toolModel.SelectedGmas.SelectedItem != null)
            {
                var textbox = VisualTreeHelper.GetChild(e.EditingElement, 0) as TextBox;
                if (textbox != null)
                {
                    if (!textbox.IsReadOnly)
                    {
                        // Pushes the edited text into the bound source now, so the write that
                        // follows works on the new value instead of waiting for the binding's own
                        // update timing.
                        textbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                }

                var action = ActionsRepository.GetInstance().GetIAction(typeof (WriteToGmasAction)) as WriteToGmasAction;
                action.Execute(_toolModel);
            }
        }

        /// <summary>
        /// bwUpdateData_DoWork method
        /// </summary>
        private void bwUpdateData_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stops the status polling loop before this loop takes over driving the server.
            ChangeServerStatusThreadMode(true);

            var action = ActionsRepository.Instance.GetIAction(typeof(UpdateDataAction)) as UpdateDataAction;
            while (bwUpdateData.CancellationPending == false)
            {
                // With no data loaded yet, this loop runs the server activation command itself, in
                // place of the status worker it just stopped.
                if (_toolModel.SelectedGmas.Data.Count == 0)
                {
                    changeServerCommand.Execute(ToolModel);
                }

                if (_toolModel.SelectedGmas.Data.Count > 0 && _toolModel.IsRefreshMode == true)
                {
                    RefreshData(action);
                }

                // RefreshData clears both flags before executing, so this inner loop repeats only
                // when one of them is set again while the action runs.
                while (_toolModel.NeedRefresh || _toolModel.SelectedGmas.RefreshAfterLoadedFromXml)
                {
                    RefreshData(action);
                }

                // Outside refresh mode the worker does just one pass, serving a single NeedRefresh
                // or post-load request.
                if (!_toolModel.IsRefreshMode)
                    break;

                lock (_toolModel.thisTimeLock)
                {
                    // Monitor.Wait releases the lock while waiting and returns early on a pulse;
                    // with RefreshRate 500 the next pass starts after at most 500 ms unless the
                    // lock is pulsed sooner.
                    Monitor.Wait(_toolModel.thisTimeLock, _toolModel.SelectedGmas.RefreshRate); // Wait t ms to catch a pulse
                }

            }
            // Setting Cancel makes RunWorkerCompleted report Cancelled as true after every pass
            // that ends without an exception, so CloseServer is checked each time.
            e.Cancel = true;
        }



        /// <summary>
        /// bwUpdateData_RunWorkerCompleted method 
        /// </summary>
        private void bwUpdateData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                // CloseServer acts only when RequestClose is set, and then resets that flag.
                CloseServer();
            }
            // The update worker has finished, so the status worker may be restarted if the tool is
            // active and visible.
            ChangeServerStatusThreadMode(false);
        }

        private void CloseServer()
        {
            if (_toolModel.RequestClose)
            {
                var action = ActionsRepository.Instance.GetIAction(typeof(CloseServicesAction)) as CloseServicesAction;
                action.Execute(_toolModel);
                _toolModel.RequestClose = false;
            }
        }

        private void RefreshData(UpdateDataAction action)
        {
            // The flags are cleared before the action rather than after, so a refresh request
            // raised during the action is kept for the next pass.
            _toolModel.SelectedGmas.RefreshAfterLoadedFromXml = false;
            _toolModel.NeedRefresh = false;
            action.Execute(_toolModel);
        }

        #endregion

        #region Properties

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set {

                // Handlers are removed from the old model before the field is replaced, so the old
                // model stops driving this view.
                if (_toolModel != null)
                {
                    RemoveHandlers();
                }

                _toolModel = value as ModbusConfigurationToolModel;

                InitByToolModel();
              
            }

        }

        private void RemoveHandlers()
        {
            _toolModel.ServerActiveChanged -= _toolModel_ServerActiveChanged;
            _toolModel.RefreshChanged -= _toolModel_RefreshChanged;
            _toolModel.NeedRefreshChanged -= _toolModel_NeedRefreshChanged;
            _toolModel.SelectedMaestroChanging -= _toolModel_SelectedGmasChanging;
            _toolModel.ActiveChanged -= _toolModel_ActiveChanged;
            // IsHexModeChanged is attached only while a target is selected, and is removed here
            // under the same condition.
            if (_toolModel.SelectedGmas != null)
            {
                _toolModel.IsHexModeChanged -= _toolModel_IsHexModeChanged;
            }
            _toolModel.SelectedMaestroChanged -= _toolModel_SelectedMaestroChanged;
            _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
            _toolModel.ActiveChanged -= _toolModel_ActiveChanged; 
        }

        /// <summary>
        /// Runs after the selection has changed: re-attaches the hex-mode handler that
        /// SelectedGmasChanging removed and rebuilds the grid model for the new selection.
        /// </summary>
        private void _toolModel_SelectedMaestroChanged(object sender, EventArgs e)
        {
            if (_toolModel.SelectedGmas != null)
            {
                // Data just loaded from XML is refreshed at once if the server is active.
                if (_toolModel.SelectedGmas.RefreshAfterLoadedFromXml == true)
                {
                    RunBw();
                }
                _toolModel.IsHexModeChanged += _toolModel_IsHexModeChanged;
                InitGridModel();
            }
        }

        private void RefreshOrActiveChanged()
        {
            // A running worker is only cancelled, never restarted, here; starting needs the server
            // active, the tool active and visible, and refresh mode on.
            if (bwUpdateData.IsBusy)
            {
                if (_toolModel.IsServerActive == false || _toolModel.IsRefreshMode == false)
                {
                    bwUpdateData.CancelAsync();
                }
            }
            else if (_toolModel.IsServerActive && _toolModel.Active && _toolModel.Visible && _toolModel.IsRefreshMode)
            {
                bwUpdateData.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Subscribes the view to the model's events, binds the grid if a target is already
        /// selected and loads that target's configuration from XML.
        /// </summary>
        private void InitByToolModel()
        {
            if (_toolModel != null)
            {
                _toolModel.ServerActiveChanged += _toolModel_ServerActiveChanged;
                _toolModel.RefreshChanged += _toolModel_RefreshChanged;
                _toolModel.NeedRefreshChanged += _toolModel_NeedRefreshChanged;
                _toolModel.SelectedMaestroChanging += _toolModel_SelectedGmasChanging;
                _toolModel.ActiveChanged += _toolModel_ActiveChanged;
                if (_toolModel.SelectedGmas != null)
                {
                    _toolModel.IsHexModeChanged += _toolModel_IsHexModeChanged;
                    InitGridModel();
                }
                _toolModel.SelectedMaestroChanged += _toolModel_SelectedMaestroChanged;
                _toolModel.VisibleChanged += _toolModel_VisibleChanged;
                _toolModel.ActiveChanged += _toolModel_ActiveChanged;

                var selectedTarget = _toolModel.SelectedTarget as MaestroTargetModel;
                if (selectedTarget != null)
                {
                    this.LoadFromXml(selectedTarget);
                }
                
            }
        }

        /// <summary>
        /// _toolModel_ServerActiveChanged method
        /// </summary>
        private void _toolModel_ServerActiveChanged(object sender, EventArgs e)
        {
            // With no update worker running the server is closed at once; otherwise the
            // cancellation requested below leads to CloseServer in RunWorkerCompleted.
            if (bwUpdateData.IsBusy == false && _toolModel.IsServerActive == false)
            {
                CloseServer();
            }
            RefreshOrActiveChanged();
        }

        /// <summary>
        /// _toolModel_RefreshChanged method
        /// </summary>
        private void _toolModel_RefreshChanged(object sender, EventArgs e)
        {
            RefreshOrActiveChanged();
        }

        /// <summary>
        /// _toolModel_NeedRefreshChanged method
        /// </summary>
        private void _toolModel_NeedRefreshChanged(object sender, EventArgs e)
        {
            if (_toolModel.NeedRefresh)
                RunBw();
        }

        /// <summary>
        /// Starts a pass only when the server is active; if a worker is already running, that
        /// worker's flag-draining loop picks up the request.
        /// </summary>
        private void RunBw()
        {
            if (_toolModel.IsServerActive && bwUpdateData.IsBusy == false)
            {
                bwUpdateData.RunWorkerAsync();
            }
        }

        /// <summary>
        /// _toolModel_VisibleChanged method
        /// </summary>
        private void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (!_toolModel.Visible)
            {
                CloseAsinc();
            }
            else
            {
                OpenAsinc();
            }
            // After opening or closing, the status worker is started or stopped depending on
            // whether the update worker is now running.
            ChangeServerStatusThreadMode(bwUpdateData.IsBusy);
        }

        private void OpenAsinc()
        {
            // Nothing is opened without a selected target.
            if (_toolModel.SelectedGmas == null)
            {
                return;
            }
            if (_toolModel.SelectedGmas.HostComm != null)
            {
                if (_toolModel.SelectedGmas.HostComm.GMASModbusServerIsRunning())
                {
                    // The Modbus client is initialised only when the host reports its Modbus
                    // server running, using the target's IP address parsed from its string form.
                    _toolModel.Modbus.Init(1, IPAddress.Parse(_toolModel.SelectedGmas.Target.CommunicationInfo.IpInfo.Address.ToString()));
                    if (_toolModel.IsRefreshMode && bwUpdateData.IsBusy == false)
                    {
                        bwUpdateData.RunWorkerAsync();
                    }
                }
            }
            // The XML load runs even when the server is not running; LoadFromXml skips targets
            // that already have a model.
            this.LoadFromXml(_toolModel.SelectedGmas.Target);
        }

        /// <summary>
        /// CloseAsinc method
        /// </summary>
        private void CloseAsinc()
        {
            // The protocol is closed only when open, and the update worker is asked to stop; its
            // completion then re-evaluates the status worker.
            if (_toolModel.Modbus.IsOpen())
            {
                _toolModel.Modbus.CloseProtocol();
            }
            bwUpdateData.CancelAsync();
            // Saving runs on every close, including when the workspace's loaded state changes.
            var saveCommand = CommandRepository.Instance.GetCommand(typeof(SaveCommand)) as SaveCommand;
            saveCommand.Execute(this.ToolModel);
        }

        /// <summary>
        /// _toolModel_ActiveChanged method
        /// </summary>
        private void _toolModel_ActiveChanged(object sender, EventArgs e)
        {
            if (!_toolModel.Active)
            {
                CloseAsinc();
            }
            else
            {
                OpenAsinc();
            }
            ChangeServerStatusThreadMode(bwUpdateData.IsBusy);
        }

        /// <summary>
        /// _toolModel_SelectedGmasChanging method
        /// </summary>
        private void _toolModel_SelectedGmasChanging(object sender, EventArgs e)
        {
            // The hex-mode handler is detached from the outgoing selection; SelectedMaestroChanged
            // attaches it again afterwards.
            if (_toolModel.SelectedGmas != null)
            {
                _toolModel.IsHexModeChanged -= _toolModel_IsHexModeChanged; 
            }  
            var maestro = _toolModel.SelectedTarget as MaestroTargetModel;
            if (maestro != null)
            {
                this.LoadFromXml(maestro);
            }
        }

        /// <summary>
        /// Loads a target's configuration only once: targets already in GmasModels are skipped.
        /// </summary>
        private void LoadFromXml(MaestroTargetModel selectedTarget)
        {
            if (selectedTarget != null && !_toolModel.GmasModels.ContainsKey(selectedTarget))
            {
                LoadCommand loadCommand = CommandRepository.Instance.GetCommand(typeof (LoadCommand)) as LoadCommand;
                loadCommand.Execute(this._toolModel);
                var gmasModel = _toolModel.GmasModels[selectedTarget];
                // A loaded model that holds data is flagged so the next update pass refreshes it
                // from the device.
                if (_toolModel.GmasModels.ContainsKey(selectedTarget) && _toolModel.GmasModels[selectedTarget].Data.Count >0)
                {
                    gmasModel.RefreshAfterLoadedFromXml = true; 
                }
                
            }
        }

        private void InitGridModel()
        {
            // A new grid model is built for each selection and set as the presenter's DataContext,
            // replacing the previous bindings.
            gridModel = new ModbusGridTreeModel(_toolModel);
            data.DataContext = gridModel;
        }

        private void _toolModel_IsHexModeChanged(object sender, EventArgs e)
        {
            // Forwards the tool's hex setting to the current grid model.
            gridModel.IsHexMode = _toolModel.IsHexMode;
        }


        private void button1_Click(object sender, EventArgs e)
        {
            foreach (ModbusConfigurationGmasModel gmasModel in this._toolModel.GmasModels.Values)
            {
                // Writes each per-target model as XAML to Targets\<target
                // name>\ModbusConfiguration.xml in the workspace's directory.
                using (XmlWriter xw = XmlWriter.Create(Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "\\Targets\\" + gmasModel.Target.Name + "\\ModbusConfiguration.xml"))
                {
                    XamlServices.Save(xw, gmasModel);
                }
            }
        }

        #endregion

        #region Constructors

        public ModbusConfigurationToolView()
        {
            // Must run first: it creates the presenter and both workers that the following lines
            // subscribe to.
            InitializeComponent();

            changeServerCommand = new ChangeServerActivation();

            bwCheckServerStatus.DoWork += bwCheckServerStatus_DoWork;
            // Needed for CancelAsync, which throws on a worker that does not support cancellation.
            bwCheckServerStatus.WorkerSupportsCancellation = true;

            bwUpdateData.DoWork += bwUpdateData_DoWork;
            bwUpdateData.RunWorkerCompleted += bwUpdateData_RunWorkerCompleted;
            bwUpdateData.WorkerSupportsCancellation = true;

            data.CellEditEnding += data_CellEditEnding;
         data.Delete += data_Delete;
            // Subscriptions to the shared workspace are made once per view instance.
            MainModel.Instance.Workspace.RemoveTargetEvent += Workspace_RemoveTargetEvent;
            MainModel.Instance.Workspace.LoadedChanged += Workspace_LoadedChanged;

        }

        #endregion

        public string HelpKey
        {
            get
            {
                // Throws NullReferenceException when the model is null.
                return  this.ToolModel.HelpKey;
            }
        }

        #region Component initialization

        /// <summary>
        /// Builds the control in code: the data presenter becomes the content, and both workers are
        /// created here for the constructor to configure.
        /// </summary>
        private void InitializeComponent()
        {
            data = new DataPresenter();
            bwUpdateData = new BackgroundWorker();
            bwCheckServerStatus = new BackgroundWorker();
            this.Content = data;
            this.Name = "ModbusConfigurationToolView";
        }

        #endregion
    } 
}
