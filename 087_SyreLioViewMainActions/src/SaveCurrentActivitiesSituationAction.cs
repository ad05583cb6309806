/*
 * Writes an XML file at the configured path under the local application data folder, creating the
 * folder first if needed. For each registered activity type that has a current toolset, the file
 * records the activity's type name and the type name of its current toolset. The document has an
 * Activities root with one Activity element per entry, each holding ActivityType and
 * CurrentToolsetType text elements. Save errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SyreLio.Activity.Model;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Settings.Model;
using System.Xml.Serialization;
using SyreLio.View.Main.Actions.Properties;

namespace SyreLio.View.Main.Actions
{
    public class SaveCurrentActivitiesSituationAction : IActionBase
    {
        #region Methods

        private const string _activitiesRoot = "Activities";
        private const string _activityElementNode = "Activity";
        private const string _activityTypeNode = "ActivityType";
        private const string _currentToolsetNode = "CurrentToolsetType";

        public void Execute()
        {
            var pathFile =
                String.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                                Settings.Default.ActivitiesPathInLocalApplicationDataFolder);

            // The folder is the file path cut at its last backslash.
            if (!Directory.Exists(pathFile.Remove(pathFile.LastIndexOf('\\'))))
            {
                Directory.CreateDirectory(pathFile.Remove(pathFile.LastIndexOf('\\')));
            }

            var xmlDocument = new XmlDocument();
            var node = xmlDocument.CreateNode(XmlNodeType.Element, _activitiesRoot, "");

            List<Type> activities =ActivityModelRepository.Instance.ActivitiesTypes;

            foreach (var activity in activities)
            {
                // Activity types that are null, or whose model has no current toolset, are left
                // out of the file.
                if (activity != null && ActivityModelRepository.Instance[activity].CurrentToolset != null)
                {
                    var activityElement = xmlDocument.CreateNode(XmlNodeType.Element, _activityElementNode, "");

                    XmlNode activityTypeNode = xmlDocument.CreateNode(XmlNodeType.Element, _activityTypeNode, "");
                    // Type.ToString() gives the namespace-qualified name, e.g. type Foo in
                    // namespace Bar is written as Bar.Foo.
                    activityTypeNode.InnerText = activity.ToString();
                    activityElement.AppendChild(activityTypeNode);

                    XmlNode currentToolsetNode = xmlDocument.CreateNode(XmlNodeType.Element, _currentToolsetNode, "");
                    // The value stored is the toolset's runtime type name, not the Name property
                    // that DeserilizeSettingsModelAction matches against.
                    currentToolsetNode.InnerText = ActivityModelRepository.Instance[activity].CurrentToolset.GetType().ToString();
                    activityElement.AppendChild(currentToolsetNode);

                    node.AppendChild(activityElement);
                }
            }

            xmlDocument.AppendChild(node);

            try
            {
                xmlDocument.Save(pathFile);
            }
            catch (Exception ex)
            {
                var log = LogManager.GetLogger(typeof(SaveCurrentActivitiesSituationAction));
                log.Error(String.Format("Can't save the activity XML to {0} path", pathFile), ex);
            }
        }

        #endregion //↑========== methods region end ==========↓        
    }
}
