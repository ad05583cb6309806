/*
 * Tree node that holds a ProjectModel as its content and shows its name, tooltip and icons. It
 * forwards context-menu requests to a command taken from the command repository. It also searches
 * its subtree depth-first for folder, program and graphic nodes. Project is stored in Content, and
 * AfterContentUpdate calls ApplyContent to refresh text and icons after that content changes.
 * Assigning ProgrammingModel runs the unhook and hook methods around the swap. The search and
 * collect helpers recurse only through FolderTreeNodeModel children and return the first match in
 * child order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.Controller.Command;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
	/// <summary>
	/// Tree node model of a project.
	/// </summary>
	public class ProjectTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter, IDecoratedTreeNodeModel, IProgrammingModelPresenter
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTreeNodeModel"/> class.
		/// </summary>
		public ProjectTreeNodeModel()
		{
			// The strip starts empty. The command is looked up once here and may be null, which
			// the private ShowContextMenu allows for.
			NodeType = TreeNodeType.Project;
			XmlElementTag = ProjectTag;
            ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuProjectIECCommand");
		}

        /// <summary>
        /// this() runs first, so the tag, strip and command already exist. Project is assigned
        /// before ProgrammingModel, so the presenter hook already finds the project in place.
        /// </summary>
        public ProjectTreeNodeModel(ProjectModel project, ProgrammingModel toolModel):this()
        {
            Project = project;
            ProgrammingModel = toolModel;
        }

		#endregion

		#region Properties

        /// <summary>
        /// There is no backing field: the project is Content cast explicitly. If Content holds
        /// another type, the getter throws InvalidCastException, while null passes through as null.
        /// </summary>
        public ProjectModel Project
		{
			get
			{
                return (ProjectModel)this.Content;
			}
			set
			{
                this.Content = value;
			}
		}

        /// <summary>
        /// Gets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        public string ProjectName
        {
            get
            {
                // With no project this gives an empty string, so ApplyContent then shows blank
                // text.
                return Project == null ? String.Empty : Project.Name;
            }
        }

        public string ProjectFolder
        {
            get
            {
                return Project == null ? String.Empty : Project.Folder;
            }
        }

        /// <summary>
        /// A null project gives 11, a library gives 0x19 and any other project gives 0xb. Since 11
        /// equals 0xb, a node without a project shows the same index as an ordinary project.
        /// </summary>
        public static int GetProjectIcon(ProjectModel project)
        {
            return (project == null ? 11 : (project.IsLibrary ? 0x19 : 0xb));
        }

        public static string GetProjectLeftIconName(ProjectModel project)
        {
            // A null project yields an empty name. A library gets its own name, and any other
            // project reuses ProjectTag, the same value set as XmlElementTag.
            return (project == null ? string.Empty : (project.IsLibrary ? "IEC61131ProjectLib" : ProjectTag));
        }

        public static string GetProjectRightIconName(ProjectModel project)
        {
            return String.Empty;
        }

        /// <summary>
        /// Gets the project tool tip.
        /// </summary>
        /// <value>The project tool tip.</value>
        public override string ToolTip
        {
            get
            {
                // For example, a library named Lib1 in folder Work gives "Library Lib1, location
                // Work". A non-library uses the resource word in place of "Library", and without a
                // project only the resource word is shown.
                return ((Project == null) ? Resources.ProjectTreeNodeModel_ToolTip_Project : string.Format("{0} {1}, location {2}", (Project.IsLibrary?"Library":Resources.ProjectTreeNodeModel_ToolTip_Project), Project.Name, Project.Folder));
            }
        }

        /// <summary>
        /// Nothing needs to happen before the content changes, because all display state is derived
        /// afterwards.
        /// </summary>
        public override void BeforeContentUpdate(object oldVal, object newVal)
        {
        }
        /// <summary>
        /// Rebuilds the display from the new content so text and icons never lag behind the
        /// project.
        /// </summary>
        public override void AfterContentUpdate(object oldVal, object newVal)
        {
            ApplyContent();
        }

        /// <summary>
        /// Updates some properties/
        /// </summary>
        public void ApplyContent()
        {
            // All four display values are set before the notification, so listeners see a
            // consistent node. With no project this gives empty text, index 11 and empty image
            // names.
            Text = this.ProjectName;
            this.ImageIndex = GetProjectIcon(Project);
            LeftImageName = GetProjectLeftIconName(Project);
            RightImageName = GetProjectRightIconName(Project);
            OnPropertyChanged("Content");
        }

        
        /// <summary>
        /// Backing field for ProgrammingModel; only the setter below changes it, so the hook calls
        /// stay paired.
        /// </summary>
        private ProgrammingModel programmingModel;
        public ProgrammingModel ProgrammingModel
        {
            get { return programmingModel; }
            set
            {
                // The old model is unhooked before being replaced, and only a non-null new value
                // is hooked. Setting null therefore just unhooks, and setting the same instance
                // again runs uninitialize and then initialize on it.
                if (ProgrammingModel != null)
                    UninitializePresenter(ProgrammingModel);
                programmingModel = value;
                if (value != null)
                    InitializePresenter(value);
            }
        }

        /// <summary>
        /// Empty here; a subclass overrides it to attach to the model, with UninitializePresenter
        /// as its counterpart.
        /// </summary>
        public virtual void InitializePresenter(ProgrammingModel pm)
        {
        }

        public virtual void UninitializePresenter(ProgrammingModel pm)
        {

        }

		#endregion

		#region IContextMenuOwner Members

        /// <summary>
        /// The command is passed an object array, not a single value; see the layout built below.
        /// </summary>
        public System.Windows.Input.ICommand ContextMenuCommand { get; set; }
        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip { get; set; }

        // The context menus from the treeview are displayed
        public void ShowContextMenu(System.Windows.Forms.Control owner, System.Drawing.Point point, object context)
        {
            // The array layout is strip, context as ProgrammingModel (null if it is something
            // else), Project, then owner and point. The three overloads differ only in their
            // trailing entries, so the command can tell them apart only by array length and
            // element types.
            object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project, owner, point };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(System.Drawing.Point point, object context)
        {
            object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project, point };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter = new object[] { ContextMenuStrip, context as ProgrammingModel, Project};
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// If there is no command or CanExecute refuses, the request is dropped silently with no
        /// fallback menu.
        /// </summary>
        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null)
                return;
            if (!ContextMenuCommand.CanExecute(parameter))
                return;
            ContextMenuCommand.Execute(parameter);
        }

        #endregion

        #region Decorated Node interface

        /// <summary>
        /// Both names are written only by ApplyContent through the static icon helpers.
        /// </summary>
        public string LeftImageName { get; protected set; }
        public string RightImageName { get; protected set; }

        /// <summary>
        /// Non-folder children become null through "as", and the static overload returns null for
        /// them at once, so only folder branches are searched. If Children is null, the result is
        /// null.
        /// </summary>
        public FolderTreeNodeModel GetSubfolder(FolderModel folderModel)
        {
            if (Children != null)
                foreach (TreeNodeModel child in Children)
                {
                    FolderTreeNodeModel folder = GetSubfolder(child as FolderTreeNodeModel, folderModel);
                    if (folder != null)
                        return folder;
                }
            return null;
        }

        public static FolderTreeNodeModel GetSubfolder(FolderTreeNodeModel root, FolderModel folderModel)
        {
            if (root == null)
                return null;
            // The root itself can match; otherwise the search goes depth-first, and the first
            // folder whose FolderModel equals the argument under == wins.
            if (root.FolderModel == folderModel)
                return root;
            if (root.Children != null)
                foreach (TreeNodeModel child in root.Children)
                {
                    FolderTreeNodeModel folder = GetSubfolder(child as FolderTreeNodeModel, folderModel);
                    if (folder != null)
                        return folder;
                }
            return null;
        }

        /// <summary>
        /// Descends into nested folders and removes every program and graphic it finds from the
        /// project of the folder being visited. Folder nodes themselves are left in place. The walk
        /// stops at a folder whose FolderModel or project is null.
        /// </summary>
        public static void RemoveSubfolderContent(FolderTreeNodeModel root)
        {
            if (root == null)
                return;
            if (root.FolderModel == null)
                return;
            ProjectModel project = root.FolderModel.Project;
            if (project == null)
                return;
            if (root.Children != null)
                foreach (TreeNodeModel child in root.Children)
                {
                    if (child is FolderTreeNodeModel)
                        RemoveSubfolderContent(child as FolderTreeNodeModel);
                    else if (child is ProgramTreeNodeModel)
                        project.RemoveProgram((child as ProgramTreeNodeModel).Program, true);
                    else if (child is GraphicTreeNodeModel)
                        project.RemoveGraphic((child as GraphicTreeNodeModel).Graphic, true);
                }
        }

        /// <summary>
        /// Uses the same traversal as RemoveSubfolderContent but appends programs and graphics to
        /// the caller's list in depth-first child order, without removing duplicates. The list must
        /// be non-null once any item is found; project serves only as a guard.
        /// </summary>
        public static void CollectSubfolderContent(FolderTreeNodeModel root, List<NamedElement> content)
        {
            if (root == null)
                return;
            if (root.FolderModel == null)
                return;
            ProjectModel project = root.FolderModel.Project;
            if (project == null)
                return;
            if (root.Children != null)
                foreach (TreeNodeModel child in root.Children)
                {
                    if (child is FolderTreeNodeModel)
                        CollectSubfolderContent(child as FolderTreeNodeModel, content);
                    else if (child is ProgramTreeNodeModel)
                        content.Add((child as ProgramTreeNodeModel).Program);
                    else if (child is GraphicTreeNodeModel)
                        content.Add((child as GraphicTreeNodeModel).Graphic);
                }
        }

        /// <summary>
        /// Each child is checked directly before its subtree is searched, and the first match is
        /// returned. Children is enumerated without a null check, so it must be set before this is
        /// called.
        /// </summary>
        public ProgramTreeNodeModel GetProgramNode(ProgramModel program)
        {
            foreach (TreeNodeModel child in Children)
            {
                if (child is ProgramTreeNodeModel && (child as ProgramTreeNodeModel).Program == program)
                    return child as ProgramTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                    ProgramTreeNodeModel result = GetProgramNode(child as FolderTreeNodeModel, program);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The root must be non-null with non-null Children. The root is not compared itself; only
        /// its descendants are.
        /// </summary>
        public ProgramTreeNodeModel GetProgramNode(FolderTreeNodeModel root, ProgramModel program)
        {
            foreach (TreeNodeModel child in root.Children)
            {
                if (child is ProgramTreeNodeModel && (child as ProgramTreeNodeModel).Program == program)
                    return child as ProgramTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                   ProgramTreeNodeModel result = GetProgramNode(child as FolderTreeNodeModel, program);
                   if (result != null)
                       return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetProgramNode, matching graphic nodes by their Graphic; Children must be
        /// non-null here too.
        /// </summary>
        public GraphicTreeNodeModel GetGraphicNode(GraphicModel graphic)
        {
            foreach (TreeNodeModel child in Children)
            {
                if (child is GraphicTreeNodeModel && (child as GraphicTreeNodeModel).Graphic == graphic)
                    return child as GraphicTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                    GraphicTreeNodeModel result = GetGraphicNode(child as FolderTreeNodeModel, graphic);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The root must be non-null, and only its descendants are compared, not the root itself.
        /// </summary>
        public GraphicTreeNodeModel GetGraphicNode(FolderTreeNodeModel root, GraphicModel graphic)
        {
            foreach (TreeNodeModel child in root.Children)
            {
                if (child is GraphicTreeNodeModel && (child as GraphicTreeNodeModel).Graphic == graphic)
                    return child as GraphicTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                   GraphicTreeNodeModel result = GetGraphicNode(child as FolderTreeNodeModel, graphic);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A folder child is compared before its own subtree is searched, so a parent is found
        /// ahead of any descendant. Unlike GetSubfolder, Children must be non-null.
        /// </summary>
        public FolderTreeNodeModel GetFolderNode(FolderModel folder)
        {
            foreach (TreeNodeModel child in Children)
            {
                if (child is FolderTreeNodeModel && (child as FolderTreeNodeModel).FolderModel == folder)
                    return child as FolderTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                    FolderTreeNodeModel result = GetFolderNode(child as FolderTreeNodeModel, folder);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the static GetSubfolder(root, …), the root passed here is never matched itself;
        /// only nodes below it are.
        /// </summary>
        public FolderTreeNodeModel GetFolderNode(FolderTreeNodeModel root, FolderModel folder)
        {
            foreach (TreeNodeModel child in root.Children)
            {
                if (child is FolderTreeNodeModel && (child as FolderTreeNodeModel).FolderModel == folder)
                    return child as FolderTreeNodeModel;
                if (child is FolderTreeNodeModel)
                {
                    FolderTreeNodeModel result = GetFolderNode(child as FolderTreeNodeModel, folder);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
        #endregion

    }
}
