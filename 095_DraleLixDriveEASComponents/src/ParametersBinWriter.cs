/*
 * Writes raw parameter memory to disk in two XML forms. One form is a ROOT document holding
 * version, length, checksum and the whole buffer as hex words. The other is a "FoePrm" Parameters
 * document holding one Command entry per editable parameter, decoded by walking the buffer in step
 * with a personality model. The constructor fixes the path, buffer, version and checksum that both
 * writers share. The personality walk keeps a running byte offset, so the buffer layout must match
 * the order in which the personality's parameter dictionary enumerates.
 */
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Common.EASComponents.Personality;
using System.Text;
using System.Xml;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System;
using System.Runtime.InteropServices;

namespace DraleLix.Drive.EASComponents
{
   internal class ParametersBinWriter
    {
        /// <summary>
        /// Output file for the ROOT document; its folder and file name also set where the FoePrm
        /// file goes.
        /// </summary>
        private string path;
        /// <summary>
        /// Raw parameter memory read by both writers and by UploadMemoryToString.
        /// </summary>
        private byte[] data;
        private UInt16 checksum;
        private string version;

        internal ParametersBinWriter(string path, byte[] data, string version, DriveHardwareType driveHardwareType)
        {
            this.path = path;
            this.data = data;
            // Computed once here over the whole buffer; the flag passed is true only for SimplIQ
            // hardware.
            checksum = DataConverter.CalcCheckSum(data, driveHardwareType == DriveHardwareType.SimplIQ);
            this.version = version;
        }
        /// <summary>
        /// Overwrites the file at path using the system default encoding, with ROOT containing
        /// VERSION, a fixed TYPE of USER_PARAM_DATA, DATA_LENGTH, CHECKSUM and DATA.
        /// </summary>
        internal void WriteParametersFile()
        {
            XmlTextWriter xml = new XmlTextWriter(path, Encoding.Default);
            xml.Formatting = Formatting.Indented;
            xml.WriteStartDocument();
            string type = "";
         
            xml.WriteStartElement("ROOT");
            xml.WriteElementString("VERSION", version);
            type = "USER_PARAM_DATA";
            xml.WriteElementString("TYPE", type);
            // DATA_LENGTH is the byte count, so a 64-byte buffer writes 64 even though DATA then
            // holds 32 four-digit hex words.
            xml.WriteElementString("DATA_LENGTH", StringConverter.ToString(data.Length));
            xml.WriteElementString("CHECKSUM", StringConverter.ToString(checksum));
            xml.WriteElementString("DATA", UploadMemoryToString());
            xml.WriteEndElement();
            xml.WriteEndDocument();
            xml.Flush();
            xml.Close();

        }
        /// <summary>
        /// The Checksum element takes the caller's string, not the value computed in the
        /// constructor; a null personality throws before any XML is built or any file is touched.
        /// </summary>
        internal void WriteFoEParamrtersFile(DrivePersonalityModel personality,string checksum)
        {
            if(personality==null)
            {
                throw new Exception("There is no Personality object");
            }
               XElement xmlCommands=new XElement("Command");
               XDocument xml = new XDocument(
                        new XElement("Parameters"
                        ,new XElement("AutoSaveFlag", 1)
                        , new XElement("FirmwareVersion", version)
                        , new XElement("Checksum", checksum)
                        ,xmlCommands
                        ,new XElement("Objects", "")));
            // Running byte offset into data, advanced by every parameter kind handled below; a
            // parameter of any other kind consumes no bytes.
            int fileIndex = 0;
            foreach (var item in personality.ParametersDictionary.Values)
            {
                DriveParameterBase parameter = (DriveParameterBase)item;               
                if(parameter is DriveParameterModel)
                {
                    // The offset moves twice per model parameter, once before the read and once
                    // after, so the first Int32 (size 4) skips bytes 0 to 3, is read from bytes 4
                    // to 7, and leaves the offset at 8.
                    int fieldLength=Marshal.SizeOf(parameter.ParamType);
                    fileIndex+=fieldLength;
                    byte[] fieldValue = data.Skip(fileIndex).Take(fieldLength).ToArray();
                    fileIndex += fieldLength;
                    if ((parameter as DriveParameterModel).Edit)
                    {
                        AddCommandToXml(xmlCommands, parameter.ParameterName + "_" + 1, parameter.ParameterName, "", "1", BytesoString(fieldValue, parameter.ParamType));
                    }  
                }
                else if(parameter is DriveStructureArray)
                {
                    int fieldLength = Marshal.SizeOf(parameter.ParamType);
                    fileIndex += fieldLength;
                    // After one element width is skipped, elements 1 to Size-1 are read in order,
                    // each matched to the child field named like "Name[1]"; a command is added
                    // only if that field exists and is both viewable and editable.
                    for (int i = 1; i < (parameter as DriveStructureArray).Size; i++)
                    {
                        byte[] fieldValue = data.Skip(fileIndex).Take(fieldLength).ToArray();
                        fileIndex += fieldLength;
                        var personalityField = (parameter as DriveStructureArray).DriveParameters.Values.Where(x => x.ParameterName == string.Format("{0}[{1}]",parameter.ParameterName,i.ToString())).FirstOrDefault() ;
                        if (personalityField!=null&&personalityField.View&& personalityField.Edit)
                        {
                            AddCommandToXml(xmlCommands, parameter.ParameterName + "_" + i, parameter.ParameterName, "", i.ToString(), BytesoString(fieldValue, personalityField.ParamType));

                        }

                    } 
                }
                else if (parameter is DriveSimpleArray)
                {
                    DriveSimpleArray sa = (parameter as DriveSimpleArray);
                    int fieldLength = Marshal.SizeOf(sa.ParamType);
                    fileIndex += fieldLength;
                    for (int i = 1; i < sa.Size; i++)
                    {
                        byte[] fieldValue = data.Skip(fileIndex).Take(fieldLength).ToArray();
                        fileIndex += fieldLength;
                        // Visibility and editability come from the array as a whole, and every
                        // element is decoded with the array's own type.
                        if (sa.View && sa.Edit)
                        {
                            AddCommandToXml(xmlCommands, parameter.ParameterName + "_" + i, parameter.ParameterName, "", i.ToString(), BytesoString(fieldValue, parameter.ParamType)); 
                        }
                    }
                }
                else if (parameter is DriveReservedBuffer)
                {
                    int fieldLength = Marshal.SizeOf(parameter.ParamType);
                    // Reserved space only moves the offset, by element width times Size, and adds
                    // no command.
                    fileIndex += fieldLength * (parameter as DriveReservedBuffer).Size; 
                }

            }
          
            XmlWriterSettings xws = new XmlWriterSettings()
            {
                OmitXmlDeclaration = false,
                ConformanceLevel = ConformanceLevel.Document,
                NewLineOnAttributes = true,
                Indent = true,
                IndentChars = "\t",
                Encoding = Encoding.ASCII,
            };
            // For a path such as C:\d\params.bin the file is written as C:\d\FoePrmparams.xml,
            // ASCII encoded and tab indented.
            var xww = XmlWriter.Create(Path.Combine(Path.GetDirectoryName(path), "FoePrm" + Path.GetFileNameWithoutExtension(path) + ".xml"), xws);
            xml.Save(xww);
            xww.Close();
        }
        /// <summary>
        /// Adds command to xml.
        /// </summary>
        /// <param name="xmlCommands">The XML command.</param>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="name">The name.</param>
        /// <param name="index">The index.</param>
        /// <param name="subIndex">Index of the sub.</param>
        /// <param name="value">The value.</param>
        private void AddCommandToXml(XElement xmlCommands,string nodeName,string name,string index,string subIndex,string value)
        {          
            xmlCommands.Add(new XElement(nodeName,
                                new XElement("Name"
                                    , name)
                               , new XElement("Index"
                                   , index)
                               , new XElement("Subindex"
                                   , subIndex)
                               , new XElement("Value"
                                   , value)));
        }
        /// <summary>
        /// Decodes the leading bytes with BitConverter in host byte order for the six numeric types
        /// listed; any other type yields a single space, and too few bytes make BitConverter throw.
        /// </summary>
        private string BytesoString(byte[] value,Type type)
        {
            if (type == typeof(Int16))
            {
                return BitConverter.ToInt16(value, 0).ToString();
            }
            else if (type == typeof(UInt16))
            {
                return BitConverter.ToUInt16(value, 0).ToString();
            }
            else if (type == typeof(UInt32))
            {
               return BitConverter.ToUInt32(value, 0).ToString();
            }
            else if (type == typeof(Int32))
            {
                return BitConverter.ToInt32(value, 0).ToString();
            }
            else if (type == typeof(float))
            {
                return BitConverter.ToSingle(value, 0).ToString();
            }
            else if (type == typeof(Int64))
            {
                return BitConverter.ToInt64(value, 0).ToString();
            }
            return " ";

        }
        /// <summary>
        /// Reads the buffer as 16-bit words, high byte first, building four uppercase hex digits
        /// per word; on a little-endian host the bytes 0x12, 0x34 come out as "1234". An odd-length
        /// buffer makes the last read run past the end and throw.
        /// </summary>
        internal string UploadMemoryToString()
        {
            int size = data.Length;
            int i = 0;
            byte[] twoByte = new byte[2];
            UInt16 wordByte = 0;

            string text = "";
            for (i = 0; i < size; i += 2)
            {
                twoByte[1] = data[i];
                twoByte[0] = data[i + 1];

                wordByte = BitConverter.ToUInt16(twoByte, 0);
                text += wordByte.ToString("X4");
            }
            return text;

        }

    }
}
