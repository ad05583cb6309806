/*
 * Writes a drive's writable parameter values, read from the target's up-to-date parameter
 * container, to a text file of name=value lines under a comment header, and optionally to an XML
 * document. WriteCommandsToFile is the only public entry point. It walks the personality's simple
 * and structure arrays, narrowed by per-parameter ArrayFilters, and then appends the extra textual
 * parameters from the application context. A checksum is requested from the drive and placed in
 * both headers. XML command elements accumulate in one shared XElement during the first collection
 * pass, so that pass must finish before CreateXMLDoc uses the element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.General;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;

namespace SyreLio.Workspace.ViewModel
{
    public class WriteCommandsToFileHelper
    {


        /// <summary>
        /// The XML element is passed only to the first collection pass, and only when
        /// createFoeFileXMLFile is true, so the extra textual parameters appear in the text file
        /// alone. A null or empty path skips the text file, but the XML file is still written to
        /// foeFileName.
        /// </summary>
        public static void WriteCommandsToFile(SingleAxisTargetModel targetModel, DrivePersonalityModel personality,
            Dictionary<string, ArrayFilters> arrayFilters, string path, bool createFoeFileXMLFile, string foeFileName)
        {
            string commands;
            XElement xmlCommands = new XElement("Command");
            commands = CollectResponses(targetModel, personality, arrayFilters,
                createFoeFileXMLFile ? xmlCommands : null);
            commands += CollectResponses(targetModel, EASApplicationContext.Instance.ExtraGoldTextualParamsModel);

            var CRC = GetCRC(targetModel);

            AddTextualFileHeader(targetModel, commands, CRC, path);

            if (createFoeFileXMLFile)
            {
                var doc = CreateXMLDoc(targetModel, xmlCommands, CRC);
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    OmitXmlDeclaration = false,
                    ConformanceLevel = ConformanceLevel.Document,
                    NewLineOnAttributes = true,
                    Indent = true,
                    IndentChars = "	",
                    Encoding = Encoding.ASCII
                };
                // The writer is closed after Save so that the buffered output is flushed to
                // foeFileName.
                XmlWriter writer = XmlWriter.Create(foeFileName, settings);
                doc.Save(writer);
                writer.Close();
            }
        }

        /// <summary>
        ///     Goes over all the parameters inside the context and collects writable commands
        ///     getting their value /responses from drive. If there is any error it will just ignore the parameter
        /// </summary>
        /// <returns></returns>
        private static string CollectResponses(SingleAxisTargetModel singleAxisTargetModel,
            DrivePersonalityModel personality, Dictionary<string, ArrayFilters> arrayFilters,
            XElement xmlCommands = null)
        {
            string responses = string.Empty;

            // Only simple arrays and structure arrays produce output; any other parameter type
            // falls through both branches and contributes nothing.
            foreach (var parameter in personality.ParametersDictionary.Values)
            {
                var par = (DriveParameterBase)parameter;
                //should skip reserved buffers
                if (par is DriveReservedBuffer)
                    continue;

                ArrayFilters currentArrayFilter = null;

                // A filter keyed by parameter name can exclude the whole parameter here or
                // restrict its index range later; a parameter with no filter is emitted over its
                // full range.
                if (arrayFilters.TryGetValue(par.ParameterName, out currentArrayFilter))
                {
                    //ignore the paramter according to the array filters
                    if (currentArrayFilter.DontUploadNothong)
                        continue;
                }

                if (par is DriveSimpleArray) //simple arrays
                {
                    var simpleArray = (DriveSimpleArray)par;
                    // Indices run inclusively from StartingIndex to EndingIndex, so a range of 1
                    // to 3 yields three candidate commands.
                    for (int i = simpleArray.StartingIndex; i <= simpleArray.EndingIndex; i++)
                    {
                        AddAllCommandsToXml(enumIndex: i, par: par, singleAxisTargetModel: singleAxisTargetModel,
                            arrayfilters: currentArrayFilter, xmlCommands: xmlCommands, commands: ref responses);
                    }
                }
                else if (par is DriveStructureArray) //structure arrays
                {
                    // Loop on all arrays members  
                    foreach (var arrayMember in ((DriveStructureArray)parameter).DriveParameters.Values)
                    {
                        // Each structure member supplies its own EnumIndex, so it is filtered and
                        // named by that index rather than by its position in the dictionary.
                        AddAllCommandsToXml(enumIndex: arrayMember.EnumIndex, par: arrayMember,
                            singleAxisTargetModel: singleAxisTargetModel, arrayfilters: currentArrayFilter,
                            xmlCommands: xmlCommands, commands: ref responses);
                    }
                }
            }
            return responses;
        }

        private static void AddAllCommandsToXml(int enumIndex, DriveParameterBase par,
            SingleAxisTargetModel singleAxisTargetModel, ArrayFilters arrayfilters, XElement xmlCommands,
            ref string commands)
        {
            // The range check is inclusive: with FirstIndex 2 and LastIndex 4, indices 2, 3 and 4
            // pass, while 1 and 5 are dropped.
            if (arrayfilters != null)
            {
                if (enumIndex < arrayfilters.FirstIndex || enumIndex > arrayfilters.LastIndex)
                    return;
            }

            // The basic name XY with index 3 gives XY[3], which serves both as the lookup key and
            // as the text written before the '='.
            var command = string.Format("{0}[{1}]", par.ParameterNameBasic, enumIndex);
            var response = new object();
            // A line is emitted only when the container holds a value and the parameter is both
            // writable and visible; a failed lookup is skipped silently.
            if (singleAxisTargetModel.UpToDateParamsContainer.GetValueByFullName(command, ref response) &&
                !par.IsReadOnlyParameter && par.View)
            {
                // Appends one CRLF-terminated line to the caller's string, which is passed by ref
                // so that every call extends the same result.
                commands = string.Format("{0}{1}={2}\r\n", commands, command, response.ToString());

                if (xmlCommands != null)
                {
                    // The node name is the basic name, an underscore and the index, for example
                    // XY_3. The array index goes into Subindex and Index is left empty.
                    AddCommandToXml(xmlCommands, string.Format("{0}_{1}", par.ParameterNameBasic, enumIndex),
                        par.ParameterNameBasic, "", enumIndex.ToString(), response.ToString());
                }
            }
        }

        /// <summary>
        /// Each dictionary key serves as the full lookup name. The XML parameter has a default, but
        /// WriteCommandsToFile never passes it.
        /// </summary>
        private static string CollectResponses(SingleAxisTargetModel singleAxisTargetModel,
            ExtraGoldTextualParamsModel extraGoldTextualParamsModel, XElement xmlCommands = null)
        {
            string commands = string.Empty;
            foreach (var command in extraGoldTextualParamsModel.ExtraGoldTextualParams)
            {
                var commandStr = command.Key;
                var value = new object();
                if (singleAxisTargetModel.UpToDateParamsContainer.GetValueByFullName(commandStr, ref value))
                {
                    // For keys starting with AA, colons in the value become periods before
                    // writing, so 1:5 is written as 1.5.
                    if (commandStr.StartsWith("AA"))
                        value = value.ToString().Replace(':', '.');
                    commands = string.Format("{0}{1}={2}\r\n", commands, commandStr, value.ToString());
                }
            }
            return commands;
        }

        private static string GetCRC(SingleAxisTargetModel singleAxisTargetModel)
        {
            // Returns the string "0" instead of throwing when there is no target model or the
            // checksum command fails; otherwise the drive's reply text is the CRC.
            if (singleAxisTargetModel == null)
                return "0"; //we are in offline mode - no exception

            string outResps, crc;

            // Sends the homing-parameters checksum command with a timeout argument of 2000.
            if (!singleAxisTargetModel.SendCommandCheckErr(singleAxisTargetModel.GetHomingParametersChecksumCommand(),
                out crc, out outResps, 2000))
            {
                return "0"; //download to foe file only, no exception 
            }
            return crc;
        }

        private static void AddTextualFileHeader(SingleAxisTargetModel singleAxisTargetModel, string commands, string CRC, string path)
        {
            // Without a path no text file is written, and the collected commands are discarded.
            if (string.IsNullOrEmpty(path))
                return;

            // The Pal version line is added only when that version is known; both header variants
            // also stamp the current local time.
            if (singleAxisTargetModel.PalVersion != NotationConventions.Unknown)
            {
                commands = String.Format("% Drive FW Version: {0} \r\n% {1}: {2} \r\n% Upload date: {3} \r\n% CRC: {4} \r\n{5}", singleAxisTargetModel.Version, "Pal", singleAxisTargetModel.PalVersion, DateTime.Now, CRC, commands);
            }
            else
            {
                commands = "% Drive FW Version: " + singleAxisTargetModel.Version + "\r\n% Upload date: " + DateTime.Now + "\r\n% CRC: " + CRC + " \r\n" + commands;
            }

            // Because append is false, any existing file at path is overwritten.
            StreamWriter sw = new StreamWriter(path, false);

            sw.Write(commands);
            sw.Close();
        }

        private static XDocument CreateXMLDoc(SingleAxisTargetModel singleAxisTargetModel, XElement xmlCommands, string CRC)
        {
            // The root Parameters element holds a fixed AutoSaveFlag of 1, the firmware version,
            // the checksum, the Command element and an empty Objects element, in that order.
            XDocument doc =
                    new XDocument(
                        new XElement("Parameters",
                            new XElement("AutoSaveFlag", 1),
                            new XElement("FirmwareVersion", singleAxisTargetModel.Version),
                            new XElement("Checksum", CRC),
                            xmlCommands,
                            new XElement("Objects", "")));
            return doc;
        }

        private static void AddCommandToXml(XElement xmlCommands, string nodeName, string name, string index, string subIndex, string value)
        {
            xmlCommands.Add(
                new XElement(nodeName,
                    new XElement("Name", name),
                    new XElement("Index", index),
                    new XElement("Subindex", subIndex),
                    new XElement("Value", value)
                    )
                );
        }
    }
}
