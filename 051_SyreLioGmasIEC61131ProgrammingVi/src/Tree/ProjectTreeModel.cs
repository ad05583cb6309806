/*
 * Keeps a project's tree view and its per-project XML layout file in step, in both directions.
 * DeserializeProject builds the tree under the shared TreeModel root. It uses the layout file if
 * it parses, else the backup restored over it, else only the project's own programs, graphics and
 * shortcut nodes. SerializeProject first moves the current file to the backup name and then writes
 * the tree back as nested elements. The addedPrograms and addedGraphics lists are filled while
 * reading and consumed by CheckContent, so every project item appears even when the file does not
 * list it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class ProjectTreeModel : ProjectContainer
    {
        #region config filename

        /// <summary>
        /// Both file names are combined with Project.Folder, so each project has its own layout
        /// file and backup.
        /// </summary>
        public const string ConfigFileName = @"appli.xml";
        public const string ConfigFileBackName = @"appli.xml.bak";

        #endregion

        #region constructor

        /// <summary>
        /// With a tree, deserialization creates the project root node itself and attaches it under
        /// TreeModel.Root.
        /// </summary>
        public ProjectTreeModel(ProjectsTreeModel tree, ProjectModel project)
            : base(project.Name, project)
        {
            TreeModel = tree;
        }

        /// <summary>
        /// With only a root node, TreeModel stays null, so DeserializeProjectWithoutXML and
        /// ReadRoot create nothing. SerializeProject can still write from the given RootNode.
        /// </summary>
        public ProjectTreeModel(ProjectTreeNodeModel root, ProjectModel project)
            : base(project.Name, project)
        {
            RootNode = root;
        }

        #endregion

        #region properties

        public ProjectsTreeModel TreeModel { get; protected set; }

        public ProjectTreeNodeModel RootNode { get; protected set; }

        #region appli.xml

        public string ConfigFilePath => FileHelper.CombineFolders(Project.Folder, ConfigFileName);

        public bool ConfigFileExists => File.Exists(ConfigFilePath);

        public bool RemoveConfigFile()
        {
            return FileHelper.DeleteFile(ConfigFilePath);
        }

        #endregion

        #region appli.xml.bak

        public string ConfigFileBackPath => FileHelper.CombineFolders(Project.Folder, ConfigFileBackName);

        public bool ConfigFileBackExists => File.Exists(ConfigFileBackPath);

        public bool RemoveConfigFileBack()
        {
            return FileHelper.DeleteFile(ConfigFileBackPath);
        }

        #endregion

        #region appli.xml to appli.xml.bak

        /// <summary>
        /// Returns true when there is no layout file to back up. On any exception it falls back to
        /// deleting the layout file and returns the result of that deletion.
        /// </summary>
        public bool MoveConfigFileToConfigFileBack()
        {
            try
            {
                if (!ConfigFileExists)
                {
                    return true;
                }

                // File.Move throws when the destination exists, so an older backup is deleted
                // first.
                if (ConfigFileBackExists)
                {
                    RemoveConfigFileBack();
                }

                File.Move(ConfigFilePath, ConfigFileBackPath);
                return true;
            }
            catch
            {
                return RemoveConfigFile();
            }
        }

        /// <summary>
        /// Returns false when there is no backup, when an existing layout file cannot be deleted,
        /// or when the move throws. The backup is consumed by the move rather than copied.
        /// </summary>
        public bool RestoreConfigFileFromConfigFileBack()
        {
            try
            {
                if (!ConfigFileBackExists)
                {
                    return false;
                }

                if (ConfigFileExists)
                {
                    if (!RemoveConfigFile())
                    {
                        return false;
                    }
                }

                File.Move(ConfigFileBackPath, ConfigFilePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #endregion

        #region deserialize

        /// <summary>
        /// Tries three sources in order: the layout file, then the backup moved back into place,
        /// then the project model alone. Each XML failure has already removed its partial root
        /// node, so the next attempt starts clean.
        /// </summary>
        public void DeserializeProject(ProjectShortcuts shortcuts = ProjectShortcuts.Default)
        {
            if (ConfigFileExists)
            {
                if (DeserializeProjectWithXML(shortcuts))
                {
                    return;
                }
            }

            if (ConfigFileBackExists && RestoreConfigFileFromConfigFileBack())
            {
                if (DeserializeProjectWithXML(shortcuts))
                {
                    return;
                }
                // The restored backup also failed to parse, so it is deleted. Later loads then go
                // straight to the model-only path.
                RemoveConfigFile();
            }

            DeserializeProjectWithoutXML(shortcuts);
        }

        #region without xml

        /// <summary>
        /// Builds the default layout. Programs and graphics get folders only when the project has
        /// any. Shortcut nodes appear when their flag is set, or for defines, data types and
        /// profiles also when the project already has such content, for example a def file at index
        /// 0 or structures.
        /// </summary>
        private void DeserializeProjectWithoutXML(ProjectShortcuts shortcuts)
        {
            if (TreeModel == null)
            {
                return;
            }
            AddRoot();
            if (Project.Programs != null && Project.Programs.Count > 0)
            {
                AddPrograms();
            }
            if (Project.Graphics != null && Project.Graphics.Count > 0)
            {
                AddGraphics();
            }
            if (shortcuts.HasFlag(ProjectShortcuts.Variables))
            {
                AddDictionary();
            }
            if (shortcuts.HasFlag(ProjectShortcuts.Defines) || Project.IsDefFileExists(0))
            {
                AddGlobalDefines();
            }
            if (shortcuts.HasFlag(ProjectShortcuts.DataTypes) || Project.HasStructures)
            {
                AddDataTypes();
            }
            if (shortcuts.HasFlag(ProjectShortcuts.Profiles) || Project.ContainsVarsInProfiles)
            {
                AddProfiles();
            }
        }

        /// <summary>
        /// The project node is both stored in RootNode and attached to the shared tree root, so
        /// later Add methods hang their nodes under it.
        /// </summary>
        private void AddRoot()
        {
            if (TreeModel == null)
            {
                return;
            }
            RootNode = new ProjectTreeNodeModel(Project, TreeModel.ProgrammingModel);
            TreeModel.Root.AddChild(RootNode);
        }

        private void AddGlobalDefines()
        {
            var node = new GlobalDefinesTreeNodeModel(Project);
            RootNode.AddChild(node);
        }

        private void AddProfiles()
        {
            var node = new ProfilesTreeNodeModel(Project);
            RootNode.AddChild(node);
        }

        private void AddDataTypes()
        {
            var node = new DataTypesTreeNodeModel(Project);
            RootNode.AddChild(node);
        }

        private void AddDictionary()
        {
            var node = new GlobalVariablesTreeNodeModel(Project);
            RootNode.AddChild(node);
        }

        private void AddGraphics()
        {
            var node = new FolderGraphicsTreeNodeModel(Project);
            RootNode.AddChild(node);
            foreach (var pair in Project.Graphics)
            {
                node.AddChild(new GraphicTreeNodeModel(pair.Value));
            }
        }

        /// <summary>
        /// Exception and event programs go into their own folder, and every other program into a
        /// regular programs folder.
        /// </summary>
        private void AddPrograms()
        {
            if (Project == null || Project.Programs == null)
            {
                return;
            }
            var count = 0;
            var tasks = Project.GetExceptionAndEventPrograms();
            if (tasks != null && tasks.Count > 0)
            {
                var node = new FolderExceptionProgramsTreeNodeModel(Project);
                RootNode.AddChild(node);
                foreach (var pair in tasks)
                {
                    node.AddChild(new ProgramTreeNodeModel(pair.Value));
                }

                count = tasks.Count;
            }

            // Assumes the task list is a subset of Programs. For example, 5 programs with 2 tasks
            // give 3 regular programs; if all 5 are tasks the result is 0 and no empty programs
            // folder is added.
            var programsCount = Project.Programs.Count - count;
            if (programsCount <= 0)
            {
                return;
            }

            var folderNode = new FolderProgramsTreeNodeModel(Project);
            RootNode.AddChild(folderNode);
            foreach (var pair in Project.Programs)
            {
                // Skips by program key each program already placed in the exception folder, so no
                // program appears twice.
                if (tasks != null && tasks.ContainsProgram(pair.Key))
                {
                    continue;
                }
                folderNode.AddChild(new ProgramTreeNodeModel(pair.Value));
            }
        }

        #endregion

        #region with xml

        /// <summary>
        /// Any exception while reading, whether from malformed XML or from node construction, makes
        /// this return false after detaching and disposing the root node built so far.
        /// </summary>
        private bool DeserializeProjectWithXML(ProjectShortcuts shortcuts)
        {
            try
            {
                using (var reader = XmlReader.Create(ConfigFilePath))
                {
                    // ReadProgram and ReadFile append to these lists, so they must exist before
                    // reading starts. CheckContent sets them back to null afterwards.
                    addedPrograms = new List<string>();
                    addedGraphics = new List<string>();

                    ReadRoot(reader);
                    ReadContent(reader, RootNode, shortcuts);
                    CheckContent(RootNode);
                    return true;
                }
            }
            catch
            {
                if (RootNode != null)
                {
                    TreeModel.Root.RemoveChild(RootNode, false);
                    RootNode.Dispose();
                }
                return false;
            }
        }

        /// <summary>
        /// Reads only the Expand attribute of a root element named Appli, case-insensitively, and
        /// only its first occurrence. A different root name or a missing attribute leaves the
        /// project node expanded.
        /// </summary>
        private void ReadRoot(XmlReader reader)
        {
            var expand = true;
            reader.MoveToContent();
            if (CompareReaderName(reader, @"Appli"))
            {
                while (reader.MoveToNextAttribute())
                {
                    if (CompareReaderName(reader, @"Expand"))
                    {
                        expand = CompareReaderValue(reader);
                        break;
                    }
                }
            }
            if (TreeModel == null)
            {
                return;
            }
            RootNode = new ProjectTreeNodeModel(Project, TreeModel.ProgrammingModel) { Expanded = expand };
            TreeModel.Root.AddChild(RootNode);
        }

        /// <summary>
        /// Walks the remaining elements in document order. Each element is handed to the first
        /// reader that claims it by name. ReadFolder consumes a folder's whole subtree, so nested
        /// items are not seen again at this level.
        /// </summary>
        private void ReadContent(XmlReader reader, TreeNodeModel rootNode, ProjectShortcuts shortcuts)
        {
            var addVars = true;
            var addDefs = true;
            var addTypes = true;
            var addProfiles = true;

            // Unrecognised elements fall through to ReadFolder, which ignores anything not named
            // Folder.
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (ReadProgram(reader, rootNode))
                {
                    continue;
                }
                if (ReadFile(reader, rootNode))
                {
                    continue;
                }
                if (ReadVars(reader, rootNode))
                {
                    addVars = false;
                    continue;
                }
                if (ReadGlobalDefines(reader, rootNode))
                {
                    addDefs = false;
                    continue;
                }
                if (ReadDataTypes(reader, rootNode))
                {
                    addTypes = false;
                    continue;
                }
                if (ReadProfiles(reader, rootNode))
                {
                    addProfiles = false;
                    continue;
                }
                ReadFolder(reader, rootNode);
            }

            // A shortcut node listed in the file suppresses the flag-driven one, so each shortcut
            // is added at most once per reader here. Flags only add missing shortcuts and never
            // remove listed ones.
            if (addVars && shortcuts.HasFlag(ProjectShortcuts.Variables))
            {
                AddDictionary();
            }
            if (addDefs && shortcuts.HasFlag(ProjectShortcuts.Defines))
            {
                AddGlobalDefines();
            }
            if (addTypes && shortcuts.HasFlag(ProjectShortcuts.DataTypes))
            {
                AddDataTypes();
            }
            if (addProfiles && shortcuts.HasFlag(ProjectShortcuts.Profiles))
            {
                AddProfiles();
            }
        }

        /// <summary>
        /// The reader is left on an element whose attributes PrepareFolder has consumed.
        /// </summary>
        private void ReadFolder(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"Folder"))
            {
                return;
            }
            var folderNode = PrepareFolder(reader, rootNode);
            // PrepareFolder leaves the reader on an attribute, where IsEmptyElement is false.
            // Returning to the element is needed to tell a self-closing folder from one with
            // children.
            reader.MoveToElement();
            // A self-closing folder has no end tag, so ReadFolderContent would otherwise read past
            // it into the siblings.
            if (reader.IsEmptyElement)
            {
                return;
            }
            ReadFolderContent(reader, folderNode);
        }

        /// <summary>
        /// Defaults to the name Folder and to expanded when the attributes are missing. The parent
        /// folder model is null when the parent is not a FolderTreeNodeModel, for example at
        /// project level. The node is attached to its parent before any children are read.
        /// </summary>
        private FolderTreeNodeModel PrepareFolder(XmlReader reader, TreeNodeModel rootNode)
        {
            var folderName = @"Folder";
            var expand = true;
            while (reader.MoveToNextAttribute())
            {
                if (CompareReaderName(reader, @"Name"))
                {
                    folderName = reader.Value;
                }
                else if (CompareReaderName(reader, @"Expand"))
                {
                    expand = CompareReaderValue(reader);
                }
            }
            var folderNode = new FolderTreeNodeModel(folderName, rootNode as FolderTreeNodeModel, Project) { Expanded = expand };
            rootNode.AddChild(folderNode);
            return folderNode;
        }

        /// <summary>
        /// Recursion handles nested folders. Each call stops at the first Folder end tag it meets,
        /// which is its own, because inner folders consume theirs. This end-tag match is
        /// case-sensitive, unlike CompareReaderName.
        /// </summary>
        private void ReadFolderContent(XmlReader reader, FolderTreeNodeModel folderNode)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (@"Folder" == reader.Name)
                    {
                        break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (ReadProgram(reader, folderNode))
                    {
                        continue;
                    }
                    if (ReadFile(reader, folderNode))
                    {
                        continue;
                    }
                    ReadFolder(reader, folderNode);
                }
            }
        }

        /// <summary>
        /// Returns true for any Program element, even when the named program is not in the project.
        /// The stale entry is dropped but still counts as handled, so it does not reach later
        /// readers.
        /// </summary>
        private bool ReadProgram(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"Program"))
            {
                return false;
            }
            var program = GetProgram(reader);
            if (program != null)
            {
                // Records the containing folder model on the program itself, or null at project
                // level, so the model mirrors the tree placement.
                program.ProjectTreeFolder = (rootNode as FolderTreeNodeModel)?.FolderModel;
                var node = new ProgramTreeNodeModel(program);
                rootNode.AddChild(node);
                addedPrograms.Add(program.Name);
            }
            return true;
        }

        /// <summary>
        /// Only names whose extension matches GraphicModel.Extension, compared case-insensitively,
        /// become graphic nodes. Other File elements and unknown graphics are consumed silently.
        /// </summary>
        private bool ReadFile(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"File"))
            {
                return false;
            }
            var name = GetName(reader);
            var ext = Path.GetExtension(name);
            if (string.Compare(ext, GraphicModel.Extension, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                var graphic = Project.GetGraphic(name);
                if (graphic != null)
                {
                    graphic.ProjectTreeFolder = (rootNode as FolderTreeNodeModel)?.FolderModel;
                    var node = new GraphicTreeNodeModel(graphic);
                    rootNode.AddChild(node);
                    // The name without extension is stored because CheckGraphics compares that
                    // form.
                    addedGraphics.Add(graphic.NameWithoutExtension);
                }
            }

            return true;
        }

        private bool ReadVars(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"Vars"))
            {
                return false;
            }
            var node = new GlobalVariablesTreeNodeModel(Project);
            rootNode.AddChild(node);
            return true;
        }

        private bool ReadProfiles(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"Profiles"))
            {
                return false;
            }
            var node = new ProfilesTreeNodeModel(Project);
            rootNode.AddChild(node);
            return true;
        }

        private bool ReadGlobalDefines(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"GlobalDef"))
            {
                return false;
            }
            var node = new GlobalDefinesTreeNodeModel(Project);
            rootNode.AddChild(node);
            return true;
        }

        private bool ReadDataTypes(XmlReader reader, TreeNodeModel rootNode)
        {
            if (!CompareReaderName(reader, @"Types"))
            {
                return false;
            }
            var node = new DataTypesTreeNodeModel(Project);
            rootNode.AddChild(node);
            return true;
        }

        #region check added

        private List<string> addedPrograms;
        private List<string> addedGraphics;

        /// <summary>
        /// Items the file did not mention, such as programs added since the layout was saved, are
        /// appended directly under the project node after all file-driven nodes.
        /// </summary>
        private void CheckContent(TreeNodeModel rootNode)
        {
            CheckPrograms(rootNode);
            CheckGraphics(rootNode);
            addedPrograms = null;
            addedGraphics = null;
        }

        private void CheckPrograms(TreeNodeModel rootNode)
        {
            if (Project == null || Project.Programs == null)
            {
                return;
            }
            foreach (var pair in Project.Programs)
            {
                // Compares the dictionary key with program names recorded by ReadProgram, so a key
                // that differs from its program's Name would be added a second time.
                if (addedPrograms.Contains(pair.Key))
                {
                    continue;
                }
                var node = new ProgramTreeNodeModel(pair.Value);
                rootNode.AddChild(node);
            }
        }

        private void CheckGraphics(TreeNodeModel rootNode)
        {
            if (Project == null || Project.Graphics == null)
            {
                return;
            }
            foreach (var pair in Project.Graphics)
            {
                if (addedGraphics.Contains(pair.Value.NameWithoutExtension))
                {
                    continue;
                }
                var node = new GraphicTreeNodeModel(pair.Value);
                rootNode.AddChild(node);
            }
        }

        #endregion

        /// <summary>
        /// Case-insensitive with invariant culture. With the default, yes and YES give true, while
        /// NO, 1 or an empty value give false.
        /// </summary>
        private static bool CompareReaderValue(XmlReader reader, string value = @"YES")
        {
            return string.Compare(reader.Value, value, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Element and attribute names are matched case-insensitively, so Program and PROGRAM are
        /// treated alike.
        /// </summary>
        private static bool CompareReaderName(XmlReader reader, string name)
        {
            return string.Compare(reader.Name, name, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        private ProgramModel GetProgram(XmlReader reader)
        {
            var name = GetName(reader);
            var program = Project.GetProgram(name);
            return program;
        }

        /// <summary>
        /// Scans every attribute and keeps the last Name, returning an empty string when there is
        /// none. The reader is left on an attribute, which the next Read call moves past.
        /// </summary>
        private static string GetName(XmlReader reader)
        {
            var name = string.Empty;
            while (reader.MoveToNextAttribute())
            {
                if (CompareReaderName(reader, @"Name"))
                {
                    name = reader.Value;
                }
            }
            return name;
        }

        #endregion

        #endregion

        #region serialize

        /// <summary>
        /// Falls back to looking up the project node in the tree when no root is held, and returns
        /// silently if none is found.
        /// </summary>
        public void SerializeProject()
        {
            if (RootNode == null)
            {
                if (TreeModel == null)
                {
                    return;
                }
                RootNode = TreeModel.GetProjectNode(Project);
                if (RootNode == null)
                {
                    return;
                }
            }
            // The old layout survives as the backup until the new file is written. If writing then
            // fails, the next load can restore from it.
            if (MoveConfigFileToConfigFileBack())
            {
                WriteXML(ConfigFilePath);
                return;
            }

            // Reaching here means the move failed. A folder that fails the write-access test with
            // the named probe file produces an inaccessible-folder error.
            if (!FileHelper.HasAccessRightsToFolderEx(Project.Folder, @"AccessRightsTestFile.test"))
            {
                throw new ApplicationException(string.Format(Properties.Resources.ProjectTreeModel_SerializeProject_Inaccessible_project_folder, Project.Folder));
            }

            // The tree is saved under the backup name when the old backup can be deleted. The
            // inaccessible-file exception below is thrown whether or not that write happened.
            if (RemoveConfigFileBack())
            {
                WriteXML(ConfigFileBackPath);
            }

            throw new ApplicationException(string.Format(Properties.Resources.ProjectTreeModel_SerializeProject_Inaccessible_project_tree_file, ConfigFilePath));
        }

        private void WriteXML(string path)
        {
            var writer = OpenXmlWriter(RootNode, path);

            AddXmlFolder(writer, RootNode);

            CloseXmlWriter(writer);
        }

        /// <summary>
        /// Opens an indented writer and writes the Appli start element with its Expand flag. This
        /// is the element ReadRoot looks for.
        /// </summary>
        private XmlWriter OpenXmlWriter(ProjectTreeNodeModel rootNode, string path)
        {
            var writer = new XmlTextWriter(path, System.Text.Encoding.ASCII)
            {
                Formatting = Formatting.Indented
            };
            writer.WriteStartDocument();
            writer.WriteStartElement(@"Appli");
            writer.WriteAttributeString(@"Expand", rootNode.Expanded ? @"YES" : @"NO");
            return writer;
        }

        /// <summary>
        /// Closes Appli first, then ends the document. Close releases the file, so the writer must
        /// not be used afterwards.
        /// </summary>
        private static void CloseXmlWriter(XmlWriter writer)
        {
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Writes children recursively in their tree order, which ReadContent replays on load.
        /// Folders carry Name and Expand, programs and graphics carry Name, and other content nodes
        /// are written as empty elements named by their tag.
        /// </summary>
        private static void AddXmlFolder(XmlWriter writer, TreeNodeModel rootNode)
        {
            foreach (var child in rootNode.Children)
            {
                // The types are tested in this order, and the first match decides how the child is
                // written. Children matching none of them are skipped.
                if (child is FolderTreeNodeModel)
                {
                    var folder = child as FolderTreeNodeModel;
                    writer.WriteStartElement(folder.XmlElementTag);
                    writer.WriteAttributeString(@"Name", folder.Text);
                    writer.WriteAttributeString(@"Expand", folder.Expanded ? @"YES" : @"NO");
                    AddXmlFolder(writer, folder);
                    writer.WriteEndElement();
                    continue;
                }
                if (child is ProgramTreeNodeModel)
                {
                    var program = child as ProgramTreeNodeModel;
                    writer.WriteStartElement(program.XmlElementTag);
                    writer.WriteAttributeString(@"Name", program.ProgramName);
                    writer.WriteEndElement();
                    continue;
                }
                if (child is GraphicTreeNodeModel)
                {
                    var graphic = child as GraphicTreeNodeModel;
                    writer.WriteStartElement(graphic.XmlElementTag);
                    writer.WriteAttributeString(@"Name", graphic.GraphicName);
                    writer.WriteEndElement();
                    continue;
                }
                if (child is TreeNodeModelWithContent)
                {
                    var unit = child as TreeNodeModelWithContent;
                    writer.WriteStartElement(unit.XmlElementTag);
                    writer.WriteEndElement();
                }
            }
        }

        #endregion
    }
}
