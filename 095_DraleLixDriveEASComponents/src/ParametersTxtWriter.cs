/*
 * Turns a list of uploaded parameter response lines into two files. One is a text file with a
 * comment header ahead of the lines. The other is a "FoePrm" Parameters XML document with one
 * Command entry per parsed response. Both writers read the same responsesData list, and
 * SetResponsesData can replace it between calls. Writing the text file inserts the header into
 * that shared list, so a later XML write sees the header as its first line.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Xml;

namespace DraleLix.Drive.EASComponents
{
    internal class ParametersTxtWriter
    {
        private string path;
        private List<string> responsesData;
        private string version;
        private string serialNumber;
        private string palVersion;
        private int crc;
        private string id;

        internal ParametersTxtWriter(string path, List<string> responsesData, string version,string serialNumber, string palVersion, int crc, string id)
        {
            this.path = path;
            this.responsesData = responsesData;
            this.version = version;
            this.serialNumber = serialNumber;
            this.palVersion = palVersion;
            this.crc = crc;
            this.id = id;
        }
        /// <summary>
        /// Replaces the list used by both writers; later calls read the new list rather than the
        /// constructor's.
        /// </summary>
        internal void SetResponsesData(List<string> responsesData)
        {
            this.responsesData = responsesData;
        }
        /// <summary>
        /// Inserts the header into the caller's list itself and overwrites the file, so calling
        /// this twice on the same list writes two headers.
        /// </summary>
        internal void WriteParamrtersFile()
        {
            string textualFileHeader = GetTextualFileHeader(version, palVersion, crc.ToString(), id);
            responsesData.Insert(0, textualFileHeader);
            StreamWriter overRideFile = new StreamWriter(path, false);
            responsesData.ForEach(overRideFile.WriteLine);
            overRideFile.Close();
        }
        /// <summary>
        /// Returns false only when saving the document fails; an exception raised while creating
        /// the output file is not caught here.
        /// </summary>
        internal bool WriteFoEParamrtersFile()
        {
            XElement xmlCommands = new XElement("Command");
            foreach (string response in responsesData)
            {
                bool stratWithCommand = false;
                // Lines beginning with any entry of USBAndUDPComParameters are left out of the
                // command list.
                foreach (string oreDefinedCommand in AdditionalParametersToUpload.USBAndUDPComParameters)
                {
                    stratWithCommand = response.StartsWith(oreDefinedCommand);
                    if (stratWithCommand)
                    {
                        break;
                    }
                }
                if (!stratWithCommand)
                {
                    // Splitting on brackets and equals signs and then dropping blank pieces turns
                    // "XY[3]=100" into XY, 3 and 100 (subindex 3) and "AB=5" into AB and 5
                    // (subindex 1); lines giving any other piece count are skipped.
                    List<string> splitCommandat = response.Split('[', ']', '=').ToList<string>();
                    splitCommandat.RemoveAll(line => string.IsNullOrWhiteSpace(line));
                    if (splitCommandat.Count == 3)
                    {
                        xmlCommands.Add(new XElement(String.Format("{0}_{1}", splitCommandat[0], splitCommandat[1]),
                                         new XElement("Name", splitCommandat[0]),
                                         new XElement("Index", ""),
                                         new XElement("Subindex", splitCommandat[1]),
                                         new XElement("Value", splitCommandat[2].TrimEnd('\0'))));
                    }
                    else if (splitCommandat.Count == 2)
                    {
                        xmlCommands.Add(new XElement(String.Format("{0}_{1}", splitCommandat[0], "1"),
                           new XElement("Name", splitCommandat[0]),
                           new XElement("Index", ""),
                           new XElement("Subindex", "1"),
                           new XElement("Value", splitCommandat[1])));
                    }

                }
            }

            XDocument xml = new XDocument(
                        new XElement("Parameters"
                        , new XElement("AutoSaveFlag", 1)
                        , new XElement("FirmwareVersion", version)
                        , new XElement("Checksum", String.Format("{0:X}", crc))
                        , xmlCommands
                        , new XElement("Objects", "")));
            XmlWriterSettings xws = new XmlWriterSettings()
            {
                OmitXmlDeclaration = false,
                ConformanceLevel = ConformanceLevel.Document,
                NewLineOnAttributes = true,
                Indent = true,
                IndentChars = "\t",
                Encoding = Encoding.ASCII,
            };
            // For a path such as C:\d\params.txt the output becomes C:\d\FoePrmparams.xml.
            string folderPath = Path.Combine(
                                        Path.GetDirectoryName(path),
                                        String.Format("FoePrm{0}", Path.GetFileName(path)));
            var xww = XmlWriter.Create(Path.ChangeExtension(folderPath, "xml"), xws);
            try
            {
                xml.Save(xww);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                xww.Close();
            }

            return true;
        }

        /// <summary>
        /// Builds a header of lines beginning with "%" separated by CRLF, adding the PAL line only
        /// when palVersion has visible text and stamping the local time of the call.
        /// </summary>
        private string GetTextualFileHeader(string version, string palVersion, string crc, string id)
        {
            StringBuilder header = new StringBuilder();
            header.Append(string.Format("% Drive FW Version: {0} \r\n% Serial Number: {1}",version,this.serialNumber));
            if(!string.IsNullOrWhiteSpace(palVersion))
            {
                header.Append(string.Format("\r\n% PAL: {0}", palVersion));
            }           
            header.Append(string.Format("\r\n% Upload date: {0}", DateTime.Now));
            if (!string.IsNullOrWhiteSpace(crc))
            {
                header.Append(string.Format("\r\n% CRC: {0}", crc));
            }
            header.Append(string.Format("\r\n% ID: {0}", id));
            return header.ToString();
        }

    }
}
