/*
 * Restores the workspace's saved target selection from an XML file that sits beside the workspace
 * file. Both selection collections on the shared main model are emptied first. If the file exists,
 * the whole selection object is deserialized and its two lists replace the model's lists; a
 * missing file leaves them empty. Open and deserialization failures are only logged.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Action
{
    public class LoadSelectionsTargetAction : IActionBase
    {
        /// <summary>
        /// Same file name that SaveTargetSelectionAction writes, so the two constants must match.
        /// </summary>
        private const string SELECTIONS_TARGET_FILE_NAME = "SelectionsTarget.xml";

        public void Execute()
        {
            // Clearing comes before the file check, so a missing or unreadable file leaves both
            // lists empty rather than keeping earlier entries.
            MainModel.Instance.TargetSelection.TargetForSelectionModels.Clear();
            MainModel.Instance.TargetSelection.MultiTargetsForSelectionModels.Clear();

            // Example: a workspace path C:\ws\My.GallerexWS gives C:\ws\SelectionsTarget.xml.
            string fullPath = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "\\" + SELECTIONS_TARGET_FILE_NAME;
            if (File.Exists(fullPath) == false)
            {
                log.Debug(string.Format("File {0} not found, default target selection will be set for this workspace", fullPath));
                return;
            }

            log.Debug(string.Format("Loading workspace default target selection from {0}", fullPath));
            try
            {
                using (XmlReader reader = XmlReader.Create(fullPath))
                {
                    XmlSerializer s = new XmlSerializer(MainModel.Instance.TargetSelection.GetType());
                    try
                    {
                        //call the Deserialize method to restore the object's state with
                        //data from the xml document. 
                        TargetSelection targetSelection = (TargetSelection)s.Deserialize(reader);

                        // Assignment swaps in the deserialized list objects; the collections
                        // cleared above are not refilled.
                        MainModel.Instance.TargetSelection.MultiTargetsForSelectionModels = targetSelection.MultiTargetsForSelectionModels;
                        MainModel.Instance.TargetSelection.TargetForSelectionModels = targetSelection.TargetForSelectionModels;
                    }
                    catch (Exception exp)
                    {
                        log.Error("Exception when deserializing TargetSelection", exp);
                    }
                    finally
                    {
                        //Must be called to close the reader.
                        reader.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                log.Error("Exception when try to read file TargetSelection", exp);
            }
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(LoadSelectionsTargetAction));
    }
}
