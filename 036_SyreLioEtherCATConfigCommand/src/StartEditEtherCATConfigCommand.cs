/*
 * Starts editing the EtherCAT configuration of a Maestro target. Execute checks the target's
 * Config.xml (whether it exists and which version wrote it), then StartEditConfig runs StartConfig
 * on the calling thread and queues EditConfig on the tool model's worker. EditConfig stops the
 * master if it is running, reads the configuration file and then derives the master's EoE gateway
 * settings from the slave list. On the early exits in Execute, DisableEthercatConfigMode connects
 * to the target, turns config mode off and disconnects. Execute records the version check in a
 * field, and EditConfig reads it later on the worker, so state crosses the queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCATConfig.Command
{
    /// <summary>
    /// Class StartEditEtherCATConfigCommand
    /// </summary>
    public class StartEditEtherCATConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartEditEtherCATConfigCommand));

        /// <summary>
        /// Set by Execute before EditConfig is queued, and copied into the tool model's
        /// OlderVersionConfig when EditConfig runs on the worker.
        /// </summary>
        private bool _olderVersionConfig = false;

        #region ICommand Members

        /// <summary>
        /// Determines whether this instance can execute the specified command parameter.
        /// </summary>
        /// <param name="parameter">A user defined data type.</param>
        /// <returns>true if the operation associated with this command can be successfully executed; false otherwise.</returns>
        public bool CanExecute(object parameter)
        {
            // The command is always enabled; every check happens inside Execute, and
            // CanExecuteChanged is never raised here.
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Starts editing the EtherCAT configuration of the specified target.
        /// </summary>
        /// <param name="parameter">The Maestro target model.</param>
        public void Execute(object parameter)
        {
            Log.Info($"Execute on {parameter}");

            // A null parameter also fails this type test, so null and wrong-typed parameters take
            // the same exit.
            if (!(parameter is MaestroTargetModel))
            {
                Log.Error($"{parameter}: GMAS TargetModel is null");
                DisableEthercatConfigMode();
                return;
            }

            MaestroTarget = (MaestroTargetModel) parameter;
            
            //Check Config.xml file.
            string targetDirectory = GeMaestroResourcetDirectory(MaestroTarget.Name);
            // The directory helper returns an empty string when the workspace path is empty or has
            // no directory part; Path.Combine then yields the bare name "Config.xml", resolved
            // against the current directory.
            string configFilePath = Path.Combine(targetDirectory, "Config.xml");
            if (!File.Exists(configFilePath))
            {
                // Only when the file is missing is the user asked whether to continue; choosing
                // Continue (Yes) goes on to StartEditConfig with no file to check.
                var buttons = new[]
                            {
                                new DialogButtonModel(Resources.Continue,
                                                      DialogResult.Yes),
                                new DialogButtonModel(Resources.No,
                                                      DialogResult.No)
                            };

                DialogResult res = MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration,
                                                                Resources.EtharCAT_Configuration_that_does_not_exist,
                                                                buttons, MessageBoxIcon.Question);

                if (res == DialogResult.No)
                {
                    DisableEthercatConfigMode();
                    return;
                }
            }
            else
            {
                // An empty result covers an empty file, a missing second line, a missing marker
                // text and a marker with no "--" after it.
                string version = GetEASVersion(configFilePath);
                if (string.IsNullOrEmpty(version))
                {
                    MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration,
                                                   Resources.Config_xml_file_wrong, MessageBoxButtons.OK,
                                                   MessageBoxIcon.Error);

                    DisableEthercatConfigMode();
                    return;
                }

                _olderVersionConfig = false;
                if (!version.Substring(0, 4).Equals(System.Windows.Forms.Application.ProductVersion.Substring(0, 4)))
                {
                    Log.Debug(
                        "Config.xml file created by an older version of EAS. You must create a 'New EtherCAT configuration'.");
                    _olderVersionConfig = true;
                }
            }

            StartEditConfig();
        }

        /// <summary>
        /// Start the EtherCAT Config
        /// </summary>
        private void StartEditConfig()
        {
            // StartConfig is skipped if an abort is already in progress, but the queueing below
            // still runs whenever a tool model with a worker exists.
            if(!IsAborting)
                StartConfig();

            // EditConfig is not run here; it is appended to the worker queue and runs later, after
            // this method has returned.
            if (EtherCATToolModel != null && EtherCATToolModel.QueuedWorker != null)
                EtherCATToolModel.QueuedWorker.AppendWork(EditConfig);
        }

        /// <summary>
        /// Disables the ethercat config mode.
        /// </summary>
        private void DisableEthercatConfigMode()
        {
            // Connects before sending the request. The target is disconnected again in every
            // branch of the switch below, but only when its communication object is an
            // IGMASCommunication.
            MaestroTarget.Connect();

            var gErr = new GMAS_ERROR();

            var gmasMaestro = MaestroTarget.Communication as IGMASCommunication;
            if (gmasMaestro != null)
            {
                COMMAND_RESULT cRes = gmasMaestro.DisableEthercatConfigMode(ref gErr);
                switch (cRes)
                {
                    case COMMAND_RESULT.LIBRARY_ERROR:
                        string msg = String.Format("{0}, {1}", "Critical Error", "DisableEthercatConfigMode");
                        Log.Error(msg);
                        MaestroTarget.Disconnect();
                        break;
                    case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                        Log.Error("Maestro failed functionName = DisableEthercatConfigMode  errorId=" + gErr.errorID + " command= " +
                                  gErr.Command + "  status= " + gErr.status);

                        // For error id -113 the device error is only logged, not shown to the
                        // user; any other id is turned into a device error message when the
                        // processor can build one from the target's version.
                        if (gErr.errorID != -113)
                        {
                            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(gErr.errorID,MaestroTarget.Version,  out var error))
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(error);
                            }

                            MaestroTarget.Disconnect();
                        }
                        else
                            MaestroTarget.Disconnect();

                        break;
                    default:
                        MaestroTarget.Disconnect();
                        break;
                }
            }
        }

        /// <summary>
        /// Get EAS Version from Config.xml file
        /// </summary>
        /// <param name="fileName">The path of the Config.xml file.</param>
        /// <returns>The version text, or an empty string if none was found.</returns>
        private string GetEASVersion(string fileName)
        {
            // Encoding.ASCII is only the fallback; the final true lets a byte order mark at the
            // start of the file choose the encoding instead.
            using (StreamReader readerConfigFile = new StreamReader(fileName, Encoding.ASCII, true))
            {
                string line = readerConfigFile.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return string.Empty;

                // The version is read only from the second line; the first line is read and then
                // discarded.
                line = readerConfigFile.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return string.Empty;

                //second line: <!-- Gallerex Application Studio v.2.0.0.0  
                const string VERSION_TEXT = "Gallerex Application Studio v.";
                int firstVersion = line.IndexOf(VERSION_TEXT, StringComparison.Ordinal);

                if (firstVersion == -1)
                    return string.Empty;

                // The search for "--" starts right after the marker text, so the "--" of a comment
                // opener placed before the marker is never matched.
                int lastVersion = line.IndexOf(@"--", firstVersion + VERSION_TEXT.Length, StringComparison.Ordinal);
                if (lastVersion == -1)
                    return string.Empty;
                // The length is the distance from the end of the marker text to the "--". With no
                // "--" after the marker, no version is returned.
                string version = line.Substring(firstVersion + VERSION_TEXT.Length, lastVersion - VERSION_TEXT.Length - firstVersion);
                return version;
            }
        }

        /// <summary>
        /// Starts the class comunicator
        /// </summary>
        private void StartConfig()
        {
            // Lets pending UI messages run before and after the start command, which executes on
            // the calling thread.
            Application.DoEvents();


            // The second list entry starts as true and is read back after Execute; the start
            // command signals failure by leaving false there.
            var parameter = new List<object> { MaestroTarget, true };
            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(StartEtherCATConfigCommand));
            cmd.Execute(parameter);
            Application.DoEvents();

            if (!(bool)parameter[1])
            {
                Abort();
                return;
            }

            // Expects the EtherCAT tool to be the first tool of the current toolset; any other
            // type leaves the model null and aborts.
            EtherCATToolModel = MainModel.Instance.CurrentActivity.CurrentToolset.Tools[0] as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Info($"EtherCATToolModel is null");
                Abort();
            }
        }

        /// <summary>
        /// Edit Config
        /// </summary>
        private void EditConfig()
        {
            try
            {
                // The busy indicator is stopped in the finally block, so it is cleared on every
                // path, including early returns and exceptions.
                BusyIndicator.Start();

                if (!IsAborting)
                {
                    EtherCATToolModel.NewFormatTree = false;
                    EtherCATToolModel.ExitConfig = false;
                    EtherCATToolModel.OlderVersionConfig = _olderVersionConfig;
                    EtherCATToolModel.ClearMessageList();

                    EtherCAT_Utils.TraceOperation(EtherCATToolModel,
                                              Resources.Edit_EtherCAT_Configuration_Start,
                                              Resources.Starting);
                    EtherCATToolModel.StatusICommand = false;

                    StopMasterBeforeEdit();

                    EtherCATToolModel.SelectedTarget = MaestroTarget;
                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(ReadEtherCATConfigFileCommand));
                    cmd.Execute(EtherCATToolModel);


                    // If reading the configuration file failed, the thread waiting on WorkerLock
                    // is still woken, but the EoE settings are left unchanged.
                    if (!EtherCATToolModel.StatusICommand)
                    {
                        lock (WorkerLock)
                        {
                            Monitor.Pulse(WorkerLock);
                        }
                        return;
                    }

                    EtherCATToolModel.StatusICommand = true;

                    EtherCAT_Utils.TraceOperation(EtherCATToolModel,
                                              Resources.Edit_EtherCAT_Configuration_Done,
                                              Resources.Starting);

                    // Monitor.Pulse wakes one thread waiting on WorkerLock. It is called only
                    // after the file has been read and the status set, so the waiting thread sees
                    // the loaded configuration.
                    lock (WorkerLock)
                    {
                        Monitor.Pulse(WorkerLock);
                    }

                    // Clears the changed flag after loading, so only edits made after this point
                    // count as changes; SetEoEParameter runs after the reset.
                    EtherCATToolModel.ChangedConfigurationParameter = false;

                    SetEoEParameter();
                }
            }
            finally
            {
                BusyIndicator.Stop();
            }
        }

        /// <summary>
        /// Stops the master before the configuration is edited.
        /// </summary>
        public void StopMasterBeforeEdit()
        {
            // In offline mode no client connection is opened and the master is left as it is.
            if (EtherCATToolModel.OfflineMode)//offline mode
                return;

            Err = EtherCATClient.StartClientEx(EtherCATToolModel.IpAddress, 5000);
            if (Err != 0)
            {
                // On a client start failure the error text is shown and the configurator is told
                // to exit; the master is neither created nor stopped.
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StartClientEx", Err, "");
                EtherCATToolModel.ConfigMain.ExitConfigurator = true;
                return;
            }

            CreateMaster();

            // A return value of 1 means the master is running; any other value leaves it as it is.
            int isRunning = IsMasterStarted();
            if (isRunning == 1)
            {
                StopMasterAlways(false);
            }
        }

        /// <summary>
        /// Gets the Target Resource directory curent path.
        /// </summary>
        /// <param name="targetName">Name target</param>
        /// <returns>path</returns>
        private string GeMaestroResourcetDirectory(string targetName)
        {
            string workspaceDirectory = MainModel.GetInstance().Workspace.Path;

            if (!string.IsNullOrEmpty(workspaceDirectory))
            {
                // The workspace path is treated as a file path, and its parent directory is the
                // base. For example, "ws\proj.ws" with target "T1" gives
                // "ws\Targets\T1\Resources".
                string workspacePath = Path.GetDirectoryName(workspaceDirectory);
                if(workspacePath == null)
                {
                    Log.Error("ERROR: Workspace Directory");
                    return string.Empty;
                }

                workspacePath = Path.Combine(workspacePath, "Targets");
                workspacePath = Path.Combine(workspacePath, targetName);
                workspacePath = Path.Combine(workspacePath, "Resources");
                return workspacePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the EoE parameters of the master.
        /// </summary>
        /// <returns><c>false</c> if the start IP address is not valid; otherwise, <c>true</c>.</returns>
        protected bool SetEoEParameter()
        {
            // Starts as true so that the EoE-on-all-slaves branch is taken when no slave matches;
            // isEoeOnAllSlave only ever changes from true to false.
            bool isEoeOnAllSlave = true;

            int gatewayNumber = 0;
            foreach (SlaveConfig slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                // Only slaves with the Gallerex vendor ID count. With none, isEoeOnAllSlave stays
                // true and gatewayNumber stays 0.
                if (slaveConfig.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    if (!slaveConfig.SlaveMailbox.ExistsEoE)
                    {
                        isEoeOnAllSlave = false;
                    }

                    // Only the first gateway number that is not zero is kept; later matching
                    // slaves cannot replace it.
                    if (gatewayNumber == 0)
                    {
                        gatewayNumber = slaveConfig.SlaveMailbox.GatewayNumber;
                    }
                }
            }

            //Check if is EoE mode
            if (isEoeOnAllSlave)
            {
                char[] splitter = { '.' };
                // The address must split into exactly four dot-separated parts; otherwise the
                // method returns false before setting anything or raising OnOnlineMasterChanged.
                string[] startIP = EtherCATToolModel.ConfigMain.StartIPAddress.ToUpper().Split(splitter);
                if (startIP.Length != 4)//not valid IP address
                {
                    Log.Error("Start IP Address corrupted: " + EtherCATToolModel.ConfigMain.StartIPAddress);
                    return false;
                }

                StringHelper.TryParseInt32(startIP[3], out var lastIp);
                // Worked example: with a start address whose last part is 10, a gateway number of
                // 10 or 0 keeps automatic addressing. A gateway number of 20 switches to Custom,
                // and the last part of the start address becomes 20.
                if (gatewayNumber == lastIp || gatewayNumber == 0)
                {
                    EtherCATToolModel.ConfigMain.Master.CreateGateway = true;
                    EtherCATToolModel.ConfigMain.Master.EoeIpAddressFunc = TypeSetEoeIpStartAddress.Automatically
                        ;
                }
                else
                {
                    EtherCATToolModel.ConfigMain.Master.CreateGateway = true;
                    EtherCATToolModel.ConfigMain.Master.EoeIpAddressFunc = TypeSetEoeIpStartAddress.Custom
                                                                                   ;
                    startIP[3] = gatewayNumber.ToString(CultureInfo.InvariantCulture);
                    EtherCATToolModel.ConfigMain.Master.EoEIpStartAddress = String.Join(".", startIP);
                }
            }
            else
            {
                // When not every matching slave supports EoE, a gateway is still created in Custom
                // mode if a gateway number was found, but the start address is left unchanged.
                if (gatewayNumber != 0)
                {
                    EtherCATToolModel.ConfigMain.Master.CreateGateway = true;
                    EtherCATToolModel.ConfigMain.Master.EoeIpAddressFunc = TypeSetEoeIpStartAddress.Custom
                                                                                        ;
                }
                else
                {
                    EtherCATToolModel.ConfigMain.Master.CreateGateway = false;
                    EtherCATToolModel.ConfigMain.Master.EoeIpAddressFunc = TypeSetEoeIpStartAddress.Automatically
                                                                                        ;
                }
            }
            // Listeners are notified on every path that reaches here, whichever branch chose the
            // gateway settings.
            EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
            return true;
        }
        #endregion
    }
}
