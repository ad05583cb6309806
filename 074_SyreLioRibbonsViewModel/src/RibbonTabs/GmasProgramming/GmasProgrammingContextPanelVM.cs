/*
 * Drives a contextual ribbon panel whose visible button group and label follow the object
 * currently being edited. When a Context event arrives, CommandDataFromEventData stores the
 * event's parameter array, and ProgrammingModelEvent then reads the Context object back out of it.
 * Depending on the context, that read can also rewrite the array, after which the visibility
 * flags, panel text and button enablement are updated in that order. Each of the 22 RelayCommands
 * maps to one IEC command type and hands both its CanExecute check and its execution to the base
 * class with that type. AccessDenied and AccessAllowed events toggle
 * AccessibleForProgrammingEvents, which gates every later enablement refresh.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model;

using CommandIEC = SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    /// <summary>
    /// Gmas programming contextual panel view model 
    /// </summary>
    internal class GmasProgrammingContextPanelVM : GmasProgrammingPanelBaseVM
    {
        #region Private fields

        /// <summary>
        /// Visibility flags for the button groups; UpdatePresentation clears all eight on each
        /// context refresh and then sets at most two of them to true.
        /// </summary>
        private bool _isSaveDefinesVisible;
        private bool _isProfilesControl;
        private bool _isStructModel;
        private bool _isDictionaryControl;
        private bool _isGrapichModel;
        private bool _isProgramLanguage;
        private bool _isProgramModel;
        private bool _isProgram;

        /// <summary>
        /// Group enablement flags, recomputed by UpdateAccessibility and forced to false by
        /// AccessDenied; they are separate from each command's own CanExecute result.
        /// </summary>
        private bool _isProgramLanguageEnabled;
        private bool _isProgramVariablesEnabled;

        #endregion

        #region Public properties

        #region Panel visability

        /// <summary>
        /// Save defines flag
        /// </summary>
        public bool IsSaveDefinesVisible
        {
            get { return _isSaveDefinesVisible; }
            set
            {
                // Raises PropertyChanged on every set, even when the value does not change, so
                // each context refresh notifies bindings for all eight flags.
                _isSaveDefinesVisible = value;
                OnPropertyChanged("IsSaveDefinesVisible");
            }
        }

        /// <summary>
        /// Profiles control flag
        /// </summary>
        public bool IsProfilesControl
        {
            get
            {
                return _isProfilesControl;
            }
            set
            {
                // True only when Context is a ProfilesEditorView, see UpdatePresentation.
                _isProfilesControl = value;
                OnPropertyChanged("IsProfilesControl");
            }
        }

        /// <summary>
        /// Struct model flag
        /// </summary>
        public bool IsStructModel
        {
            get
            {
                return _isStructModel;
            }
            set
            {
                // True only when Context is a StructModel.
                _isStructModel = value;
                OnPropertyChanged("IsStructModel");
            }
        }

        /// <summary>
        /// Dictionary control flag
        /// </summary>
        public bool IsDictionaryControl
        {
            get
            {
                return _isDictionaryControl;
            }
            set
            {
                // True only when Context is a DictionaryControl.
                _isDictionaryControl = value;
                OnPropertyChanged("IsDictionaryControl");
            }
        }

        /// <summary>
        /// Graphic model flag
        /// </summary>
        public bool IsGrapichModel
        {
            get
            {
                return _isGrapichModel;
            }
            set
            {
                // The property name string keeps the same spelling as the property, so bindings
                // must use that spelling; true only when Context is a GraphicModel.
                _isGrapichModel = value;
                OnPropertyChanged("IsGrapichModel");
            }
        }

        /// <summary>
        /// Program language flag
        /// </summary>
        public bool IsProgramLanguage
        {
            get
            {
                return _isProgramLanguage;
            }
            set
            {
                // True only when Context is a ProgramContainer, alongside IsProgram.
                _isProgramLanguage = value;
                OnPropertyChanged("IsProgramLanguage");
            }
        }

        /// <summary>
        /// Program model flag
        /// </summary>
        public bool IsProgramModel
        {
            get
            {
                return _isProgramModel;
            }
            set
            {
                // True only when Context is a ProgramModel, alongside IsProgram.
                _isProgramModel = value;
                OnPropertyChanged("IsProgramModel");
            }
        }

        /// <summary>
        /// Program flag
        /// </summary>
        public bool IsProgram
        {
            get
            {
                return _isProgram;
            }
            set
            {
                // Shared by both program cases: set for a ProgramModel as well as for a
                // ProgramContainer.
                _isProgram = value;
                OnPropertyChanged("IsProgram");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// True when the tool is visible and at least one of the St, Fbd or Ld language commands
        /// can execute.
        /// </summary>
        public bool IsProgramLanguageEnabled
        {
            get { return _isProgramLanguageEnabled; }
            set
            {
                _isProgramLanguageEnabled = value;
                OnPropertyChanged("IsProgramLanguageEnabled");
            }
        }

        /// <summary>
        /// True when the tool is visible and at least one of the new variable, input parameter,
        /// output parameter or edit parameters commands can execute.
        /// </summary>
        public bool IsProgramVariablesEnabled
        {
            get { return _isProgramVariablesEnabled; }
            set
            {
                _isProgramVariablesEnabled = value;
                OnPropertyChanged("IsProgramVariablesEnabled");
            }
        }

        /// <summary>
        /// Created once in InitCommands; RaiseCanExecuteChanged calls a method on every one of
        /// them, so each must hold a command by the time accessibility is refreshed.
        /// </summary>
        public RelayCommand NewProgramVariableCommand { get; set; }
        public RelayCommand AddInputParameterCommand { get; set; }
        public RelayCommand AddOutputParameterCommand { get; set; }
        public RelayCommand EditProgramParametersCommand { get; set; }
        public RelayCommand SaveProgramCommand { get; set; }
        public RelayCommand RemoveProgramCommand { get; set; }
        public RelayCommand ProgramPropertiesCommand { get; set; }
        public RelayCommand SetStLanguageCommand { get; set; }
        public RelayCommand SetFbdLanguageCommand { get; set; }
        public RelayCommand SetLdLanguageCommand { get; set; }
        public RelayCommand SaveGraphicCommand { get; set; }
        public RelayCommand RemoveGraphicCommand { get; set; }
        public RelayCommand SaveDefinesCommand { get; set; }
        public RelayCommand NewVariableCommand { get; set; }
        public RelayCommand RemoveVariableCommand { get; set; }
        public RelayCommand AddStructCommand { get; set; }
        public RelayCommand RemoveStructCommand { get; set; }
        public RelayCommand AddStructVariableCommand { get; set; }
        public RelayCommand RemoveStructVariableCommand { get; set; }
        public RelayCommand AddProfileVariableCommand { get; set; }
        public RelayCommand RemoveProfileVariableCommand { get; set; }
        public RelayCommand RemoveAllProfileVariablesCommand { get; set; }

        #endregion
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public GmasProgrammingContextPanelVM()
        {
            // The panel starts hidden and becomes visible only after a Context event carries a
            // recognised context object.
            IsVisible = false;

            // Must run in the constructor, because RaiseCanExecuteChanged dereferences every
            // command property.
            InitCommands();
        }
        /// <summary>
        /// creates commands and assigns commands methods 
        /// </summary>
        private void InitCommands()
        {
            //Program
            NewProgramVariableCommand = new RelayCommand(NewProgramVariableExec, NewProgramVariableCanExec);
            // Each command pairs an Exec and a CanExec method that name the same IEC command type,
            // so the button's enabled state and its action refer to one command.
            AddInputParameterCommand = new RelayCommand(AddInputParameterExec, AddInputParameterCanExec);
            AddOutputParameterCommand = new RelayCommand(AddOutputParameterExec, AddOutputParameterCanExec);
            EditProgramParametersCommand = new RelayCommand(EditProgramParametersExec, EditProgramParametersCanExec);
            SaveProgramCommand = new RelayCommand(SaveProgramExec, SaveProgramCanExec);
            RemoveProgramCommand = new RelayCommand(RemoveProgramExec, RemoveProgramCanExec);
            ProgramPropertiesCommand = new RelayCommand(ProgramPropertiesExec, ProgramPropertiesCanExec);

            SetStLanguageCommand = new RelayCommand(SetStLanguageExec, SetStLanguageCanExec);
            SetFbdLanguageCommand = new RelayCommand(SetFbdLanguageExec, SetFbdLanguageCanExec);
            SetLdLanguageCommand = new RelayCommand(SetLdLanguageExec, SetLdLanguageCanExec);

            SaveGraphicCommand = new RelayCommand(SaveGraphicExec, SaveGraphicCanExec);
            RemoveGraphicCommand = new RelayCommand(RemoveGraphicExec, RemoveGraphicCanExec);

            SaveDefinesCommand = new RelayCommand(SaveDefinesExec, SaveDefinesCanExec);

            // Uses the same AddNewVariableIECCommand type as NewProgramVariableCommand, so the two
            // buttons are enabled together and run the same command.
            NewVariableCommand = new RelayCommand(NewVariableExec, NewVariableCanExec);
            RemoveVariableCommand = new RelayCommand(RemoveVariableExec, RemoveVariableCanExec);

            AddStructCommand = new RelayCommand(AddStructExec, AddStructCanExec);
            RemoveStructCommand = new RelayCommand(RemoveStructExec, RemoveStructCanExec);
            AddStructVariableCommand = new RelayCommand(AddStructVariableExec, AddStructVariableCanExec);
            RemoveStructVariableCommand = new RelayCommand(RemoveStructVariableExec, RemoveStructVariableCanExec);

            AddProfileVariableCommand = new RelayCommand(AddProfileVariableExec, AddProfileVariableCanExec);
            RemoveProfileVariableCommand = new RelayCommand(RemoveProfileVariableExec, RemoveProfileVariableCanExec);
            RemoveAllProfileVariablesCommand = new RelayCommand(RemoveAllProfileVariablesExec, RemoveAllProfileVariablesCanExec);
        }

        #region CanExec methods

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool NewProgramVariableCanExec()
        {
            // No local state is checked; availability comes entirely from the base
            // IsCommandCanBeExecuted for this command type.
            return IsCommandCanBeExecuted(typeof(AddNewVariableIECCommand));
        }
        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool AddInputParameterCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddNewProgramInputParameterIECCommand));
        }
        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool AddOutputParameterCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddNewProgramOutputParameterIECCommand));
        }
        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool EditProgramParametersCanExec()
        {
            return IsCommandCanBeExecuted(typeof(EditProgramParametersIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SaveProgramCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SaveProgramIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveProgramCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveProgramIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool ProgramPropertiesCanExec()
        {
            return IsCommandCanBeExecuted(typeof(EditProgramPropertiesIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SetStLanguageCanExec()
        {
            // The language buttons use the SfcLevelTwo command types, and their group is shown
            // when Context is a ProgramContainer.
            return IsCommandCanBeExecuted(typeof(SetStLanguageSfcLevelTwoIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SetFbdLanguageCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SetFbdLanguageSfcLevelTwoIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SetLdLanguageCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SetLdLanguageSfcLevelTwoIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SaveGraphicCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SaveGraphicIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveGraphicCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveGraphicIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool SaveDefinesCanExec()
        {
            // Backs the save button of the group that UpdatePresentation shows when Context is a
            // ProjectModel.
            return IsCommandCanBeExecuted(typeof(GlobalDefinesEditorSaveIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool NewVariableCanExec()
        {
            // Same command type as NewProgramVariableCanExec, so both methods always return the
            // same result.
            return IsCommandCanBeExecuted(typeof(AddNewVariableIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveVariableCanExec()
        {
            // Delegates to the base check with the remove variable command type, like every other
            // CanExec method here.
            return IsCommandCanBeExecuted(typeof(RemoveVariableIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool AddStructCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddStructIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveStructCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveStructIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool AddStructVariableCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AddStructVariableIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveStructVariableCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveStructVariableIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool AddProfileVariableCanExec()
        {
            // The three profile commands back the group that is visible when Context is a
            // ProfilesEditorView.
            return IsCommandCanBeExecuted(typeof(AddVariableToProfileIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveProfileVariableCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveVariableFromProfileIECCommand));
        }

        /// <summary>
        /// Verifies if command can be executed
        /// </summary>
        private bool RemoveAllProfileVariablesCanExec()
        {
            return IsCommandCanBeExecuted(typeof(RemoveAllVariablesFromProfileIECCommand));
        }
        #endregion


        #region Execution methods
        /// <summary>
        /// Executes command
        /// </summary>
        private void NewProgramVariableExec()
        {
            // Executes through the base ExecuteCommand with the same type that
            // NewProgramVariableCanExec checks.
            ExecuteCommand(typeof(AddNewVariableIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void AddInputParameterExec()
        {
            ExecuteCommand(typeof(AddNewProgramInputParameterIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void AddOutputParameterExec()
        {
            ExecuteCommand(typeof(AddNewProgramOutputParameterIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void EditProgramParametersExec()
        {
            ExecuteCommand(typeof(EditProgramParametersIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SaveProgramExec()
        {
            ExecuteCommand(typeof(SaveProgramIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveProgramExec()
        {
            ExecuteCommand(typeof(RemoveProgramIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void ProgramPropertiesExec()
        {
            ExecuteCommand(typeof(EditProgramPropertiesIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SetStLanguageExec()
        {
            // Runs the same SfcLevelTwo type that SetStLanguageCanExec checks; the Fbd and Ld
            // methods below follow the same pattern.
            ExecuteCommand(typeof(SetStLanguageSfcLevelTwoIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SetFbdLanguageExec()
        {
            ExecuteCommand(typeof(SetFbdLanguageSfcLevelTwoIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SetLdLanguageExec()
        {
            ExecuteCommand(typeof(SetLdLanguageSfcLevelTwoIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SaveGraphicExec()
        {
            ExecuteCommand(typeof(SaveGraphicIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveGraphicExec()
        {
            ExecuteCommand(typeof(RemoveGraphicIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void SaveDefinesExec()
        {
            ExecuteCommand(typeof(GlobalDefinesEditorSaveIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void NewVariableExec()
        {
            // Runs AddNewVariableIECCommand, exactly as NewProgramVariableExec does.
            ExecuteCommand(typeof(AddNewVariableIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveVariableExec()
        {
            ExecuteCommand(typeof(RemoveVariableIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void AddStructExec()
        {
            ExecuteCommand(typeof(AddStructIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveStructExec()
        {
            ExecuteCommand(typeof(RemoveStructIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void AddStructVariableExec()
        {
            ExecuteCommand(typeof(AddStructVariableIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveStructVariableExec()
        {
            ExecuteCommand(typeof(RemoveStructVariableIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void AddProfileVariableExec()
        {
            ExecuteCommand(typeof(AddVariableToProfileIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveProfileVariableExec()
        {
            ExecuteCommand(typeof(RemoveVariableFromProfileIECCommand));
        }
        /// <summary>
        /// Executes command
        /// </summary>
        private void RemoveAllProfileVariablesExec()
        {
            // Last of the 22 Exec methods; each one is a single delegation to the base
            // ExecuteCommand.
            ExecuteCommand(typeof(RemoveAllVariablesFromProfileIECCommand));
        } 
        #endregion

        /// <summary>
        /// Data from active project
        /// </summary>
        public override void CommandDataFromActiveProject()
        {
        }
        /// <summary>
        /// Extracts tool's panel data from event data
        /// </summary>
        /// <param name="parameters">event parameters</param>
        public override void CommandDataFromEventData(object[] parameters)
        {
            // The first element must be a ProgrammingModelEventType; a null array, an empty array
            // or another type in slot 0 makes this line throw.
            ProgrammingModelEventType eventType = (ProgrammingModelEventType)parameters[0];
            switch (eventType)
            {
                // Only Context events replace CommandData. Every other event type keeps the
                // previously stored array, so Context keeps coming from the last context event.
                case ProgrammingModelEventType.Context:
                    CommandData = parameters;
                    break;
            }
        }

        /// <summary>
        /// Updates tool state
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            switch (eventType)
            {
                case ProgrammingModelEventType.Context:
                    // UpdateContext runs before UpdatePanelText because the text is built from the
                    // Context that UpdateInnerData assigns.
                    UpdateContext();
                    UpdatePanelText();
                    // While access is denied, visibility and text still follow the new context,
                    // but button enablement is left as AccessDenied set it.
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;
                case ProgrammingModelEventType.AccessDenied:
                    // The flag is cleared before the buttons are disabled, so later Context or
                    // other events do not re-enable them until AccessAllowed arrives.
                    AccessibleForProgrammingEvents = false;
                    AccessDenied();
                    break;
                case ProgrammingModelEventType.AccessAllowed:
                    // Re-evaluates enablement at once, rather than waiting for the next event.
                    AccessibleForProgrammingEvents = true;
                    UpdateAccessibility();
                    break;
                default:
                    // Any other event type only refreshes enablement; Context, flags and text are
                    // left unchanged.
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;
            }
        }

        /// <summary>
        /// Returns tool tip text 
        /// </summary>
        /// <returns>tooltip text</returns>
        public override string GetToolTipText()
        {
            // The type tests run in a fixed order and the first match wins. ProgramModel and
            // ProgramContainer pass both the project name and the context name to their format,
            // while the other cases pass only one value. An unmatched or null Context yields an
            // empty string.
            if (Context is ProgramModel)
                return string.Format(Ribbons.ViewModel.Properties.Resources.ProgramPanelToolTip,
                    (Context as ProgramModel).Project.Name,
                    GetProgramContextName());
            else if (Context is ProgramContainer)
                return string.Format(Ribbons.ViewModel.Properties.Resources.SubstepProgramPanelToolTip,
                    (Context as ProgramContainer).Project.Name,
                    GetLevelTwoProgramContextName());
            else if (Context is GraphicModel)
                return string.Format(Ribbons.ViewModel.Properties.Resources.GraphicPanelToolTip,
                    (Context as GraphicModel).Project.Name,
                    GetGraphicContextName());
            else if (Context is DictionaryControl)
                return string.Format(Ribbons.ViewModel.Properties.Resources.VariablesPanelToolTip,
                    GetDictionaryContextName());
            else if (Context is StructModel)
                return string.Format(Ribbons.ViewModel.Properties.Resources.DataTypesPanelToolTip,
                    GetDataTypesEditorContextName());
            else if (Context is ProfilesEditorView)
                return string.Format(Ribbons.ViewModel.Properties.Resources.ProfilesPanelToolTip,
                    GetProfilesContextName());
            else if (Context is ProjectModel)
                return string.Format(Ribbons.ViewModel.Properties.Resources.GlobalDefinesPanelToolTip,
                    GetGlobalDefinesContextName());
            else return string.Empty;
        }

        /// <summary>
        /// Updates panel text
        /// </summary>
        private void UpdatePanelText()
        {
            // Uses ProgramPanelText for both program cases and GraphicPanelText for graphics. The
            // dictionary, data types, profiles and global defines cases reuse the tooltip
            // resources, so for those the label matches the text that GetToolTipText builds.
            if (Context is ProgramModel)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.ProgramPanelText,
                    GetProgramContextName());
            else if (Context is ProgramContainer)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.ProgramPanelText,
                    GetLevelTwoProgramContextName());
            else if (Context is GraphicModel)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.GraphicPanelText,
                    GetGraphicContextName());
            else if (Context is DictionaryControl)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.VariablesPanelToolTip,
                    GetDictionaryContextName());
            else if (Context is StructModel)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.DataTypesPanelToolTip,
                    GetDataTypesEditorContextName());
            else if (Context is ProfilesEditorView)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.ProfilesPanelToolTip,
                    GetProfilesContextName());
            else if (Context is ProjectModel)
                Text = string.Format(Ribbons.ViewModel.Properties.Resources.GlobalDefinesPanelToolTip,
                    GetGlobalDefinesContextName());
            else
                Text = string.Empty;

            // Called on every refresh, including when Text has just been set to empty.
            FireUpdateToolTipText();
        }

        #region Context
        /// <summary>
        /// Updates context
        /// </summary>
        private void UpdateContext()
        {
            // Order matters: UpdatePresentation branches on the Context that UpdateInnerData has
            // just set.
            UpdateInnerData();
            UpdatePresentation();
        }
        /// <summary>
        /// Updates panel state to show correct panel 
        /// </summary>
        private void UpdatePresentation()
        {
            // The panel is shown and all flags are cleared first, so after this method only the
            // flags of the matching branch are true. A null or unrecognised Context falls through
            // to the final else and hides the panel.
            IsVisible = true;

            IsProgram = false;
            IsProgramLanguage = false;
            IsProgramModel = false;
            IsGrapichModel = false;
            IsDictionaryControl = false;
            IsStructModel = false;
            IsProfilesControl = false;
            IsSaveDefinesVisible = false;
            if (Context is ProgramModel)
            {
                // Example: a ProgramModel context leaves IsProgram and IsProgramModel true and the
                // other six flags false.
                IsProgram = true;
                IsProgramModel = true;
            }
            else if (Context is ProgramContainer)
            {
                // A ProgramContainer shares the IsProgram group with ProgramModel but adds the
                // language group instead of IsProgramModel.
                IsProgram = true;
                IsProgramLanguage = true;
            }
            else if (Context is GraphicModel)
            {
                IsGrapichModel = true;
            }
            else if (Context is DictionaryControl)
            {
                IsDictionaryControl = true;
            }
            else if (Context is StructModel)
            {
                IsStructModel = true;
            }
            else if (Context is ProfilesEditorView)
            {
                IsProfilesControl = true;
            }
            else if (Context is ProjectModel)
            {
                IsSaveDefinesVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }
        /// <summary>
        /// Updates panel inner data
        /// </summary>
        private void UpdateInnerData()
        {
            // Context is re-read from CommandData on every refresh. CommandData must already hold
            // the array stored by CommandDataFromEventData.
            Context = BaseCommandParameterConverter.GetParameter(CommandData,
                (int)ProgrammingCommandDataIndexer.Context);

            // A ProjectModel is skipped here even if it implements IProjectContainer. For any
            // other project container, the project stored in CommandData is compared with the
            // container's own Project.
            if (!(Context is ProjectModel) && Context is IProjectContainer)
            {
                ProjectModel projectModel = BaseCommandParameterConverter.GetProjectModel(CommandData);
                IProjectContainer innerProjectContainer = Context as IProjectContainer;
                // The swap happens only when both projects are non-null and different. Example:
                // CommandData holds project A and the container's Project is B, so CommandData is
                // rebuilt with B. If either project is null, CommandData is left unchanged.
                if (projectModel != null && innerProjectContainer.Project != null &&
                    projectModel != innerProjectContainer.Project)
                {

                    // Replaces CommandData, so commands run after this refresh receive the
                    // context's own project.
                    CommandData = BaseCommandParameterConverter.ChangeProjectModel(innerProjectContainer.Project, CommandData);
                }
            }

            if (Context is DictionaryControl)
            {
                DictionaryControl innerCtrl = Context  as DictionaryControl;
                // The control's UpdateContext result decides whether its DictionaryContext is
                // passed to AddObject; when it returns false, CommandData is not changed.
                if (innerCtrl.UpdateContext())
                {
                    CommandData = BaseCommandParameterConverter.AddObject(innerCtrl.DictionaryContext, CommandData);
                }

            }
            if (Context is ProfilesEditorView)
            {
                ProfilesEditorView innerCtrl = Context as ProfilesEditorView;
                // Nothing is added unless the TreeGrid exists and a profile is selected, even if a
                // variable is selected.
                if (innerCtrl.TreeGrid != null && innerCtrl.TreeGrid.SelectedProfile != null)
                {
                    // A selected variable takes precedence over its profile, so only one of the
                    // two objects is passed to AddObject.
                    if (innerCtrl.TreeGrid.SelectedVariable != null)
                    {
                        CommandData = BaseCommandParameterConverter.AddObject(innerCtrl.TreeGrid.SelectedVariable.Variable, CommandData);
                    }
                    else
                    {
                        CommandData = BaseCommandParameterConverter.AddObject(innerCtrl.TreeGrid.SelectedProfile.Profile, CommandData);
                    }
                }

            }

        }
        #endregion

        /// <summary>
        /// Executes commands methods post processing
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        public override void ExecuteCommandPostProcess(System.Windows.Input.ICommand command, object parameter)
        {
            // Passes the current Context to ToolModel after each command, so the editor can react
            // to the command's effect.
            ToolModel.FireUpdateEditorContext(Context);

            // Processes pending Windows Forms messages before accessibility is recomputed from the
            // post-command state.
            System.Windows.Forms.Application.DoEvents();
            // The same access gate as in ProgrammingModelEvent; while access is denied, the
            // post-processing leaves enablement alone.
            if (AccessibleForProgrammingEvents)
                UpdateAccessibility();
        }


        #region Accessibility
        /// <summary>
        /// Updates panel buttons accessibility
        /// </summary>
        private void UpdateAccessibility()
        {
            // When ToolModel is null or not visible, both group flags become false, whatever the
            // individual commands report.
            if (ToolModel != null && ToolModel.Visible)
            {
                // The || operator stops at the first true result, so later CanExec checks are
                // skipped. Example: if only AddInputParameterCanExec returns true, the flag is
                // true and EditProgramParametersCanExec is never called.
                IsProgramVariablesEnabled =
                     NewProgramVariableCanExec() ||
                     AddInputParameterCanExec() ||
                     AddOutputParameterCanExec() ||
                     EditProgramParametersCanExec();

                IsProgramLanguageEnabled =
                    this.SetStLanguageCanExec() ||
                    this.SetFbdLanguageCanExec() ||
                    this.SetLdLanguageCanExec();

            }
            else
            {
                IsProgramVariablesEnabled = false;
                IsProgramLanguageEnabled = false;
            }

            // Runs on both branches, so bound buttons re-query their own CanExecute even when the
            // group flags are forced to false.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Disables panel buttons
        /// </summary>
        private void AccessDenied()
        {
            // Only the two group flags are forced off; each command's own CanExecute still comes
            // from the base check.
            IsProgramVariablesEnabled =
                    false;
            IsProgramLanguageEnabled =
                false;

            RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Raise CanExecuteChanged events
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            // Covers all 22 commands created in InitCommands; a command added there also needs a
            // line here, or its buttons will not re-query after state changes.
            NewProgramVariableCommand.RaiseCanExecuteChanged();
            AddInputParameterCommand.RaiseCanExecuteChanged();
            AddOutputParameterCommand.RaiseCanExecuteChanged();
            EditProgramParametersCommand.RaiseCanExecuteChanged();
            SaveProgramCommand.RaiseCanExecuteChanged();
            RemoveProgramCommand.RaiseCanExecuteChanged();
            ProgramPropertiesCommand.RaiseCanExecuteChanged();
            SetStLanguageCommand.RaiseCanExecuteChanged();
            SetFbdLanguageCommand.RaiseCanExecuteChanged();
            SetLdLanguageCommand.RaiseCanExecuteChanged();
            SaveGraphicCommand.RaiseCanExecuteChanged();
            RemoveGraphicCommand.RaiseCanExecuteChanged();
            SaveDefinesCommand.RaiseCanExecuteChanged();
            NewVariableCommand.RaiseCanExecuteChanged();
            RemoveVariableCommand.RaiseCanExecuteChanged();
            AddStructCommand.RaiseCanExecuteChanged();
            RemoveStructCommand.RaiseCanExecuteChanged();
            AddStructVariableCommand.RaiseCanExecuteChanged();
            RemoveStructVariableCommand.RaiseCanExecuteChanged();
            AddProfileVariableCommand.RaiseCanExecuteChanged();
            RemoveProfileVariableCommand.RaiseCanExecuteChanged();
            RemoveAllProfileVariablesCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region names definiton
        /// <summary>
        /// Gets or sets the value of the <see cref="Context" />
        /// property.
        /// </summary>
        public object Context { get; protected set; }

        /// <summary>
        /// Returns program context name
        /// </summary>
        /// <returns></returns>
        private string GetProgramContextName()
        {
            // Empty string when Context is not a ProgramModel; otherwise the program's Name.
            ProgramModel context = Context as ProgramModel;
            if (context == null)
                return string.Empty;

            return context.Name;
        }

        /// <summary>
        /// Returns the ProgramContainer's Name, or an empty string for any other Context type,
        /// including null.
        /// </summary>
        private string GetLevelTwoProgramContextName()
        {
            ProgramContainer context = Context as ProgramContainer;
            if (context == null)
                return string.Empty;

            return context.Name;
        }

        /// <summary>
        /// Returns grapic context name
        /// </summary>
        /// <returns></returns>
        private string GetGraphicContextName()
        {
            // Uses NameWithoutExtension, so the graphic's label and tooltip show the name without
            // its extension.
            GraphicModel context = Context as GraphicModel;
            if (context != null)
                return context.NameWithoutExtension;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns profiles context name
        /// </summary>
        /// <returns></returns>
        private string GetProfilesContextName()
        {
            // Gives the project name of the editor's view model. The result is empty when the
            // view, its ViewModel or the Project is null.
            ProfilesEditorView context = Context as ProfilesEditorView;
            if (context == null || context.ViewModel==null)
                return string.Empty;

            if (context.ViewModel.Project != null)
                return context.ViewModel.Project.Name;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns dictionary context name
        /// </summary>
        /// <returns></returns>
        private string GetDictionaryContextName()
        {
            // Gives the dictionary's project name rather than a name of its own; empty when the
            // Project is null.
            DictionaryControl dict = Context as DictionaryControl;
            if (dict == null)
                return string.Empty;

            if (dict.Project != null)
                return dict.Project.Name;
            else
                return string.Empty;
        }

        /// <summary>
        /// Gets data types editor context name
        /// </summary>
        /// <returns></returns>
        private string GetDataTypesEditorContextName()
        {
            // Like the dictionary case, this returns the owning project's name, or empty when
            // there is none.
            StructModel editor = Context as StructModel;
            if (editor == null)
                return string.Empty;

            if (editor.Project != null)
                return editor.Project.Name;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns global defines context name
        /// </summary>
        /// <returns></returns>
        private string GetGlobalDefinesContextName()
        {
            // For the global defines context, the ProjectModel's own name is used.
            ProjectModel project = Context as ProjectModel;
            if (project != null)
                return project.Name;
            else
                return string.Empty;
        }
        #endregion
    }
}
