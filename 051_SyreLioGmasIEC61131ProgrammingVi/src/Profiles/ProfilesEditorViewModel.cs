/*
 * Drives a profiles editor: it holds weak links to a tool model and a project, builds a
 * ProfilesTreeGridModel from the project, and offers three commands that add a variable to the
 * selected profile, remove the selected variable, or empty the selected profile. Each command is
 * enabled only while the project exists, is neither read-only nor connected, and the tree has the
 * needed selection; after a successful change it calls ParseProfiles(true) on the project. When a
 * connected project is assigned, debug mode subscribes the tree's variables and a 100 ms
 * dispatcher timer copies their live values into the tree nodes. Leaving debug mode stops the
 * timer and restores initial values and editable fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using SyreLio.Core.WPF.ControlHost;
using GalaSoft.MvvmLight.Command;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Profiles
{
    public class ProfilesEditorViewModel : INotifyPropertyChanged
    {
        #region consts, vars & ctors

        /// <summary>
        /// Tick period of the live-value timer in milliseconds; StartRuntimeTimer passes it as the
        /// millisecond part of a TimeSpan, so 100 gives about ten reads per second.
        /// </summary>
        private const int RuntimeTimeout = 100;
        /// <summary>
        /// Backing field for IsDebugMode; only that property's setter starts or stops live-value
        /// reading.
        /// </summary>
        private bool _isDebugMode;
        /// <summary>
        /// Held weakly so this view model does not keep the tool model alive; ToolModel returns
        /// null once the target has been collected.
        /// </summary>
        private WeakReference _toolModel;
        /// <summary>
        /// Weak like _toolModel; assigning through Project also rebuilds the tree and resets debug
        /// mode.
        /// </summary>
        private WeakReference _project;
        private ProfilesTreeGridModel _profilesTreeGridModel;

        private RelayCommand _addVariableCommand;
        private RelayCommand _removeVariableCommand;
        private RelayCommand _removeAllVariablesCommand;

        /// <summary>
        /// Item1 is a profile name and Item2 a variable name; SelectFirstProfile uses two empty
        /// strings, and SelectProfile leaves Item2 empty.
        /// </summary>
        private Tuple<string, string> _selection;
        /// <summary>
        /// Non-null only between StartRuntimeTimer and StopRuntimeTimer.
        /// </summary>
        private DispatcherTimer runtimeTimer;

        /// <summary>
        /// ToolModel is assigned before Project, and the Project setter already builds the tree and
        /// sets IsDebugMode, so a connected project with variables can start the timer during this
        /// constructor.
        /// </summary>
        public ProfilesEditorViewModel(ProgrammingModel tool, ProjectModel project)
        {
            this.ToolModel = tool;
            this.Project = project;
            this.Selection = new Tuple<string, string>(string.Empty, string.Empty);

            this.AddVariableCommand =
                new RelayCommand(this.OnAddVariable,
                                 this.CanAddVariable);
            this.RemoveVariableCommand =
                new RelayCommand(this.OnRemoveVariable,
                                 this.CanRemoveVariable);
            this.RemoveAllVariablesCommand =
                new RelayCommand(this.OnRemoveAllVariables,
                                 this.CanRemoveAllVariables);
        }

        #endregion

        #region properties

        public ProgrammingModel ToolModel
        {
            get
            {
                // A null field means the tool model was never set or was set to null, and a dead
                // target means it was collected; both cases return null.
                if ((this._toolModel == null) || (!this._toolModel.IsAlive))
                {
                    return null;
                }
                return this._toolModel.Target as ProgrammingModel;
            }
            set
            {
                // Null is stored as a null field rather than a WeakReference to null, so the
                // getter's first check catches it.
                this._toolModel = (null == value) ? null : new WeakReference(value);
                this.OnPropertyChanged("ToolModel");
            }
        }

        public ProjectModel Project
        {
            get
            {
                if ((this._project == null) || (!this._project.IsAlive))
                {
                    return null;
                }
                return this._project.Target as ProjectModel;
            }
            set
            {
                // The tree is replaced before IsDebugMode is set because that setter reads
                // ProfilesTreeGrid to decide whether to subscribe and start the timer; the reverse
                // order would test the old tree.
                if (value != null)
                {
                    this._project = new WeakReference(value);
                    this.ProfilesTreeGrid = new ProfilesTreeGridModel(value);
                    // IsProjectConnected is read once here; IsDebugMode does not follow later
                    // connection changes by itself.
                    this.IsDebugMode = value.IsProjectConnected;
                }
                else
                {
                    this._project = null;
                    this.ProfilesTreeGrid = null;
                    // Clearing debug mode stops the timer; ResetValuesToInitial then returns early
                    // because the tree is already null.
                    this.IsDebugMode = false;
                }
                this.OnPropertyChanged("Project");
                // Profiles is derived from Project, so its change is announced here as well.
                this.OnPropertyChanged("Profiles");
            }
        }

        /// <summary>
        /// Null when Project is unset or its target has been collected.
        /// </summary>
        public Model.Profiles Profiles => (this.Project != null) ? this.Project.Profiles : null;

        public bool IsDebugMode
        {
            get
            {
                return this._isDebugMode;
            }
            set
            {
                // The value is stored and announced even when unchanged, so setting true again
                // repeats the subscription and restarts the timer.
                this._isDebugMode = value;
                this.OnPropertyChanged("IsDebugMode");

                if (this.IsDebugMode)
                {
                    // Entering debug mode with no tree or no variables stores the flag but starts
                    // nothing; the timer stays stopped until IsDebugMode is set again.
                    if ((this.ProfilesTreeGrid != null) && (this.ProfilesTreeGrid.HasVariables))
                    {
                        this.SubscribeToNotification();
                        this.StartRuntimeTimer();
                    }
                }
                else
                {
                    // The timer is stopped before values are reset so no later tick replaces the
                    // restored initial values.
                    this.StopRuntimeTimer();
                    this.ResetValuesToInitial();
                }
            }
        }

        private void StartRuntimeTimer()
        {
            // Stopping any existing timer first means repeated calls leave one running timer
            // rather than several.
            this.StopRuntimeTimer();
            // A DispatcherTimer raises Tick on its dispatcher's thread, so ReadRuntimeValues can
            // update the bound tree nodes directly.
            this.runtimeTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, RuntimeTimeout)
            };
            this.runtimeTimer.Tick += (sender, e) => { this.ReadRuntimeValues(); };
            this.runtimeTimer.Start();
        }

        private void StopRuntimeTimer()
        {
            if (this.runtimeTimer == null)
            {
                return;
            }
            this.runtimeTimer.Stop();
            // Null marks that no timer is running, so calling StopRuntimeTimer again is a no-op
            // and StartRuntimeTimer always builds a fresh timer.
            this.runtimeTimer = null;
        }

        /// <summary>
        /// Dereferences ProfilesTreeGrid directly; the IsDebugMode setter checks it for null first.
        /// Each variable is subscribed and its field rows are made read-only while live values are
        /// shown, and ResetValuesToInitial turns that flag back off.
        /// </summary>
        private void SubscribeToNotification()
        {
            if (!this.ProfilesTreeGrid.HasVariables)
            {
                return;
            }

            foreach (ProfileTreeGridModel profileNode in this.ProfilesTreeGrid.Children)
            {
                if (!profileNode.HasVariables)
                {
                    continue;
                }

                foreach (ProfileVariableTreeGridModel variableNode in profileNode.Children)
                {
                    variableNode.Variable.SubscribeToNotification();
                    foreach (ProfileFieldTreeGridModel fieldNode in variableNode.Children)
                    {
                        fieldNode.IsReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every timer tick, copying each variable's current VariableValue into its node so
        /// the grid shows the latest reading.
        /// </summary>
        private void ReadRuntimeValues()
        {
            foreach (ProfileTreeGridModel profileNode in this.ProfilesTreeGrid.Children)
            {
                if (!profileNode.HasChildren())
                {
                    continue;
                }

                foreach (ProfileVariableTreeGridModel variableNode in profileNode.Children)
                {
                    variableNode.Value = variableNode.Variable.VariableValue;
                }
            }
        }

        /// <summary>
        /// Undoes the display side of debug mode: each variable node gets GetInitValue for its
        /// variable, and its field rows become editable again.
        /// </summary>
        private void ResetValuesToInitial()
        {
            if ((this.ProfilesTreeGrid == null) || (!this.ProfilesTreeGrid.HasVariables))
            {
                return;
            }

            foreach (ProfileTreeGridModel profileNode in this.ProfilesTreeGrid.Children)
            {
                if (!profileNode.HasVariables)
                {
                    continue;
                }

                foreach (ProfileVariableTreeGridModel variableNode in profileNode.Children)
                {
                    variableNode.Value = ProfileVariableTreeGridModel.GetInitValue(variableNode.Variable);
                    foreach (ProfileFieldTreeGridModel fieldNode in variableNode.Children)
                    {
                        fieldNode.IsReadOnly = false;
                    }
                }
            }
        }

        public ProfilesTreeGridModel ProfilesTreeGrid
        {
            get { return this._profilesTreeGridModel; }
            set
            {
                this._profilesTreeGridModel = value;
                this.OnPropertyChanged("ProfilesTreeGrid");
            }
        }

        /// <summary>
        /// Does nothing when there is no tree or no profiles; otherwise it refreshes the tree in
        /// place, then re-queries the commands because their Can methods read the tree's selected
        /// profile and variable.
        /// </summary>
        public void RefreshProfiles()
        {
            if ((this.ProfilesTreeGrid == null) || (this.Profiles == null))
            {
                return;
            }

            this.ProfilesTreeGrid.Refresh(this.Profiles);
            this.RaiseCommandsCanExecute();
        }

        /// <summary>
        /// Forwards the control to the tool model's FireChangeContext; it does nothing when the
        /// tool model is gone or the control is null.
        /// </summary>
        public void InvokeSelectionChanged(object control)
        {
            if ((this.ToolModel == null) || (control == null))
            {
                return;
            }

            this.ToolModel.FireChangeContext(control);
        }

        /// <summary>
        /// Uses the same empty pair that the constructor sets as the initial Selection.
        /// </summary>
        public void SelectFirstProfile()
        {
            this.Selection = new Tuple<string, string>(string.Empty, string.Empty);
        }

        public void SelectProfile(string prfName)
        {
            this.Selection = new Tuple<string, string>(prfName, string.Empty);
        }

        /// <summary>
        /// Each Select method replaces the whole tuple, so the Selection setter raises a change
        /// even when the names are the same.
        /// </summary>
        public void SelectProfileVariable(string prfName, string varName)
        {
            this.Selection = new Tuple<string, string>(prfName, varName);
        }

        public Tuple<string, string> Selection
        {
            get
            {
                return this._selection;
            }

            // Only this class and its subclasses can change Selection, and this class does so only
            // through the Select methods.
            protected set
            {
                this._selection = value;
                this.OnPropertyChanged("Selection");
            }
        }

        #endregion

        #region commands
        
        /// <summary>
        /// Makes bound controls call CanAddVariable, CanRemoveVariable and CanRemoveAllVariables
        /// again; this is needed after anything those checks read changes, such as the tree's
        /// selection.
        /// </summary>
        public void RaiseCommandsCanExecute()
        {
            this.AddVariableCommand.RaiseCanExecuteChanged();
            this.RemoveVariableCommand.RaiseCanExecuteChanged();
            this.RemoveAllVariablesCommand.RaiseCanExecuteChanged();
        }

        #region AddVariable

        public GalaSoft.MvvmLight.Command.RelayCommand AddVariableCommand
        {
            get { return this._addVariableCommand; }
            set
            {
                this._addVariableCommand = value;
                this.OnPropertyChanged("AddVariableCommand");
            }
        }

        /// <summary>
        /// Enabled only for an editable, disconnected project whose tree has a selected profile
        /// with a non-null Profile.
        /// </summary>
        private bool CanAddVariable()
        {
            if (this.Project == null)
            {
                return false;
            }

            if ((this.Project.ReadOnly) ||
                (this.Project.IsProjectConnected))
            {
                return false;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the variable selector, adds the chosen key to the selected profile through
        /// GetValue, then reparses the project's profiles. A key of 0 from the selector, or false
        /// from GetValue, ends the action without a reparse.
        /// </summary>
        private void OnAddVariable()
        {
            if (this.Project == null)
            {
                return;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null))
            {
                return;
            }

            // show variable sellection dialog
            uint variableKey = ProfileTreeGridModel.ShowVariableSelector(this.Project);
            if (variableKey == 0u)
            {
                return;
            }

            // add variable to profile
            if (!ProfileTreeGridModel.GetValue(this.ProfilesTreeGrid.SelectedProfile.Profile, this.Project, variableKey))
            {
                return;
            }

            // refresh profiles
            this.Project.ParseProfiles(true);
        }

        #endregion

        #region RemoveVariable

        public RelayCommand RemoveVariableCommand
            {
            get { return this._removeVariableCommand; }
            set
            {
                this._removeVariableCommand = value;
                this.OnPropertyChanged("RemoveVariableCommand");
            }
        }

        /// <summary>
        /// Besides the checks shared with CanAddVariable, it needs a selected variable whose
        /// IsProfileMember is true; a selected variable that is not a member leaves the command
        /// disabled.
        /// </summary>
        private bool CanRemoveVariable()
        {
            if (this.Project == null)
            {
                return false;
            }

            if ((this.Project.ReadOnly) ||
                (this.Project.IsProjectConnected))
            {
                return false;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null))
            {
                return false;
            }

            if ((this.ProfilesTreeGrid.SelectedVariable == null) ||
                (this.ProfilesTreeGrid.SelectedVariable.Variable == null))
            {
                return false;
            }

            return this.ProfilesTreeGrid.SelectedVariable.Variable.IsProfileMember;
        }

        /// <summary>
        /// Asks for confirmation, naming the variable and the profile; a declined question changes
        /// nothing. On success the profiles are reparsed, and if RemoveFromProfile returns false an
        /// error naming both is shown instead.
        /// </summary>
        private void OnRemoveVariable()
        {
            if (this.Project == null)
            {
                return;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null))
            {
                return;
            }

            if ((this.ProfilesTreeGrid.SelectedVariable == null) ||
                (this.ProfilesTreeGrid.SelectedVariable.Variable == null))
            {
                return;
            }

            if (!MessageModelHelper.ShowQuestionMessage(string.Format(Resources.Do_you_want_to_remove_Variable_from_Profile,
                                                                      this.ProfilesTreeGrid.SelectedVariable.Variable.Name,
                                                                      this.ProfilesTreeGrid.SelectedProfile.Profile.Name),
                                                        Resources.Remove_Variable_from_Profile))
            {
                return;
            }

            // remove variable form Profile
            if (this.ProfilesTreeGrid.SelectedVariable.Variable.RemoveFromProfile())
            {
                // refresh profiles
                this.Project.ParseProfiles(true);
                return;
            }
            MessageModelHelper.ShowErrorMessage(string.Format(Resources.Cannot_remove_Variable_from_Profile,
                                                              this.ProfilesTreeGrid.SelectedVariable.Variable.Name,
                                                              this.ProfilesTreeGrid.SelectedProfile.Profile.Name),
                                                              "EAS II");
        }

        #endregion

        #region RemoveAllVariable

        public RelayCommand RemoveAllVariablesCommand
        {
            get { return this._removeAllVariablesCommand; }
            set
            {
                this._removeAllVariablesCommand = value;
                this.OnPropertyChanged("RemoveAllVariablesCommand");
            }
        }

        /// <summary>
        /// Also disabled when the selected profile's Variables is null or empty, so an empty
        /// profile cannot be cleared again.
        /// </summary>
        private bool CanRemoveAllVariables()
        {
            if (this.Project == null)
            {
                return false;
            }

            if ((this.Project.ReadOnly) ||
                (this.Project.IsProjectConnected))
            {
                return false;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile.Variables == null))
            {
                return false;
            }

            return this.ProfilesTreeGrid.SelectedProfile.Profile.Variables.Count > 0;
        }

        /// <summary>
        /// Unlike OnAddVariable and OnRemoveVariable, it checks ReadOnly and IsProjectConnected
        /// itself before asking. RemoveAll's result decides between a reparse and an error message.
        /// </summary>
        private void OnRemoveAllVariables()
        {
            if ((this.Project == null) ||
                (this.Project.ReadOnly) ||
                (this.Project.IsProjectConnected))
            {
                return;
            }

            if ((this.ProfilesTreeGrid == null) ||
                (this.ProfilesTreeGrid.SelectedProfile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile == null) ||
                (this.ProfilesTreeGrid.SelectedProfile.Profile.Variables == null))
            {
                return;
            }

            if (!MessageModelHelper.ShowQuestionMessage(string.Format(Resources.Do_you_want_to_remove_all_Variables_from_Profile,
                                                                      this.ProfilesTreeGrid.SelectedProfile.Profile.Name),
                                                        Resources.Remove_all_Variables_from_Profile))
            {
                return;
            }

            // remove variables form Profile
            if (this.ProfilesTreeGrid.SelectedProfile.Profile.RemoveAll())
            {
                // refresh profiles
                this.Project.ParseProfiles(true);
                return;
            }
            MessageModelHelper.ShowErrorMessage(string.Format(Resources.Cannot_remove_all_Variables_from_Profile,
                                                              this.ProfilesTreeGrid.SelectedProfile.Profile.Name),
                                                              "EAS II");
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
