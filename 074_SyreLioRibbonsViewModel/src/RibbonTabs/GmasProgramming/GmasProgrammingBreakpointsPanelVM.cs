/*
 * Backs the ribbon panel that adds tracepoints and adds or removes breakpoints. Each of its four
 * commands hands both its availability check and its execution to the base class, keyed only by
 * the matching IEC command type. When a Context event arrives, its parameter array is stored as
 * CommandData. The programming-model event then takes the fourth entry as the current program
 * context, which drives the panel text and tooltip. Run and edit events switch
 * AccessibleForProgrammingEvents, and that flag decides whether later events and executed commands
 * refresh the buttons' enabled state.
 */
using System.Windows.Input;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
  class GmasProgrammingBreakpointsPanelVM : GmasProgrammingPanelBaseVM
    {
        #region AddBreakpointCommand

        /// <summary>
        /// Adds breakpoint for the current active program model.
        /// </summary>
        public RelayCommand AddBreakpointCommand
        {
            get;
            set;
        }

        #endregion AddBreakpointCommand

        #region AddTracepointCommand

        /// <summary>
        /// Adds tracepoint for the current active program model.
        /// </summary>
        public RelayCommand AddTracepointCommand
        {
            get;
            set;
        }

        #endregion AddTracepointCommand

        #region RemoveBreakpointCommand

        /// <summary>
        /// Removes breakpoints for the current active program model.
        /// </summary>
        public RelayCommand RemoveBreakpointCommand
        {
            get;
            set;
        }

        #endregion RemoveBreakpointCommand

        #region RemoveAllBreakpointsCommand

        /// <summary>
        /// Removes all breakpoints for the current active program model.
        /// </summary>
        public RelayCommand RemoveAllBreakpointsCommand
        {
            get;
            set;
        }

        #endregion RemoveAllBreakpointsCommand
        #region ctor

        /// <summary>
        /// Each RelayCommand pairs an execute delegate with a can-execute delegate; bound controls
        /// call the can-execute delegate again whenever UpdateAccessibility raises
        /// CanExecuteChanged.
        /// </summary>
        public GmasProgrammingBreakpointsPanelVM()
            : base()
        {
            // panel text
            Text = Properties.Resources.ProgrammingToolStripPanelBreakpointsName;
            // adds breakpoint
            AddBreakpointCommand = new RelayCommand(AddBreakpointExec, AddBreakpointCanExec);
            // adds tracepoint
            AddTracepointCommand = new RelayCommand(AddTracepointExec, AddTracepointCanExec);
            // removes breakpoint
            RemoveBreakpointCommand = new RelayCommand(RemoveBreakpointExec, RemoveBreakpointCanExec);
            // removes all breakpoints
            RemoveAllBreakpointsCommand = new RelayCommand(RemoveAllBreakpointsExec, RemoveAllBreakpointsCanExec);
        }

        #endregion ctor
        #region CanExecute

        private bool AddBreakpointCanExec()
        {
            // The command type given here must match the one passed in the corresponding Exec
            // method. Otherwise a button could be enabled by one command's rules while running
            // another.
            return IsCommandCanBeExecuted(typeof(AddBreakpointIECCommand));
        }

        private bool AddTracepointCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddTracepointIECCommand));
        }

        private bool RemoveBreakpointCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveBreakpointIECCommand));
        }

        private bool RemoveAllBreakpointsCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveAllBreakpointsIECCommand));
        }

        #endregion CanExecute
        #region Execute

        private void AddBreakpointExec()
        {
            ExecuteCommand(typeof(AddBreakpointIECCommand));
        }

        private void AddTracepointExec()
        {
            ExecuteCommand(typeof(AddTracepointIECCommand));
        }

        private void RemoveBreakpointExec()
        {
            ExecuteCommand(typeof(RemoveBreakpointIECCommand));
        }

        private void RemoveAllBreakpointsExec()
        {
            ExecuteCommand(typeof(RemoveAllBreakpointsIECCommand));
        }

        #endregion Execute
        #region Commands Data

        // data from active project
        public override void CommandDataFromActiveProject()
        {
        }

        // data from event
        public override void CommandDataFromEventData(object[] parameters)
        {
            // The first element must be a ProgrammingModelEventType. An empty array throws
            // IndexOutOfRangeException, and a first element of another type throws
            // InvalidCastException.
            ProgrammingModelEventType eventType
                = (ProgrammingModelEventType)parameters[0];

            if (eventType == ProgrammingModelEventType.Context)
            {
                // Only Context events replace CommandData. Other event types leave the previously
                // stored array, and with it the context that UpdateContext derives from it.
                CommandData = parameters;
            }
        }

        #endregion  Commands Data
        #region Events handling

        public override void ProgrammingModelEvent(
            ProgrammingModelEventType eventType
            )
        {
            switch (eventType)
            {
                case ProgrammingModelEventType.Context:
                    // UpdateContext must run before UpdatePanelText, because the text is built
                    // from the Context it sets.
                    UpdateContext();
                    UpdatePanelText();
                    // In run mode the text still follows the context, but the buttons are not
                    // re-queried.
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;

                case ProgrammingModelEventType.ProjectRunning:
                    // Clears the flag that gates later refreshes, then refreshes once so the
                    // buttons re-query their state on entering run mode.
                    AccessibleForProgrammingEvents = false;
                    UpdateAccessibility();
                    break;

                case ProgrammingModelEventType.ProjectEditing:
                    AccessibleForProgrammingEvents = true;
                    UpdateAccessibility();
                    break;

                default:
                    // Any other event type refreshes the buttons only while in edit mode.
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;
            }
        }

        private void UpdateAccessibility()
        {
            // Makes every bound control call its CanExec method again; nothing else here is
            // updated.
            AddBreakpointCommand.RaiseCanExecuteChanged();
            AddTracepointCommand.RaiseCanExecuteChanged();
            RemoveBreakpointCommand.RaiseCanExecuteChanged();
            RemoveAllBreakpointsCommand.RaiseCanExecuteChanged();
        }

        #endregion Events handling
        #region Tool Tip Text

        // gets tool tip text
        public override string GetToolTipText()
        {
            // Tooltip priority: a ProgramModel context, then a ProgramContainer context, then a
            // project found in CommandData, then the plain panel name.
            if (Context is ProgramModel)
            {
                return string.Format(Properties.Resources.BreakpointsForProgramPanelToolTip,
                    (Context as ProgramModel).Project.Name,
                    GetProgramContextName()
                    );
            }
            if (Context is ProgramContainer)
            {
                return string.Format(Properties.Resources.BreakpointsForSubstepProgramPanelToolTip,
                    (Context as ProgramContainer).Project.Name,
                    GetLevelTwoProgramContextName()
                    );
            }
            // Reached when Context is null, which UpdateContext sets for anything other than the
            // two program types.
            ProjectModel project =
                BaseCommandParameterConverter.GetProjectModelEx(CommandData);
            if (project != null)
                return string.Format(Properties.Resources.BreakpointsForProjectPanelToolTip, project.Name);

            return Properties.Resources.ProgrammingToolStripPanelBreakpointsName;
        }

        private void UpdatePanelText()
        {
            // Uses the same priority as GetToolTipText, but every branch fills the same
            // single-placeholder format.
            if (Context is ProgramModel)
            {
                Text = string.Format(Properties.Resources.BreakpointsPanelToolTip,
                    GetProgramContextName()
                    );
            }
            else if (Context is ProgramContainer)
            {
                Text = string.Format(Properties.Resources.BreakpointsPanelToolTip,
                    GetLevelTwoProgramContextName()
                    );
            }
            else
            {
                ProjectModel project =
                    BaseCommandParameterConverter.GetProjectModelEx(CommandData);
                Text =
                    project != null
                            ? string.Format(Properties.Resources.BreakpointsPanelToolTip, project.Name)
                            : Properties.Resources.ProgrammingToolStripPanelBreakpointsName;
            }

            // The tooltip is refreshed after every text change, so the two stay in step.
            FireUpdateToolTipText();
        }

        #endregion Tool Tip Text
        #region ExecuteCommandPostProcess

        // post process
        public override void ExecuteCommandPostProcess(ICommand command, object parameter)
        {
            // After a command runs, the editor context is refreshed with the current Context,
            // which may be null.
            ToolModel.FireUpdateEditorContext(Context);

            // Processes pending Windows Forms messages before the accessibility refresh, so
            // messages queued while the command ran are handled first.
            System.Windows.Forms.Application.DoEvents();

            if (AccessibleForProgrammingEvents)
                UpdateAccessibility();
        }

        #endregion ExecuteCommandPostProcess
        #region Context

        // current context
        public object Context
        {
            get;
            protected set;
        }

        private void UpdateContext()
        {
            // Index 3 of the stored event parameters holds the selected element.
            Context = BaseCommandParameterConverter.GetParameter(CommandData, 3);
            // Any other value, including null, is reduced to null, so the text and tooltip fall
            // back to the project found in CommandData.
            if (!(Context is ProgramModel) && !(Context is ProgramContainer))
                Context = null;
        }

        // program context name
        private string GetProgramContextName()
        {
            // Returns an empty string rather than null when the context is not a ProgramModel, so
            // string.Format still gets a value.
            if ((Context is ProgramModel) == false)
                return string.Empty;
            ProgramModel program = Context as ProgramModel;
            return program.Name;
        }

        private string GetLevelTwoProgramContextName()
        {
            if ((Context is ProgramContainer) == false)
                return string.Empty;
            ProgramContainer program = Context as ProgramContainer;
            return program.Name;
        }

        #endregion Context

    }
}
