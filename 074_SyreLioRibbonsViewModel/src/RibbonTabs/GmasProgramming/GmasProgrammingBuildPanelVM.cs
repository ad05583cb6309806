/*
 * Backs the ribbon Build panel, which offers save, build, compile and clear commands plus a
 * Debug/Release build-mode combo. Four of the commands leave their checks and execution to the
 * base class, keyed by command type. The build-mode command instead passes its own array of tool
 * model, active project and selected configuration. A change of active project refreshes the panel
 * text, tooltip, selected configuration and enabled state, in that order. Entering run mode always
 * disables the combo and commands, and returning to edit mode re-evaluates them. Event parameters
 * are ignored, so all displayed text depends only on ToolModel.ActiveProject.
 */
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
  class GmasProgrammingBuildPanelVM : GmasProgrammingPanelBaseVM
    {
        #region BuildModeComboIsEnabled
        private bool _buildModeComboIsEnabled;

        /// <summary>
        /// Within this class it is set only from the result of BuildModeCanExec or to false in
        /// AccessDenied. The setter raises change notification even when the value is unchanged.
        /// </summary>
        public bool BuildModeComboIsEnabled
        {
            get
            {
                return _buildModeComboIsEnabled;
            }
            set
            {
                _buildModeComboIsEnabled = value;
                OnPropertyChanged("BuildModeComboIsEnabled");
            }
        }
        #endregion

        #region SelectedBuildMode
        private ProjectConfiguration _selectedBuildMode;

        /// <summary>
        /// Set by UpdateBuildMode on each project change and by the combo binding. Whatever it
        /// holds at the time is the configuration sent to the change-configuration command.
        /// </summary>
        public ProjectConfiguration SelectedBuildMode
        {
            get
            {
                return _selectedBuildMode;
            }
            set
            {
                _selectedBuildMode = value;
                OnPropertyChanged("SelectedBuildMode");
            }
        }
        #endregion

        #region BuildModes
        private ObservableCollection<ProjectConfiguration> _buildModes;

        public ObservableCollection<ProjectConfiguration> BuildModes
        {
            get
            {
                return _buildModes;
            }
            set
            {
                _buildModes = value;
                OnPropertyChanged("BuildModes");
            }
        }
        #endregion

        #region SaveProjectCommand

        /// <summary>
        /// Saves the current active project.
        /// </summary>
        public RelayCommand SaveProjectCommand
        {
            get;
            set;
        }

        #endregion SaveProjectCommand

        #region BuildProjectCommand

        /// <summary>
        /// Builds the current active project.
        /// </summary>
        public RelayCommand BuildProjectCommand
        {
            get;
            set;
        }

        #endregion BuildProjectCommand

        #region CompileProjectCommand

        /// <summary>
        /// Builds scripts of the current active project.
        /// </summary>
        public RelayCommand CompileProjectCommand
        {
            get;
            set;
        }

        #endregion CompileProjectCommand

        #region ClearProjectCommand

        /// <summary>
        /// Clears all records of the current active project.
        /// </summary>
        public RelayCommand ClearProjectCommand
        {
            get;
            set;
        }

        #endregion ClearProjectCommand

        #region BuildModeCommand

        /// <summary>
        /// Sets project configuration and project definitions.
        /// </summary>
        public RelayCommand BuildModeCommand
        {
            get;
            set;
        }

        #endregion BuildModeCommand

        #region ctor

        /// <summary>
        /// BuildModes holds exactly two entries, Debug then Release, and UpdateBuildMode may select
        /// either of them.
        /// </summary>
        public GmasProgrammingBuildPanelVM()
            : base()
        {
            // panel text
            Text = Properties.Resources.ProgrammingToolStripPanelBuildName;
            // build mode collection
            BuildModes = new ObservableCollection<ProjectConfiguration>(){
                ProjectConfiguration.Debug,
                ProjectConfiguration.Release
            };

            // saves project
            SaveProjectCommand = new RelayCommand(SaveProjectExec, SaveProjectCanExec);
            // builds project
            BuildProjectCommand = new RelayCommand(BuildProjectExec, BuildProjectCanExec);
            // compiles project scripts
            CompileProjectCommand = new RelayCommand(CompileProjectExec, CompileProjectCanExec);
            // clears project fault
            ClearProjectCommand = new RelayCommand(ClearProjectExec, ClearProjectCanExec);
            // build mode
            BuildModeCommand = new RelayCommand(BuildModeExec, BuildModeCanExec);
        }

        #endregion ctor
        #region CanExecute

        private bool SaveProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SaveProjectIECCommand));
        }

        private bool BuildProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(BuildProjectTaskCommand));
        }

        private bool CompileProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(CompileProjectIECCommand));
        }

        private bool ClearProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(ClearProjectIECCommand));
        }

        private bool BuildModeCanExec()
        {
            // Unlike the other checks, a null ToolModel returns false without consulting the base
            // class.
            if (ToolModel == null)
                return false;
            // Element order is tool model, active project, then selected configuration, and
            // BuildModeExec builds the same array. ActiveProject may be null here and is passed on
            // as is.
            object[] commandData = new object[] { 
                ToolModel, 
                ToolModel.ActiveProject,
                SelectedBuildMode
            };

            // Passes the explicit array instead of the stored command data, so availability
            // reflects the combo's current selection.
            return IsCommandCanBeExecuted(
                typeof(ChangeProjectConfiguraionIECCommand),
                commandData
                );
        }

        #endregion CanExecute
        #region Execute

        private void SaveProjectExec()
        {
            ExecuteCommand(typeof(SaveProjectIECCommand));
        }

        private void BuildProjectExec()
        {
            ExecuteCommand(typeof(BuildProjectTaskCommand));
        }

        private void CompileProjectExec()
        {
            ExecuteCommand(typeof(CompileProjectIECCommand));
        }

        private void ClearProjectExec()
        {
            ExecuteCommand(typeof(ClearProjectIECCommand));
        }

        private void BuildModeExec()
        {
            // Mirrors BuildModeCanExec: with no tool model the selection change does nothing.
            if (ToolModel == null)
                return;
            object[] commandData = new object[] { 
                ToolModel, 
                ToolModel.ActiveProject,
                SelectedBuildMode
            };

            ExecuteCommand(typeof(ChangeProjectConfiguraionIECCommand), commandData);
        }

        #endregion Execute
        #region ActiveProjectChanged

        // method invoked when active project changes
        public override void ActiveProjectChanged()
        {
            // The text and tooltip are refreshed first, then the selected configuration, then the
            // enabled state, which reads that selection through BuildModeCanExec.
            UpdatePanelText();

            FireUpdateToolTipText();

            // updates project configuration
            UpdateBuildMode();

            // This refresh runs whether or not AccessibleForProgrammingEvents is set, unlike the
            // non-edit event branch.
            UpdateAccessibility();
        }

        private void UpdateBuildMode()
        {
            // With no active project the combo falls back to Release, so it never shows an empty
            // selection.
            SelectedBuildMode = ToolModel != null && ToolModel.ActiveProject != null
                ? ToolModel.ActiveProject.ProjectConfiguration
                : ProjectConfiguration.Release;
        }

        #endregion ActiveProjectChanged
        #region Commands Data

        // data from event
        public override void CommandDataFromEventData(object[] parameters)
        {
        }

        #endregion  Commands Data
        #region Events handling

        public override void ProgrammingModelEvent(
            ProgrammingModelEventType eventType
            )
        {
            // Run mode disables everything through AccessDenied without checking the command data.
            // Edit mode re-evaluates through UpdateAccessibility, and any other event re-evaluates
            // only while the flag is set.
            if (ProgrammingModelEventType.ProjectRunning == eventType)
            {
                AccessibleForProgrammingEvents = false;
                AccessDenied();
            }
            else if (ProgrammingModelEventType.ProjectEditing == eventType)
            {
                AccessibleForProgrammingEvents = true;
                UpdateAccessibility();
            }
            else if (AccessibleForProgrammingEvents)
                UpdateAccessibility();
        }

        private void UpdateAccessibility()
        {
            // With empty command data the combo is turned off directly and the commands are
            // re-queried.
            if (IsCommandDataEmpty)
                AccessDenied();
            else
                CheckAccessibility();
        }

        private void CheckAccessibility()
        {
            // The combo is enabled exactly when the change-configuration command could run with
            // the current selection. For example, with no tool model it is disabled.
            BuildModeComboIsEnabled = BuildModeCanExec();

            // CheckAccessibility and AccessDenied both end here, so bound buttons re-query after
            // the combo state changes.
            RaiseCanExecuteChanged();
        }

        private void AccessDenied()
        {
            BuildModeComboIsEnabled = false;
            
            RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            // Covers all five commands, including BuildModeCommand, which re-evaluates against the
            // current SelectedBuildMode.
            SaveProjectCommand.RaiseCanExecuteChanged();
            BuildProjectCommand.RaiseCanExecuteChanged();
            CompileProjectCommand.RaiseCanExecuteChanged();
            ClearProjectCommand.RaiseCanExecuteChanged();
            BuildModeCommand.RaiseCanExecuteChanged();
        }

        #endregion Events handling
        #region Tool Tip Text

        // gets tool tip text
        public override string GetToolTipText()
        {
            // With a tool model and an active project named "Pump1", this gives the panel name
            // followed by " [Pump1]". Otherwise it gives the plain panel name.
            return ToolModel != null && ToolModel.ActiveProject != null
                      ? string.Format("{0} [{1}]",
                        Properties.Resources.ProgrammingToolStripPanelBuildName,
                        ToolModel.ActiveProject.Name
                        )
                      : Properties.Resources.ProgrammingToolStripPanelBuildName;
        }

        // updates panel header
        private void UpdatePanelText()
        {
            // Produces the same text as GetToolTipText, with the null checks written inversely.
            // Both are refreshed together in ActiveProjectChanged.
            Text = ToolModel == null || ToolModel.ActiveProject == null
                ? Properties.Resources.ProgrammingToolStripPanelBuildName
                : string.Format("{0} [{1}]",
                    Properties.Resources.ProgrammingToolStripPanelBuildName,
                    ToolModel.ActiveProject.Name
                    );
        }

        #endregion Tool Tip Text
    }
}
