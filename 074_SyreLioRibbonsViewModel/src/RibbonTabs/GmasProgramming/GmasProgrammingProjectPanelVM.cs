/*
 * Backs the Project panel of the programming ribbon, which exposes fifteen project commands as
 * RelayCommands. Each command passes both its CanExecute and its Execute to the base class by
 * naming an IEC command type, so this class holds no command logic of its own. Three group flags
 * record whether any command in the shortcuts, save-project and options groups is available.
 * Active-project changes refresh the caption and tooltip, while access events and other
 * programming events decide when the flags and command states are recomputed.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    using SyreLio.GmasIEC61131Programming.Model.Events;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
    using GalaSoft.MvvmLight.Command;

    internal class GmasProgrammingProjectPanelVM : GmasProgrammingPanelBaseVM
    {
        //Options groupbox
        private bool _isOptionsProjectEnabled = true;

        public bool IsOptionsProjectEnabled
        {
            get
            {
                return _isOptionsProjectEnabled;
            }

            set
            {
                _isOptionsProjectEnabled = value;
                this.OnPropertyChanged("IsOptionsProjectEnabled");
            }
        }

        public RelayCommand LibrariesProjectCommand { get; set; }

        public RelayCommand CycleProjectCommand { get; set; }

        public RelayCommand PropertiesProjectCommand { get; set; }

        //Save Project groupbox
        private bool _isSaveProjectEnabled = true;

        public bool IsSaveProjectEnabled
        {
            get
            {
                return _isSaveProjectEnabled;
            }

            set
            {
                _isSaveProjectEnabled = value;
                this.OnPropertyChanged("IsSaveProjectEnabled");
            }
        }

        public RelayCommand SaveProjectAsXMLCommand { get; set; }

        public RelayCommand SaveProjectAsDirCommand { get; set; }

        public RelayCommand RemoveProjectCommand { get; set; }

        public RelayCommand DuplicateProjectCommand { get; set; }

        //Shortcuts groupbox
        private bool _isShortcutsEnabled = true;

        public bool IsShortcutsEnabled
        {
            get
            {
                return _isShortcutsEnabled;
            }

            set
            {
                _isShortcutsEnabled = value;
                this.OnPropertyChanged("IsShortcutsEnabled");
            }
        }

        public RelayCommand ShortcutDictionaryCommand { get; set; }

        public RelayCommand ShortcutDefinesCommand { get; set; }

        public RelayCommand ShortcutDataTypesCommand { get; set; }

        public RelayCommand ShortcutProfilesCommand { get; set; }

        //New groupbox
        public RelayCommand SaveProjectCommand { get; set; }

        /// <summary>
        /// The New group has no flag of its own; these commands and SaveProjectCommand are enabled
        /// only through their own CanExecute.
        /// </summary>
        public RelayCommand NewProgramCommand { get; set; }

        public RelayCommand AddProgramCommand { get; set; }

        public RelayCommand NewGraphicCommand { get; set; }

        /// <summary>
        /// InitCommands must run here, because RaiseCanExecuteChanged dereferences every command
        /// without a null check.
        /// </summary>
        public GmasProgrammingProjectPanelVM()
        {
            this.Text = Properties.Resources.ProgrammingToolStripPanelProjectName;
            this.InitCommands();
        }

        /// <summary>
        /// Each command pairs an Exec and a CanExec that name the same IEC command type. A new
        /// command needs an entry here and in RaiseCanExecuteChanged, and in CheckAccessibility if
        /// it belongs to a flagged group.
        /// </summary>
        private void InitCommands()
        {
            this.SaveProjectCommand = new RelayCommand(this.SaveProjectExec, this.SaveProjectCanExec);
            this.NewProgramCommand = new RelayCommand(this.NewProgramExec, this.NewProgramCanExec);
            this.AddProgramCommand = new RelayCommand(this.AddProgramExec, this.AddProgramCanExec);
            this.NewGraphicCommand = new RelayCommand(this.NewGraphicExec, this.NewGraphicCanExec);

            this.ShortcutDictionaryCommand = new RelayCommand(this.ShortcutDictionaryExec, this.ShortcutDictionaryCanExec);
            this.ShortcutDefinesCommand = new RelayCommand(this.ShortcutDefinesExec, this.ShortcutDefinesCanExec);
            this.ShortcutDataTypesCommand = new RelayCommand(this.ShortcutDataTypesExec, this.ShortcutDataTypesCanExec);
            this.ShortcutProfilesCommand = new RelayCommand(this.ShortcutProfilesExec, this.ShortcutProfilesCanExec);

            this.SaveProjectAsXMLCommand = new RelayCommand(this.SaveProjectAsXMLExec, this.SaveProjectAsXMLCanExec);
            this.SaveProjectAsDirCommand = new RelayCommand(this.SaveProjectAsDirExec, this.SaveProjectAsDirCanExec);
            this.RemoveProjectCommand = new RelayCommand(this.RemoveProjectExec, this.RemoveProjectCanExec);
            this.DuplicateProjectCommand = new RelayCommand(this.DuplicateProjectExec, this.DuplicateProjectCanExec);

            this.LibrariesProjectCommand = new RelayCommand(this.LibrariesProjectExec, this.LibrariesProjectCanExec);
            this.CycleProjectCommand = new RelayCommand(this.CycleProjectExec, this.CycleProjectCanExec);
            this.PropertiesProjectCommand = new RelayCommand(this.PropertiesProjectExec, this.PropertiesProjectCanExec);
        }

        /// <summary>
        /// Every CanExec below only asks the base class whether the named IEC command type can run;
        /// none adds a condition of its own.
        /// </summary>
        private bool SaveProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(SaveProjectIECCommand));
        }

        private bool NewProgramCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(AddNewProgramIECCommand));
        }

        /// <summary>
        /// AddProgram maps to the import command, not to an add-new command.
        /// </summary>
        private bool AddProgramCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(ImportProgramIECCommand));
        }

        private bool NewGraphicCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(AddNewGraphicIECCommand));
        }

        private bool ShortcutDictionaryCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(OpenDictionaryEditorIECCommand));
        }

        private bool ShortcutDefinesCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(OpenGlobalDefinesEditorIECCommand));
        }

        private bool ShortcutDataTypesCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(OpenDataTypesEditorIECCommand));
        }

        private bool ShortcutProfilesCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(OpenProfilesEditorIECCommand));
        }

        private bool SaveProjectAsXMLCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(SaveProjectAsXmlIECCommand));
        }

        private bool SaveProjectAsDirCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(SaveProjectAsDirIECCommand));
        }

        private bool RemoveProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(RemoveProjectIECCommand));
        }

        private bool DuplicateProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(DuplicateProjectIECCommand));
        }

        private bool LibrariesProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(EditProjectLibrariesIECCommand));
        }

        private bool CycleProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(EditProjectCycleIECCommand));
        }

        private bool PropertiesProjectCanExec()
        {
            return this.IsCommandCanBeExecuted(typeof(EditProjectPropertiesIECCommand));
        }

        /// <summary>
        /// Every Exec below hands the named IEC command type to the base class ExecuteCommand, and
        /// no parameters are built here.
        /// </summary>
        private void SaveProjectExec()
        {
            this.ExecuteCommand(typeof(SaveProjectIECCommand));
        }

        private void NewProgramExec()
        {
            this.ExecuteCommand(typeof(AddNewProgramIECCommand));
        }

        private void AddProgramExec()
        {
            this.ExecuteCommand(typeof(ImportProgramIECCommand));
        }

        private void NewGraphicExec()
        {
            this.ExecuteCommand(typeof(AddNewGraphicIECCommand));
        }

        private void ShortcutDictionaryExec()
        {
            this.ExecuteCommand(typeof(OpenDictionaryEditorIECCommand));
        }

        private void ShortcutDefinesExec()
        {
            this.ExecuteCommand(typeof(OpenGlobalDefinesEditorIECCommand));
        }

        private void ShortcutDataTypesExec()
        {
            this.ExecuteCommand(typeof(OpenDataTypesEditorIECCommand));
        }

        private void ShortcutProfilesExec()
        {
            this.ExecuteCommand(typeof(OpenProfilesEditorIECCommand));
        }

        private void SaveProjectAsXMLExec()
        {
            this.ExecuteCommand(typeof(SaveProjectAsXmlIECCommand));
        }

        private void SaveProjectAsDirExec()
        {
            this.ExecuteCommand(typeof(SaveProjectAsDirIECCommand));
        }

        private void RemoveProjectExec()
        {
            this.ExecuteCommand(typeof(RemoveProjectIECCommand));
        }

        private void DuplicateProjectExec()
        {
            this.ExecuteCommand(typeof(DuplicateProjectIECCommand));
        }

        private void LibrariesProjectExec()
        {
            this.ExecuteCommand(typeof(EditProjectLibrariesIECCommand));
        }

        private void CycleProjectExec()
        {
            this.ExecuteCommand(typeof(EditProjectCycleIECCommand));
        }

        private void PropertiesProjectExec()
        {
            this.ExecuteCommand(typeof(EditProjectPropertiesIECCommand));
        }

        public override void CommandDataFromEventData(object[] parameters)
        {
            // Nothing to do
        }

        /// <summary>
        /// The caption and tooltip follow the new project at once, but command states are
        /// recomputed only while access is allowed, so a denied panel stays disabled.
        /// </summary>
        public override void ActiveProjectChanged()
        {
            this.UpdatePanelText();
            this.FireUpdateToolTipText();
            if (this.AccessibleForProgrammingEvents)
            {
                this.UpdateAccessibility();
            }
        }

        /// <summary>
        /// Access events set the gate and return. Any other event, including Context, only triggers
        /// a re-check while access is allowed. AccessAllowed always re-checks, and that can still
        /// end in denial if CommandData is empty or the tool is hidden.
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            if (eventType == ProgrammingModelEventType.AccessDenied)
            {
                this.AccessibleForProgrammingEvents = false;
                this.AccessDenied();
                return;
            }

            if (eventType == ProgrammingModelEventType.AccessAllowed)
            {
                this.AccessibleForProgrammingEvents = true;
                this.UpdateAccessibility();
                return;
            }

            if (this.AccessibleForProgrammingEvents)
            {
                this.UpdateAccessibility();
            }
        }

        /// <summary>
        /// With an active project named Pump, the tooltip is the panel name followed by " [Pump]";
        /// without a ToolModel or an active project, the base tooltip is used.
        /// </summary>
        public override string GetToolTipText()
        {
            if (this.ToolModel != null && this.ToolModel.ActiveProject != null)
            {
                return string.Format("{0} [{1}]", Properties.Resources.ProgrammingToolStripPanelProjectName, this.ToolModel.ActiveProject.Name);
            }

            return base.GetToolTipText();
        }

        /// <summary>
        /// Uses the same format as the tooltip, but falls back to the plain panel name rather than
        /// the base tooltip.
        /// </summary>
        private void UpdatePanelText()
        {
            this.Text = this.ToolModel == null || this.ToolModel.ActiveProject == null ? Properties.Resources.ProgrammingToolStripPanelProjectName : string.Format("{0} [{1}]", Properties.Resources.ProgrammingToolStripPanelProjectName, this.ToolModel.ActiveProject.Name);
        }

        /// <summary>
        /// Empty CommandData denies everything before any command is queried.
        /// </summary>
        private void UpdateAccessibility()
        {
            if (this.IsCommandDataEmpty)
            {
                this.AccessDenied();
                return;
            }

            this.CheckAccessibility();
        }

        /// <summary>
        /// Only the three group flags are forced false. The commands are then told to re-query, and
        /// their answers still come from IsCommandCanBeExecuted.
        /// </summary>
        private void AccessDenied()
        {
            this.IsShortcutsEnabled = false;
            this.IsSaveProjectEnabled = false;
            this.IsOptionsProjectEnabled = false;
            this.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A group is enabled when at least one of its commands can run, and || stops at the first
        /// true, so later commands in that group are not queried. For example, if only
        /// EditProjectPropertiesIECCommand can run, options is true while shortcuts and
        /// save-project are false. A missing or hidden ToolModel is handled like a denial.
        /// </summary>
        private void CheckAccessibility()
        {
            if (this.ToolModel != null && this.ToolModel.Visible)
            {
                this.IsShortcutsEnabled = this.ShortcutDictionaryCanExec() ||
                                            this.ShortcutDefinesCanExec() ||
                                            this.ShortcutDataTypesCanExec() ||
                                            this.ShortcutProfilesCanExec();

                this.IsSaveProjectEnabled = this.SaveProjectAsXMLCanExec() ||
                                            this.SaveProjectAsDirCanExec() ||
                                            this.RemoveProjectCanExec() ||
                                            this.DuplicateProjectCanExec();

                this.IsOptionsProjectEnabled = this.LibrariesProjectCanExec() ||
                                            this.CycleProjectCanExec() ||
                                            this.PropertiesProjectCanExec();

                this.RaiseCanExecuteChanged();
            }
            else
            {
                this.AccessDenied();
            }
        }

        /// <summary>
        /// Lists all fifteen commands, including the New group ones that have no flag, so bound
        /// buttons re-query CanExecute after each re-check or denial.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            this.SaveProjectCommand.RaiseCanExecuteChanged();
            this.NewProgramCommand.RaiseCanExecuteChanged();
            this.AddProgramCommand.RaiseCanExecuteChanged();
            this.NewGraphicCommand.RaiseCanExecuteChanged();

            this.ShortcutDictionaryCommand.RaiseCanExecuteChanged();
            this.ShortcutDefinesCommand.RaiseCanExecuteChanged();
            this.ShortcutDataTypesCommand.RaiseCanExecuteChanged();
            this.ShortcutProfilesCommand.RaiseCanExecuteChanged();

            this.SaveProjectAsXMLCommand.RaiseCanExecuteChanged();
            this.SaveProjectAsDirCommand.RaiseCanExecuteChanged();
            this.RemoveProjectCommand.RaiseCanExecuteChanged();
            this.DuplicateProjectCommand.RaiseCanExecuteChanged();

            this.LibrariesProjectCommand.RaiseCanExecuteChanged();
            this.CycleProjectCommand.RaiseCanExecuteChanged();
            this.PropertiesProjectCommand.RaiseCanExecuteChanged();
        }
    }
}
