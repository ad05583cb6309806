/*
 * Builds a tool window whose tabs show function blocks, enums, a watch list (spylist) and graphic
 * objects, and defines the tab pages that each wrap one inner control. The constructor only
 * records which pages to build and which tool starts selected. The tab control and pages are
 * created in the Load handler, so before load the page accessors return null, selection calls do
 * nothing and a requested tool is stored to be applied later. SetComponent passes the component's
 * project down to each page and shows or hides the graphics tab according to the view model.
 * Program, Graphic and Project are held through weak references, and CloseProject and Dispose
 * detach the pages from their content.
 */
using System;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel;
using System.Windows.Forms;

[assembly: CLSCompliant(true)]
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class ObjectsDepositaryControl : ProgrammingModelPresentationControl, IProjectContainer, IProjectModelContainer
    {

        public AuxiliariesViewModel ViewModel { get; set; }

        /// <summary>
        /// The base call reads vm.ProgrammingModel, so a null vm throws before the body runs.
        /// ViewModel is assigned here and later read by SetComponent.
        /// </summary>
        public ObjectsDepositaryControl(AuxiliariesViewModel vm ) : base(vm.ProgrammingModel)
        {
           // Every page type is enabled, and function blocks is the tool selected when the control
           // loads.
           this.Initialize(true, true, true);
            this.Load += ObjectsDepositaryControl_Load;

            this.ViewModel = vm;
        }

        private void ObjectsDepositaryControl_Load(object sender, EventArgs e)
        {
            // The tab control only exists from this point on. SelectToolByType and
            // GetSelectedToolType test it for null to tell whether the control has loaded.
            this.tabControl = new TabControl() { Dock = DockStyle.Fill, Name = "tabControl" };
            this.Controls.Add(this.tabControl);

            // This one flag governs both the blocks page and the enums page; there is no separate
            // flag for enums.
            if (this.blocksPage)
            {
                this.pageBlocks = new TabPageForFunctionBlocks(this.ProgrammingModel);
                // The handler runs on every visibility change, for example when the user switches
                // to another tab.
                this.pageBlocks.VisibleChanged += this.OnBlocksVisibleChanged;
                this.tabControl.TabPages.Add(this.pageBlocks);

                this.pageEnums = new TabPageForEnums(this.ProgrammingModel);
                this.pageEnums.VisibleChanged += this.OnEnumsVisibleChanged;
                this.tabControl.TabPages.Add(this.pageEnums);
            }

            if (this.spylistPage)
            {
                // The watch and graphics pages start without a project. They receive it later
                // through SetComponent.
                this.pageSpylist = new TabPageForSpylict();
                this.tabControl.TabPages.Add(this.pageSpylist);
            }

            if (this.graphicsPage)
            {
                this.pageGraphics = new TabPageForGraphics();
                this.tabControl.TabPages.Add(this.pageGraphics);
            }

            // Applies the tool stored by Initialize or by a SelectToolByType call made before
            // load, for example Enums.
            this.SelectToolByType(this.selectedToolType);
        }

        private void OnBlocksVisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged fires both when the page is shown and when it is hidden; only hiding
            // does anything.
            if (!this.pageBlocks.Visible)
            {
                FunctionBlocksDepositary.CloseFindModeless();
            }
        }

        private void OnEnumsVisibleChanged(object sender, EventArgs e)
        {
            if (!this.pageEnums.Visible)
            {
                EnumsDepositary.CloseFindModeless();
            }
        }

        public void SetComponent(ComponentModel component)
        {
            // A null component clears the project. Because Project is stored weakly, the pages get
            // whatever that weak reference still resolves to.
            this.Project = (component == null) ? null : component.Project;

            this.pageBlocks.SelectProject(this.Project);

            this.pageEnums.SetProject(this.Project);
            // The watch list is given the component itself, while the other pages are given its
            // project.
            this.pageSpylist.InnerControl.SelectProject(component);
            this.pageGraphics.InnerControl.SelectProject(this.Project);
            
            // The Contains check keeps the graphics tab from being added twice or removed when it
            // is not there. A tab that is re-added goes to the end of the tab list, after the
            // watch page.
            bool graphictabvisible = tabControl.TabPages.Contains(this.pageGraphics);
            if (ViewModel.AllowGraphic)
            {
                if (!graphictabvisible) tabControl.TabPages.Add(this.pageGraphics);
            }
            else
            {
                if (graphictabvisible) tabControl.TabPages.Remove(this.pageGraphics);
            }
        }

        /// <summary>
        /// Only records the flags and the default tool. No page is created until Load.
        /// </summary>
        private void Initialize(bool addBlocks, bool addSpylist, bool addGraphics)
        {
            this.blocksPage = addBlocks;
            this.spylistPage = addSpylist;
            this.graphicsPage = addGraphics;
            this.selectedToolType = ObjectsDepositaryToolType.FunctionBlocks;
        }

        /// <summary>
        /// This overrides Control.Dispose, so it also runs when the host disposes the control
        /// through a base reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closing comes first so that the inner controls drop their listeners and the
                // watch list saves while the pages still exist. After that the pages are cleared
                // and their fields set to null, so every accessor returns null.
                this.CloseProject();

                if (this.tabControl != null)
                {
                    this.tabControl.TabPages.Clear();
                }

                this.pageGraphics = null;
                this.pageBlocks = null;
                this.pageEnums = null;
                this.pageSpylist = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This and the three accessors that follow return null before Load or after Dispose,
        /// because the page fields are only set between those two points.
        /// </summary>
        public FunctionBlocksDepositary FunctionBlocksDepositary
        {
            get
            {
                if (this.pageBlocks == null)
                    return null;

                return this.pageBlocks.InnerControl;
            }
        }

        public EnumsDepositary EnumsDepositary
        {
            get
            {
                if (this.pageEnums == null)
                    return null;

                return this.pageEnums.InnerControl;
            }
        }

        public SpylistControl Spylist
        {
            get
            {
                if (this.pageSpylist == null)
                    return null;

                return this.pageSpylist.InnerControl;
            }
        }

        public GraphicObjectsDepositary GraphicObjectsDepositary
        {
            get
            {
                if (this.pageGraphics == null)
                    return null;

                return this.pageGraphics.InnerControl;
            }
        }

        /// <summary>
        /// Does nothing when there is no graphics page.
        /// </summary>
        public void UpdateGraphicObjectsDepositary()
        {
            if (this.GraphicObjectsDepositary == null)
                return;

            this.GraphicObjectsDepositary.UpdateGraphics();
        }

        /// <summary>
        /// Forwards the flag to the inner control of each page that exists and skips pages that are
        /// missing.
        /// </summary>
        public void EnableDebugging(bool enable)
        {
            if ((this.pageBlocks != null) && (this.pageBlocks.InnerControl != null))
            {
                this.pageBlocks.InnerControl.EnableDebugging(enable);
            }

            if ((this.pageEnums != null) && (this.pageEnums.InnerControl != null))
            {
                this.pageEnums.InnerControl.EnableDebugging(enable);
            }

            if ((this.pageGraphics != null) && (this.pageGraphics.InnerControl != null))
            {
                this.pageGraphics.InnerControl.EnableDebugging(enable);
            }

            if ((this.pageSpylist != null) && (this.pageSpylist.InnerControl != null))
            {
                this.pageSpylist.InnerControl.EnableDebugging(enable);
            }
        }

        /// <summary>
        /// Null pages are skipped, so this can be called before Load. Dispose also calls it. The
        /// watch page saves its list before closing.
        /// </summary>
        public void CloseProject()
        {
            if (this.pageBlocks != null)
                this.pageBlocks.CloseProject();

            if (this.pageEnums != null)
                this.pageEnums.CloseProject();

            if (this.pageSpylist != null)
                this.pageSpylist.CloseProject();

            if (this.pageGraphics != null)
                this.pageGraphics.CloseProject();
        }

        /// <summary>
        /// This and the other Select methods do nothing when their page was never created.
        /// </summary>
        public void SelectFunctionBlocksDepositary()
        {
            if (this.pageBlocks == null)
                return;

            this.tabControl.SelectedTab = this.pageBlocks;
        }

        public void SelectEnumsDepositary()
        {
            if (this.pageEnums == null)
                return;

            this.tabControl.SelectedTab = this.pageEnums;
        }

        public void SelectGraphicObjectsDepositary()
        {
            if (this.pageGraphics == null)
                return;

            this.tabControl.SelectedTab = this.pageGraphics;
        }

        public void SelectSpylist()
        {
            if (this.pageSpylist == null)
                return;

            this.tabControl.SelectedTab = this.pageSpylist;
        }

        /// <summary>
        /// Before load this gives FunctionBlocks even if a different tool was stored. After load,
        /// any selection other than enums, graphics or watch, including no selection, also maps to
        /// FunctionBlocks.
        /// </summary>
        public ObjectsDepositaryToolType GetSelectedToolType()
        {
            if (this.tabControl != null)
            {
                if (this.tabControl.SelectedTab == this.pageEnums)
                    return ObjectsDepositaryToolType.Enums;

                if (this.tabControl.SelectedTab == this.pageGraphics)
                    return ObjectsDepositaryToolType.Graphics;

                if (this.tabControl.SelectedTab == this.pageSpylist)
                    return ObjectsDepositaryToolType.Spylist;
            }
            return ObjectsDepositaryToolType.FunctionBlocks;
        }

        public void SelectToolByType(ObjectsDepositaryToolType type)
        {
            // Before Load the request is only remembered, and the Load handler replays it.
            if (this.tabControl == null)
            {
                this.selectedToolType = type;
                return;
            }

            // An enum value not listed here leaves the selection unchanged.
            switch (type)
            {
                case ObjectsDepositaryToolType.FunctionBlocks:
                    this.SelectFunctionBlocksDepositary();
                    break;
                case ObjectsDepositaryToolType.Enums:
                    this.SelectEnumsDepositary();
                    break;
                case ObjectsDepositaryToolType.Spylist:
                    this.SelectSpylist();
                    break;
                case ObjectsDepositaryToolType.Graphics:
                    this.SelectGraphicObjectsDepositary();
                    break;
            }
        }

        /// <summary>
        /// The weak reference lets this control hold the program without keeping it alive. The
        /// getter returns null once the program has been collected or when the target is not a
        /// ProgramModel.
        /// </summary>
        public ProgramModel Program
        {
            get
            {
                if ((this.weakRefPrg == null) || !this.weakRefPrg.IsAlive)
                    return null;

                return this.weakRefPrg.Target as ProgramModel;
            }
            set
            {
                this.weakRefPrg = (value == null) ? null : new WeakReference(value);
            }
        }

        public GraphicModel Graphic
        {
            get
            {
                if ((this.weakRefGra == null) || !this.weakRefGra.IsAlive)
                    return null;

                return this.weakRefGra.Target as GraphicModel;
            }
            set
            {
                this.weakRefGra = (value == null) ? null : new WeakReference(value);
            }
        }

        /// <summary>
        /// Reads and writes go through the current project. The getter returns 0 when there is no
        /// project, and the setter is ignored in that case. DatabaseProject below follows the same
        /// pattern.
        /// </summary>
        public uint DatabaseClient
        {
            get
            {
                if (this.Project != null)
                    return this.Project.DatabaseClient;

                return 0;
            }
            set
            {
                if (this.Project != null)
                    this.Project.DatabaseClient = value;
            }
        }

        public uint DatabaseProject
        {
            get
            {
                if (this.Project != null)
                    return this.Project.DatabaseProject;

                return 0;
            }
            set
            {
                if (this.Project != null)
                    this.Project.DatabaseProject = value;
            }
        }

        public ProjectModel Project
        {
            get
            {
                if ((this.weakRefPrj == null) || !this.weakRefPrj.IsAlive)
                    return null;

                return this.weakRefPrj.Target as ProjectModel;
            }
            set
            {
                this.weakRefPrj = (value == null) ? null : new WeakReference(value);
            }
        }

        private bool blocksPage;
        private bool graphicsPage;
        private TabPageForFunctionBlocks pageBlocks;
        private TabPageForEnums pageEnums;
        private TabPageForGraphics pageGraphics;
        private TabPageForSpylict pageSpylist;
        /// <summary>
        /// Holds the tool to select once the tab control exists. It starts as FunctionBlocks.
        /// </summary>
        ObjectsDepositaryToolType selectedToolType;
        private bool spylistPage;
        private TabControl tabControl;
        /// <summary>
        /// These back the weak-reference properties Graphic, Program and Project.
        /// </summary>
        private WeakReference weakRefGra;
        private WeakReference weakRefPrg;
        private WeakReference weakRefPrj;
    }


    /// <summary>
    /// A page that fills itself with a FunctionBlocksDepositary. It takes its text from resources
    /// when built with a project and uses the literal "Blocks" otherwise.
    /// </summary>
    public sealed class TabPageForFunctionBlocks : TabPageWithColorSimple
    {
        /// <summary>
        /// This constructor loads the project's blocks immediately. The other constructor waits for
        /// SelectProject.
        /// </summary>
        public TabPageForFunctionBlocks(ProgrammingModel programming, ProjectModel project)
        {
            this.Text = Properties.Resources.TabPageForFunctionBlocks_Blocks;
            this.Name = "FunctionBlocksPage";
            this.Margin = new Padding(0);

            this.InnerControl = new FunctionBlocksDepositary(programming) { Dock = DockStyle.Fill };
            this.InnerControl.SelectBlocks(project);
            this.Controls.Add(this.InnerControl);
        }

        public TabPageForFunctionBlocks(ProgrammingModel programming)
        {
            // 
            // FunctionBlocksPage
            // 
            this.Text = "Blocks";
            this.Name = "FunctionBlocksPage";
            this.Margin = new Padding(0);

            this.InnerControl = new FunctionBlocksDepositary(programming) { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);
        }

        public FunctionBlocksDepositary InnerControl { get; private set; }

        public void SelectProject(ProjectModel project)
        {
            this.InnerControl.SelectBlocks(project);
        }

        /// <summary>
        /// Removes the listeners before clearing the blocks, then clears the page's TabControl
        /// reference.
        /// </summary>
        public void CloseProject()
        {
            if (this.InnerControl != null)
            {
                this.InnerControl.RemoveListeners();
                this.InnerControl.ClearBlocks();
            }

            this.TabControl = null;
        }
    }

    /// <summary>
    /// Mirrors the blocks page but wraps an EnumsDepositary, which is also filled through
    /// SelectBlocks.
    /// </summary>
    public sealed class TabPageForEnums : TabPageWithColorSimple
    {
        public TabPageForEnums(ProgrammingModel programming, ProjectModel project)
        {
            this.Text = Properties.Resources.TabPageForEnums_Enums;
            this.Name = "EnumsPage";
            this.Margin = new Padding(0);

            this.InnerControl = new EnumsDepositary(programming) { Dock = DockStyle.Fill };
            this.InnerControl.SelectBlocks(project);
            this.Controls.Add(this.InnerControl);
        }

        public TabPageForEnums(ProgrammingModel programming)
        {
            // 
            // EnumsPage
            // 
            this.Text = "Enums";
            this.Name = "EnumsPage";
            this.Margin = new Padding(0);

            this.InnerControl = new EnumsDepositary(programming) { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);
        }

        public EnumsDepositary InnerControl { get; private set; }

        /// <summary>
        /// Named differently from the blocks page's SelectProject but does the same thing: it
        /// forwards the project to SelectBlocks.
        /// </summary>
        public void SetProject(ProjectModel project)
        {
            this.InnerControl.SelectBlocks(project);
        }

        public void CloseProject()
        {
            if (this.InnerControl != null)
            {
                this.InnerControl.RemoveListeners();
                this.InnerControl.ClearBlocks();
            }
            this.TabControl = null;
        }
    }

    /// <summary>
    /// Wraps a GraphicObjectsDepositary. The parameterless form, the one used by the Load handler,
    /// creates it without a project.
    /// </summary>
    public sealed class TabPageForGraphics : TabPageWithColorSimple
    {
        public TabPageForGraphics(ProjectModel project)
        {
            // 
            // GraphicPage
            // 
            this.Text = Properties.Resources.TabPageForGraphics_Graphics;
            this.Name = "GraphicPage";
            this.Margin = new Padding(0);

            this.InnerControl = new GraphicObjectsDepositary(project) { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);
        }

        public TabPageForGraphics()
        {
            // 
            // GraphicPage
            // 
            this.Text = "Graphics";
            this.Name = "GraphicPage";
            this.Margin = new Padding(0);

            this.InnerControl = new GraphicObjectsDepositary() { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);
        }

        public GraphicObjectsDepositary InnerControl { get; private set; }

        public void CloseProject()
        {
            if (this.InnerControl != null)
                this.InnerControl.CloseProject();

            this.TabControl = null;
        }
    }

    /// <summary>
    /// Wraps the watch list. Each constructor shares the same text, name and margin setup and
    /// subscribes Leave, so the list is saved whenever focus leaves the page.
    /// </summary>
    public sealed class TabPageForSpylict : TabPageWithColorSimple
    {
        public TabPageForSpylict(IProjectContainer pou)
        {
            InitializeComponents();

            this.InnerControl = new SpylistControl(pou) { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);

            this.Leave += this.LeaveSpylist;
        }

        public TabPageForSpylict(ProjectModel project)
        {
            InitializeComponents();

            this.InnerControl = new SpylistControl(project) { Dock = DockStyle.Fill };
           
            this.Controls.Add(this.InnerControl);

            this.Leave += this.LeaveSpylist;
        }


        public TabPageForSpylict()
        {
            InitializeComponents();

            this.InnerControl = new SpylistControl() { Dock = DockStyle.Fill };
            this.Controls.Add(this.InnerControl);

            this.Leave += this.LeaveSpylist;
        }

        public SpylistControl InnerControl { get; private set; }

        private void InitializeComponents()
        {
            this.Text = Properties.Resources.TabPageForSpylict_Watch;
            this.Name = "WhatchPage";
            this.Margin = new Padding(0);
        }

        public void CloseProject()
        {
            // Saves before closing so that unsaved watch entries are written out first.
            if (this.InnerControl != null)
            {
                this.InnerControl.SaveSpylist();
                this.InnerControl.CloseProject();
            }

            // Unsubscribing stops a later focus change from saving a list that has already been
            // closed.
            this.Leave -= this.LeaveSpylist;
            this.TabControl = null;
        }

        /// <summary>
        /// Runs on every Leave and saves the whole watch list each time.
        /// </summary>
        private void LeaveSpylist(object sender, EventArgs e)
        {
            this.InnerControl.SaveSpylist();
        }
    }
}
