/*
 * Keeps four perspective slot buttons in step with the current tool layout and with the tools of
 * the active perspective. Assigning Tool, directly or through SetLayout, clears the slots that the
 * layout has no pane for. Changes to the activity, toolset, perspective and tool list all lead to
 * SetTextsFromToolPaneModel, which refreshes each slot's tooltip and icon. The handlers move event
 * subscriptions from the old object to the new one before refreshing, so only the current
 * activity's toolset and perspective notify this model. The two relay commands allow a single
 * selection, or at most two slots with Ctrl held, and report the checked count through
 * OnSelectedCheckBoxChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;

using SyreLio.Core.UI.ToolContainer;
using SyreLio.Main.Model;
using SyreLio.Perspectives.Model;


using SyreLio.Tools.Model;
using System.Resources;

using Res = SyreLio.Tools.Model.Properties.Resources;
using Toolset = SyreLio.Activity.Model.Toolset;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Windows;


namespace SyreLio.Ribbons.ViewModel.PerspectiveButtonPanels
{
    public class PrespectiveButtonModel : INotifyPropertyChanged
    {
        #region feilds

        #region perspective button panel
        /// <summary>
        /// Backing field for Tool; in this class it is assigned only through the Tool setter, so
        /// every assignment also runs SetButtons.
        /// </summary>
        ToolLayout tool;

        public ToolLayout Tool
        {
            get
            {
                return tool;
            }
            set
            {
                tool = value;
                // SetButtons runs before the notification, so by the time Tool's PropertyChanged
                // fires, the unused slots have already been cleared and have raised their own
                // change events.
                SetButtons();

                OnPropertyChanged("Tool");
            }
        }
        #endregion

        #region prepective button panel list

        /// <summary>
        /// Clears the slots beyond the layout's pane count: OneColumn keeps slot 0, Row and Column
        /// keep slots 0–1, and the two-thirds and First layouts keep slots 0–2. Any other layout
        /// clears nothing, and each layout matches only one branch. A cleared slot gets its
        /// one-based number as its tooltip, so slot 2 gets "3".
        /// </summary>
        public void SetButtons()
        {
            if (tool == ToolLayout.OneColumn)
            {

                ListCheckBox[1].Clear("2");
                ListCheckBox[2].Clear("3");
                ListCheckBox[3].Clear("4");
            }
            if (tool == ToolLayout.Row || tool == ToolLayout.Column)
            {
                ListCheckBox[2].Clear("3");
                ListCheckBox[3].Clear("4");
            }
            if (tool == ToolLayout.TwoThirdColumn || tool == ToolLayout.TwoThirdRow  || tool == ToolLayout.FirstColumn || tool == ToolLayout.FirstRow )
            {
                ListCheckBox[3].Clear("4");
            }
        }


        /// <summary>
        /// Four slots, indexed 0 to 3, are created by the constructor; SetButtons, ResetText and
        /// SetText index into the list directly, so it must hold at least four entries.
        /// </summary>
        public List<PrespectiveButtonPanelModel> ListCheckBox { get; set; }

        #endregion

        #endregion
        #region Constructors
        public PrespectiveButtonModel()
        {
            ListCheckBox = new List<PrespectiveButtonPanelModel>();
            ListCheckBox.Add(new PrespectiveButtonPanelModel()
            {
                Cheked = false
            });
            ListCheckBox.Add(new PrespectiveButtonPanelModel());
            ListCheckBox.Add(new PrespectiveButtonPanelModel());
            ListCheckBox.Add(new PrespectiveButtonPanelModel());

            // Only activity changes are hooked here; toolset and perspective events are hooked
            // later by Workspace_ActivityChanged, so the slot texts are not filled until the first
            // activity change or an explicit SetTextsFromToolPaneModel call.
            MainModel.Instance.ActivityChanged += new Workspace.Model.WorkspaceModel.ActivityDelegate(Workspace_ActivityChanged);

            // The checked command receives the clicked slot model as its parameter, which
            // ExecutedCheckBoxTrue casts; the unchecked command takes no parameter.
            OnSelectedCheckBoxTrue = new RelayCommand<object>(ExecutedCheckBoxTrue);
            OnSelectedCheckBoxFalse = new RelayCommand(ExecutedCheckBoxFalse);
        }

        #endregion

        #region utitly

        /// <summary>
        /// Moves all three subscriptions (toolset change, perspective change, tool-list change)
        /// from the old activity to the new one, so edits to a previous activity no longer refresh
        /// the slots. The refresh at the end runs even when either side is null.
        /// </summary>
        void Workspace_ActivityChanged(object sender, Workspace.Model.ActivityChangeEventArgs e)
        {
            if (e.OldActivity != null)
            {
                e.OldActivity.CurrentToolsetChangeEvent -= new CurrentToolsetChangeHandler(CurrentToolset_CurrentToolsetChangeEvent);
                if (e.OldActivity.CurrentToolset != null)
                {
                    e.OldActivity.CurrentToolset.PerspectiveChangeEvent -= new Toolset.PerspectiveChangeHandler(CurrentToolset_PerspectiveChangeEvent);
                    e.OldActivity.CurrentToolset.CurrentPerspective.ToolsChanged -= CurrentPerspective_ItemChanged;
                }
            }

            if (e.NewActivity != null)
            {
                e.NewActivity.CurrentToolsetChangeEvent += new CurrentToolsetChangeHandler(CurrentToolset_CurrentToolsetChangeEvent);
                if (e.NewActivity.CurrentToolset != null)
                {
                    e.NewActivity.CurrentToolset.PerspectiveChangeEvent += new Toolset.PerspectiveChangeHandler(CurrentToolset_PerspectiveChangeEvent);
                    e.NewActivity.CurrentToolset.CurrentPerspective.ToolsChanged += CurrentPerspective_ItemChanged;
                }
            }

            SetTextsFromToolPaneModel();
        }

        /// <summary>
        /// Any change to the current perspective's tool list re-reads every slot.
        /// </summary>
        void CurrentPerspective_ItemChanged(object sender, EventArgs e)
        {
            this.SetTextsFromToolPaneModel();
        }

        /// <summary>
        /// Parameters arrive new-then-old here, the reverse order of the toolset handler.
        /// ToolsChanged is moved to the new perspective so that edits to the previous one stop
        /// refreshing the slots.
        /// </summary>
        void CurrentToolset_PerspectiveChangeEvent(IPerspective newPerspective, IPerspective oldPerspective)
        {
            newPerspective.ToolsChanged += CurrentPerspective_ItemChanged;
            oldPerspective.ToolsChanged -= CurrentPerspective_ItemChanged;

            this.SetTextsFromToolPaneModel();
        }

        /// <summary>
        /// Same hand-over as on an activity change, one level down: the perspective and tool-list
        /// events move from the old toolset to the new one.
        /// </summary>
        void CurrentToolset_CurrentToolsetChangeEvent(IToolsetModel oldModel, IToolsetModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.PerspectiveChangeEvent -= new Toolset.PerspectiveChangeHandler(CurrentToolset_PerspectiveChangeEvent);
                oldModel.CurrentPerspective.ToolsChanged -= CurrentPerspective_ItemChanged;
            }
            if (newModel != null)
            {
                newModel.PerspectiveChangeEvent += new Toolset.PerspectiveChangeHandler(CurrentToolset_PerspectiveChangeEvent);
                newModel.CurrentPerspective.ToolsChanged += CurrentPerspective_ItemChanged;
            }
            this.SetTextsFromToolPaneModel();
        }

        /// <summary>
        /// Returns the indexes of the checked slots in list order; for example, slots 0 and 2
        /// checked gives [0, 2], and no checked slot gives an empty list.
        /// </summary>
        public List<int> GetSelectedCheckBox()
        {
            List<int> selectedCheckBoxIndex = new List<int>();

            foreach (PrespectiveButtonPanelModel checkbox in ListCheckBox)
            {
                if (checkbox.Cheked)
                {
                    selectedCheckBoxIndex.Add(ListCheckBox.IndexOf(checkbox));
                }
            }
            return selectedCheckBoxIndex;
        }

        /// <summary>
        /// Goes through the Tool setter, so the unused slots are cleared and the Tool change is
        /// notified.
        /// </summary>
        public void SetLayout(ToolLayout layout)
        {
            Tool = layout;
        }

        #endregion

        #region Event Handlers and EventHandlers


        /// <summary>
        /// Occurs when one of the buttons on the panel has been pressed.
        /// </summary>
        public void currentPanel_ButtonCheckedChanged(object sender, EventArgs e)
        {
            // Raised with empty EventArgs, and the sender is this model, not the button that was
            // pressed.
            if (ButtonSelected != null)
            {
                ButtonSelected(this, new EventArgs());
            }
        }
        /// <summary>
        /// Maps each tool name of the current perspective to an ID; an unknown name resets its
        /// slot, and a known one sets the tooltip and icon. Tools past index 3 are dropped by the
        /// range checks in ResetText and SetText, and slots beyond the tool count are left as they
        /// are. Nothing happens without a current activity and toolset.
        /// </summary>
        public void SetTextsFromToolPaneModel()
        {
            IActivityModel model = MainModel.Instance.CurrentActivity;
            if (model != null && model.CurrentToolset != null)
            {
                for (int i = 0; i < model.CurrentToolset.CurrentPerspective.Tools.Count; i++)
                {
                    var id = ToolModelFactory.ConvertToolNameToToolID(model.CurrentToolset.CurrentPerspective.Tools[i]);

                    if (id == null)
                        ResetText(i);
                    else
                        SetText(i, id);
                }
            }
        }

        /// <summary>
        /// Indexes outside 0–3 are ignored. The reset tooltip is the zero-based index, so slot 2
        /// shows "2", and the image becomes null rather than the empty string that Clear uses.
        /// </summary>
        public void ResetText(int number)
        {
            if (number < 0 || number > 3)
                return;

            ListCheckBox[number].Tooltip = number.ToString();
            ListCheckBox[number].Image = null;
        }


        public void SetText(int number, string toolId)
        {
            if (number < 0 || number > 3)
                return;

            // The tooltip is read from the resource named after the ID plus "_Name", so ID "Bar"
            // reads "Bar_Name".
            ListCheckBox[number].Tooltip = Res.ResourceManager.GetString(toolId + "_Name");
            // "Foo" gives the pack path .../PrespectiveButton_Icons/Foo_Icon.png inside the
            // SyreLio.View.Main assembly.
            ListCheckBox[number].Image = @"/SyreLio.View.Main;component/Resources/PrespectiveButton_Icons/" + toolId.ToString() + "_Icon.png";
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a bindable property of this class changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region event handler
        /// <summary>
        /// Occurs when the selected item has changed.
        /// </summary>
        public event EventHandler ButtonSelected;


        public event SelectedCheckBoxChanged OnSelectedCheckBoxChanged;

        public RelayCommand<object> OnSelectedCheckBoxTrue { get; set; }

        /// <summary>
        /// o is the slot that was just clicked. With Ctrl held, more than two checked slots
        /// unchecks o again: with slots 0 and 1 checked, a Ctrl-click on slot 3 makes three, so
        /// slot 3 is unchecked and two remain. Without Ctrl, every other checked slot is unchecked,
        /// which leaves a single selection.
        /// </summary>
        public void ExecutedCheckBoxTrue(object o)
        {
         
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (GetSelectedCheckBox().Count > 2)
                {
                    ((PrespectiveButtonPanelModel)o).Cheked = false;
                }

            }
            else
            {
                foreach (PrespectiveButtonPanelModel item in ListCheckBox)
                {
                    if (item.Cheked && item != (PrespectiveButtonPanelModel)o)
                        item.Cheked = false;

                }
            }


            // Listeners receive the count after these corrections have been applied.
            OnSelectedCheckBoxChanged(GetSelectedCheckBox().Count);
        }

        public RelayCommand OnSelectedCheckBoxFalse { get; set; }

        public void ExecutedCheckBoxFalse()
        {
            // Unchecking needs no correction, so only the new count is reported.
            OnSelectedCheckBoxChanged(GetSelectedCheckBox().Count);
        }

        #endregion
    }
}
