/*
 * Restores TerminalCommands.Instance.Commands from an XML file kept in the settings file's folder,
 * if that file exists. The content is deserialized as a list of strings. If deserialization fails
 * or yields null, the file is deleted and an error is logged, and the current commands are left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.View.Main.Actions.Properties;

namespace SyreLio.View.Main.Actions
{
    public class LoadTerminalCommands : IActionBase
    {
        public void Execute()
        {
            // The folder is the configured settings path cut at its last backslash, and
            // TERMINAL_COMMANDS_FILE_NAME is appended directly, so that name has to carry its own
            // leading separator. Example: a settings path of A\settings.xml gives the local
            // application data folder, then \A, then the name.
            var settingsFilePath = String.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                               Settings.Default.SettingsFilePathInLocalApplicationDataFolder
                               .Remove(Settings.Default.SettingsFilePathInLocalApplicationDataFolder.LastIndexOf('\\'))
                               + TerminalCommands.TERMINAL_COMMANDS_FILE_NAME);

            if (File.Exists(settingsFilePath))
            {
                try
                {
                    // The serializer is built from the runtime type of the current Commands, so
                    // Commands must already be set when this runs; a null value throws here and
                    // lands in the outer catch.
                    XmlSerializer xmlserializer = new XmlSerializer(TerminalCommands.Instance.Commands.GetType());
                    // Opened as a file, not as a URI, so the path is read exactly as the save action wrote it.
                    using (XmlReader reader = XmlReader.Create(File.OpenRead(settingsFilePath), new XmlReaderSettings { CloseInput = true }))
                    {
                        List<string> loadedCommands = null;
                        try
                        {
                            loadedCommands = xmlserializer.Deserialize(reader) as List<string>;
                        }
                        catch (Exception ex)
                        {
                            // An unreadable file is deleted so the next start does not fail on it
                            // again.
                            File.Delete(settingsFilePath);
                            throw ex;
                        }

                        if (loadedCommands != null)
                        {
                            TerminalCommands.Instance.Commands = loadedCommands;
                            reader.Close();
                        }
                        else
                        {
                            File.Delete(settingsFilePath);
                            throw new Exception("Can't deserialize the data from the Terminal Commands file");
                        }
                    }
                }
                catch (Exception ex)
                {
                    var log = LogManager.GetLogger(typeof(LoadTerminalCommands));
                    log.Error("Can't deserealize Terminal Commands from the serealized file", ex);
                }
            }
        }
    }
}
