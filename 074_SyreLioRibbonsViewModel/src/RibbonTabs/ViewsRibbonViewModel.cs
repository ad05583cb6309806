/*
 * Drives a ribbon tab that picks tool layouts and moves or assigns tools among a perspective's
 * panels. Setting the current perspective moves the LayoutChanged subscription to it, and each
 * layout change passes the layout to the button model and picks a new view when the selected one
 * no longer fits. Selecting a view finds the main view whose other views contain it, makes it that
 * main view's displayed view and runs the set-layout action. Selecting a main view in turn selects
 * its displayed view. The checkbox count from the button model enables Assign for one box or Move
 * for two, and a toolset change refills the list of tools that can be assigned.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs {
    #region

    using System.Collections.Generic;
    using System.Linq;
    using Core.ViewModel;
    using GalaSoft.MvvmLight.Command;
    using Perspectives.Action;
    using PerspectiveButtonPanels;
    using Perspectives.Model;
    using Properties;
    using System.Collections.ObjectModel;
    using System;
    using SyreLio.Core.UI.ToolContainer;
    using SyreLio.Main.Model;
    using Controller.Action;
    #endregion

    /// <summary>
    /// ViewModel for PerspectiveRibbonTab
    /// </summary>
    public class ViewsRibbonViewModel : RibbonViewModelBase {
        #region Private Fields

        /// <summary>
        /// Holds the panel checkboxes; its count event sets which of Assign and Move is enabled,
        /// and its selected indexes become the targets of those commands.
        /// </summary>
        private PrespectiveButtonModel _prespectiveButtonModel;

        /// <summary>
        /// Changed only through CurrentPerspective, so the LayoutChanged handler always follows the
        /// perspective held here.
        /// </summary>
        private IPerspective _perspective;
        /// <summary>
        /// The view selection methods read this without a null check, so it must be set before a
        /// view is selected or a reset runs.
        /// </summary>
        private List<MainViewVM> _displayViews;
        private ViewVM _selectedView;
        private MainViewVM _mainSelectedView;

        private bool _moveButtonIsEnabled;
        private bool _assignButtonIsEnabled;

        private string _toolAssignmentText;
        private string _toolAssignmentToolTip;
        private ToolID_Text _selectedToolAssignment;
        private ObservableCollection<ToolID_Text> _toolAssignmentItems;
        #endregion

        #region Properties

        public PrespectiveButtonModel PrespectiveButtonModel {
            get
            {
                return _prespectiveButtonModel;
            }

            set
            {
                _prespectiveButtonModel = value;
                OnPropertyChanged("PrespectiveButtonModel");
            }
        }

        public IPerspective CurrentPerspective {
            get
            {
                return _perspective;
            }

            set
            {
                //Unsubscribe from old perspective
                if (_perspective != null) {
                    // Detaching first stops the old perspective from calling LayoutChanged on this
                    // object after a switch.
                    _perspective.LayoutChanged -= LayoutChanged;
                }

                _perspective = value;

                //Subscribe to new perspective
                if (_perspective != null) {
                    _perspective.LayoutChanged += LayoutChanged;
                }

                // Runs only for a non-null value, since PerspectiveChanged reads
                // CurrentPerspective.ToolLayout.
                if (_perspective != null) {
                    PerspectiveChanged();
                }
            }
        }

        public List<MainViewVM> DisplayViews {
            get
            {
                return _displayViews;
            }

            set
            {
                _displayViews = value;
                OnPropertyChanged("DisplayViews");
            }
        }

        public ViewVM SelectedView {
            get
            {
                return _selectedView;
            }

            set
            {
                // Without this guard the two selections would loop. Setting SelectedView to v sets
                // MainSelectedView to the owning main view m, whose setter assigns m.DisplayView
                // (now v) back to SelectedView, and the guard stops there.
                if (_selectedView != value) {
                    _selectedView = value;
                    OnSelectedViewChanged();
                    OnPropertyChanged("SelectedView");
                }
            }
        }

        public MainViewVM MainSelectedView {
            get
            {
                return _mainSelectedView;
            }

            set
            {
                // Same guard on this side; a new main view selects its DisplayView, which can be
                // null and then clears the selection.
                if (_mainSelectedView != value) {
                    _mainSelectedView = value;
                    OnMainSelectedViewChanged();
                    OnPropertyChanged("MainSelectedView");
                }
            }
        }

        public bool MoveButtonIsEnabled {
            get
            {
                return _moveButtonIsEnabled;
            }

            set
            {
                _moveButtonIsEnabled = value;
                OnPropertyChanged("MoveButtonIsEnabled");
            }
        }

        public bool AssignButtonIsEnabled {
            get
            {
                return _assignButtonIsEnabled;
            }

            set
            {
                _assignButtonIsEnabled = value;
                OnPropertyChanged("AssignButtonIsEnabled");
            }
        }

        private bool _layoutButtonsIsEnabled = true;
        public bool LayoutButtonsIsEnabled
        {
            get { return _layoutButtonsIsEnabled; }
            set
            {
                _layoutButtonsIsEnabled = value;
                OnPropertyChanged("LayoutButtonsIsEnabled");
            }
        }

        public string ToolAssignmentText {
            get
            {
                return _toolAssignmentText;
            }

            set
            {
                _toolAssignmentText = value;
                // The tool tip is updated before this property's own change is raised.
                OnToolAssignmentTextChanged();
                OnPropertyChanged("ToolAssignmentText");
            }
        }

        public string ToolAssignmentToolTip {
            get
            {
                return _toolAssignmentToolTip;
            }

            set
            {
                _toolAssignmentToolTip = value;
                OnPropertyChanged("ToolAssignmentToolTip");
            }
        }

        public ToolID_Text SelectedToolAssignment {
            get
            {
                return _selectedToolAssignment;
            }

            set
            {
                _selectedToolAssignment = value;
                OnPropertyChanged("SelectedToolAssignment");
            }
        }
        public ObservableCollection<ToolID_Text> ToolAssignmentItems {
            get
            {
                return _toolAssignmentItems;
            }

            set
            {
                _toolAssignmentItems = value;
                OnPropertyChanged("ToolAssignmentItems");
            }
        }
        #endregion

        #region Commands

        public RelayCommand ResetCommand { get; set; }
        public RelayCommand MoveCommand { get; set; }
        public RelayCommand AssignmentCommand { get; set; }
        #endregion


        #region Constructors
        public ViewsRibbonViewModel() {
            //Init Commands
            ResetCommand = new RelayCommand(ResetExec);
            MoveCommand = new RelayCommand(MoveExec);
            AssignmentCommand = new RelayCommand(AssignmentExec);

            //Init Lists
            PrespectiveButtonModel = new PrespectiveButtonModel();
            // Each change in the checked count reaches ChangeButtonsEnabledBySelectedButtons.
            PrespectiveButtonModel.OnSelectedCheckBoxChanged += ChangeButtonsEnabledBySelectedButtons;
            ToolAssignmentItems = new ObservableCollection<ToolID_Text>();

        }

        #endregion

        #region Methods

        private void OnSelectedViewChanged() {
            if (SelectedView != null) {
                // Uses the first main view that lists the selection among its OtherViews; if none
                // does, MainSelectedView stays as it was but the layout is still applied below.
                var mainview = DisplayViews.FirstOrDefault(x => x.OtherViews != null && x.OtherViews.Contains(SelectedView));
                if (mainview != null) {
                    mainview.DisplayView = SelectedView;
                    MainSelectedView = mainview;
                }
                // The chosen view's layout is applied through the shared action repository, even
                // when no main view matched.
                SetLayoutAction setLayoutAction = ActionsRepository.Instance.GetIAction(typeof (SetLayoutAction)) as SetLayoutAction;
                setLayoutAction.Execute(SelectedView.Layout);
            }
        }

        private void OnMainSelectedViewChanged() {

            // Selecting the displayed view also applies its layout through OnSelectedViewChanged.
            SelectedView = MainSelectedView.DisplayView;
        }

        private void ChangeButtonsEnabledBySelectedButtons(int countSelectedCheckboxes)
        {
            // One box enables only Assign and two boxes only Move; zero or three or more disable
            // both.
            if (countSelectedCheckboxes == 1)
            {
                AssignButtonIsEnabled = true;
                MoveButtonIsEnabled = false;
            }
            else if(countSelectedCheckboxes == 2)
            {
                AssignButtonIsEnabled = false;
                MoveButtonIsEnabled = true;
            }
            else
            {
                AssignButtonIsEnabled = false;
                MoveButtonIsEnabled = false;
            }
        }

        private void ResetExec()
        {
            var resetAction = ActionsRepository.Instance.GetIAction(typeof(ResetPerspectiveAction));
            resetAction.Execute();
            ResetSelectedView();
        }

        private void MoveExec()
        {
            // Move needs exactly two checked panels; their two indexes are passed to
            // MoveToolsetsAction as the pair to swap.
            if (PrespectiveButtonModel.GetSelectedCheckBox().Count == 2)
            {
                var moveToolsetsAction =
                    (MoveToolsetsAction)
                        (ActionsRepository.Instance.GetIAction(typeof (MoveToolsetsAction)));
                moveToolsetsAction.Execute(new SwapedIndexes(PrespectiveButtonModel.GetSelectedCheckBox()[0], PrespectiveButtonModel.GetSelectedCheckBox()[1]));
            }
        }

        private void AssignmentExec()
        {
            // Assign needs exactly one checked panel, and its index is the target of the tool.
            if (PrespectiveButtonModel.GetSelectedCheckBox().Count == 1)
            {
                // The warning appears when no tool is selected or the text matches no item's
                // ToString(); otherwise the assign action runs with SelectedToolAssignment.
                if(SelectedToolAssignment == null || ToolAssignmentText != string.Empty)
                {
                    // Typed text that matches no item's ToString(), for example a tool name
                    // missing from the list, ends the command with only the warning.
                    bool found = false;
                    foreach (ToolID_Text toolID_Text in ToolAssignmentItems)
                    {
                        if(toolID_Text.ToString() == ToolAssignmentText)
                        {
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                    {
                        MainModel.Instance.StatusModel.Warn(Resources.NoToolSelectedForAssignmentWarning);
                        return;
                    }
                }

                // Sends the ID of SelectedToolAssignment and the single checked index; nothing
                // runs if the repository entry is not an AssignToolAction.
                var assignToolAction = ActionsRepository.Instance.GetIAction(typeof (AssignToolAction)) as AssignToolAction;
                if (assignToolAction != null) {
                    assignToolAction.Execute(new AssignToolProperties(SelectedToolAssignment.ID, PrespectiveButtonModel.GetSelectedCheckBox()[0]));
                }
            }
        }

        /// <summary>
        /// Picks a view matching the current layout. For OneTool it sets MainSelectedView directly,
        /// which selects its displayed view, and keeps that view in selectedView, so the first
        /// match wins.
        /// </summary>
        private void ResetSelectedView()
        {
            // Stays null when nothing matches, which clears SelectedView at the end.
            ViewVM selectedView = null;

            // For OneTool, the first main view whose displayed view has the OneTool layout is
            // chosen; the loop stops once selectedView is set.
            if(CurrentPerspective.ToolLayout == ToolLayout.OneTool)
            {
                for(int i = 0; i < DisplayViews.Count && selectedView == null; i++)
                {
                    if(DisplayViews[i].DisplayView != null && DisplayViews[i].DisplayView.Layout == ToolLayout.OneTool)
                    {
                        MainSelectedView = DisplayViews[i];
                        selectedView = DisplayViews[i].DisplayView;
                    }
                }
            }
            else
            {
                // For other layouts, takes the first view of that layout from any main view's
                // OtherViews; OnSelectedViewChanged then finds its main view.
                for (int i = 0; i < DisplayViews.Count && selectedView == null; i++)
                {
                    if (DisplayViews[i].OtherViews != null)
                    {
                        selectedView = DisplayViews[i].OtherViews.FirstOrDefault(x => x.Layout == CurrentPerspective.ToolLayout);
                    }
                }
            }
            // In the OneTool case, setting MainSelectedView has already selected this view, so
            // this assignment changes nothing because of the setter's guard.
            SelectedView = selectedView;
        }

        private void OnToolAssignmentTextChanged()
        {
            ToolAssignmentToolTip = ToolAssignmentText;
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Refills the assignment list with the new toolset's tools; a null toolset leaves the list
        /// as it was.
        /// </summary>
        public override void OnToolsetChanged(Activity.Model.Toolset.IToolsetModel oldToolset, Activity.Model.Toolset.IToolsetModel newToolset) {
            base.OnToolsetChanged(oldToolset, newToolset);
            if (newToolset != null) {
                ChangeAssignmentComboBoxList(newToolset.AvailableTools);
            }

        }

        /// <summary>
        /// Changes perspective to the new one
        /// </summary>
        /// <param name="newPerspective">Perspective to change to</param>
        /// <param name="oldPerspective">Old perspective (before change)</param>
        public override void OnPerspectiveChanged(IPerspective newPerspective, IPerspective oldPerspective) {
            base.OnPerspectiveChanged(newPerspective, oldPerspective);
            // The setter moves the LayoutChanged subscription and, for a non-null perspective,
            // refreshes the buttons and the selection.
            CurrentPerspective = newPerspective;
           
        }

        /// <summary>
        /// Layout changed event handler
        /// </summary>
        /// <param name="sender">The perspective changing layout</param>
        /// <param name="e">LayoutEventArgs</param>
        private void LayoutChanged(object sender, LayoutEventArgs e) {
            // Ignores sender and args and reads the layout from CurrentPerspective.
            PerspectiveChanged();
        }

        private void PerspectiveChanged()
        {
            //Change Button Selected Views
            PrespectiveButtonModel.SetLayout(CurrentPerspective.ToolLayout);

            // A selected view that already has the perspective's layout is kept; otherwise
            // ResetSelectedView picks one.
            if (SelectedView == null || SelectedView.Layout != CurrentPerspective.ToolLayout)
            {
                ResetSelectedView();
            }
        }

        private void ChangeAssignmentComboBoxList(IList<String> availableTools) {
            // Clearing the text through its setter also clears the tool tip.
            ToolAssignmentItems.Clear();
            ToolAssignmentText = string.Empty;
            if (availableTools != null) {
                // Each tool name is wrapped in a ToolID_Text, the type that AssignmentExec
                // compares with the typed text.
                foreach (string toolName in availableTools) {
                    ToolAssignmentItems.Add(new ToolID_Text(toolName));
                }
            }
        }
        #endregion
        #region HelpKeys
        /// <summary>
        /// Fixed key that this tab returns for help lookup.
        /// </summary>
        public override string HelpKey {
            get { return "EASII_Infrastructure_Ribbon_CoreTabs"; }
        }


        #endregion
    }
}
