/*
 * Shows a new-project chooser: the left tree lists templates found under the template folder, the
 * right tree previews the chosen template's project, and the bottom property grid holds the
 * settings for the new project. The constructor or InitializeTemplatesTree fills the template tree
 * by recursively scanning folders. A template is chosen by a mouse click or by the Select methods,
 * and ShowSelectedTemplate then loads it into a ProjectModel, draws it in the project tree and
 * puts a NewProjectProperties object in the grid. The project shown on the right is owned by the
 * first project-tree node, and clearing that tree closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.AccessControl;
using System.Windows.Forms;
using SyreLio.Core;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Templates;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public partial class NewProjectControl : UserControl, IHelpService
    {
        /// <summary>
        /// Combined with the "IEC_" prefix in HelpKey, this gives the help key
        /// IEC_CREATENEWPROJECT.
        /// </summary>
        public const string DefKey = "CREATENEWPROJECT";

        /// <summary>
        /// Localized captions; TagTemplates names the template root, and the others name the folder
        /// nodes built by UpdateProjectTree.
        /// </summary>
        private readonly string TagTemplates = Resources.NewProjectControl_TagTemplates_Templates;
        private readonly string TagDictionary = Resources.NewProjectControl_TagDictionary_Variables;
        private readonly string TagPrograms = Resources.NewProjectControl_TagPrograms_Programs;
        private readonly string TagExPrograms = Resources.NewProjectControl_TagPrograms_Exceptions_Events;
        private readonly string TagDataTypes = Resources.NewProjectControl_TagDataTypes_Data_Types;
        private readonly string TagGraphics = Resources.NewProjectControl_TagGraphics_Graphics;
        private readonly string TagGlobalDefines = Resources.NewProjectControl_TagGlobalDefines_Global_Defines;
        /// <summary>
        /// Rebuilt by each ParseTemplates call; every Find and Select method starts its search
        /// here, and they find nothing while it is null.
        /// </summary>
        private TreeNode templateRootNode;
        /// <summary>
        /// Starts as the model's load/save folder and is replaced by any non-empty RootFolder the
        /// user entered, so the choice carries over to the next template.
        /// </summary>
        private string rootFolder;

        public NewProjectControl(ProgrammingModel pm, bool initializeTree = true)
        {
            // With a null model, ProgrammingModel stays unset, yet template selection reads
            // ProgrammingModel.Handle, so that path needs a model.
            if (pm != null)
            {
                ProgrammingModel = pm;
                rootFolder = pm.GetLoadSaveFolder();
            }
            // The template folder is created before the tree is parsed, so ParseFolder can list it
            // even on first use.
            FileHelper.CreateFolderIfNeed(FileHelper.TemplateFolder());
            InitializeComponent();
            if (initializeTree)
            {
                InitializeTemplatesTree(true);
            }
        }

        public void InitializeTemplatesTree(bool selectFirstTemplate = false)
        {
            // The project tree is cleared first so any previewed project is closed before the
            // template nodes that produced it are discarded.
            ClearProjectTree();
            ClearTemplateTree();
            ParseTemplates();
            if (selectFirstTemplate)
            {
                SelectFirstTemplate();
            }
        }

        private void ClearTemplateTree()
        {
            treeTemplates.SelectedNode = null;
            treeTemplates.Nodes.Clear();
        }

        public void ClearProjectTree()
        {
            // Nothing to close on an empty tree; this also makes a second call in a row harmless.
            if (treeProject.Nodes.Count == 0)
            {
                return;
            }
            // The root node's Tag holds the previewed ProjectModel, which is closed before its
            // nodes are dropped.
            var project = treeProject.Nodes[0].Tag as ProjectModel;
            if (project != null)
            {
                project.CloseProject();
            }
            treeProject.Nodes.Clear();
        }

        private void ClearProjectProperties()
        {
            ClearProjectTree();
            var properties = projectProperties.SelectedObject as NewProjectProperties;
            // The user's RootFolder edit is saved before the grid is emptied; an empty value keeps
            // the previous folder.
            if (properties != null && !string.IsNullOrEmpty(properties.RootFolder))
            {
                rootFolder = properties.RootFolder;
            }
            projectProperties.SelectedObject = null;
        }

        public void ClearProject()
        {
            // ClearProjectProperties already empties the project tree, so the next call returns
            // early.
            ClearProjectProperties();
            ClearProjectTree();
            ClearTemplateTree();
        }

        public void SelectRoot()
        {
            treeTemplates.SelectedNode = templateRootNode;
            ClearProjectProperties();
            RemoveProjectsHighlighting();
        }

        public void SelectFirstTemplate()
        {
            TreeNode firstTemplate = FindFirstTemplate(templateRootNode);
            if (firstTemplate == null)
            {
                return;
            }
            treeTemplates.SelectedNode = firstTemplate;
            ShowSelectedTemplate(firstTemplate);
        }

        /// <summary>
        /// Direct children are checked before any subtree, so a template at a shallow level wins.
        /// Example: if the root has folder A containing template T1 and also has template T2
        /// directly, T2 is returned.
        /// </summary>
        private TreeNode FindFirstTemplate(TreeNode rootNode)
        {
            if (rootNode == null)
            {
                return null;
            }

            foreach (TreeNode node in rootNode.Nodes)
            {
                if (node.Tag is ProjectModelTemplate || node.Tag is ProjectModelXmlTemplate)
                {
                    return node;
                }
            }

            foreach (TreeNode node in rootNode.Nodes)
            {
                var childNode = FindFirstTemplate(node);
                if (childNode != null)
                {
                    return childNode;
                }
            }

            return null;
        }

        public void SelectXmlTemplate(string xmlFile)
        {
            TreeNode templateNode = FindXmlTemplate(templateRootNode, xmlFile);
            if (templateNode == null)
            {
                return;
            }
            treeTemplates.SelectedNode = templateNode;
            ShowSelectedTemplate(templateNode);
        }

        /// <summary>
        /// Depth-first search: each child is tested and then its subtree is searched before the
        /// next sibling. Paths are compared ordinally, so case and separators must match exactly.
        /// </summary>
        private TreeNode FindXmlTemplate(TreeNode rootNode, string xmlFile)
        {
            if (rootNode == null)
            {
                return null;
            }

            foreach (TreeNode node in rootNode.Nodes)
            {
                var template = node.Tag as ProjectModelXmlTemplate;
                if (template != null && string.CompareOrdinal(template.XmlFilePath, xmlFile) == 0)
                {
                    return node;
                }
                var templateNode = FindXmlTemplate(node, xmlFile);
                if (templateNode != null)
                {
                    return templateNode;
                }
            }

            return null;
        }

        public void SelectTemplate(string folder)
        {
            TreeNode templateNode = FindTemplate(templateRootNode, folder);
            if (templateNode == null)
            {
                return;
            }
            treeTemplates.SelectedNode = templateNode;
            ShowSelectedTemplate(templateNode);
        }

        /// <summary>
        /// Same depth-first walk as FindXmlTemplate, but matches folder templates by their Folder
        /// path.
        /// </summary>
        private TreeNode FindTemplate(TreeNode rootNode, string folder)
        {
            if (rootNode == null)
            {
                return null;
            }

            foreach (TreeNode node in rootNode.Nodes)
            {
                var projectTemplate = node.Tag as ProjectModelTemplate;
                if (projectTemplate != null && string.CompareOrdinal(projectTemplate.Folder, folder) == 0)
                {
                    return node;
                }
                var templateNode = FindTemplate(node, folder);
                if (templateNode != null)
                {
                    return templateNode;
                }
            }

            return null;
        }

        private void ParseTemplates()
        {
            var startInfo = new DirectoryInfo(FileHelper.TemplateFolder());
            // The root's Tag is the template folder's DirectoryInfo, which is what ParseFolder
            // needs to read its contents.
            templateRootNode = new TreeNode(TagTemplates) { Tag = startInfo, ImageIndex = 2 };
            treeTemplates.Nodes.Add(templateRootNode);
            ParseFolder(templateRootNode);
        }

        /// <summary>
        /// Within one folder, child nodes are added in this order: plain subfolders (parsed
        /// recursively), then folder templates, then XML files. Any error is shown to the user, and
        /// the rest of that folder is skipped.
        /// </summary>
        private void ParseFolder(TreeNode rootNode)
        {
            try
            {
                var info = rootNode.Tag as DirectoryInfo;
                if (info == null)
                {
                    return;
                }
                DirectoryInfo[] dirs = info.GetDirectories();
                // Every node except the root is collapsed, so on first display only the root's
                // direct children are shown.
                if (dirs.Length > 0)
                {
                    ParseFolderForDirs(rootNode, dirs);
                    ParseFolderForPrjs(rootNode, dirs);
                }
                ParseFolderForXmls(rootNode, info);
                if (rootNode != templateRootNode)
                {
                    rootNode.Collapse();
                }
            }
            catch (Exception ex)
            {
                MessageModelHelper.ShowErrorMessage(ex.Message, Resources.NewProjectControl_ParseFolder_IEC_Project_Templates);
            }
        }

        /// <summary>
        /// A subfolder counts as a project template only if it holds appli.k5p; one that also holds
        /// k5.lib gets icon 1 instead of 0. An error ends the loop silently, and nodes added before
        /// it stay.
        /// </summary>
        private void ParseFolderForPrjs(TreeNode rootNode, IEnumerable<DirectoryInfo> folders)
        {
            try
            {
                foreach (var subInfo in folders)
                {
                    var fidModelPath = FileHelper.CombinePath(subInfo.FullName,
                        "appli.k5p");
                    if (!File.Exists(fidModelPath))
                    {
                        continue;
                    }
                    var template = new ProjectModelTemplate(subInfo.FullName, this);
                    var node = new TreeNode(template.Name)
                        {
                            Tag = template,
                            ImageIndex = File.Exists(FileHelper.CombinePath(subInfo.FullName, "k5.lib"))
                                             ? 1
                                             : 0,
                        };
                    rootNode.Nodes.Add(node);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every *.xml file directly in the folder becomes a template node with icon 14; on an
        /// error the remaining files are skipped silently.
        /// </summary>
        private void ParseFolderForXmls(TreeNode rootNode, DirectoryInfo rootInfo)
        {
            try
            {
                var files = rootInfo.GetFiles("*.xml");
                foreach (var file in files)
                {
                    var template = new ProjectModelXmlTemplate(file.FullName, this);
                    var node = new TreeNode(template.Name) { Tag = template, ImageIndex = 14 };
                    rootNode.Nodes.Add(node);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The opposite of ParseFolderForPrjs: only subfolders without appli.k5p become folder
        /// nodes, and each is parsed recursively, so template folders are never searched for nested
        /// templates.
        /// </summary>
        private void ParseFolderForDirs(TreeNode rootNode, IEnumerable<DirectoryInfo> folders)
        {
            foreach (var subInfo in folders)
            {
                var fidModelPath = FileHelper.CombinePath(subInfo.FullName,
                    "appli.k5p");
                if (File.Exists(fidModelPath))
                {
                    continue;
                }
                var node = new TreeNode(subInfo.Name) { Tag = subInfo, ImageIndex = 2 };
                rootNode.Nodes.Add(node);
                ParseFolder(node);
            }
        }

        public ProgrammingModel ProgrammingModel { get; protected set; }

        private void OnTemplateSelected(object sender, MouseEventArgs e)
        {
            // The node under the cursor is hit-tested, so clicks on folders, the root or empty
            // space change nothing.
            TreeNode node = treeTemplates.GetNodeAt(e.X, e.Y);
            if (IsSelectedTemplate(node))
            {
                ClearProjectProperties();
                RemoveProjectsHighlighting();
                ShowSelectedTemplate(node);
            }
        }

        /// <summary>
        /// The null Tag test is redundant with the type checks but keeps the rule explicit: only
        /// the two template types are selectable.
        /// </summary>
        private bool IsSelectedTemplate(TreeNode node)
        {
            return node != null && node.Tag != null
                   && (node.Tag is ProjectModelTemplate || node.Tag is ProjectModelXmlTemplate);
        }

        private void ShowSelectedTemplate(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            // Only nodes that already have a NodeFont are set to bold; nodes built in this class
            // leave NodeFont null, so for them nothing changes.
            if (node.NodeFont != null)
            {
                node.NodeFont = new Font(node.NodeFont.FontFamily, node.NodeFont.Size, FontStyle.Bold);
            }

            if (node.Tag is ProjectModelTemplate)
            {
                var template = node.Tag as ProjectModelTemplate;
                TemplateProjectInitialize(template.Name, template.Folder);
            }
            else if (node.Tag is ProjectModelXmlTemplate)
            {
                var template = node.Tag as ProjectModelXmlTemplate;
                TemplateXmlProjectInitialize(template.Name, template.XmlFilePath);
            }
        }

        /// <summary>
        /// Direct cast of the grid's object: null when no template is shown, and an exception if
        /// the grid holds another type.
        /// </summary>
        public NewProjectProperties NewProjectProperties
        {
            get { return (NewProjectProperties)projectProperties.SelectedObject; }
        }

        private void TemplateProjectInitialize(string name, string path)
        {
            FileSystemRights rights;
            // The template is skipped silently if the folder is not a readable project or its name
            // fails validation.
            if (!ProjectModel.ProjectExists(path, out rights)
                || !ProjectModel.ValidateProjectFolderName(path))
            {
                return;
            }
            // The preview is writable only when the reported rights equal exactly
            // FileSystemRights.Write; any other value, including combined flags, makes it
            // read-only.
            ProjectModel project = new ProjectModel(ProgrammingModel.Handle, path)
                    {
                        ReadOnly = !(rights == FileSystemRights.Write)
                    };

            UpdateProjectTree(project);
            // The template name is passed both as the new project name and as the template name,
            // alongside the remembered root folder; dependencies are copied into a dictionary when
            // present.
            var properties = NewProjectProperties.CreateForFolderTemplate(ProgrammingModel,
                name, rootFolder, name, path, project.Comment,
                project.Dependencies != null ? project.Dependencies.ToDictionary() : null);
            projectProperties.SelectedObject = properties;
        }

        /// <summary>
        /// An XML template is imported into a temporary folder named after the template, shown,
        /// then closed and deleted, so only the tree nodes and the properties remain afterwards.
        /// </summary>
        private void TemplateXmlProjectInitialize(string name, string source)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            // A leftover folder from an earlier import is removed first so the import starts
            // empty.
            RemoveProject(path);
            var project = ProjectModel.ImportProjectFromXML(ProgrammingModel.Handle, path, source);
            if (project == null)
            {
                return;
            }
            UpdateProjectTree(project);
            var properties = NewProjectProperties.CreateForXmlTemplate(ProgrammingModel,
                project.Name, rootFolder, source);
            projectProperties.SelectedObject = properties;
            project.CloseProject();
            RemoveProject(path);
        }

        /// <summary>
        /// The working directory is moved to the parent so it does not point inside the folder
        /// being deleted. A missing folder is ignored, and errors are swallowed.
        /// </summary>
        private static void RemoveProject(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return;
                }
                Directory.SetCurrentDirectory(Directory.GetParent(path).FullName);
                Directory.Delete(path, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Visits every root node of the template tree and, through RemoveHighlighting, all of its
        /// descendants.
        /// </summary>
        private void RemoveProjectsHighlighting()
        {
            foreach (TreeNode node in treeTemplates.Nodes)
            {
                RemoveHighlighting(node);
            }
        }

        /// <summary>
        /// Recursive walk over the node and every descendant; as in ShowSelectedTemplate, only
        /// nodes with their own NodeFont get a rebuilt bold font.
        /// </summary>
        private static void RemoveHighlighting(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            if (node.NodeFont != null)
            {
                node.NodeFont = new Font(node.NodeFont.FontFamily, node.NodeFont.Size, FontStyle.Bold);
            }

            foreach (TreeNode child in node.Nodes)
            {
                RemoveHighlighting(child);
            }
        }

        /// <summary>
        /// A null project just leaves the tree cleared, which closes any previous preview.
        /// Otherwise the project becomes the root node, and its folder nodes carry the project in
        /// their Tag.
        /// </summary>
        public void UpdateProjectTree(ProjectModel project)
        {
            ClearProjectTree();
            if (project == null)
            {
                return;
            }
            var root = new TreeNode(project.Name)
            {
                Tag = project,
                ImageIndex = project.IsLibrary ? 1 : 0,
            };
            treeProject.Nodes.Add(root);

            if (project.Programs != null && project.Programs.Count > 0)
            {
                // Exception and event programs get their own folder, and the rest go under
                // Programs. Example: 5 programs of which 2 are exceptions give programsCount 3; if
                // all 5 are exceptions, no Programs folder is made.
                int exceptionsCount = 0;
                var exceptions = project.GetExceptionAndEventPrograms();
                if (exceptions != null && exceptions.Count > 0)
                {
                    var exceptionModesRoot = new TreeNode(TagExPrograms) { Tag = project, ImageIndex = 2 };
                    foreach (var program in exceptions)
                    {
                        var node = new TreeNode(program.Key) { Tag = program.Value };
                        int iconIndex = GetIndexOfProgramIcon(program.Value);
                        // A negative index would keep the default icon set in the designer, but
                        // GetIndexOfProgramIcon never returns one.
                        if (iconIndex >= 0)
                        {
                            node.ImageIndex = iconIndex;
                        }
                        exceptionModesRoot.Nodes.Add(node);
                    }
                    root.Nodes.Add(exceptionModesRoot);
                    exceptionModesRoot.ExpandAll();
                    exceptionsCount = exceptions.Count;
                }

                int programsCount = project.Programs.Count - exceptionsCount;
                if (programsCount > 0)
                {
                    var programsRoot = new TreeNode(TagPrograms) { Tag = project, ImageIndex = 2 };
                    foreach (var program in project.Programs)
                    {
                        // This filter must match the exception set counted above, or the Programs
                        // folder could be created empty or miss entries.
                        if (exceptions == null || !exceptions.ContainsProgram(program.Key))
                        {
                            var node = new TreeNode(program.Key) { Tag = program.Value };
                            int iconIndex = GetIndexOfProgramIcon(program.Value);
                            if (iconIndex >= 0)
                            {
                                node.ImageIndex = iconIndex;
                            }
                            programsRoot.Nodes.Add(node);
                        }
                    }
                    root.Nodes.Add(programsRoot);
                    programsRoot.ExpandAll();
                }
            }

            if (project.Graphics != null && project.Graphics.Count > 0)
            {
                var imagesRoot = new TreeNode(TagGraphics) { Tag = project, ImageIndex = 2 };
                foreach (var graphic in project.Graphics)
                {
                    var node = new TreeNode(graphic.Key) { Tag = graphic.Value, ImageIndex = 7 };
                    imagesRoot.Nodes.Add(node);
                }
                root.Nodes.Add(imagesRoot);
                imagesRoot.ExpandAll();
            }

            // The variables, data types and global defines nodes are added even when the project
            // has none.
            var dictionaryProgram = new TreeNode(TagDictionary) { Tag = project, ImageIndex = 3 };
            root.Nodes.Add(dictionaryProgram);

            var dataProgram = new TreeNode(TagDataTypes) { Tag = project, ImageIndex = 4 };
            root.Nodes.Add(dataProgram);

            var globalsProgram = new TreeNode(TagGlobalDefines) { Tag = project, ImageIndex = 5 };
            root.Nodes.Add(globalsProgram);

            root.ExpandAll();
            // Sort reorders all nodes alphabetically by text, so the order in which folders were
            // added above does not decide their display order.
            treeProject.Sort();
        }

        /// <summary>
        /// Maps the program language to a fixed index into the shared image list; any language not
        /// listed gets 15.
        /// </summary>
        private int GetIndexOfProgramIcon(ProgramModel program)
        {
            ProgramLanguage language = program.ProgramLanguage;
            switch (language)
            {
                case ProgramLanguage.FBD:
                    return 13;
                case ProgramLanguage.IL:
                    return 9;
                case ProgramLanguage.LD:
                    return 11;
                case ProgramLanguage.SFC:
                    return 10;
                case ProgramLanguage.ST:
                    return 12;
                default:
                    return 15;
            }
        }

        public string HelpKey
        {
            get
            {
                // Yields "IEC_CREATENEWPROJECT"; upper-casing keeps the key stable whatever
                // DefKey's case.
                return string.Format("{0}{1}", "IEC_", DefKey).ToUpperInvariant();
            }
        }
    }
}
