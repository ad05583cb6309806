/*
 * Writes a drive's error-policy settings into the target's EtherCAT Config.xml as user-added CoE
 * init commands, then downloads the resource folder to the target in the background. Execute
 * copies seven values from the error-policies page into the Value properties and calls UpdateXML.
 * UpdateXML finds the InitCmds list of the slave named after the selected target and updates or
 * appends one command per object index, or removes all seven when Value605A is zero. After saving,
 * the file is rewritten to restore literal angle brackets, and a BackgroundWorker runs
 * DownloadMaestroResourceAction while a waiting dialog shows progress. The worker thread blocks on
 * a monitor until the download model's success or failure event calls StopProgressBackground,
 * which releases it so RunWorkerCompleted can close the dialog.
 */
namespace SyreLio.GmasConfigurator.Commands
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Xml;
    using Common.Logging;
    using SyreLio.Controls.Model;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.UI.WPF;
    using SyreLio.Core.XML;
    using SyreLio.Controller.Action;
    using SyreLio.EtherCAT.ConfigurationFile;
    using SyreLio.ErrorProcessing;
    using SyreLio.GmasConfigurator.ViewModel;
    using SyreLio.GmasConfigurator.ViewModel.Model;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Tools.Model;
    using SyreLio.Workspace.Action;

    /// <summary>
    /// Per-run state lives in fields, so one instance handles one update and download at a time;
    /// the busy check in StartProgressBackground refuses a second download while one runs.
    /// </summary>
    public class UpdateEtherCatInitCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(UpdateEtherCatInitCommand));
        /// <summary>
        /// Resources folder of the target under the workspace. It is set by
        /// SeMaestroResourcetDirectory and read when loading and rewriting Config.xml and when
        /// building the download model.
        /// </summary>
        private string _pathFolderMaestroResource;
        private MaestroTargetModel _maestro;
        /// <summary>
        /// Compared with each slave's Info/NameInResource to pick which slave's InitCmds to edit.
        /// It comes from the selected target, while the resource folder comes from the GMAS
        /// target's name.
        /// </summary>
        private string _targetName;
        /// <summary>
        /// Loaded document for Config.xml. GetCoEListInitCmd replaces it on each run, and both
        /// NewInitCmd and the save in UpdateXML need it already set.
        /// </summary>
        private EtherCATConfigXMLWrapper _etherCATConfigXMLWrapper;
        /// <summary>
        /// Set by UpdateLtGt when the rewrite throws, so UpdateXML can stop before starting the
        /// download.
        /// </summary>
        private bool _ltGtFailed;

        /// <summary>
        /// Quick stop behaviour (object 0x605A). Zero here makes UpdateXML remove all seven
        /// user-added commands instead of writing them.
        /// </summary>
        public int Value605A { get; set; }

        /// <summary>
        /// Profile deceleration (0x6084), written as a four-byte value.
        /// </summary>
        public int Value6084 { get; set; }

        /// <summary>
        /// Quick stop deceleration (0x6085), written as four bytes.
        /// </summary>
        public int Value6085 { get; set; }

        /// <summary>
        /// Missed set points before quick stop (0x2F75). This value and the other 16-bit ones are
        /// written as two bytes, so only their low 16 bits reach the file.
        /// </summary>
        public int Value2F75 { get; set; }

        public int Value605D { get; set; }

        public int Value605E { get; set; }

        public int Value6007 { get; set; }

        /// <summary>
        /// Created afresh on the worker thread for each download. Its events drive the progress
        /// text and the end of the worker's wait.
        /// </summary>
        public UpDownloadModel UpDownloadModel { get; private set; }

        /// <summary>
        /// Created by the first StartProgressBackground and reused afterwards, so its handlers are
        /// attached only once.
        /// </summary>
        protected BackgroundWorker Worker;
        private readonly object _workerLock = new object();
        /// <summary>
        /// The condition the worker waits on. It is read and written only under _workerLock, so the
        /// pulse from StopProgressBackground cannot be missed.
        /// </summary>
        private bool _downloadDone;

        /// <summary>
        /// Builds &lt;workspace directory&gt;\Targets\&lt;targetName&gt;\Resources from the
        /// workspace file path. For example, a workspace at D:\Work\demo.ws and target M1 gives
        /// D:\Work\Targets\M1\Resources. It returns false, keeping the previous path, when the
        /// workspace has no path or its directory cannot be taken.
        /// </summary>
        private bool SeMaestroResourcetDirectory(string targetName)
        {
            string path = MainModel.GetInstance().Workspace.Path;
            if (!string.IsNullOrEmpty(path))
            {
                string dir = Path.GetDirectoryName(path);
                if (dir == null)
                {
                    Log.Error("ERROR: Workspace Directory");
                    return false;
                }

                dir = Path.Combine(dir, "Targets");
                dir = Path.Combine(dir, targetName);
                this._pathFolderMaestroResource = Path.Combine(dir, "Resources");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the whole update: find the slave's InitCmds, edit them, save, restore brackets,
        /// then start the download. It returns true only when the worker started. Once the save has
        /// happened, a later false leaves the edited file on disk.
        /// </summary>
        public bool UpdateXML()
        {
            XmlNode xmlInitCmds;

            if (GetCoEListInitCmd(out xmlInitCmds))
            {
                // A zero quick stop value removes the seven user-added commands rather than
                // writing them with zeros.
                if (Value605A != 0)
                {
                    if (!UpdateAll(xmlInitCmds))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!DeleteAll(xmlInitCmds))
                    {
                        return false;
                    }
                }

                // The save must come before UpdateLtGt, because that step reads the file from
                // disk, not the in-memory document.
                _etherCATConfigXMLWrapper.Save();
                UpdateLtGt();
                if (_ltGtFailed)
                {
                    return false;
                }

                // If an earlier download is still running, the worker refuses to start and no
                // dialog is shown, although the file is already saved.
                if (StartProgressBackground())
                {
                    WaitingDialog.Start();
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Rewrites Config.xml line by line, turning every &amp;lt; and &amp;gt; back into &lt; and
        /// &gt;. This way CDATA marker text stored escaped, such as the Comment values NewInitCmd
        /// builds, becomes markup. The original is copied to Config.tmp in the same folder,
        /// deleted, then rebuilt from the copy in ASCII, and the copy is removed. Any exception
        /// reports the file as corrupted and sets _ltGtFailed.
        /// </summary>
        private void UpdateLtGt()
        {
            _ltGtFailed = false;
            string filePath = Path.Combine(this._pathFolderMaestroResource, "Config.xml");
            string dir = Path.GetDirectoryName(filePath);
            string file = Path.GetFileNameWithoutExtension(filePath);

            // With an empty resource path, filePath is the bare Config.xml, whose directory part
            // is empty, so nothing is rewritten.
            if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(file))
            {
                return;
            }

            string fileTemp = string.Format("{0}.tmp", Path.Combine(dir, file));

            try
            {
                // A leftover temp file from an earlier run would make File.Copy throw, so it is
                // removed first.
                if (File.Exists(fileTemp))
                {
                    File.Delete(fileTemp);
                }

                File.Copy(filePath, fileTemp);
                File.Delete(filePath);

                StreamReader srOriginal = new StreamReader(fileTemp);
                StreamWriter swModified = new StreamWriter(filePath, false, Encoding.ASCII);

                string line;

                while ((line = srOriginal.ReadLine()) != null)
                {
                    // Applied to every line, so an escaped bracket anywhere in the file is
                    // converted, not only in comments.
                    line = line.Replace("&lt;", "<");
                    line = line.Replace("&gt;", ">");
                    swModified.WriteLine(line);
                }

                srOriginal.Close();
                swModified.Close();
                File.Delete(fileTemp);
            }
            catch (Exception)
            {
                ErrorDispatchingService errorDispatchingService = ErrorDispatchingService.Instance;
                errorDispatchingService.ShowErrorMessage(
                    MessageCategoryEnum.SystemException,
                    true,
                    "corrupted",
                    filePath);
                _ltGtFailed = true;
            }
        }

        /// <summary>
        /// Walks the user-added InitCmd entries and matches their Index, stored as a decimal string
        /// (0x605A appears as 24666), against the seven objects. Each match has its Data rewritten
        /// with the current value. Any object not seen gets a new entry appended. It returns false
        /// only when the list query gives null.
        /// </summary>
        private bool UpdateAll(XmlNode xmlInitCmds)
        {
            XmlNodeList lstInitCmd = xmlInitCmds.SelectNodes("InitCmd");

            if (lstInitCmd == null)
            {
                return false;
            }

            bool found605A = false;
            bool found6084 = false;
            bool found6085 = false;
            bool found2F75 = false;
            bool found605D = false;
            bool found605E = false;
            bool found6007 = false;

            foreach (XmlNode xmlInitCmd in lstInitCmd)
            {
                // Entries whose IndexType is not "User added" are left untouched, whatever their
                // index.
                XmlNode xmlIndexType = xmlInitCmd.SelectSingleNode("IndexType");

                if (xmlIndexType != null && xmlIndexType.InnerText.Equals("User added"))
                {
                    XmlNode xmlIndex = xmlInitCmd.SelectSingleNode("Index");
                    int indexOfXmlInitCmd;

                    // An Index that is not a decimal integer is skipped, so its object is treated
                    // as absent and gets an appended entry.
                    if (xmlIndex != null && int.TryParse(xmlIndex.InnerText, out indexOfXmlInitCmd))
                    {
                        XmlNode xmlData;
                        // Duplicate entries for one index are all updated. An entry without a Data
                        // child still counts as found, so nothing is appended for it.
                        switch (indexOfXmlInitCmd)
                        {
                            case 0x2F75:
                                UpdateData(Value2F75, 2, xmlInitCmd, out xmlData);
                                found2F75 = true;
                                break;

                            case 0x6007:
                                UpdateData(Value6007, 2, xmlInitCmd, out xmlData);
                                found6007 = true;
                                break;

                            case 0x605A:
                                UpdateData(Value605A, 2, xmlInitCmd, out xmlData);
                                found605A = true;
                                break;

                            case 0x605D:
                                UpdateData(Value605D, 2, xmlInitCmd, out xmlData);
                                found605D = true;
                                break;

                            case 0x605E:
                                UpdateData(Value605E, 2, xmlInitCmd, out xmlData);
                                found605E = true;
                                break;

                            case 0x6084:
                                UpdateData(Value6084, 4, xmlInitCmd, out xmlData);
                                found6084 = true;
                                break;

                            case 0x6085:
                                UpdateData(Value6085, 4, xmlInitCmd, out xmlData);
                                found6085 = true;
                                break;

                        }
                    }
                }
            }

            // Objects not found are appended at the end of InitCmds in this fixed order.
            if (!found605A)
            {
                //// Quick Stop Behavior - 605A 16 bits
                XmlNode xmlInitCmd605A = NewInitCmd("QS Behavior", 0x605A, Value605A);

                xmlInitCmds.AppendChild(xmlInitCmd605A);
            }

            if (!found6084)
            {
                //// Profile Deceleration - 6084 32 bits
                XmlNode xmlInitCmd6084 = NewInitCmd("Profile Deceleration", 0x6084, Value6084);

                xmlInitCmds.AppendChild(xmlInitCmd6084);
            }

            if (!found6085)
            {
                //// Quick Step Deceleration - 6085 32 bits
                XmlNode xmlInitCmd6085 = NewInitCmd("QS Deceleration", 0x6085, Value6085);

                xmlInitCmds.AppendChild(xmlInitCmd6085);
            }

            if (!found2F75)
            {
                //// Number of missed points - 2F75 16 bits
                XmlNode xmlInitCmd2F75 = NewInitCmd("Number Missed Points", 0x2F75, Value2F75);

                xmlInitCmds.AppendChild(xmlInitCmd2F75);
            }

            if (!found605D)
            {
                //// HaltOption - 605D 16 bits
                XmlNode xmlInitCmd605D = NewInitCmd("Halt Behavior", 0x605D, Value605D);

                xmlInitCmds.AppendChild(xmlInitCmd605D);
            }

            if (!found605E)
            {
                //// FaultOption - 605E 16 bits
                XmlNode xmlInitCmd605E = NewInitCmd("Drive Fault  Behavior", 0x605E, Value605E);
                xmlInitCmds.AppendChild(xmlInitCmd605E);
            }

            if (!found6007)
            {
                //// AbortOption - 6007 16 bits
                XmlNode xmlInitCmd6007 = NewInitCmd("Abort Connection Behavior", 0x6007, Value6007);

                xmlInitCmds.AppendChild(xmlInitCmd6007);
            }

            return true;
        }

        /// <summary>
        /// Builds a detached InitCmd element for subindex 0 of the given object, sent on the IP, PS
        /// and SO transitions with timeout 10000 and Ccs 1. The comment is wrapped in CDATA marker
        /// text. Index is written in decimal so UpdateAll and DeleteAll can parse it back. The
        /// caller appends the returned node.
        /// </summary>
        private XmlNode NewInitCmd(string comment, int index, int value)
        {
            string comment1 = "<![CDATA[" + comment + "]]>";
            var xmlNode = _etherCATConfigXMLWrapper.CreateNode(XmlNodeType.Element, "InitCmd", null);

            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Transition", "IP");
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Transition", "PS");
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Transition", "SO");

            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Comment", comment1);
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "IndexType", "User added");
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Timeout", "10000");
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Ccs", "1");
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Index", index.ToString(CultureInfo.InvariantCulture));
            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "SubIndex", "0");

            // Formats eight hex digits and writes the bytes lowest first: four bytes for the two
            // deceleration objects, two bytes for the others. For example, 100000 becomes
            // "000186A0", which becomes "A0860100".
            string stringValue = StringHelper.ToString(value, "X8");
            // The low two bytes, low byte first, are used for every index.
            string stringValueInverted = stringValue.Substring(6, 2) + stringValue.Substring(4, 2);
            // Only the two deceleration objects get the upper two bytes as well, matching the
            // lengths UpdateAll passes to UpdateData.
            if (index == 0x6084 || index == 0x6085)
            {
                stringValueInverted += stringValue.Substring(2, 2) + stringValue.Substring(0, 2);
            }

            _etherCATConfigXMLWrapper.AppendNode(xmlNode, "Data", stringValueInverted);

            return xmlNode;
        }

        /// <summary>
        /// Rewrites the Data text of an existing InitCmd with the value as length bytes, lowest
        /// first. Length 2 formats with X4 and swaps the byte pairs, so 3 becomes "0003" then
        /// "0300". Length 4 formats with X8 and reverses all four pairs. If the entry has no Data
        /// child nothing changes, and xmlData returns that child or null.
        /// </summary>
        private static void UpdateData(int value, int length, XmlNode xmlNodeInitCmd, out XmlNode xmlData)
        {
            string format = string.Format("X{0}", length * 2);
            string stringValue = StringHelper.ToString(value, format);

            xmlData = xmlNodeInitCmd.SelectSingleNode("Data");
            if (null != xmlData)
            {
                if (length == 4)
                {
                    xmlData.InnerText = stringValue.Substring(6, 2) + stringValue.Substring(4, 2)
                                        + stringValue.Substring(2, 2) + stringValue.Substring(0, 2);
                }

                if (length == 2)
                {
                    xmlData.InnerText = stringValue.Substring(2, 2) + stringValue.Substring(0, 2);
                }
            }
        }

        /// <summary>
        /// Removes each user-added InitCmd whose decimal Index is one of the seven objects and
        /// leaves every other entry in place. It returns false only when the list query gives null.
        /// </summary>
        private bool DeleteAll(XmlNode xmlInitCmds)
        {
            XmlNodeList lstInitCmd = xmlInitCmds.SelectNodes("InitCmd");

            if (lstInitCmd == null)
            {
                return false;
            }

            foreach (XmlNode xmlInitCmd in lstInitCmd)
            {
                XmlNode xmlIndexType = xmlInitCmd.SelectSingleNode("IndexType");

                if (xmlIndexType != null && xmlIndexType.InnerText.Equals("User added"))
                {
                    XmlNode xmlIndex = xmlInitCmd.SelectSingleNode("Index");
                    int indexOfXmlInitCmd;

                    if (xmlIndex != null && int.TryParse(xmlIndex.InnerText, out indexOfXmlInitCmd))
                    {
                        bool delete = false;

                        // Any of the seven handled indices marks the entry for removal; other
                        // user-added indices stay.
                        switch (indexOfXmlInitCmd)
                        {
                            case 0x2F75:
                                delete = true;
                                break;
                            case 0x6007:
                                delete = true;
                                break;
                            case 0x605A:
                                delete = true;
                                break;
                            case 0x605D:
                                delete = true;
                                break;
                            case 0x605E:
                                delete = true;
                                break;
                            case 0x6084:
                                delete = true;
                                break;
                            case 0x6085:
                                delete = true;
                                break;
                        }

                        if (delete)
                        {
                            // Clears the node's children and attributes, then detaches it from
                            // InitCmds.
                            xmlInitCmd.RemoveAll();
                            xmlInitCmds.RemoveChild(xmlInitCmd);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the resource folder from the GMAS target's name, loads Config.xml, and scans
        /// Config/Slave entries. It returns true for the first slave whose Info/NameInResource
        /// equals _targetName exactly (case-sensitive) and that has Mailbox/CoE/InitCmds. If no
        /// slave qualifies, it logs an error and returns false.
        /// </summary>
        public bool GetCoEListInitCmd(out XmlNode xmlInitCmds)
        {
            xmlInitCmds = null;

            if (!SeMaestroResourcetDirectory(_maestro.Name))
            {
                return false;
            }

            XmlNode xmlNode;
            // Replaces the document held for this run. Everything later in UpdateXML edits and
            // saves this instance.
            _etherCATConfigXMLWrapper = this.GetEtherCATConfigXMLWrapper(out xmlNode);

            if (null == _etherCATConfigXMLWrapper)
            {
                return false;
            }

            XmlNodeList XmlnodeList = xmlNode.SelectNodes("Slave");

            if (XmlnodeList != null)
            {
                foreach (XmlNode xmlSlave in XmlnodeList)
                {
                    XmlNode xmlInfo = xmlSlave.SelectSingleNode("Info");

                    if (xmlInfo != null)
                    {
                        XmlNode xmlNameInResource = xmlInfo.SelectSingleNode("NameInResource");

                        if (xmlNameInResource != null)
                        {
                            string name = xmlNameInResource.InnerText;
                            // A slave that matches by name but lacks Mailbox, CoE or InitCmds does
                            // not end the search; later slaves are still checked.
                            if (name.Equals(_targetName))
                            {
                                XmlNode xmlMailBox = xmlSlave.SelectSingleNode("Mailbox");

                                if (xmlMailBox != null)
                                {
                                    XmlNode xmlCoE = xmlMailBox.SelectSingleNode("CoE");

                                    if (xmlCoE != null)
                                    {
                                        xmlInitCmds = xmlCoE.SelectSingleNode("InitCmds");

                                        if (xmlInitCmds != null)
                                        {
                                            XmlNodeList xmlNodeListInitCmd = xmlInitCmds.SelectNodes("InitCmd");

                                            if (xmlNodeListInitCmd != null)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Log.Error("Error");

            return false;
        }

        /// <summary>
        /// Opens Config.xml in the resource folder and sets xmlConfig to EtherCATConfig/Config. A
        /// load failure or a missing EtherCATConfig shows a corrupted-file message and returns
        /// null. A missing Config shows the same message but still returns the wrapper, with
        /// xmlConfig null.
        /// </summary>
        private EtherCATConfigXMLWrapper GetEtherCATConfigXMLWrapper(out XmlNode xmlConfig)
        {
            xmlConfig = null;
            string path = Path.Combine(_pathFolderMaestroResource, "Config.xml");

            EtherCATConfigXMLWrapper etherCATConfigXMLWrapper;

            try
            {
                etherCATConfigXMLWrapper = new EtherCATConfigXMLWrapper(path);
            }
            catch (Exception)
            {
                ErrorDispatchingService errorDispatchingService = ErrorDispatchingService.Instance;
                errorDispatchingService.ShowErrorMessage(
                    MessageCategoryEnum.SystemException,
                    true,
                    "corrupted",
                    path);

                return null;
            }

            XmlNode xmlEtherCATConfig = etherCATConfigXMLWrapper.SelectSingleNode("EtherCATConfig");

            if (xmlEtherCATConfig == null)
            {
                ErrorDispatchingService errorDispatchingService = ErrorDispatchingService.Instance;
                errorDispatchingService.ShowErrorMessage(
                    MessageCategoryEnum.SystemException,
                    true,
                    "corrupted",
                    path);

                return null;
            }

            xmlConfig = xmlEtherCATConfig.SelectSingleNode("Config");

            if (xmlConfig == null)
            {
                ErrorDispatchingService errorDispatchingService = ErrorDispatchingService.Instance;
                errorDispatchingService.ShowErrorMessage(
                    MessageCategoryEnum.SystemException,
                    true,
                    "corrupted",
                    path);

                return etherCATConfigXMLWrapper;
            }

            return etherCATConfigXMLWrapper;
        }

        /// <summary>
        /// Raised on the thread that started the worker; shows the description passed as user state
        /// and ignores the percentage.
        /// </summary>
        protected void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WaitingDialog.Instance.Text = (string)e.UserState;
        }

        #region The progres bar

        /// <summary>
        /// Returns false while the previous download is still running. Otherwise it starts
        /// WorkerDoWork on a pool thread and returns true.
        /// </summary>
        protected bool StartProgressBackground()
        {
            Log.Debug("Start StartProgressBackground");
            if (Worker != null && Worker.IsBusy)
            {
                Log.Debug("StartProgressBackground worker != null && worker.IsBusy -- > return");
                return false;
            }

            if (Worker == null)
            {
                Worker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
                Worker.DoWork += WorkerDoWork;
                Worker.ProgressChanged += WorkerProgressChanged;
                Worker.RunWorkerCompleted += RunWorkerCompleted;
            }

            Worker.RunWorkerAsync();
            Log.Debug("End StartProgressBackground");

            return true;
        }

        /// <summary>
        /// Runs on the worker thread: builds the download model for the target and resource folder,
        /// hooks its events, and starts the resource download. If the action is not registered, it
        /// unhooks and returns at once, which ends the worker and closes the dialog.
        /// </summary>
        protected void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            lock (this._workerLock)
            {
                // Cleared before the download starts, so a true left over from an earlier run
                // cannot end this wait early.
                this._downloadDone = false;
            }

            UpDownloadModel = new UpDownloadModel { Target = _maestro, Path = this._pathFolderMaestroResource };

            this.RegisterModelEvents();

            var downloadMaestroResourceAction = (DownloadMaestroResourceAction)ActionsRepository.Instance.GetIAction(typeof(DownloadMaestroResourceAction));

            if (downloadMaestroResourceAction != null)
            {
                downloadMaestroResourceAction.Execute(UpDownloadModel);
            }
            else
            {
                this.UnRegisterModelEvents();
                return;
            }

            // Blocks here until StopProgressBackground marks the download done from the success or
            // failure handler. This keeps the worker busy for the whole download.
            lock (this._workerLock)
            {
                // The loop re-checks the flag, so a download that finishes before Monitor.Wait is
                // reached does not leave the thread waiting.
                while (!this._downloadDone)
                {
                    Monitor.Wait(this._workerLock);
                }
            }
        }

        /// <summary>
        /// Closes the waiting dialog once WorkerDoWork returns, whether after the download or
        /// because the action was missing.
        /// </summary>
        protected void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WaitingDialog.Stop();
        }

        /// <summary>
        /// Called from the model's success or failure handler. It unhooks the model events,
        /// requests cancellation and pumps pending window messages. It then sets the done flag and
        /// pulses the worker; the pulse ends the worker, since WorkerDoWork reads no cancellation
        /// flag.
        /// </summary>
        protected void StopProgressBackground()
        {
            Log.Debug("Start StopProgressBackground");
            if (Worker == null)
            {
                return;
            }

            this.UnRegisterModelEvents();

            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                Application.DoEvents();
            }

            Application.DoEvents();

            lock (this._workerLock)
            {
                this._downloadDone = true;
                Monitor.Pulse(this._workerLock);
            }
        }

        /// <summary>
        /// Attached for each new model and removed again in StopProgressBackground or when the
        /// action is missing.
        /// </summary>
        private void RegisterModelEvents()
        {
            this.UpDownloadModel.StatusFailure += this.OnFailure;
            this.UpDownloadModel.StatusSuccess += this.OnSucces;
            this.UpDownloadModel.UpdateProgressParam += this.OnProgress;
        }

        private void UnRegisterModelEvents()
        {
            this.UpDownloadModel.StatusFailure -= this.OnFailure;
            this.UpDownloadModel.StatusSuccess -= this.OnSucces;
            this.UpDownloadModel.UpdateProgressParam -= this.OnProgress;
        }

        public void OnFailure()
        {
            Log.Error("Failed to download resource file");
            this.StopProgressBackground();
        }

        public void OnSucces()
        {
            this.StopProgressBackground();
        }

        /// <summary>
        /// Forwards the step description to the dialog with a fixed 50 percent; percent and end are
        /// not passed on.
        /// </summary>
        public void OnProgress(string description, int percent, bool end)
        {
            this.Worker.ReportProgress(50, description);
        }

        #endregion

        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Reads the page's settings into the Value properties and runs UpdateXML, discarding its
        /// result. A parameter that is not an ErrorPoliciesPageVM, or that has no model, does
        /// nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            var errorPoliciesPageVm = parameter as ErrorPoliciesPageVM;

            if (errorPoliciesPageVm == null)
            {
                return;
            }

            var model = (ErrorPoliciesPageModel)errorPoliciesPageVm.Model;

            if (model == null)
            {
                return;
            }

            GmasConfiguratorToolModel toolModel = errorPoliciesPageVm.ToolModel;

            _targetName = toolModel.SelectedTarget.Name;
            _maestro = toolModel.GmasTarget;
            // The page holds the quick-stop choice as a position in its list; the mode is its key.
            int quickStopIndex = model.QuickStopBehaviourSourceIndex;
            // A position outside the list, such as -1, is used as the value itself.
            Value605A = quickStopIndex >= 0 && quickStopIndex < model.QuickStopBehaviourSource.Count ? model.QuickStopBehaviourSource[quickStopIndex].Key : quickStopIndex;
            Value6085 = model.DriveQuickStopDeceleration;
            Value6084 = model.DriveProfileDeceleration;
            Value2F75 = model.NumberofMissedSetPointsBeforeQuickStop;
            // The other three behaviour values are taken as list positions, without mapping
            // through their lists.
            Value605D = model.HaltBehaviorSourceIndex;
            Value605E = model.DriveFaultBehaviorSourceIndex;
            Value6007 = model.AbortConnectionBehaviorSourceIndex;

            this.UpdateXML();
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
