using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Messages;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// The workspace: the targets the user works with, the file they are kept in
    /// (Path, written as this class by XmlSerializer), and the events that tell the tools of
    /// targets added, removed, renamed or changing their connection.
    /// </summary>
    [XmlRoot("WorkspaceModel")]
    public class WorkspaceModel : NamedElement, IWorkspaceModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Handler of a change of the current activity; sender is the new activity.
        /// </summary>
        public delegate void ActivityDelegate(object sender, ActivityChangeEventArgs e);

        /// <summary>
        /// File beside the workspace file holding the unsaved changes, offered back on load.
        /// </summary>
        public const string BackupFileName = "_workspace.bak";

        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceModel));

        private TargetModelsCollection _targets = new TargetModelsCollection();
        private string _path;
        private bool _changed;
        private bool _loaded;
        private WorkspaceSettingsModel _settingsModel;
        private int _cascadingRenames;

        public WorkspaceModel()
        {
            IsWorkspaceDirectoryWritable = true;
        }

        #region Events

        public event EventHandler<TargetModelEventArgs> AddTargetEvent;
        public event EventHandler<TargetModelEventArgs> ChangeStatusEvent;
        public event EventHandler<TargetModelEventArgs> ChangeTargetEvent;
        public event EventHandler<TargetModelEventArgs> RemoveTargetEvent;

        /// <summary>
        /// Asks the tree to redraw; Target is the node's target, or null for the whole tree.
        /// </summary>
        public event EventHandler<TargetModelEventArgs> RefreshWorkspaceTreeEvent;

        /// <summary>
        /// Asks the tree to redraw the extra device data shown beside the names.
        /// </summary>
        public event EventHandler RefreshWorkspaceTreeAdditionalDataEvent;

        /// <summary>
        /// Asks the tree to write its expand state into WorkspaceExpandModel.
        /// </summary>
        public event SaveWorkspaceExpandState SaveWorkspaceExpandStateEvent;

        public event AddTargetWorkspace AddTargetWorkspaceEvent;
        public event RemoveTargetWorkspace RemoveTargetWorkspaceEvent;
        public event EventHandler<TargetModelNameChangedEventArgs> TargetNameChanged;
        public event EventHandler LoadedChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event MessageHandler NewMessage;

        #endregion

        #region Properties

        /// <summary>
        /// The targets; set by XmlSerializer when a file is read.
        /// </summary>
        public TargetModelsCollection Targets
        {
            get { return _targets; }
            set
            {
                foreach (TargetModel target in _targets)
                {
                    UnsubscribeTarget(target);
                }
                _targets = value ?? new TargetModelsCollection();
                foreach (TargetModel target in _targets)
                {
                    SubscribeTarget(target);
                }
            }
        }

        [XmlIgnore]
        public int TargetsCount
        {
            get { return _targets.Count; }
        }

        /// <summary>
        /// The workspace file. A new path also names the workspace after the file.
        /// </summary>
        [XmlIgnore]
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path == value)
                    return;
                _path = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Name = System.IO.Path.GetFileNameWithoutExtension(value);
                }
                IsWorkspaceDirectoryWritable = true;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// The file the next load reads.
        /// </summary>
        [XmlIgnore]
        public string PathToLoad { get; set; }

        /// <summary>
        /// &lt;workspace folder&gt;\Settings\WorkspaceSettings.xml; its folder's parent is the
        /// workspace folder. Empty while the workspace has no path.
        /// </summary>
        [XmlIgnore]
        public string SettingsPath
        {
            get
            {
                string folder = GetWorkspaceFolder();
                return folder == null ? string.Empty : System.IO.Path.Combine(folder, "Settings", "WorkspaceSettings.xml");
            }
        }

        /// <summary>
        /// Unsaved changes. Becoming true while loaded writes the backup file.
        /// </summary>
        [XmlIgnore]
        public bool Changed
        {
            get { return _changed; }
            set
            {
                _changed = value;
                if (value && _loaded)
                {
                    SaveBackup();
                }
                OnPropertyChanged("Changed");
            }
        }

        [XmlIgnore]
        public bool Loaded
        {
            get { return _loaded; }
            set
            {
                if (_loaded == value)
                    return;
                _loaded = value;
                var handler = LoadedChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                OnPropertyChanged("Loaded");
            }
        }

        /// <summary>
        /// Set while all targets are being removed at once.
        /// </summary>
        [XmlIgnore]
        public bool OnClear { get; set; }

        /// <summary>
        /// False once writing into the workspace folder was refused.
        /// </summary>
        [XmlIgnore]
        public bool IsWorkspaceDirectoryWritable { get; set; }

        /// <summary>
        /// Why the last save failed; empty after a good save.
        /// </summary>
        [XmlIgnore]
        public string LastSaveError { get; private set; }

        /// <summary>
        /// The expand state of the workspace tree, kept in its own file beside the workspace.
        /// </summary>
        [XmlIgnore]
        public WorkspaceExpandModel WorkspaceExpandModel { get; set; }

        [XmlIgnore]
        public MessageFilter MessageFilter { get; set; }

        /// <summary>
        /// The workspace tool's settings (last folder used), kept in the application settings.
        /// </summary>
        [XmlIgnore]
        public WorkspaceSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    var model = EASApplicationContext.Instance.CurrentSettingsModel;
                    string id = WorkspaceSettingsModel.SettingsID;
                    if (model.ToolSettings.ContainsKey(id))
                    {
                        _settingsModel = model.ToolSettings[id] as WorkspaceSettingsModel;
                    }
                    if (_settingsModel == null)
                    {
                        _settingsModel = new WorkspaceSettingsModel();
                        if (model.UserFilesSettings != null)
                        {
                            _settingsModel.ResetFolders(model.UserFilesSettings);
                        }
                        model.ToolSettings[id] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
        }

        #endregion

        #region Adding and removing targets

        public int AddTarget(TargetModel value, bool saveResID, bool setChangedProperty = true)
        {
            return AddTargetInList(value, saveResID, setChangedProperty);
        }

        /// <summary>
        /// Adds the target unless one with its dictionary name is there (then -1). With an IP
        /// address, a target with no communication is reached through that gateway (iPHost, the
        /// local side, defaults to iP). Returns the target's index.
        /// </summary>
        public int AddTargetInList(TargetModel value, bool saveResID, bool setChangedProperty = true, IPAddress iP = null, IPAddress iPHost = null, ushort ipPort = 0)
        {
            if (value == null || _targets.Contains(value, true))
            {
                return -1;
            }

            if (iP != null && (value.CommunicationInfo == null || value.CommunicationInfo.Type == SenderTypes.Offline))
            {
                value.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo(iP, iPHost ?? iP, ipPort);
            }

            _targets.Add(value);
            int index = _targets.IndexOf(value);
            if (index < 0)
            {
                return -1;
            }
            SubscribeTarget(value);

            if (saveResID)
            {
                SetResID(value);
            }
            if (setChangedProperty)
            {
                Changed = true;
            }

            InvokeAddTargetEvent(new TargetModelEventArgs(value));
            var handler = AddTargetWorkspaceEvent;
            if (handler != null)
            {
                handler(value);
            }
            return index;
        }

        /// <summary>
        /// Returns the index the target had, or -1 when it was not in the workspace.
        /// </summary>
        public int RemoveTarget(TargetModel value, bool setWorkspaceChangeFlag = true)
        {
            if (value == null)
            {
                return -1;
            }
            int index = _targets.IndexOf(value);
            if (index < 0 || !_targets.Remove(value))
            {
                return -1;
            }
            UnsubscribeTarget(value);

            if (setWorkspaceChangeFlag)
            {
                Changed = true;
            }

            InvokeRemoveTargetEvent(new TargetModelEventArgs(value));
            var handler = RemoveTargetWorkspaceEvent;
            if (handler != null)
            {
                handler(value);
            }
            return index;
        }

        public int RemoveTarget(int index)
        {
            return RemoveTarget(_targets.GetTarget(index));
        }

        /// <summary>
        /// Removes the target and, for a controller, everything under it first.
        /// </summary>
        public int RemoveTargetEx(TargetModel value)
        {
            if (value != null && value.IsMaestro())
            {
                RemoveGmasAxes(value);
            }
            return RemoveTarget(value);
        }

        public int RemoveTargetFromFullName(string name)
        {
            return RemoveTarget(_targets.GetTarget(name));
        }

        public int RemoveTargetFromFullNameEx(string name)
        {
            return RemoveTargetEx(_targets.GetTarget(name));
        }

        /// <summary>
        /// Takes the target out of the list alone: no event, no change mark.
        /// </summary>
        public void RemoveTargetFromList(TargetModel target)
        {
            if (target != null && _targets.Remove(target))
            {
                UnsubscribeTarget(target);
            }
        }

        /// <summary>
        /// Removes every target under the controller (axes, groups, devices), not the controller.
        /// </summary>
        public void RemoveGmasAxes(TargetModel value)
        {
            if (value == null)
            {
                return;
            }
            var children = new TargetModelsCollection();
            _targets.GetMaestroChildren(value.Name, ref children);
            foreach (TargetModel child in children.ToList())
            {
                RemoveTarget(child);
            }
        }

        public void RemoveAllTargets()
        {
            foreach (TargetModel target in _targets.ToList())
            {
                RemoveTarget(target, false);
            }
        }

        /// <summary>
        /// Takes over the name, path and targets of another workspace; the targets are moved,
        /// not copied, so the other workspace is left empty.
        /// </summary>
        public void CopyWorkspace(IWorkspaceModel workspace)
        {
            if (workspace == null || ReferenceEquals(workspace, this))
            {
                return;
            }
            RemoveAllTargets();

            var other = workspace as WorkspaceModel;
            if (other != null)
            {
                PathToLoad = other.PathToLoad;
            }
            Path = workspace.Path;
            if (!string.IsNullOrEmpty(workspace.Name))
            {
                Name = workspace.Name;
            }

            List<TargetModel> targets = workspace.Targets.ToList();
            if (other != null)
            {
                foreach (TargetModel target in targets)
                {
                    other.RemoveTargetFromList(target);
                }
            }
            foreach (TargetModel target in targets)
            {
                AddTarget(target, false, false);
            }
        }

        public NamedElements GetNamedElements(TargetType targetType)
        {
            var elements = new NamedElements();
            foreach (TargetModel target in _targets.Where(t => t.TargetType == targetType))
            {
                elements[target.Name] = target;
            }
            return elements;
        }

        #endregion

        #region Names, folders and resources

        /// <summary>
        /// A free name for a new target of the type: Maestro01, Maestro02... for controllers,
        /// Drive01, Drive02... for the rest.
        /// </summary>
        public string GetDefaultTargetName(TargetType targetType)
        {
            string desiredName = TargetModel.IsMaestro(targetType) ? "Maestro" : "Drive";
            int number = 1;
            string name;
            do
            {
                name = desiredName + number.ToString("00", System.Globalization.CultureInfo.InvariantCulture);
                number++;
            }
            while (_targets.Contains(name, false));
            return name;
        }

        /// <summary>
        /// &lt;workspace folder&gt;\Targets\&lt;target name&gt;; null without a workspace path or
        /// target.
        /// </summary>
        public string GetTargetPath(TargetModel target)
        {
            string folder = GetWorkspaceFolder();
            if (folder == null || target == null)
            {
                return null;
            }
            return System.IO.Path.Combine(folder, NotationConventions.Targets, target.Name);
        }

        /// <summary>
        /// A resource id: the seconds since the top of the hour ("0" to "3599").
        /// </summary>
        public static string GetResID()
        {
            DateTime time = DateTime.Now;
            return StringHelper.ToString(time.Minute * 60 + time.Second);
        }

        /// <summary>
        /// Gives a new resource id to the controller of the target (the target itself when it is
        /// a controller).
        /// </summary>
        public void SetResID(TargetModel target)
        {
            TargetModel maestro = GetOwningMaestro(target);
            if (maestro == null)
            {
                return;
            }
            maestro.Parameters.ResID = GetResID();
            Changed = true;
        }

        /// <summary>
        /// Writes the controller's resource file (Targets\&lt;name&gt;\Resources\MMCResources.gxml)
        /// from the controller and the targets under it. Returns false when there is nothing to
        /// write or writing failed.
        /// </summary>
        public bool SaveSpecificMaestroResources(TargetModel target)
        {
            TargetModel maestro = GetOwningMaestro(target);
            string targetPath = GetTargetPath(maestro);
            if (maestro == null || targetPath == null)
            {
                return false;
            }
            try
            {
                var children = new TargetModelsCollection();
                _targets.GetMaestroChildren(maestro.Name, ref children);
                string folder = System.IO.Path.Combine(targetPath, "Resources");
                Directory.CreateDirectory(folder);
                var resources = GmasResourcesXmlWrapper.Create(maestro, children);
                resources.Save(System.IO.Path.Combine(folder, NotationConventions.MMCResourcesGxml));
                return true;
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    IsWorkspaceDirectoryWritable = false;
                }
                log.Error("Can not save the resources of " + maestro.Name, ex);
                return false;
            }
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes the workspace to Path; a good save clears Changed and removes the backup.
        /// On failure LastSaveError tells why and Changed stays set.
        /// </summary>
        public bool Save()
        {
            if (string.IsNullOrEmpty(_path))
            {
                LastSaveError = Properties.Resource.Invalid_folder;
                return false;
            }
            try
            {
                string folder = GetWorkspaceFolder();
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                WriteTo(_path);
                LastSaveError = string.Empty;
                _changed = false;
                OnPropertyChanged("Changed");
                DeleteWorkspaceBackupFile();
                return true;
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    IsWorkspaceDirectoryWritable = false;
                }
                LastSaveError = ex.Message;
                log.Error(string.Format("{0} {1}", Properties.Resource.Can_not_save_file, _path), ex);
                return false;
            }
        }

        public void DeleteWorkspaceBackupFile()
        {
            string folder = GetWorkspaceFolder();
            if (folder != null)
            {
                FileSystemUtil.Delete(System.IO.Path.Combine(folder, BackupFileName));
            }
        }

        /// <summary>
        /// The expand state is asked of the tree before it is written.
        /// </summary>
        public void SaveExpandModel()
        {
            var handler = SaveWorkspaceExpandStateEvent;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// A workspace being cleared, or with a controller in EtherCAT configuration, can not be
        /// replaced; in the second case the user is asked to close the configuration tool.
        /// </summary>
        public bool IsWorkspaceCanBeReplaced()
        {
            if (OnClear)
            {
                return false;
            }
            if (_targets.OfType<MaestroTargetModel>().Any(maestro => maestro.GMASEtherCATConfigMode))
            {
                MessagePanel.ShowWarningMessagePanel(Properties.Resource.GallerexWorkspace, Properties.Resource.Please_close_the_EtherCAT_Configuration_Tool_and_try_again_);
                return false;
            }
            return true;
        }

        private void SaveBackup()
        {
            string folder = GetWorkspaceFolder();
            if (folder == null || !IsWorkspaceDirectoryWritable || !Directory.Exists(folder))
            {
                return;
            }
            try
            {
                WriteTo(System.IO.Path.Combine(folder, BackupFileName));
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    IsWorkspaceDirectoryWritable = false;
                }
                log.Warn("Can not write the workspace backup", ex);
            }
        }

        private void WriteTo(string file)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(file, settings))
            {
                new XmlSerializer(typeof(WorkspaceModel)).Serialize(writer, this);
            }
        }

        #endregion

        #region Tree refresh

        public void RefreshWorkspaceTree()
        {
            RefreshWorkspaceTreeNode(null);
        }

        public void RefreshWorkspaceTreeNode(TargetModel target)
        {
            var handler = RefreshWorkspaceTreeEvent;
            if (handler != null)
            {
                handler(this, new TargetModelEventArgs(target));
            }
        }

        public void RefreshWorkspaceTreeAdditionalData()
        {
            var handler = RefreshWorkspaceTreeAdditionalDataEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Messages and events

        /// <summary>
        /// Tells the workspace's listeners and the application's output panes.
        /// </summary>
        public void InvokeNewMessage(BaseMessage message)
        {
            if (message == null)
            {
                return;
            }
            var handler = NewMessage;
            if (handler != null)
            {
                handler(message);
            }
            Messenger.Instance.GetEvent<BaseMessageNotification>().Publish(message);
        }

        /// <summary>
        /// Passes on the messages its filter accepts (all, without a filter).
        /// </summary>
        public void ReceiveMessage(BaseMessage message)
        {
            if (message != null && (MessageFilter == null || MessageFilter.Accept(message.MessageType)))
            {
                InvokeNewMessage(message);
            }
        }

        /// <summary>
        /// Stops every target at once.
        /// </summary>
        public void EmergencyStop()
        {
            foreach (TargetModel target in _targets.ToList())
            {
                try
                {
                    target.EmergencyStop();
                }
                catch (Exception ex)
                {
                    log.Error("Emergency stop failed for " + target.Name, ex);
                }
            }
        }

        public void InvokeAddTargetEvent(TargetModelEventArgs args)
        {
            Raise(AddTargetEvent, args, "AddTargetEvent");
        }

        public void InvokeChangeStatusEvent(TargetModelEventArgs args)
        {
            Raise(ChangeStatusEvent, args, "ChangeStatusEvent");
        }

        public void InvokeChangeTargetEvent(TargetModelEventArgs args)
        {
            Raise(ChangeTargetEvent, args, "ChangeTargetEvent");
        }

        public void InvokeRemoveTargetEvent(TargetModelEventArgs args)
        {
            Raise(RemoveTargetEvent, args, "RemoveTargetEvent");
        }

        private void Raise(EventHandler<TargetModelEventArgs> handler, TargetModelEventArgs args, string name)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, args);
            }
            catch (Exception ex)
            {
                log.Error("Exception when throwing " + name, ex);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void OnNameChanged(NamedElementEventArgs e)
        {
            base.OnNameChanged(e);
            OnPropertyChanged("Name");
        }

        #endregion

        #region Target events

        private void SubscribeTarget(TargetModel target)
        {
            UnsubscribeTarget(target);
            target.NameChanged += Target_NameChanged;
            target.CommunicationEvent += Target_CommunicationEvent;
            target.PropertyChanged += Target_PropertyChanged;
        }

        private void UnsubscribeTarget(TargetModel target)
        {
            target.NameChanged -= Target_NameChanged;
            target.CommunicationEvent -= Target_CommunicationEvent;
            target.PropertyChanged -= Target_PropertyChanged;
        }

        private void Target_CommunicationEvent(object sender, CommunicationEventArgs args)
        {
            InvokeChangeStatusEvent(new TargetModelEventArgs(sender as TargetModel, args));
        }

        private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeChangeTargetEvent(new TargetModelEventArgs(sender as TargetModel));
        }

        /// <summary>
        /// A renamed controller takes its children along: they get the new parent name (and the
        /// "&lt;controller&gt;." prefix of their own names follows), and its folder moves.
        /// </summary>
        private void Target_NameChanged(object sender, NamedElementEventArgs e)
        {
            var target = sender as TargetModel;
            if (target == null)
            {
                return;
            }

            if (target.IsMaestro() && !string.IsNullOrEmpty(e.OldName))
            {
                _cascadingRenames++;
                try
                {
                    foreach (TargetModel child in _targets.Where(t => t.ParentGMASName == e.OldName).ToList())
                    {
                        child.ParentGMASName = e.NewName;
                        if (child.Name != null && child.Name.StartsWith(e.OldName + "."))
                        {
                            child.Name = e.NewName + child.Name.Substring(e.OldName.Length);
                        }
                    }
                }
                finally
                {
                    _cascadingRenames--;
                }
                MoveTargetFolder(e.OldName, e.NewName);
            }

            try
            {
                _targets.RebuildNames();
            }
            catch (ArgumentException ex)
            {
                log.Error("Two targets share the name " + target.DictionaryName, ex);
            }

            var handler = TargetNameChanged;
            if (handler != null)
            {
                handler(this, new TargetModelNameChangedEventArgs(e.OldName, target, _cascadingRenames > 0));
            }
            if (_cascadingRenames == 0)
            {
                Changed = true;
            }
        }

        private void MoveTargetFolder(string oldName, string newName)
        {
            string folder = GetWorkspaceFolder();
            if (folder == null || string.IsNullOrEmpty(newName))
            {
                return;
            }
            string oldFolder = System.IO.Path.Combine(folder, NotationConventions.Targets, oldName);
            string newFolder = System.IO.Path.Combine(folder, NotationConventions.Targets, newName);
            try
            {
                if (Directory.Exists(oldFolder) && !Directory.Exists(newFolder))
                {
                    Directory.Move(oldFolder, newFolder);
                }
            }
            catch (Exception ex)
            {
                log.Error("Can not move " + oldFolder, ex);
            }
        }

        #endregion

        private TargetModel GetOwningMaestro(TargetModel target)
        {
            if (target == null)
            {
                return null;
            }
            return target.IsMaestro() ? target : _targets.GetTarget(target.ParentGMASName ?? string.Empty);
        }

        private string GetWorkspaceFolder()
        {
            if (string.IsNullOrEmpty(_path))
            {
                return null;
            }
            return System.IO.Path.GetDirectoryName(_path);
        }

        /// <summary>
        /// Lets go of the targets' events and of the list; the targets themselves live on (they
        /// may have moved to another workspace).
        /// </summary>
        public void Dispose()
        {
            foreach (TargetModel target in _targets)
            {
                UnsubscribeTarget(target);
            }
            _targets = new TargetModelsCollection();
        }
    }
}
