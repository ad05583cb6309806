using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    /// <summary>
    /// Gmas Programming Tools Solution Panel
    /// </summary>
    internal class GmasProgrammingSolutionPanelVM : GmasProgrammingPanelBaseVM
    {
        #region members
        /// <summary>
        /// Flag that indicate if add project is enabled
        /// </summary>
        private bool _isAddProjectEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether is add project enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is add project enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsAddProjectEnabled
        {
            get
            {
                return _isAddProjectEnabled;
            }

            set
            {
                _isAddProjectEnabled = value;
                OnPropertyChanged(@"IsAddProjectEnabled");
            }
        }
        /// <summary>
        /// Gets or sets the new project command.
        /// </summary>
        /// <value>
        /// The new project command.
        /// </value>
        public GalaSoft.MvvmLight.Command.RelayCommand NewProjectCommand { get; set; }
        /// <summary>
        /// Gets or sets the add project from XML command.
        /// </summary>
        /// <value>
        /// The add project from XML command.
        /// </value>
        public GalaSoft.MvvmLight.Command.RelayCommand AddProjectFromXMLCommand { get; set; }
        /// <summary>
        /// Gets or sets the add project from dir command.
        /// </summary>
        /// <value>
        /// The add project from dir command.
        /// </value>
        public GalaSoft.MvvmLight.Command.RelayCommand AddProjectFromDirCommand { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Default ctor
        /// </summary>
        public GmasProgrammingSolutionPanelVM()
        {
            // The panel caption uses the same resource as the tooltip prefix.
            Text = Resources.ProgrammingToolStripPanelSolutionName;
            NewProjectCommand = new GalaSoft.MvvmLight.Command.RelayCommand(NewProjectExec, NewProjectCanExec);
            AddProjectFromXMLCommand = new GalaSoft.MvvmLight.Command.RelayCommand(AddProjectFromXMLExec, AddProjectFromXMLCanExec);
            AddProjectFromDirCommand = new GalaSoft.MvvmLight.Command.RelayCommand(AddProjectFromDirExec, AddProjectFromDirCanExec);
        }
        #endregion

        #region commands

        private bool NewProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(CreateNewProjectIECCommand));
        }

        private bool AddProjectFromXMLCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddProjectFromXmlIECCommand));
        }

        private bool AddProjectFromDirCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddProjectFromDirIECCommand));
        }

        private void NewProjectExec()
        {
            ExecuteCommand(typeof(CreateNewProjectIECCommand));
        }

        private void AddProjectFromXMLExec()
        {
            ExecuteCommand(typeof(AddProjectFromXmlIECCommand));
        }

        private void AddProjectFromDirExec()
        {
            ExecuteCommand(typeof(AddProjectFromDirIECCommand));
        }
        #endregion

        #region others

        /// <summary>
        /// Command data like 'Command.XcmdData'
        /// </summary>
        /// <param name="parameters">Command data</param>
        public override void CommandDataFromEventData(object[] parameters)
        {
        }

        public override string GetToolTipText()
        {
            // Both the tool model and its active project can be null. In that case the base
            // tooltip is used.
            if (ToolModel != null && ToolModel.ActiveProject != null)
            {
                // The tooltip is the panel name followed by the project name in brackets, for
                // example "Solution [Axis1]".
                return string.Format(@"{0} [{1}]", Resources.ProgrammingToolStripPanelSolutionName, ToolModel.ActiveProject.Name);
            }
            return base.GetToolTipText();
        }

        /// <summary>
        /// The tooltip is refreshed first and then the panel accessibility. Accessibility is only
        /// recomputed while AccessibleForProgrammingEvents is set, so a project switch during
        /// compilation keeps the panel locked.
        /// </summary>
        public override void ActiveProjectChanged()
        {
            FireUpdateToolTipText();
            if (AccessibleForProgrammingEvents)
            {
                UpdateAccessibility();
            }
        }

        /// <summary>
        /// Compilation gates everything. While it runs, AccessibleForProgrammingEvents stays false,
        /// so project open, save or state events cannot re-enable the buttons until EndCompilation
        /// arrives.
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            switch (eventType)
            {
                //disable events
                case ProgrammingModelEventType.AccessDenied:
                    // Clear the flag before AccessDenied so that any event arriving during
                    // compilation sees the panel as locked.
                    AccessibleForProgrammingEvents = false;
                    AccessDenied();
                    break;
                //enable events
                case ProgrammingModelEventType.AccessAllowed:
                    // Set the flag first, because UpdateAccessibility may still deny access if
                    // command data is empty.
                    AccessibleForProgrammingEvents = true;
                    UpdateAccessibility();
                    break;
                //depend on 'AccessibleForProgrammingEvents' events
                case ProgrammingModelEventType.BuildTree:
                case ProgrammingModelEventType.ReopenProjectsItem:
                case ProgrammingModelEventType.ProjectSave:
                case ProgrammingModelEventType.ProjectUpToDate:
                    if (AccessibleForProgrammingEvents)
                    {
                        UpdateAccessibility();
                    }
                    break;
                //disable events
                case ProgrammingModelEventType.CloseAllProjectEditors:
                // Closing, deleting or renaming a module disables the panel without checking the
                // flag. Only a later event that runs UpdateAccessibility turns it back on.
                case ProgrammingModelEventType.CloseProgramEditor:
                case ProgrammingModelEventType.RemoveProjectsItem:
                case ProgrammingModelEventType.RenameProjectsTreeItem:
                    AccessDenied();
                    break;
                default:
                    if (AccessibleForProgrammingEvents)
                    {
                        UpdateAccessibility();
                    }
                    break;
            }
        }

        /// <summary>
        /// Update panel accessibility
        /// </summary>
        private void UpdateAccessibility()
        {
            //no data/command - is disable state
            if (IsCommandDataEmpty)
            {
                AccessDenied();
            }
            else
            {
                CheckAccessibility();
            }
        }

        /// <summary>
        /// Check panel accessibility
        /// </summary>
        private void CheckAccessibility()
        {
            //visible -> can run command
            if (ToolModel != null && ToolModel.Visible == true)
            {
                // Add-project is enabled if either the folder or the XML command can run. New
                // project is not included here; its button follows NewProjectCommand's CanExecute
                // instead.
                IsAddProjectEnabled = AddProjectFromDirCanExec() || AddProjectFromXMLCanExec();
            }
            else
            {
                // A hidden or missing tool always disables add-project, whatever the commands
                // report.
                IsAddProjectEnabled = false;
            }

            // Raise CanExecuteChanged after the flag changes, because bound buttons only query
            // NewProjectCanExec and the others again when this event fires.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Set disabled state
        /// </summary>
        private void AccessDenied()
        {
            // The commands are re-queried too, since IsAddProjectEnabled alone does not affect the
            // relayed command buttons.
            IsAddProjectEnabled = false;

            RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            NewProjectCommand.RaiseCanExecuteChanged();
            AddProjectFromXMLCommand.RaiseCanExecuteChanged();
            AddProjectFromDirCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
