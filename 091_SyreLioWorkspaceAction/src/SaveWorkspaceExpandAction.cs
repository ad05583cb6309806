/*
 * Saves which parts of the workspace tree are expanded to an XML file next to the workspace file.
 * The workspace model first refreshes its expand model, then the document is built in three
 * levels: a root with the workspace name and expanded flag, one GmasExpandModel element per
 * controller entry, and a GroupsDictionary of group entries under each controller that has groups.
 * Any failure while creating the folder or writing the file is logged and swallowed.
 */
using System;
using System.Xml.Linq;
using System.IO;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Action.Properties;
using System.Collections.Generic;

namespace SyreLio.Workspace.Action
{
    public class SaveWorkspaceExpandAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SaveWorkspaceExpandAction));

        #region IActionBase ispapb

        /// <summary>
        /// Saving the workspace.
        /// </summary>
        public void Execute()
        {
            WorkspaceModel workspaceModel = MainModel.Instance.Workspace;

            if (workspaceModel != null)
            {
                // Called first so WorkspaceExpandModel reflects the current tree before it is
                // serialized.
                workspaceModel.SaveExpandModel();

                // Appending to an empty string just yields the combined path: workspace
                // C:\ws\A.GallerexWS gives the resource file name inside C:\ws.
                string fileName = string.Empty;

                //
                // Save file name.
                //
                fileName += Path.Combine(Path.GetDirectoryName(workspaceModel.Path), Resources.WorkspaceExpandFileName);

                //
                // Serialize the workspace expand state.
                //
                try
                {
                    log.Info("Saving Workspace expand state. Path= " + workspaceModel.Path);
                    if (!Directory.Exists(Path.GetDirectoryName(fileName))) 
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }

                    // Guards against a directory having the file's name; an existing file of that
                    // name is overwritten by Save.
                    if (Directory.Exists(fileName) == false)
                    {
                        XDocument doc = new XDocument();

                        SaveWorkspaceExpandModel(workspaceModel.WorkspaceExpandModel, doc);

                        doc.Save(fileName);
                    }
                }
                catch (Exception)
                {
                    // We ignore this error. It is not important.
                    log.Info("Workspace model: Save Workspace Expand Model path "+fileName);
                }
            }
        }

        private void SaveWorkspaceExpandModel(WorkspaceExpandModel workspaceExpandModel, XDocument doc)
        {
            if (workspaceExpandModel == null || doc == null)
                return;

            doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");

            // The root name comes from a resource, but the lookup below uses the literal
            // workspaceExpandModelSetUp; if they differ, Element returns null, the chained call
            // throws and the catch in Execute swallows it.
            doc.Add(new XElement(Resources.WorkspaceExpandFileHeader, 
                                    new XElement("Properties", 
                                            new XElement("WorkspaceName", workspaceExpandModel.WorkspaceName.ToString()),
                                            new XElement("IsExpand", workspaceExpandModel.IsExpand.ToString()),
                                            new XElement("GmasExpandModelDictionary"))));
            SaveGmasExpandModelDictionary(workspaceExpandModel.GmasExpandModelDictionary, doc.Element("workspaceExpandModelSetUp").Element("Properties").Element("GmasExpandModelDictionary"));
          
        }

        /// <summary>
        /// Each key supplies the controller's name and section values; the dictionary value is that
        /// controller's own expanded flag.
        /// </summary>
        private void SaveGmasExpandModelDictionary(Dictionary<GmasExpandModel, bool> gmasExpandModelDictionary, XElement XElement)
        {
            if (gmasExpandModelDictionary == null || XElement == null)
                return;

            XElement GmasExpandModel;

            foreach(var gmasExpandModel in gmasExpandModelDictionary)
            {
                GmasExpandModel = new XElement("GmasExpandModel",
                                    new XElement("Name", gmasExpandModel.Key.Name.ToString()),
                                    new XElement("GateWay", gmasExpandModel.Key.GateWay.ToString()),
                                    new XElement("Groups", gmasExpandModel.Key.Groups.ToString()),
                                    new XElement("DeviceNetWork", gmasExpandModel.Key.DeviceNetWork.ToString()),
                                    new XElement("IsExpand", gmasExpandModel.Value.ToString()));

                // A null or empty groups dictionary leaves the GroupsDictionary element out
                // entirely.
                if(gmasExpandModel.Key.GroupsDictionary != null && gmasExpandModel.Key.GroupsDictionary.Count > 0)
                {
                    if (GmasExpandModel == null)
                        return;

                    GmasExpandModel.Add(new XElement("GroupsDictionary"));

                    foreach(var group in gmasExpandModel.Key.GroupsDictionary)
                    {
                        if (GmasExpandModel.Element("GroupsDictionary") == null)
                            return;

                        GmasExpandModel.Element("GroupsDictionary").Add(new XElement("Group", 
                                                                                new XElement("Name", group.Key.ToString()), 
                                                                                new XElement("IsExpand", group.Value.ToString())));
                    }
                }

                // The controller element is attached to the parent only after its groups have been
                // added.
                XElement.Add(GmasExpandModel);
            }
        }

        #endregion
    }
}
