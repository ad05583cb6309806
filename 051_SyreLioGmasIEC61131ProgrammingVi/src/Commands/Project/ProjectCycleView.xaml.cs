/*
 * Shows a project cycle as a tree whose top nodes are sections and whose child nodes are programs,
 * and keeps the tree's selection in step with the view model. Assigning ViewModel replaces the
 * DataContext and moves the PropertyChanged subscription from the old CycleTreeGrid to the new
 * one. When the grid raises ProgramNameForSelection, the view selects the program node with that
 * name. ShowModal builds a fresh view model and view for a cycle and shows them in a dialog owned
 * by the main window.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.Core.UI;
using System.Windows.Interop;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Interaction logic for ProjectCycleView.xaml
    /// </summary>
    public partial class ProjectCycleView : UserControl
    {
        //DS1460
        public ProjectCycleView(ProjectCycleViewModel vm)
        {
            InitializeComponent();
            this.ViewModel = vm;
        }

        public ProjectCycleViewModel ViewModel
        {
            get
            {
                return this.DataContext as ProjectCycleViewModel;
            }

            set
            {
                // The old grid is reached through the current DataContext, so it must be unhooked
                // before DataContext is replaced. Otherwise its handler would stay attached and
                // keep changing this view's selection.
                if (this.CycleTreeGrid != null)
                {
                    this.CycleTreeGrid.PropertyChanged -= OnViewModelProperty;
                }

                this.DataContext = value;

                if (this.CycleTreeGrid != null)
                {
                    this.CycleTreeGrid.PropertyChanged += OnViewModelProperty;
                }
            }
        }

        public CycleTreeGrid CycleTreeGrid
        {
            get
            {
                if (this.ViewModel == null)
                {
                    return null;
                }

                return this.ViewModel.CycleTreeGrid;
            }
        }

        private void OnViewModelProperty(object sender, PropertyChangedEventArgs e)
        {
            if (this.CycleTreeGrid != null && e != null)
            {
                // Only this property is handled, and the name is read back from the grid rather
                // than taken from the event arguments.
                if (e.PropertyName == "ProgramNameForSelection")
                {
                    SelectProgramByName(this.CycleTreeGrid.ProgramNameForSelection);
                }
            }
        }

        public void SelectProgramByName(string name)
        {
            // A null, empty or blank name leaves the current selection unchanged.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // Only two levels are searched: top nodes tagged with a section, then their children
            // tagged with a program. The match is exact and case-sensitive, and the first match
            // wins, so a name found under two sections selects it in the earlier section.
            foreach (var node in this.ProfilesTree.Nodes)
            {
                CycleTreeGridSection sec = node.Tag as CycleTreeGridSection;

                if (sec != null)
                {
                    foreach (var programNode in node.Nodes)
                    {
                        CycleTreeGridProgram prog = programNode.Tag as CycleTreeGridProgram;

                        if (prog != null && prog.Name == name)
                        {
                            this.ProfilesTree.SelectedItem = programNode;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DS1028
        /// display the project cycle in a modal popup
        /// </summary>
        /// <param name="cycle"></param>
        /// <param name="title"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static bool ShowModal(ProjectCycle cycle, string title, double width = 380, double height = 320)
        {
            if (cycle == null)
            {
                return false;
            }

            ProjectCycleViewModel vm = new ProjectCycleViewModel(cycle);
            ProjectCycleView view = new ProjectCycleView(vm);

            ControlHostWindow window = new ControlHostWindow(view, Properties.Resources.ShowModal_Close, "", "", MessageResult.OK)
            {
                Title = title,
                Width = width,
                Height = height,
                MinWidth = view.MinWidth,
                MinHeight = view.MinHeight,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Result = MessageResult.Cancel
            };

            // The dialog's owner is set through the main window's native handle, which keeps the
            // dialog above the main window while it is open.
            System.IntPtr hWnd = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            WindowInteropHelper helper = new WindowInteropHelper(window);
            helper.Owner = hWnd;

            window.ShowDialog();

            // True only means the dialog was shown. The window's Result is never read, so closing
            // it in any way still returns true.
            return true;
        }
    }
}
