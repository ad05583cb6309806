/*
 * Windows Forms control that lists project names for a modal pick and is hosted in a
 * WfControlHostWindow. ShowModal builds the control, makes the application's main window the
 * dialog's owner and blocks until the dialog closes. RefreshList fills the list, and each
 * selection change stores the matching ProjectModel in SelectedProject. ShowModal returns that
 * project only when the window ends with an OK result. A double click selects a project and asks
 * the host window to close.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class ProjectSelector : UserControl
    {
        #region Read/Write Properties
        public ProjectsCollection Projects { get; protected set; }

        public ProjectModel SelectedProject { get; protected set; }

        public ProjectModel ExcludedProject { get; protected set; }
        #endregion

        #region Initializers
        /// <summary>
        /// RefreshList runs after the properties are set, so its initial selection fires the
        /// selection handler and SelectedProject becomes the entry looked up by name in Projects.
        /// </summary>
        public ProjectSelector(ProjectsCollection projects, ProjectModel selectedProject = null, ProjectModel excludedProject = null)
        {
            InitializeComponent();

            Projects = projects;
            SelectedProject = selectedProject;
            ExcludedProject = excludedProject;

            RefreshList();
        }
        #endregion

        #region Static methods
        public static ProjectModel ShowModal(ProjectsCollection projects, ProjectModel selectedProject = null, ProjectModel excludedProject = null, double width = 280, double height = 240)
        {
            var control = new ProjectSelector(projects, selectedProject, excludedProject);
            var window = new WfControlHostWindow(control, Resources.ShowModal_Cancel, Resources.ShowModal_OK, "", false, MessageResult.OK)
                         {
                             Title = Resources.ProjectSelector_ShowModal_Select_Project,
                             Width = width,
                             Height = height,
                             ResizeMode = ResizeMode.CanResizeWithGrip
                         };

            // Lets the double-click handler close this window; without it, a double click only
            // selects.
            control.hostWindow = window;

            var owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow);
            var windowWithOwner = new WindowInteropHelper(window);
            // The main window's native handle becomes the owner of the dialog window.
            windowWithOwner.Owner = owner.Handle;
            window.ShowDialog();
            var result = (window.Result == MessageResult.OK ? control.SelectedProject : null);

            // The control host is disposed only after the result has been read from the control.
            window.ControlHost.Dispose();
            return result;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The list shows the keys of Projects, and a project is excluded when its value equals
        /// ExcludedProject. Because the list box is sorted, index 0 holds the alphabetically first
        /// name. The preselected project is found only when its Name is one of the listed keys.
        /// With no items nothing is selected, and SelectedProject keeps its earlier value.
        /// </summary>
        public void RefreshList()
        {
            listBox.Items.Clear();

            foreach (var project in Projects)
            {
                if ((ExcludedProject != null) && (ExcludedProject == project.Value))
                {
                    continue;
                }

                listBox.Items.Add(project.Key);
            }

            if (listBox.Items.Count == 0)
            {
                return;
            }

            if ((SelectedProject != null) && listBox.Items.Contains(SelectedProject.Name))
            {
                listBox.SelectedItem = SelectedProject.Name;
            }
            else
            {
                listBox.SelectedIndex = 0;
            }
        }

        private void SelectProject()
        {
            if (Projects == null)
            {
                return;
            }

            // Listed items are keys of Projects, and a name not found there leaves SelectedProject
            // as it was.
            var selectedProject = (string)listBox.SelectedItem;
            if (Projects.ContainsKey(selectedProject))
            {
                SelectedProject = Projects[selectedProject];
            }
        }
        #endregion

        #region Event handlers
        private void OnSelectedProject(object sender, System.EventArgs e)
        {
            SelectProject();
        }

        /// <summary>
        /// Whether this pick is returned after CloseControl depends on the Result the host window
        /// then holds.
        /// </summary>
        private void OnDoubleClick(object sender, MouseEventArgs e)
        {
            SelectProject();
            if (hostWindow != null)
            {
                hostWindow.CloseControl();
            }
        }
        #endregion

        #region Instance disposer
        /// <summary>
        /// Drops the project references and disposes the designer container when one exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Projects = null;
                SelectedProject = null;
                ExcludedProject = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private IContainer components;
        private ListBox listBox;
        /// <summary>
        /// Set only by ShowModal, and null when the control is hosted another way.
        /// </summary>
        private WfControlHostWindow hostWindow;

        /// <summary>
        /// Sorted keeps the names in alphabetical order, and turning IntegralHeight off lets the
        /// docked list fill the control exactly.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox.FormattingEnabled = true;
            this.listBox.IntegralHeight = false;
            this.listBox.Location = new System.Drawing.Point(0, 0);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(220, 220);
            this.listBox.Sorted = true;
            this.listBox.TabIndex = 0;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedProject);
            this.listBox.MouseDoubleClick += new MouseEventHandler(this.OnDoubleClick);
            // 
            // ProjectSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listBox);
            this.Name = "ProjectSelector";
            this.Size = new System.Drawing.Size(220, 220);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
