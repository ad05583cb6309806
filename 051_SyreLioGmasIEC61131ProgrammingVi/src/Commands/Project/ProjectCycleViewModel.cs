using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// The project cycle dialog: the programs of the application cycle by section, in execution
    /// order, with their scheduling period and phase. Programs move up and down in their section;
    /// Reset puts every program back to period 1, phase 0. Nothing changes while the project is
    /// read-only or connected.
    /// </summary>
    public class ProjectCycleViewModel : INotifyPropertyChanged
    {
        private TreeNode selectedItem;

        public ProjectCycleViewModel(ProjectCycle cycle)
        {
            Cycle = cycle;
            CycleTreeGrid = new CycleTreeGrid(cycle.Project);

            MoveUpCommand = new RelayCommand(() => CycleTreeGrid.MoveProgram(CycleTreeGrid.SelectedProgram, true), CanMoveProgram);
            MoveDownCommand = new RelayCommand(() => CycleTreeGrid.MoveProgram(CycleTreeGrid.SelectedProgram, false), CanMoveProgram);
            ResetCommand = new RelayCommand(CycleTreeGrid.ResetScheduling, () => CycleTreeGrid.IsEditable);
        }

        public ProjectCycle Cycle { get; private set; }

        public CycleTreeGrid CycleTreeGrid { get; private set; }

        /// <summary>
        /// The tree row selected in the view; a program row selects that program.
        /// </summary>
        public TreeNode SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                CycleTreeGrid.SelectedProgram = value == null ? null : value.Tag as CycleTreeGridProgram;
                OnPropertyChanged("SelectedItem");
                MoveUpCommand.RaiseCanExecuteChanged();
                MoveDownCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand MoveUpCommand { get; private set; }

        public RelayCommand MoveDownCommand { get; private set; }

        public RelayCommand ResetCommand { get; private set; }

        private bool CanMoveProgram()
        {
            return CycleTreeGrid.IsEditable && CycleTreeGrid.SelectedProgram != null;
        }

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
    /// The tree of the project cycle: the BEGIN, SFC and END sections, each with its programs in
    /// execution order.
    /// </summary>
    public class CycleTreeGrid : ITreeGridModel, INotifyPropertyChanged
    {
        private string programNameForSelection;

        public CycleTreeGrid(ProjectModel project)
        {
            Project = project;
            Children = new ObservableCollection<CycleTreeGridSection>();
            Build();
        }

        public ProjectModel Project { get; private set; }

        public ObservableCollection<CycleTreeGridSection> Children { get; private set; }

        public CycleTreeGridProgram SelectedProgram { get; set; }

        /// <summary>
        /// The name of the program the view selects after the tree was rebuilt.
        /// </summary>
        public string ProgramNameForSelection
        {
            get { return programNameForSelection; }
            set
            {
                programNameForSelection = value;
                OnPropertyChanged("ProgramNameForSelection");
            }
        }

        public bool IsEditable
        {
            get { return Project != null && !Project.ReadOnly && !Project.IsProjectConnected; }
        }

        /// <summary>
        /// Reads the sections and their programs from the project again.
        /// </summary>
        public void Build()
        {
            Children.Clear();
            if (Project == null)
                return;

            Children.Add(new CycleTreeGridSection(Project, ProgramSection.BEGIN, Resources.ProjectCycle_BEGIN_Section));
            Children.Add(new CycleTreeGridSection(Project, ProgramSection.SFC, Resources.ProjectCycle_SFC_Section));
            Children.Add(new CycleTreeGridSection(Project, ProgramSection.END, Resources.ProjectCycle_END_Section));
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Moves the program one place up or down in its section, then rebuilds the tree and
        /// selects the program again.
        /// </summary>
        public bool MoveProgram(CycleTreeGridProgram program, bool up)
        {
            if (program == null || !IsEditable)
                return false;

            bool moved = up ? program.Program.MoveProgramUp() : program.Program.MoveProgramDown();
            if (!moved)
            {
                MessageModelHelper.ShowErrorMessage(Resources.ProjectCycleControl_MoveProgramDown_The_Program_Order_can_not_be_changed);
                return false;
            }

            Project.SaveProject();
            Build();
            SelectedProgram = Children.SelectMany(s => s.Programs).FirstOrDefault(p => p.Name == program.Name);
            ProgramNameForSelection = program.Name;
            return true;
        }

        /// <summary>
        /// Every program of the cycle back to period 1, phase 0.
        /// </summary>
        public void ResetScheduling()
        {
            if (!IsEditable)
                return;

            foreach (var program in Children.SelectMany(s => s.Programs))
            {
                program.SetSchedule(new ProgramSchedule());
            }
        }

        #region ITreeGridModel

        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
                return Children;

            var section = parent as CycleTreeGridSection;
            return section != null ? section.Programs : null;
        }

        public bool HasChildren(object parent)
        {
            if (parent == null)
                return true;

            var section = parent as CycleTreeGridSection;
            return section != null && section.Programs.Count > 0;
        }

        public bool InitialExpanded(object parent)
        {
            return true;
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
    /// One section of the cycle with its programs.
    /// </summary>
    public class CycleTreeGridSection
    {
        public CycleTreeGridSection(ProjectModel project, ProgramSection section, string name)
        {
            Section = section;
            Name = name;
            Programs = new ObservableCollection<CycleTreeGridProgram>();
            var programs = project.GetProgramsOrder(section);
            if (programs != null)
            {
                foreach (var program in programs)
                {
                    Programs.Add(new CycleTreeGridProgram(program));
                }
            }
        }

        public ProgramSection Section { get; private set; }

        public string Name { get; private set; }

        public ObservableCollection<CycleTreeGridProgram> Programs { get; private set; }
    }

    /// <summary>
    /// A program of the cycle with its scheduling; a changed period or phase is written to the
    /// project at once.
    /// </summary>
    public class CycleTreeGridProgram : INotifyPropertyChanged
    {
        private ProgramSchedule schedule;

        public CycleTreeGridProgram(ProgramModel program)
        {
            Program = program;
            schedule = program.GetProgramSchedule();
        }

        public ProgramModel Program { get; private set; }

        public string Name
        {
            get { return Program.Name; }
        }

        public uint Period
        {
            get { return schedule.Period; }
            set { SetSchedule(new ProgramSchedule(value, schedule.Offset)); }
        }

        public uint Phase
        {
            get { return schedule.Offset; }
            set { SetSchedule(new ProgramSchedule(schedule.Period, value)); }
        }

        public bool SetSchedule(ProgramSchedule newSchedule)
        {
            if (Program.Project == null || !Program.SetProgramSchedule(newSchedule))
            {
                MessageModelHelper.ShowErrorMessage(Resources.ProjectCycleControl_OnPeriodChanged_The_Program_Scheduling_can_not_be_changed);
                return false;
            }

            Program.Project.SaveProject();
            schedule = newSchedule;
            OnPropertyChanged("Period");
            OnPropertyChanged("Phase");
            return true;
        }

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
}
