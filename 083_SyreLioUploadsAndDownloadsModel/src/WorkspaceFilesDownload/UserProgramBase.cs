/*
 * Lets the user pick a target and a program image for it. Choosing a target rebuilds Projects from
 * the folder that UserProgramUtils.GetProjectsImagesFolder returns for that target and the
 * settings' LoadSavePath. The earlier program stays selected when a file of the same name exists
 * there. Target and program changes raise DirtyChanged and publish ProgramSelectionChanged through
 * Messenger with the current target.
 */
using SyreLio.Common.Interfaces;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload

{
    public class UserProgramBase : ObservableObject, IUserProgramData, INotifyDirtyChanged
    {
        #region Private Members
        private TargetModel _targetUserPrograms;
        private bool _autoEnable;
        private string _fileFilter;
        private IProgramModel _selectedProgram;
        private ObservableCollection<IProgramModel> _projects;
        protected ToolSettingsModel _settingsModel;
        private bool _isValid = true;
        #endregion

        #region Public Members
        /// <summary>
        /// Raised with no arguments by OnDirtyChanged, so listeners have to read the instance to
        /// see what changed.
        /// </summary>
        public event System.Action DirtyChanged;
        #endregion

        #region Constructor
        public UserProgramBase(ToolSettingsModel settingsModel)
        {
            _settingsModel = settingsModel;
        }
        #endregion 

        #region Public Properties
        public TargetModel TargetUserPrograms
        {
            get
            {
                return this._targetUserPrograms;
            }
            set
            {
                if (_targetUserPrograms != value)
                {
                    // After the change, the outgoing target stays readable through
                    // PreviousTargetUserProgram.
                    this.PreviousTargetUserProgram = this._targetUserPrograms;
                    this._targetUserPrograms = value;
                   
                    // The field is set before this call, so when UpdateProjectList changes
                    // SelectedProgram, the event that setter publishes already carries the new
                    // target. As a result, one target change publishes ProgramSelectionChanged
                    // twice and raises DirtyChanged twice.
                    UpdateProjectList(_targetUserPrograms);

                    this.RaisePropertyChanged("TargetUserPrograms");
                    OnDirtyChanged();
                    Messenger.Instance.GetEvent<ProgramSelectionChanged>().Publish(this.TargetUserPrograms);
                }

            }
        }

        public TargetModel PreviousTargetUserProgram
        {
            get; set;
        }

        public bool AutoEnable
        {
            get { return this._autoEnable; }
            set
            {
                if (_autoEnable != value)
                {
                    _autoEnable = value;
                    RaisePropertyChanged("AutoEnable");
                    this.OnDirtyChanged();
                }
            }
        }

        public bool IsValid
        {
            get { return this._isValid; }
            // There is no equality check, so every assignment notifies, even when the value is
            // unchanged.
            set 
            { 
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }

        public string FileFilter
        {
            get
            {
                return _fileFilter;
            }
            set
            {
                // Raises no notification. It only affects the list the next time UpdateProjectList
                // runs.
                _fileFilter = value;
            }
        }

        public IProgramModel SelectedProgram
        {
            get { return this._selectedProgram; }
            set
            {
                // The comparison is by reference, so a new ProgramModel for the same file still
                // counts as a change.
                if (_selectedProgram != value)
                {
                    this._selectedProgram = value;
                    this.RaisePropertyChanged("SelectedProgram");
                    OnDirtyChanged();
                    Messenger.Instance.GetEvent<ProgramSelectionChanged>().Publish(this.TargetUserPrograms);
                }
            }
        }

        public ObservableCollection<IProgramModel> Projects
        {
            get { return _projects; }
            set
            {
                this._projects = value;
                RaisePropertyChanged("Projects");
            }
        }

        public ToolSettingsModel SettingsModel
        {
            get
            {
                return this._settingsModel;
            }
        }
        #endregion 

        #region Public Methods
        public virtual void UpdateProjectList(TargetModel target)
        {
            bool foundSelectProgram = false;
            // Projects is created here on demand, so it stays null until this method runs or the
            // setter is used.
            if (Projects == null)
            {
                Projects = new ObservableCollection<IProgramModel>();
            }

            //Remember the select program throughout operation of selecting different target
            IProgramModel selectedProgramInternal = this.SelectedProgram;
            // The selection is read before Clear because the list is refilled with fresh
            // ProgramModel instances. Only its name is left to match against.
            this.Projects.Clear();

            // This placeholder always comes first in the list. Its ProgramName is "None", and it
            // becomes the selection when nothing matches.
            ProgramModel emptyProgramModel = new ProgramModel();

            this.Projects.Add(emptyProgramModel);

            if (target != null)
            {
                string projectFolder = UserProgramUtils.GetProjectsImagesFolder(target, _settingsModel.LoadSavePath);
                DirectoryInfo di = string.IsNullOrEmpty(projectFolder) ? null : new DirectoryInfo(projectFolder);
                // A null or empty folder path, a missing directory, or a null or empty FileFilter
                // all leave only the placeholder in the list.
                if (di != null && di.Exists && !string.IsNullOrEmpty(FileFilter))
                {
                    FileInfo[] arrfi = di.GetFiles(this.FileFilter);
                    foreach (FileInfo fi in arrfi)
                    {
                        ProgramModel programModel = new ProgramModel { ProgramProp = fi };
                        this.Projects.Add(programModel);
                        // Compares the file name without its extension to the stored ProgramName,
                        // so "pump.prg" matches an earlier selection named "pump". If several
                        // files share that name, each match reassigns SelectedProgram, and the
                        // last one in GetFiles order stays selected.
                        if (selectedProgramInternal != null && Path.GetFileNameWithoutExtension(fi.FullName) == selectedProgramInternal.ProgramName)
                        {
                            SelectedProgram = programModel;
                            foundSelectProgram = true;
                        }
                    }
                }
            }
            // Because of this fallback, SelectedProgram is never null when this method returns.
            if (!foundSelectProgram)
            {
                this.SelectedProgram = emptyProgramModel;
            }
        }
        #endregion 

        #region Private Methods
        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }
        #endregion
    }
}
