/*
 * Serializes TerminalCommands.Instance.Commands as indented XML, without a declaration, into the
 * file that LoadTerminalCommands reads. That file is TERMINAL_COMMANDS_FILE_NAME appended to the
 * settings file's folder, and the folder is created if missing. Any failure, whether in the path,
 * the serializer or the write, is logged and swallowed.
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
    public class SaveTerminalCommandsAction : IActionBase
    {
        public void Execute()
        {
            try
            {
                // The folder path has no trailing backslash; TERMINAL_COMMANDS_FILE_NAME is
                // concatenated to it directly, the same way LoadTerminalCommands builds the path.
                var settingsFilePath = String.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                               Settings.Default.SettingsFilePathInLocalApplicationDataFolder
                                               .Remove(Settings.Default.SettingsFilePathInLocalApplicationDataFolder.LastIndexOf('\\')));

                var log = LogManager.GetLogger(typeof(SerilizeSettingsModelAction));

                var xmlserializer = new XmlSerializer(TerminalCommands.Instance.Commands.GetType());
                //if the System folder is not exist crete one
                if (!Directory.Exists(settingsFilePath))
                {
                    Directory.CreateDirectory(settingsFilePath);
                }

                // NewLineHandling.Entitize writes line breaks inside command text as character
                // references, so multi-line commands read back unchanged. NewLineOnAttributes puts
                // each attribute on its own line.
                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    NewLineOnAttributes = true,
                    OmitXmlDeclaration = true,
                };



                using (XmlWriter sw = XmlWriter.Create(settingsFilePath + TerminalCommands.TERMINAL_COMMANDS_FILE_NAME, settings))
                {
                    xmlserializer.Serialize(sw, TerminalCommands.Instance.Commands);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                var log = LogManager.GetLogger(typeof(SaveTerminalCommandsAction));
                log.Error("Can't serealize terminal commands from the serealized file", ex);
            }
        }

    }
}
