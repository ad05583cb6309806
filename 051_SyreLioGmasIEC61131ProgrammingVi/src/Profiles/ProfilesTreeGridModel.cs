using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Profiles
{
    /// <summary>
    /// The tree of the profiles editor: each profile of the project, under it the variables that
    /// are its members, under each variable its profile fields.
    /// </summary>
    public class ProfilesTreeGridModel : ITreeGridModel, INotifyPropertyChanged
    {
        private TreeNode selectedItem;
        private ProfileTreeGridModel selectedProfile;
        private ProfileVariableTreeGridModel selectedVariable;

        public ProfilesTreeGridModel(ProjectModel project)
        {
            Children = new ObservableCollection<ProfileTreeGridModel>();
            if (project != null)
            {
                Refresh(project.Profiles);
            }
        }

        public ObservableCollection<ProfileTreeGridModel> Children { get; private set; }

        /// <summary>
        /// True when any profile holds a variable.
        /// </summary>
        public bool HasVariables
        {
            get { return Children.Any(profileNode => profileNode.HasVariables); }
        }

        /// <summary>
        /// The tree row selected in the view. A profile row selects that profile; a variable or
        /// field row selects its variable and the profile that holds it.
        /// </summary>
        public TreeNode SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                object tag = value == null ? null : value.Tag;
                var fieldNode = tag as ProfileFieldTreeGridModel;
                var variable = fieldNode != null ? fieldNode.Parent : tag as ProfileVariableTreeGridModel;
                SelectedVariable = variable;
                SelectedProfile = variable != null ? variable.Parent : tag as ProfileTreeGridModel;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ProfileTreeGridModel SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                selectedProfile = value;
                OnPropertyChanged("SelectedProfile");
            }
        }

        public ProfileVariableTreeGridModel SelectedVariable
        {
            get { return selectedVariable; }
            set
            {
                selectedVariable = value;
                OnPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Rebuilds the rows from the profiles; the selected profile and variable are kept by name.
        /// </summary>
        public void Refresh(Model.Profiles profiles)
        {
            string profileName = SelectedProfile != null ? SelectedProfile.Name : null;
            string variableName = SelectedVariable != null ? SelectedVariable.Name : null;

            foreach (var profileNode in Children)
            {
                profileNode.Clear();
            }
            Children.Clear();

            if (profiles != null)
            {
                foreach (var profile in profiles.Values)
                {
                    Children.Add(new ProfileTreeGridModel(profile));
                }
            }

            ProfileTreeGridModel profileToSelect = Children.FirstOrDefault(p => p.Name == profileName);
            SelectedProfile = profileToSelect;
            SelectedVariable = profileToSelect == null ? null : profileToSelect.Children.FirstOrDefault(v => v.Name == variableName);
            OnPropertyChanged("Children");
            OnPropertyChanged("HasVariables");
        }

        #region ITreeGridModel

        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
                return Children;

            var profileNode = parent as ProfileTreeGridModel;
            if (profileNode != null)
                return profileNode.Children;

            var variableNode = parent as ProfileVariableTreeGridModel;
            return variableNode != null ? variableNode.Children : null;
        }

        public bool HasChildren(object parent)
        {
            if (parent == null)
                return true;

            var profileNode = parent as ProfileTreeGridModel;
            if (profileNode != null)
                return profileNode.HasChildren();

            var variableNode = parent as ProfileVariableTreeGridModel;
            return variableNode != null && variableNode.Children.Count > 0;
        }

        public bool InitialExpanded(object parent)
        {
            return parent is ProfileTreeGridModel;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A profile row; its children are the profile's variables.
    /// </summary>
    public class ProfileTreeGridModel : ProfilesTreeGridBase
    {
        public ProfileTreeGridModel(Profile profile)
            : base(profile.Name)
        {
            Profile = profile;
            Children = new ObservableCollection<ProfileVariableTreeGridModel>();
            if (profile.Variables != null)
            {
                foreach (var variable in profile.Variables.Values)
                {
                    Children.Add(new ProfileVariableTreeGridModel(this, variable));
                }
            }
        }

        public Profile Profile { get; private set; }

        public ObservableCollection<ProfileVariableTreeGridModel> Children { get; private set; }

        public bool HasVariables
        {
            get { return Children.Count > 0; }
        }

        public bool HasChildren()
        {
            return Children.Count > 0;
        }

        public override void Clear()
        {
            foreach (var variableNode in Children)
            {
                variableNode.Clear();
            }
            Children.Clear();
        }

        /// <summary>
        /// Opens the database variable selector; 0 when nothing was chosen.
        /// </summary>
        public static uint ShowVariableSelector(ProjectModel project)
        {
            return AddVariableToProfileIECCommand.ShowVariableSelector(project);
        }

        /// <summary>
        /// Adds the variable with this ID to the profile with the profile's default field values.
        /// False, after an error message, when the variable is unknown, already in a profile or
        /// cannot be added.
        /// </summary>
        public static bool GetValue(Profile profile, ProjectModel project, uint variableKey)
        {
            var variable = VariableModel.FindVariable(variableKey, project);
            if (variable == null)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Invalid_variable_ID, variableKey), "EAS II");
                return false;
            }

            if (variable.IsProfileMember)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Variable_already_in_profile, variable.Name, variable.GetProfileName()), "EAS II");
                return false;
            }

            if (!variable.AddToProfile(profile))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.ProfilesEditorViewModel_OnAddVariable_Profile_cannot_add_variable, profile.Name, variable.Name), "EAS II");
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A variable row of a profile: its value is the initial value, or the live value while
    /// debugging; its children are the variable's profile fields.
    /// </summary>
    public class ProfileVariableTreeGridModel : ProfilesTreeGridBase
    {
        public ProfileVariableTreeGridModel(ProfileTreeGridModel parent, VariableModel variable)
            : base(variable.Name, GetInitValue(variable), variable.Description)
        {
            Parent = parent;
            Variable = variable;
            Children = new ObservableCollection<ProfileFieldTreeGridModel>();

            var fields = variable.GetProfileFields();
            if (Profile != null && Profile.Fields != null)
            {
                foreach (var field in Profile.Fields.Values)
                {
                    string value;
                    if (fields == null || !fields.TryGetValue(field.Name, out value))
                    {
                        value = field.VarDefValue;
                    }
                    Children.Add(new ProfileFieldTreeGridModel(this, field, value));
                }
            }
        }

        public ProfileTreeGridModel Parent { get; private set; }

        public VariableModel Variable { get; private set; }

        public Profile Profile
        {
            get { return Parent != null ? Parent.Profile : null; }
        }

        public ObservableCollection<ProfileFieldTreeGridModel> Children { get; private set; }

        public override void Clear()
        {
            Children.Clear();
        }

        public static string GetInitValue(VariableModel variable)
        {
            return variable == null ? string.Empty : variable.VariableInitValue;
        }
    }

    /// <summary>
    /// A profile field of a variable. An edited value is written to the variable's profile fields.
    /// </summary>
    public class ProfileFieldTreeGridModel : ProfilesTreeGridBase
    {
        public ProfileFieldTreeGridModel(ProfileVariableTreeGridModel parent, ProfileField field, string value)
            : base(field.Name, value, field.GetFieldDescriptions())
        {
            Parent = parent;
            Field = field;
            PropertyChanged += OnValueChanged;
        }

        public ProfileVariableTreeGridModel Parent { get; private set; }

        public ProfileField Field { get; private set; }

        public VariableModel Variable
        {
            get { return Parent.Variable; }
        }

        public override void Clear()
        {
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value" || IsReadOnly)
                return;

            var variable = Variable;
            if (variable.ProfileFields == null)
            {
                variable.GetProfileFields();
            }
            variable.ProfileFields[Name] = Value;
            variable.SetProfileFields();
        }
    }
}
