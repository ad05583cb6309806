/*
 * Edits the input and output parameters of one program in a modal dialog: two list boxes show
 * parameter labels and a property grid shows the selected parameter. Setting Parameters subscribes
 * to the collection's change events, sets Project and fills both lists. Every button and list
 * event then changes the collection and calls FillMembers again to rebuild the lists and restore a
 * selection. Which list is active is not kept in a field but in the lists' background colours,
 * which IsListInSelected reads, so SelectListIn, SelectListOut and FireError all affect which list
 * later handlers act on.
 */
using System;
using System.Windows.Forms;
using SyreLio.Core.Model;
using System.Drawing;
using SyreLio.Core;
using System.Windows.Interop;
using SyreLio.Core.UI;
using System.ComponentModel;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using System.Windows;
using System.Threading;
using Application = System.Windows.Forms.Application;
using SystemColors = System.Drawing.SystemColors;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    [Obsolete("Not used anymore", false)]
    public partial class ProgramParametersControl : UserControl, IProjectContainer, IProjectModelContainer, IHelpService
    {
        #region const values

        /// <summary>
        /// Upper-case part of the key returned by HelpKey.
        /// </summary>
        public const string DefKey = "CREATENEWPROGRAM";

        #endregion

        #region members

        /// <summary>
        /// Collection being edited; set only through the Parameters property so its event
        /// subscription stays matched.
        /// </summary>
        private ProgramParameters parameters;
	
        private ProjectModel      project;

        #endregion

		#region Const

		public ProgramParametersControl()
		{
			InitializeComponent();	
		}

		#endregion

        #region ShowModal

        /// <summary>
        /// Returns false without showing anything when the parameters, their program or its project
        /// is missing.
        /// </summary>
        public static bool ShowModal(ProgramParameters programParameters, string title, double width = 480.0, double height = 420.0)
        {
            if (programParameters == null)
            {
                return false;
            }

            var control = new ProgramParametersControl {Parameters = programParameters};
            var programModel = programParameters.Program;

            if (programModel == null || programModel.Project == null) return false;
            // A read-only or connected project gets a title suffix and an empty OK button text.
            var isReadOnly = programModel.Project.ReadOnly || programModel.Project.IsProjectConnected;
            if (isReadOnly)
            {
                title = string.Format("{0} ({1})", title, Resources.Model_Read_Only);
            }
            // Result is preset to OK, and the method returns true only if it is still OK once the
            // dialog closes.
            var window = new WfControlHostWindow(control, Resources.Model_Cancel, isReadOnly ? string.Empty : Resources.Model_OK, "", false, MessageResult.Cancel)
            {
                Title = title,
                Width = width,
                Height = height,
                Result = MessageResult.OK,
                ResizeMode = ResizeMode.CanResizeWithGrip
            };

            var handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            // Makes the application's main window the owner of the dialog through its native
            // handle.
            var mainWindow = new WindowInteropHelper(window) { Owner = handle };
            window.ShowDialog();

            var isOk = window.Result == MessageResult.OK;

            // The host is disposed only after the result has been read.
            window.ControlHost.Dispose();

            return isOk;
        }

        #endregion

        #region Parameters

        public ProgramParameters Parameters
		{
			get
			{
			    return parameters;
			}
			// The old collection is unsubscribed before the new one is subscribed, so events from
			// only one collection reach OnPropertyChanged.
			set
			{
			    if (parameters != null)
			    {
			        parameters.PropertyChanged -= OnPropertyChanged;
			    }
			    parameters = value;
			    if (parameters != null)
			    {
			        parameters.PropertyChanged += OnPropertyChanged;
			    }

				// Project follows the program's project, or null when either is missing, which
				// also resets the database ids.
				Project = parameters != null && parameters.Program != null ? parameters.Program.Project : null;

			    // Rebuilds both lists and selects row 0 of the input list.
			    FillMembers();
			}
		}

		#endregion

        #region OnPropertyChanged

        /// <summary>
        /// Only events whose sender is exactly a ProgramParameter are handled; subclasses and the
        /// collection itself are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == null || sender.GetType() != typeof(ProgramParameter))
            {
                return;
            }
            ProgramParameter selectedParameter;
            if (IsListInSelected())
            {
                selectedParameter = GetSelectedInParameter();
                // The selected row still shows the old label, so after a rename the lookup by the
                // old name finds nothing and the code falls through to a full rebuild at the same
                // row.
                if (selectedParameter != null)
                {
                    // The handler is detached while the row text is replaced so the change does
                    // not run SelectedInMemberChanged again.
                    listBoxIn.SelectedIndexChanged -= SelectedInMemberChanged;
                    listBoxIn.Items[listBoxIn.SelectedIndex] = selectedParameter.Label;
                    listBoxIn.SelectedIndexChanged += SelectedInMemberChanged;
                    return;
                }
                FillMembers(true, listBoxIn.SelectedIndex);
                return;
            }

            // Same steps as above for the output list when the input list is not active.
            selectedParameter = GetSelectedOutParameter();
            if (selectedParameter != null)
            {
                listBoxOut.SelectedIndexChanged -= SelectedOutMemberChanged;
                listBoxOut.Items[listBoxOut.SelectedIndex] = selectedParameter.Label;
                listBoxOut.SelectedIndexChanged += SelectedOutMemberChanged;
                return;
            }
            FillMembers(false, listBoxOut.SelectedIndex);
        }

        #endregion

        #region Add, Rem, Down, Up

        private void AddMember(object sender, EventArgs e)
		{
			if (Parameters == null)
			{
				return;
			}

			ProgramParameter parameter;
		    var isInMembers = IsListInSelected();
			if (isInMembers)
			{
			    // New parameters start as BOOL with a free generated name; the active list decides
			    // Input or Output.
			    parameter = new ProgramParameter(Project, 0, FindFreeName("inParam"), string.Empty, ProgramParameterAttribute.Input, "BOOL",
						0, 0);
			}
			else
			{
			  parameter = new ProgramParameter(Project, 0, FindFreeName("outParam"), string.Empty, ProgramParameterAttribute.Output, "BOOL",
						0, 0);
			}

			Parameters.Add(parameter);
            // The old row count becomes the index to select, which is the new last row if the new
            // parameter is listed last in its list.
            FillMembers(isInMembers, (isInMembers ? listBoxIn.Items.Count : listBoxOut.Items.Count));
		}

		private void RemMember(object sender, EventArgs e)
		{
			if (Parameters == null)
			{
				return;
			}

            var param = GetSelectedParameter();
			if (param == null)
			{
				return;
			}

			Parameters.Remove(param);

			// Keeps the same list active and selects its first row.
			FillMembers(IsListInSelected());
		}

		private void MoveMemberUp(object sender, EventArgs e)
		{
			if (Parameters == null)
			{
				return;
			}
			var isInMembers = IsListInSelected();
			// The list row is kept for reselection, while indexof is the position in the whole
			// collection that MoveParameterUp needs.
			var curIndex = isInMembers ? listBoxIn.SelectedIndex : listBoxOut.SelectedIndex;

		    int indexof;
			var member = GetSelectedParameter(out indexof);
			if (member == null)
			{
				return;
			}

			Parameters.MoveParameterUp(indexof);
		    // From row 0 this asks for row -1, which SelectList turns into 0.
		    FillMembers(isInMembers, curIndex - 1);
		}

		private void MoveMemberDown(object sender, EventArgs e)
		{
			if (Parameters == null)
			{
				return;
			}
			var isInMembers = IsListInSelected();
            // Same as MoveMemberUp: curIndex is the list row, indexof the collection index.
            var curIndex = isInMembers ? listBoxIn.SelectedIndex : listBoxOut.SelectedIndex;
		    int indexof;
			var member = GetSelectedParameter(out indexof);
			if (member == null)
			{
				return;
			}
		    Parameters.MoveParameterDown(indexof);
		    // A row past the end is turned into 0 by SelectList.
		    FillMembers(isInMembers, curIndex + 1);
		}

		#endregion

		#region Project

		/// <summary>
		/// Copies the project's database ids, or sets both to 0 when the project is null.
		/// </summary>
		public ProjectModel Project
		{
			get
			{
				return project;
			}
			set
			{
				project = value;
				if (project == null)
				{
					DatabaseClient = 0;
					DatabaseProject = 0;
					return;
				}
				DatabaseClient = project.DatabaseClient;
				DatabaseProject = project.DatabaseProject;
			}
		}

		#endregion

        #region IDatabaseContainer Members

        public uint DatabaseClient
        {
            get;
            set;
        }

        public uint DatabaseProject
        {
            get;
            set;
        }

        #endregion

        #region Members functions

        /// <summary>
        /// Input and InOut parameters go to the input list and Output to the output list;
        /// parameters with other attributes are not listed.
        /// </summary>
        private void FillMembers(bool selectInput = true, int selectIndex = 0)
        {
            // clear the list views
            listBoxIn.Items.Clear();
            listBoxOut.Items.Clear();
			if (Parameters != null && Parameters.Count > 0)
            {
                // for each member in function block
                // insert it to the correct list
                foreach (var param in Parameters)
                {
                    switch (param.Attribute)
                    {
                        case ProgramParameterAttribute.Input:
                        case ProgramParameterAttribute.InOut:
                            listBoxIn.Items.Add(param.Label);
							break;
                        case ProgramParameterAttribute.Output:
                            listBoxOut.Items.Add(param.Label);
							break;
                    }
                }
                // Lets pending messages run before the selection is applied.
                Application.DoEvents();
                // select member
                SelectList(selectIndex, selectInput);
                // if there is more than one member with the same name, fire an error
                if (Parameters.ContainsSameParameters())
                {
                    FireError();
                }
            }
            else
            {
                // unselect item and clear property grid
                property.SelectedObject = null;
                // With no parameters, no selection is made, so the buttons are recomputed here.
                UpdateButtonsAccessibility();
            }
        }

        // fires an error when user generates two members with the same name
        private void FireError()
        {
            // whether the memebr is an input or an output one
            var memberIn = IsListInSelected();
            // backup of colors
            var colorError = Color.LightCoral;
            // The colour restored after each pulse is the active list's current colour, normally
            // ControlDark, so IsListInSelected is true again once the loop ends.
            var colorTemp = memberIn ? listBoxIn.BackColor : listBoxOut.BackColor;
            
            // make 3 pulses of changes
            for (var i = 0; i < 3; ++i)
            {
                // err color
                if (memberIn)
                {
                    listBoxIn.BackColor = colorError;
                }
                else
                {
                    listBoxOut.BackColor = colorError;
                }
                Application.DoEvents();
                // Three pulses of 200 ms in error colour and 200 ms restored block the UI thread
                // for about 1.2 seconds.
                Thread.Sleep(200); // a short pause for color changes to be shown
                // backup color
                if (memberIn)
                {
                    listBoxIn.BackColor = colorTemp;
                }
                else
                {
                    listBoxOut.BackColor = colorTemp;
                }
                Application.DoEvents();
                Thread.Sleep(200); // a short pause for color changes to be shown
            }
        }

        // called when user choose a member
        // changes the selection (color), update the buttons accessibility
        // show member's details
        private void SelectList(int selectIndex, bool selectInput)
        {
            if (selectInput)
            {
 				// Highlighting first makes the input list active, so the selection change that
 				// follows updates the input side.
 				SelectListIn();
                // select the index member in (fixing it if needed)
                if (listBoxIn.Items.Count > 0)
                {
                    // Example: a request for row -1 or for row 5 in a list of 3 rows selects row
                    // 0.
                    if (selectIndex < 0 || selectIndex >= listBoxIn.Items.Count)
                    {
                        selectIndex = 0;
                    }
                    // Setting SelectedIndex raises SelectedInMemberChanged, which fills the
                    // property grid.
                    listBoxIn.SelectedIndex = selectIndex;
                }
                else
                {
                    // unselect item and clear property grid
                    property.SelectedObject = null;
                }
            }
            else
            {
				// Same steps as the input branch, for the output list.
				SelectListOut();
                // select the index member out (fixing it if needed)
                if (listBoxOut.Items.Count > 0)
                {
                    if (selectIndex < 0 || selectIndex >= listBoxOut.Items.Count)
                    {
                        selectIndex = 0;
                    }
                    listBoxOut.SelectedIndex = selectIndex;
                }
                else
                {
                    // unselect item and clear property grid
                    property.SelectedObject = null;
                }
            }
        }

        // gets the selected parameter, no matter which list it is in
        private ProgramParameter GetSelectedParameter()
        {
            // The active list, not keyboard focus, decides which list is read.
            return IsListInSelected() ? GetSelectedInParameter() : GetSelectedOutParameter();
        }
        // gets the selected parameter which is in the "in" list
        private ProgramParameter GetSelectedInParameter()
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                return null;
            }

            // Items are label strings, and the name is taken as the text before the first space.
            var mem = (string)listBoxIn.SelectedItem;
            if (string.IsNullOrEmpty(mem))
            {
                return null;
            }
            // Expects each label to start with the parameter name followed by a space.
            mem = mem.Substring(0, mem.IndexOf(' '));

            return Parameters.FindParameter(mem);
        }

        // gets the selected parameter which is in the "out" list
        private ProgramParameter GetSelectedOutParameter()
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                return null;
            }

            var mem = (string)listBoxOut.SelectedItem;
            if (string.IsNullOrEmpty(mem))
            {
                return null;
            }
            mem = mem.Substring(0, mem.IndexOf(' '));

            return Parameters.FindParameter(mem);
        }


        // gets the selected parameter, no matter which list it is in
        private ProgramParameter GetSelectedParameter(out int index)
        {
            // The index returned is the position in the whole collection, not the list row.
            return IsListInSelected() ? GetSelectedInParameter(out index) : GetSelectedOutParameter(out index);
        }

        // gets the selected parameter which is in the "in" list
        private ProgramParameter GetSelectedInParameter(out int index)
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                index = -1;
                return null;
            }
            var mem = (string)listBoxIn.SelectedItem;
            if (string.IsNullOrEmpty(mem))
            {
                index = -1;
                return null;
            }
            mem = mem.Substring(0, mem.IndexOf(' '));

            // FindParameter sets index.
            return Parameters.FindParameter(mem, out index);
        }

        // gets the selected parameter which is in the "out" list
        private ProgramParameter GetSelectedOutParameter(out int index)
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                index = -1;
                return null;
            }
            var mem = (string)listBoxOut.SelectedItem;
            if (string.IsNullOrEmpty(mem))
            {
                index = -1;
                return null;
            }
            mem = mem.Substring(0, mem.IndexOf(' '));

            return Parameters.FindParameter(mem, out index);
        }

        // finds a name that is not in the member's list
        // returns FindFreeName(nameX) where X is an incremental number
        // if nameX is in the member's list
        private string FindFreeName(string name = "Param")
        {
            // Counts up from 1: with inParam1 and inParam2 taken, "inParam" gives "inParam3".
            // Parameters must not be null here; callers check it first.
            uint i = 1;
            while (Parameters.FindParameter(name + i) != null)
            {
                ++i;
            }
            return name + i;
        }

        // updates the buttons accessibility according to the selected list
        private void UpdateButtonsAccessibility()
        {
            // With no collection, all four buttons are disabled.
            if (Parameters == null)
            {
                buttonAdd.Enabled = false;
                buttonRemove.Enabled = false;
                buttonUp.Enabled = false;
                buttonDown.Enabled = false;
                return;
            }

            // With an empty collection, only Add is enabled.
            if (Parameters.Count == 0)
            {
                buttonAdd.Enabled = true;
                buttonRemove.Enabled = false;
                buttonUp.Enabled = false;
                buttonDown.Enabled = false;
                return;
            }

            if (IsListInSelected()) // in members are selected
            {
                buttonAdd.Enabled = true;
                buttonRemove.Enabled = GetSelectedInParameter() != null;
                // Up is enabled only below the first row; Down only above the last row.
                buttonUp.Enabled = listBoxIn.SelectedIndex > 0;
                buttonDown.Enabled = listBoxIn.SelectedIndex < listBoxIn.Items.Count-1;
            }
            else // out members are selected
            {
                buttonAdd.Enabled = true;
                buttonRemove.Enabled = GetSelectedOutParameter() != null;
                buttonUp.Enabled = listBoxOut.SelectedIndex > 0;
                buttonDown.Enabled = listBoxOut.SelectedIndex < listBoxOut.Items.Count-1;
            }
        }

        // highlights the "in" list box
        private void SelectListIn()
        {
            // The ControlDark background marks the active list, and it is the value
            // IsListInSelected compares against.
            listBoxIn.BackColor = SystemColors.ControlDark;
            listBoxOut.BackColor = SystemColors.ControlLight;
            UpdateButtonsAccessibility();
        }

        // highlights the "out" list box
        private void SelectListOut()
        {
            listBoxIn.BackColor = SystemColors.ControlLight;
            listBoxOut.BackColor = SystemColors.ControlDark;
            UpdateButtonsAccessibility();
        }

        // returns true if the selected list is the "in", otherwise no
        private bool IsListInSelected()
        {
            // Reads the active list from the colour set by SelectListIn and SelectListOut.
            return listBoxIn.BackColor == SystemColors.ControlDark;
        }

        // calls when "In" list is selected
        private void OnListInSelected(object sender, EventArgs e)
        {
            // Entering a list makes it active and reselects its current row; with no selection, -1
            // becomes row 0.
            SelectList(listBoxIn.SelectedIndex, true);
        }

        // calls when "Out" list is selected
        private void OnListOutSelected(object sender, EventArgs e)
        {
            SelectList(listBoxOut.SelectedIndex, false);
        }

        // Shows the properties of the selected "in" member
        private void SelectedInMemberChanged(object sender, EventArgs e)
        {
            var param = GetSelectedInParameter();
            // A null parameter clears the grid and the label drops the parameter part.
            property.SelectedObject = param;
            // The heading puts the parameter's ToString result before the Properties text.
            labelProperties.Text = param == null ? Resources.Model_Properties + ":" : string.Format("{0} {1}:", param, Resources.Model_Properties);
            SelectListIn();
        }

        // Shows the properties of the selected "out" member
        private void SelectedOutMemberChanged(object sender, EventArgs e)
        {
            var param = GetSelectedOutParameter();
            property.SelectedObject = param;
            // The output heading uses the parameter's Name.
            labelProperties.Text = param == null ? Resources.Model_Properties + ":" : string.Format("{0} {1}:", param.Name, Resources.Model_Properties);
            SelectListOut();
        }
        #endregion

        #region IHelpService Members

        public string HelpKey
        {
            get
            {
                // Produces "IEC_CREATENEWPROGRAM".
                return string.Format("{0}{1}", "IEC_", DefKey).ToUpperInvariant();
            }
        }


        #endregion
	}
}
