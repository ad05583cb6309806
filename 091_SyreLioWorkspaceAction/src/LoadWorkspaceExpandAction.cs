namespace SyreLio.Workspace.Action
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Controller.Action;
    using Common.Logging;
    using Main.Model;
    using Workspace.Model;
    using Properties;

    /// <summary>
    /// Reads the saved expand/collapse state of the tree from the file next to the workspace and
    /// attaches it to the workspace.
    /// </summary>
    public class LoadWorkspaceExpandAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadWorkspaceExpandAction));
        private WorkspaceExpandModel workspaceExpandModel;

        /*
       * structe of the ExpandGmasTree.xml file:
       * -GallerexWorkspaceExpandFile
       *  --WorkspaceName
       *  --IsExpand (of the WorkspaceName)
       *  --Gmas
       *      ----Name
       *      ----IsExpand (of the Gmas)
       *      ----all the groups expantion:
       *          ------Name of Group
       *          ------IsExpand (of the Group)
       */
        /// <summary>
        /// Execute the loading of the ExpandGmasTree.xml file.
        /// </summary>
        public void Execute()
        {
            log.Debug("Inside LoadWorkspaceExpandAction.Execute");
            bool loaded=false;
            WorkspaceModel wsm = MainModel.Instance.Workspace;
            workspaceExpandModel = null;
            // The expand file sits in the same folder as the workspace file.
            string workspaceExpandFilePath = Path.Combine(Path.GetDirectoryName(wsm.Path), Resources.WorkspaceExpandFileName);

            if (Directory.Exists(Path.GetDirectoryName(workspaceExpandFilePath)))
            {
                //load the Worksoace expand file and build the structure of the WorkspaceExpandModel
                loaded = LoadExpandWorkspaceModel(workspaceExpandFilePath);

                if (loaded)
                {
                    // If loading fails, the workspace keeps its current expand model, and the tree
                    // keeps its default state.
                    wsm.WorkspaceExpandModel = workspaceExpandModel;
                }
            }
        }

        /// <summary>
        /// load the Worksoace expand file and build the structure of the WorkspaceExpandModel
        /// </summary>
        /// <param name="fullPath">Full path of the ExpandWorkspaceTree.xml</param>
        /// <returns>True or false from loading the ExpandWorkspaceTree.xml</returns>
        public bool LoadExpandWorkspaceModel(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
            {
                return false;
            }
            try
            {
                //load the Worksoace expand file 
                XDocument doc = XDocument.Load(fullPath);

                //Check validity of ExpandGmasTree.xml file
                string workspaceExpandFileHeader = Resources.WorkspaceExpandFileHeader; 
                // Only the last top-level element is checked; a document whose root has another
                // name is rejected.
                if (doc.Elements().Last().Name != workspaceExpandFileHeader)
                {
                    return false;
                }

                workspaceExpandModel = new WorkspaceExpandModel();
                bool parsedFlag = false;
                string name = string.Empty;


                // A missing Properties, WorkspaceName or IsExpand element throws, and the catch
                // below turns that into false.
                name = doc.Element(workspaceExpandFileHeader).Element("Properties").Element("WorkspaceName").Value.ToString();
                workspaceExpandModel.WorkspaceName = name;
                // A value that does not parse leaves parsedFlag false, so an unreadable flag means
                // collapsed.
                bool.TryParse(doc.Element(workspaceExpandFileHeader).Element("Properties").Element("IsExpand").Value.ToString(), out parsedFlag);
                workspaceExpandModel.IsExpand = parsedFlag;

                workspaceExpandModel.GmasExpandModelDictionary = new Dictionary<GmasExpandModel, bool>();
                foreach (XElement gmasElement in doc.Element(workspaceExpandFileHeader).Element("Properties").Element("GmasExpandModelDictionary").Nodes())
                {
                    // Nodes() also returns text and comment nodes; the cast to XElement then
                    // throws, so only element children are supported.
                    if (gmasElement == null)
                    {
                        // Returning here drops everything read so far but leaves the partial model
                        // in the field.
                        return false;//it means that the GmasExpandModelDictionary section is empty.
                    }
                    GmasExpandModel gmasExpandModel = new GmasExpandModel();
                    name = string.Empty;
                    name = gmasElement.Element("Name").Value.ToString();
                    gmasExpandModel.Name = name;
                    // DeviceNetWork, GateWay and Groups are optional and keep their defaults when
                    // absent.
                    if (gmasElement.Element("DeviceNetWork") != null)
                    {
                        // parsedFlag is reused across fields, so it is reset before each parse.
                        parsedFlag = false;
                        bool.TryParse(gmasElement.Element("DeviceNetWork").Value.ToString(), out parsedFlag);
                        gmasExpandModel.DeviceNetWork = parsedFlag;
                    }
                    if (gmasElement.Element("GateWay") != null)
                    {
                        parsedFlag = false;
                        bool.TryParse(gmasElement.Element("GateWay").Value.ToString(), out parsedFlag);
                        gmasExpandModel.GateWay = parsedFlag;
                    }
                    if (gmasElement.Element("Groups") != null)
                    {
                        parsedFlag = false;
                        bool.TryParse(gmasElement.Element("Groups").Value.ToString(), out parsedFlag);
                        gmasExpandModel.Groups = parsedFlag;
                    }


                    if (gmasElement.Element("GroupsDictionary") != null)
                    {
                        gmasExpandModel.GroupsDictionary = new Dictionary<string, bool>();
                        foreach (XElement groupElement in gmasElement.Element("GroupsDictionary").Nodes())
                        {
                            if (groupElement == null)
                            {
                                return false;//it means that the GmasExpandModelDictionary section is empty.
                            }
                            name = string.Empty;
                            name = groupElement.Element("Name").Value.ToString();
                            if (name != null)
                            {
                                parsedFlag = false;
                                bool.TryParse(groupElement.Element("IsExpand").Value.ToString(), out parsedFlag);
                                // A duplicate group name throws on Add, and the whole file is then
                                // treated as unreadable.
                                gmasExpandModel.GroupsDictionary.Add(name, parsedFlag);
                            }
                        }
                    }
                    parsedFlag = false;
                    bool.TryParse(gmasElement.Element("IsExpand").Value.ToString(), out parsedFlag);
                    // GmasExpandModel is the key, so duplicates are judged by that type's own
                    // equality.
                    workspaceExpandModel.GmasExpandModelDictionary.Add(gmasExpandModel, parsedFlag);
                }
                return true;
            }
            catch (Exception ex)
            {
                string tempEx = ex.Message;
                // The exception text is not logged; only the file path is.
                log.Error(string.Format("Workspace: Failed opening - the Workspace expand file {0}", fullPath));
                return false;
            }
        }
    }
}
