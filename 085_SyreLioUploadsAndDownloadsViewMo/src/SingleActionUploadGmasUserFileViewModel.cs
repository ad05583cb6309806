/*
 * Lists user files on a GMAS target over a Telnet session and lets the user filter, pick and
 * delete them. When the target selection changes, SelectedItemChanged starts one reused
 * BackgroundWorker that connects to port 23 of the first selected target, lists /mnt/jffs/usr and
 * passes the output lines to ParseTelnetResults, after which the completion handler replaces
 * Files. Files, FilesFiltered and Filter share one list: assigning Files also resets
 * FilesFiltered, and every FilesFiltered assignment clears the chosen file name in the model.
 * Deleting calls the MMC user command on the target's connection handle and then drops the entry
 * from the local list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public class SingleActionUploadGmasUserFileViewModel : SingleActionViewModel
    {
        private string filter;
        private bool _IsLoading;
        private bool _targetSelected;
        private ObservableCollection<UserFileObject> files = new ObservableCollection<UserFileObject>();
        private ObservableCollection<UserFileObject> filesfiltered = new ObservableCollection<UserFileObject>();
        /// <summary>
        /// Empty list that SelectedItemChanged copies into FilesFiltered when no target is
        /// selected; nothing in this class adds to it.
        /// </summary>
        private List<UserFileObject> dammyLst;
        public SingleActionUploadGmasUserFileViewModel()
        {
            dammyLst = new List<UserFileObject>();
            RemoveFileCommand = new RelayCommand
                <string>(RemoveFile);
        }
        /// <summary>
        /// Created on the first GetFiles call and reused afterwards, so its handlers are attached
        /// only once.
        /// </summary>
        private BackgroundWorker worker;

        private ILog log = LogManager.GetLogger(typeof(SingleActionUploadGmasUserFileViewModel));

        /// <summary>
        /// The action is unavailable when there is no target, no chosen file name, an empty
        /// filtered list, or any target still running.
        /// </summary>
        public override bool IsActionAvailable
        {
            get
            {
                if (this.Model.TargetsData.Count == 0 || string.IsNullOrWhiteSpace(this.Model.UploadedFileName))
                    return false;

                if ((FilesFiltered != null) && (FilesFiltered.Count() == 0))
                    return false;

                foreach (ProcessStatus process in Model.TargetsData)
                    if (process.ProcessStage == ProcessStage.Running)
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Write-only: it stores the file name in the model, or an empty string on null, so
        /// IsActionAvailable depends on it and is re-notified.
        /// </summary>
        public UserFileObject SelectedFile
        {
            set
            {
                if (value != null)
                    this.Model.UploadedFileName = value.FileName;
                else
                    this.Model.UploadedFileName = string.Empty;

                NotifyPropertyChanged("IsActionAvailable");
            }
        }

        public ObservableCollection<UserFileObject> Files
        {
            get { return files; }
            // Points FilesFiltered at the same instance, so removals from Files show in the
            // unfiltered view; this also clears the selection.
            set
            {
                files = value;
                FilesFiltered = files;
            }
        }

        public ObservableCollection<UserFileObject> FilesFiltered
        {
            get { return filesfiltered; }
            set
            {
                filesfiltered = value;
                // Every change of the visible list drops the current selection, so a file hidden
                // by the filter can't stay chosen.
                SelectedFile = null;
                NotifyPropertyChanged("FilesFiltered");
            }
        }

        public string Filter
        {
            get { return filter; }
            // Filters case-insensitively. With "*.txt", the text after the first dot of each name
            // must contain ".txt", so "a.b.txt" matches through ".b.txt". Any other text is
            // matched as a plain substring of the whole name.
            set
            {
                filter = value;
                // Only the text is stored while the list is empty; nothing is filtered until files
                // arrive.
                if (Files.Count == 0)
                    return;

                if (String.IsNullOrWhiteSpace(filter))
                {
                    FilesFiltered = files;
                    return;
                }

                if (filter.StartsWith("*."))
                {
                    FilesFiltered = new ObservableCollection<UserFileObject>(files.Where(
                        x => x.FileName.Contains('.') && x.FileName.Substring(x.FileName.IndexOf('.')).ToLower().Contains(filter.Substring(1).ToLower())).ToList());


                }
                else
                    FilesFiltered = new ObservableCollection<UserFileObject>(files.Where(x => x.FileName.ToLower().Contains(filter.ToLower())).ToList());
            }
        }

        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public bool TargetSelected
        {
            get { return _targetSelected; }
            set
            {
                _targetSelected = value;
                NotifyPropertyChanged("TargetSelected");
            }
        }

        /// <summary>
        /// The base call updates Model.TargetsData first, so the count checked here already
        /// reflects the new selection.
        /// </summary>
        public override void SelectedItemChanged(TreeElementViewModel item)
        {
            base.SelectedItemChanged(item);
            if (this.Model.TargetsData.Count > 0)
            {
                TargetSelected = true;
                // Only the first selected target is queried, by its IP address.
                GetFiles(Model.TargetsData[0].Target.CommunicationInfo.IpInfo.Address);
            }
            else
            {
                TargetSelected = false;
                // Cancels any listing still in progress, so late results don't refill the list for
                // a target that is no longer selected.
                if (worker != null)
                    worker.CancelAsync();

                Files.Clear();
                FilesFiltered = new ObservableCollection<UserFileObject>(dammyLst);
            }
        }

        /// <summary>
        /// Starts an asynchronous listing of the target's user files; the result reaches Files
        /// through the RunWorkerCompleted handler.
        /// </summary>
        private void GetFiles(IPAddress hostIP)
        {
            IsLoading = true;
            if (worker == null)
            {
                worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(
                                 delegate(object sender, DoWorkEventArgs args)
                                 {
                                     lock (this)
                                     {
                                         IsLoading = true;
                                         TcpClient tcpSocket = null;
                                         try
                                         {
                                             // The IP address comes in as the worker argument;
                                             // without one the run ends with a null Result.
                                             IPAddress address = args.Argument as IPAddress;
                                             if (address == null)
                                                 return;

                                             // Port 23 is the Telnet port.
                                             tcpSocket = new TcpClient(address.ToString(), 23);

                                             TelnetUtil tel = new TelnetUtil(tcpSocket);

                                             if (worker.CancellationPending)
                                                 return;

                                             // The short pauses between writes give the device
                                             // time to answer, and the cancel checks between steps
                                             // let a new target selection stop the run early.
                                             Thread.Sleep(100);
                                             tel.WriteLine("user", tcpSocket);

                                             if (worker.CancellationPending)
                                                 return;

                                             Thread.Sleep(100);
                                             tel.WriteLine("user", tcpSocket);

                                             if (worker.CancellationPending)
                                                 return;

                                             Thread.Sleep(100);
                                             // Changes into the user file directory before listing
                                             // it.
                                             tel.WriteLine("cd /mnt/jffs/usr", tcpSocket);

                                             if (worker.CancellationPending)
                                                 return;

                                             Thread.Sleep(100);
                                             // This read's result is discarded; only the read
                                             // after the ls command is parsed.
                                             tel.Read(tcpSocket);

                                             string cmd = "ls -ll -e -h --color=never";
                                             tel.WriteLine(cmd, tcpSocket);

                                             if (worker.CancellationPending)
                                                 return;

                                             // A longer wait lets the whole listing arrive before
                                             // it is read.
                                             Thread.Sleep(400);
                                             string data = tel.Read(tcpSocket);

                                             // Removes the echoed command text, turns '$'
                                             // characters into spaces and splits on CRLF, leaving
                                             // roughly one listing entry per line.
                                             data = data.Replace(cmd, "");
                                             data = data.Replace('$', ' ').Trim();
                                             string[] lines = data.Split(new[] { "\r\n" }, StringSplitOptions.None);

                                             if (worker.CancellationPending)
                                                 return;

                                             log.Debug("parsing results");
                                             args.Result = ParseTelnetResults(lines);

                                         }
                                         catch (Exception ex)
                                         {
                                             log.Error(ex);
                                         }
                                         finally
                                         {
                                             if (tcpSocket != null)
                                                 tcpSocket.Close();
                                             // On cancel IsLoading is cleared here; otherwise the
                                             // completion handler clears it.
                                             if (worker.CancellationPending)
                                                 IsLoading = false;
                                         }
                                     }
                                 });

                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                 delegate(object sender, RunWorkerCompletedEventArgs args)
                                 {
                                     // Result stays null on cancel, error or a missing address, so
                                     // the list cleared before the run stays empty in those cases.
                                     if (args.Result != null)
                                     {
                                         Files = new ObservableCollection<UserFileObject>(args.Result as List<UserFileObject>);
                                         NotifyPropertyChanged("FilesFiltered");
                                         log.Debug("done!");
                                     }
                                     IsLoading = false;
                                 });
            }

            // A run already in progress is cancelled, and the UI thread keeps processing messages
            // until the worker stops, because RunWorkerAsync can't start while it is busy.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
                while (worker.IsBusy)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
            }

            // Clears the displayed list and selection before the new run fills them.
            Files = new ObservableCollection<UserFileObject>();
            worker.RunWorkerAsync(hostIP);
        }

        /// <summary>
        /// Turns listing lines into file entries. Runs of spaces are collapsed and the line is
        /// split, and any line with fewer than 11 fields is dropped. Field 0 gives the permissions
        /// and field 4 the size with "B" added. The date is built from fields 6, 7, 9 and 8 in that
        /// order, and fields 10 onward are joined with single spaces as the name, so names
        /// containing spaces survive.
        /// </summary>
        private List<UserFileObject> ParseTelnetResults(string[] lines)
        {
            List<UserFileObject> toReturn = new List<UserFileObject>();
            foreach (string line1 in lines)
            {
                string line = line1;
                while (line.IndexOf("  ") != -1)
                    line = line.Replace("  ", " ");

                string[] units = line.Split(' ');

                if (units.Length >= 11)
                {
                    string permissions = units[0];
                    string filesize = units[4] + "B";

                    DateTime date;
                    // Lines whose date fields don't parse are skipped, as are names containing
                    // ".sh" anywhere.
                    if (DateTime.TryParse(String.Format("{0} {1} {2} {3}", units[6], units[7], units[9], units[8]), out date))
                    {
                        string filename = string.Empty;
                        for (int i = 10; i < units.Count(); i++)
                            filename += " " + units[i];
                        filename = filename.Trim();
                        if (!string.IsNullOrWhiteSpace(filename) && !filename.Contains(".sh"))
                            toReturn.Add(new UserFileObject { Permissions = permissions, FileSzie = filesize, Date = date, FileName = filename });
                    }
                }
            }

            return toReturn;
        }

        public RelayCommand<string> RemoveFileCommand { get; set; }

        /// <summary>
        /// Asks for confirmation, then removes the named file on the first selected target.
        /// </summary>
        private void RemoveFile(string fileName)
        {
            DialogResult res = MessagePanel.ShowQuestionMessagePanel(Resource.DeleteFileTitle,
                string.Format(Resource.DeleteFileMessage, fileName), MessageBoxButtons.YesNo);

            if (res != DialogResult.Yes)
                return;

            try
            {
                    var communication = Model.TargetsData[0].Target.Communication as IGMASCommunication;
                    var mmcComm = new MMCUserCommand(communication.ConnectionHandle);
                    short result = mmcComm.RemoveFile(fileName);
                    // A negative result that maps to a device error message is dispatched and ends
                    // the method. Otherwise it is only logged, and the local entry is still
                    // removed below.
                    if (result < 0)
                    {
                        DeviceErrorMessage errorMessage;
                        if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(result, Model.TargetsData[0].Target.Version, out errorMessage))
                        {
                            ErrorDispatchingCommand.Execute(errorMessage);
                            return;
                        }
                        else
                            log.Error("mmcCommands.RemoveFile failed with error= " + result);
                    }

                    // Matching is by exact name; the first match is removed.
                    var file = Files.Where(x => x.FileName == fileName).FirstOrDefault();
                    if (file != null)
                    {
                        Files.Remove(file);
                        // Reassigning FilesFiltered to Files shows the full list again, so any
                        // active filter stops applying.
                        FilesFiltered = Files;
                    }

                    SelectedFile = null;
                
            }
            catch (Exception ex)
            {
                // MMC exceptions are turned into device error messages where possible; everything
                // else is logged.
                if (ex is MMCException)
                {
                    DeviceErrorMessage userMessage;

                    if (DeviceErrorProcessor.Instance.CreateMaestroError(ex as MMCException, Model.TargetsData[0].Target.Version, out userMessage))
                        ErrorDispatchingCommand.Execute(userMessage);
                    else
                        log.Error(ex);

                }
                else
                    log.Error(ex);
            }
        }
    }
}
