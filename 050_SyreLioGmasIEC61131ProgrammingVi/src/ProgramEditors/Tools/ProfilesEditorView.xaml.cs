/*
 * Shows a project's profiles as a tree and keeps the tree's selection in step with
 * ProfilesEditorViewModel. When the view model raises a "Selection" change, the view finds the
 * matching profile or variable node and selects it. In the other direction, loading, focus and
 * cell selection changes are all reported back through ViewModel.InvokeSelectionChanged. Variables
 * are added to a profile by dragging them from a dictionary control, which is held only through a
 * weak reference. Drops are refused while the owning project is connected. The view also supplies
 * a help key and a layout key so its layout can be saved per project.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Profiles;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.WPF.Utils;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.View.Properties;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// Interaction logic for ProfilesEditorView.xaml
    /// </summary>
    public partial class ProfilesEditorView : UserControl, IControlWithTitle, IHelpService, IStorableLayout, IDebuggingPresenter
    {
        #region Constructors

        /// <summary>
        /// Title is set before InitializeComponent, and the view model is attached after it, so the
        /// change handler is subscribed only once the tree exists.
        /// </summary>
        public ProfilesEditorView(ProfilesEditorViewModel viewModel)
        {
            this.Title = Properties.Resources.ProfilesEditorView_Profiles_Editor;
            InitializeComponent();
            ViewModel = viewModel;
        }

        #endregion

        #region Public Properties

        public string Title { get; set; }

        public ProfilesEditorViewModel ViewModel
        {
            get { return DataContext as ProfilesEditorViewModel; }
            // The handler is moved from the old view model to the new one. Without the
            // unsubscribe, a replaced view model would keep moving this tree's selection and keep
            // a reference to the view.
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                }
                DataContext = value;
                if (ViewModel != null)
                {
                    ViewModel.PropertyChanged += new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                }
            }
        }

        public ProfilesTreeGridModel TreeGrid
        {
            get
            {
                if (ViewModel == null)
                {
                    return null;
                }
                return ViewModel.ProfilesTreeGrid;
            }
        }

        /// <summary>
        /// Only "Selection" changes are handled. Item1 is a profile name and Item2 is a variable
        /// name. An empty profile name falls back to the first profile.
        /// </summary>
        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if((e != null) && (e.PropertyName == "Selection"))
            {
                Tuple<string, string> nameTuple = ViewModel.Selection;
                if(string.IsNullOrEmpty(nameTuple.Item1))
                {
                    SelectFirstProfile();
                }
                else
                {
                    SelectObject(nameTuple.Item1, nameTuple.Item2);
                }
            }
        }

        /// <summary>
        /// An empty or missing node list leaves the current selection unchanged.
        /// </summary>
        public void SelectFirstProfile()
        {
            if (ProfilesTree.Nodes != null && ProfilesTree.Nodes.Count > 0)
            {
                TreeNode firstProfileNode = ProfilesTree.Nodes.First();
                ProfilesTree.SelectedItem = firstProfileNode;
            }
        }

        /// <summary>
        /// Selects the first child of the first profile that has any children, and returns true. If
        /// no profile has children, it returns false and the selection is untouched.
        /// </summary>
        public bool SelectFirstVariable()
        {
            foreach (var firstProfileNode in ProfilesTree.Nodes.Where((TreeNode prfNode) => prfNode.Nodes != null && prfNode.Nodes.Count > 0))
            {
                TreeNode fistVariableNode = firstProfileNode.Nodes.First();
                ProfilesTree.SelectedItem = fistVariableNode;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A blank or whitespace varName selects the profile node itself. Otherwise the variable
        /// under that profile is selected. For example, SelectObject("motor") selects a profile
        /// named "Motor". If no node matches, the selection stays as it is.
        /// </summary>
        public void SelectObject(string prfName, string varName = "")
        {
            TreeNode nodeToSelect = String.IsNullOrWhiteSpace(varName) ? FindProfile(prfName) : FindVariable(prfName, varName);
            if(nodeToSelect != null)
            {
                ProfilesTree.SelectedItem = nodeToSelect;
            }
        }

        /// <summary>
        /// Only top-level nodes whose Tag is a ProfileTreeGridModel are checked. Names are compared
        /// case-insensitively with the invariant culture, and the first match wins.
        /// </summary>
        public TreeNode FindProfile(string prfName)
        {
            foreach(TreeNode node in ProfilesTree.Nodes)
            {
                ProfileTreeGridModel prfModel = node.Tag as ProfileTreeGridModel;
                if((prfModel != null) && string.Compare(prfModel.Name, prfName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the children of the matched profile are searched, so a variable with the same name
        /// in another profile is never returned.
        /// </summary>
        public TreeNode FindVariable(string prfName, string varName)
        {
            TreeNode prfNode = FindProfile(prfName);
            if(prfNode != null)
            {
                foreach(TreeNode varNode in prfNode.Nodes)
                {
                    ProfileVariableTreeGridModel varModel = varNode.Tag as ProfileVariableTreeGridModel;
                    if((varModel != null) && string.Compare(varModel.Name, varName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return varNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes the dictionary's context first. The result is null when there is no
        /// dictionary, when the refresh fails, or when the context is not a VariableModel.
        /// </summary>
        public VariableModel DictionaryContextVariable
        {
            get
            {
                if (Dictionary == null || !Dictionary.UpdateContext())
                {
                    return null;
                }
                return Dictionary.DictionaryContext as VariableModel;
            }
        }

        /// <summary>
        /// A weak reference, so this view never keeps a closed dictionary control alive. Once the
        /// control is collected, Dictionary returns null.
        /// </summary>
        WeakReference _dictionary;
        public DictionaryControl Dictionary
        {
            get
            {
                if (_dictionary == null || !_dictionary.IsAlive)
                {
                    return null;
                }
                return _dictionary.Target as DictionaryControl;
            }
            set
            {
                _dictionary = new WeakReference(value);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The selection is reported before the first profile is selected. Selecting the first
        /// profile is skipped when the tree is empty.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            InvokeSelectionChanged();

            SelectFirstProfile();
        }

        private void OnControlGotFocus(object sender, RoutedEventArgs e)
        {
            InvokeSelectionChanged();
        }

        private void OnSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            InvokeSelectionChanged();
        }

        /// <summary>
        /// All three UI events end here. The view passes itself so the view model can read the
        /// current selection from it.
        /// </summary>
        private void InvokeSelectionChanged()
        {
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.InvokeSelectionChanged(this);
        }

        #endregion

        #region IDebuggingPresenter implementation

        public void EnableDebugging(bool enableDebug)
        {
            if(ViewModel != null)
            {
                ViewModel.IsDebugMode = enableDebug;
            }
        }

        #endregion

        #region Drag & Drop

        /// <summary>
        /// Rules are checked in this order: a dictionary variable must exist, it must have a
        /// project, and that project must not be connected. Next, a variable already in a profile
        /// is rejected with an error. The drop target must resolve to a profile. Profiles are
        /// re-parsed only after AddToProfile succeeds; a failed add shows an error and changes
        /// nothing else.
        /// </summary>
        private void OnDropOccure(object sender, DragEventArgs e)
        {
            VariableModel variableToAdd = DictionaryContextVariable;
            if((variableToAdd == null) || (variableToAdd.Project == null) || variableToAdd.Project.IsProjectConnected)
            {
                return;
            }
            if(variableToAdd.IsProfileMember)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Properties.Resources.Variable_already_in_profile, variableToAdd.Name, variableToAdd.GetProfileName()), "EAS II");

                return;
            }
            Profile profileToAddTo = GetProfileFromDragArgs(e);
            if(profileToAddTo == null)
            {
                return;
            }
            if(!variableToAdd.AddToProfile(profileToAddTo, true))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Properties.Resources.Variable_cannot_be_added_to_Profile, variableToAdd.Name, profileToAddTo.Name), "EAS II");
                return;
            }
            variableToAdd.Project.ParseProfiles(true);
        }

        /// <summary>
        /// Marking the event handled keeps the Move or None effect chosen here from being
        /// overridden further up the tree.
        /// </summary>
        private void OnDragOverOccure(object sender, DragEventArgs e)
        {
            e.Effects = CanDropData() ? DragDropEffects.Move : DragDropEffects.None;

            e.Handled = true;
        }

        /// <summary>
        /// Applies the same conditions as the drop handler apart from the profile-membership check.
        /// A variable already in a profile therefore still shows a Move cursor and is rejected only
        /// on drop.
        /// </summary>
        public bool CanDropData()
        {
            if(Dictionary == null)
            {
                return false;
            }
            if(Dictionary.Project == null)
            {
                return false;
            }
            if(Dictionary.Project.IsProjectConnected)
            {
                return false;
            }
            if(DictionaryContextVariable == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks up from the element under the cursor to its TreeListItem, then maps the row's tag
        /// to a profile. Profile rows and variable rows carry the profile directly. A field row
        /// reaches it through its variable's GetProfile. Any other tag gives null.
        /// </summary>
        static Profile GetProfileFromDragArgs(DragEventArgs e)
        {
            TreeListItem sourceItem = (e.OriginalSource as FrameworkElement).FindParent<TreeListItem>();
            if((sourceItem == null) || (sourceItem.Node == null) || (sourceItem.Node.Tag == null))
            {
                return null;
            }
            ProfilesTreeGridBase tag = sourceItem.Node.Tag as ProfilesTreeGridBase;
            if(tag is ProfileTreeGridModel)
            {
                return (tag as ProfileTreeGridModel).Profile;
            }
            if(tag is ProfileVariableTreeGridModel)
            {
                return (tag as ProfileVariableTreeGridModel).Profile;
            }
            if(tag is ProfileFieldTreeGridModel)
            {
                return (tag as ProfileFieldTreeGridModel).Variable.GetProfile();
            }
            return null;
        }

        #endregion

        #region IHelpService Members

        public const string HelpLink = "PROFILES_EDITOR";

        public string HelpKey
        {
            get { return ProgrammingModel.PrintHelpKeyForIEC(HelpLink); }
        }

        #endregion

        #region IStorableLayout Members

        /// <summary>
        /// The key is built from the project name, for example "Demo.@Profiles" for a project named
        /// Demo. It is empty when there is no project.
        /// </summary>
        public string Key
        {
            get 
            {
                if (ViewModel.Project == null)
                {
                    return string.Empty;
                }
                return string.Format("{0}.{1}", ViewModel.Project.Name, "@Profiles"); 
            }
        }

        public string Value
        {
            get { return string.Format("{0}", "@Profiles"); }
        }

        /// <summary>
        /// Value is a constant, so whether the layout can be stored depends only on Key, that is,
        /// on a project being present.
        /// </summary>
        public bool IsStorable
        {
            get { return !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Value); }
        }

        #endregion
    }
}
