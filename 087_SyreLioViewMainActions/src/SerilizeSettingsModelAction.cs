/*
 * Saves the current settings model as indented XML to a file under the user's local application
 * data folder, creating the parent folder first. Any failure is only logged.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.View.Main.Actions.Properties;
using SyreLio.Controller.Action;

namespace SyreLio.View.Main.Actions
{
    public class SerilizeSettingsModelAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SerilizeSettingsModelAction));

        public void Execute()
        {
            try
            {
                // The configured relative path is appended after a backslash. For a setting of
                // "X\s.xml" the result is "<LocalAppData>\X\s.xml".
                string settingsFileLocation = string.Format("{0}\\{1}",
                                                            Environment.GetFolderPath(
                                                                Environment.SpecialFolder.LocalApplicationData),
                                                            Settings.Default.SettingsFilePathInLocalApplicationDataFolder);


                
                log.Info(string.Format("Saving EAS setting to path {0}", settingsFileLocation));


                var serializer = new XmlSerializer(typeof (SettingsModel));
                // Cutting at the last backslash gives the parent folder, which is
                // "<LocalAppData>\X" in the example. If the setting has no backslash, the cut
                // falls on the inserted one, which leaves the data folder itself.
                if (!Directory.Exists(settingsFileLocation.Remove(settingsFileLocation.LastIndexOf('\\'))))
                    Directory.CreateDirectory(settingsFileLocation.Remove(settingsFileLocation.LastIndexOf('\\')));
                // Newlines inside values are written as character entities so they survive being
                // read back. Each attribute goes on its own line, and no XML declaration is
                // written.
                var xmlWriterSettings = new XmlWriterSettings {Indent = true, NewLineHandling = NewLineHandling.Entitize, NewLineOnAttributes = true, OmitXmlDeclaration = true};
                using (XmlWriter xmlWriter = XmlWriter.Create(settingsFileLocation, xmlWriterSettings))
                {
                    serializer.Serialize(xmlWriter, EASApplicationContext.Instance.CurrentSettingsModel);
                    xmlWriter.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so callers of Execute never learn that the save
                // failed.
                log.Error("Can't serealize Settings properties from the serealized file", ex);
            }
        }
    }
}
