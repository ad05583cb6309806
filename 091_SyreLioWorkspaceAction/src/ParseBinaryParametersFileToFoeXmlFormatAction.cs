/*
 * Converts a parameter dump, held as hexadecimal text in the DATA element of an XML file, into an
 * FoE parameter XML file written beside it. ReadPersonalityParams turns the CUserParameters
 * declaration in the firmware personality file into an ordered list of field layouts.
 * SaveBinaryAsXml walks the hex text in exactly that order and writes each little-endian field as
 * a decimal or float command element. The instance fields carry the model, the path, the progress
 * arguments and the read offset between these methods, so Execute sets them first; progress,
 * failure and success all go back through the model's SetParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Logging;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SyreLio.Controls.Model;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Communication;
using SyreLio.Communication.Base;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Elements;
using DraleLix.Drive.EASComponents.Personality;
using System.Text.RegularExpressions;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.Runtime.InteropServices;
using DraleLix.Common.EASComponents.Personality;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Workspace.Action.Properties;

namespace SyreLio.Workspace.Action
{
    public class ParseBinaryParametersFileToFoeXmlFormatAction : IActionBaseExt<Tuple<SingleAxisUpDownloadModel, String>>
    {
        private ILog log = LogManager.GetLogger(typeof(ParseBinaryParametersFileToFoeXmlFormatAction));
        /// <summary>
        /// Receives progress and the final status. It is set by Execute and cleared afterwards, so
        /// it is valid only during one Execute call.
        /// </summary>
        private SingleAxisUpDownloadModel _umodel;
        private string path;
        private SingleAxisFunctionalityParamsArgs args;
        /// <summary>
        /// Length of the hex text in characters; it is the denominator of the progress percentage.
        /// </summary>
        private int bufferSize;
        private int _binaryBufferIterator;
        /// <summary>
        /// Read offset into the hex text, in characters. Each assignment also reports progress:
        /// offset 50 in a 200-character buffer sends 25 percent. The setter needs args and _umodel
        /// to be set, so code outside the walk writes the backing field directly.
        /// </summary>
        private int binaryBufferIterator { 
            get { return _binaryBufferIterator; } 
            set
            {
                _binaryBufferIterator = value;
                args.SetDescriptionAndPercent("Generating XML file",(ushort)((double)_binaryBufferIterator / (double)bufferSize * 100));
                _umodel.SetParam(UpDownloadStaus.Progress, args);
            }
        }


        public void Execute(Tuple<SingleAxisUpDownloadModel, string> param)
        {
            _umodel = param.Item1;
            path = param.Item2;

            bufferSize = 0;
            // The backing field is reset directly because args may still be null here and no
            // progress should be reported yet.
            _binaryBufferIterator = 0;
            // The output name puts FoEPrm in front of the input's base name in the same folder, so
            // C:\dir\axis1.xml becomes C:\dir\FoEPrmaxis1.xml.
            var foeXmlPath = Path.Combine(Path.GetDirectoryName(path), String.Format("FoEPrm{0}.xml", Path.GetFileNameWithoutExtension(path)));
            SaveBinaryAsXml(foeXmlPath);

            // Runs after a success or an early failure return; an exception from SaveBinaryAsXml
            // leaves Execute before this line.
            CleanActionResources();
        }

        private void CleanActionResources()
        {
            _umodel = null;
            args = null;
        }

        private void SaveBinaryAsXml(string foeXmlPath)
        {
            args  = new SingleAxisFunctionalityParamsArgs();
            // The personality for the target's firmware version supplies both the declaration text
            // and the enum array definitions used during the walk.
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.SingleAxis, (_umodel.SelectedTarget as SingleAxisTargetModel).FirmwareVersion) as DrivePersonalityModel;
            if (personality == null)
            {
                log.Error("Cannot find the Personality file");
                args.description = "Cannot find the Personality file";
                _umodel.SetParam(UpDownloadStaus.Failure, args);
                return;
            }
            List<ParameterAttributes> parameterAttributes = null;

            if (!ReadPersonalityParams(personality.FilePath, ref parameterAttributes))
            {
                args.description = "Failed parsing the Personality file";
                _umodel.SetParam(UpDownloadStaus.Failure, args);
                return;
            }

            if (!File.Exists(path))
            {
                log.Error("Cannot find the binary file " + path);
                args.description = "Cannot find the binary file " + path;
                _umodel.SetParam(UpDownloadStaus.Failure, args);
                return;
            }

            XDocument xdoc;
            // The input is parsed as XML with DTDs prohibited and no resolver. A malformed file
            // throws out of Execute.
            using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                xdoc = XDocument.Load(reader);
            }
            // Only the first DATA element below the root is used.
            XElement dataElement = xdoc.Root.Descendants("DATA").FirstOrDefault();
            if (dataElement == null)
            {
                args.description = "Failed reading binary file" + path;
                _umodel.SetParam(UpDownloadStaus.Failure, args);
                return;
            }
            // Each character is one hex digit, so each byte takes two characters and every size
            // below counts characters.
            char[] binaryBuffer = dataElement.Value.ToCharArray();

            bufferSize = binaryBuffer.Count();

            // The empty Command element has no parent yet, so the document constructor attaches it
            // rather than copying it, and commands added to it later appear in xmlDoc. The
            // checksum is fetched from the target before the walk begins.
            XElement xmlCommands = new XElement("Command");
            XDocument xmlDoc = CreateXMLDoc(xmlCommands, GetCRC());

            binaryBufferIterator = 0;

            // The offset must advance by each field's full size even when the field is not
            // written; otherwise every later field would be read from the wrong position.
            foreach (ParameterAttributes pAttr in parameterAttributes)
            {

                // ArrSize 0 marks a scalar. Fields whose code contains None, or whose Visable flag
                // is false, are consumed but not written.
                if (pAttr.ArrSize == 0)
                {
                    char[] param = binaryBuffer.Skip(binaryBufferIterator).Take(pAttr.TypeSize).ToArray();
                    binaryBufferIterator += pAttr.TypeSize;
                    string paramVal = FixLittleEndian(param);
                    if (pAttr.Code.Contains("None") || !pAttr.Visable)
                        continue;
                    AddCommandToXml(xmlCommands, pAttr.Code, pAttr.Code, "", "1", ParseTypeVal(pAttr.Type, paramVal));
                }
                else
                {
                    // Plain arrays consume ArrSize slots but write only slots 1 to ArrSize-1. With
                    // ArrSize 4, slot 0 is read and dropped, and Code_1 to Code_3 are written with
                    // the slot number as subindex.
                    if (pAttr.EnumType == null || pAttr.EnumType.Contains("ENUM_NONE"))
                    {
                        for (int i = 0; i < pAttr.ArrSize; i++)
                        {
                            char[] param = binaryBuffer.Skip(binaryBufferIterator).Take(pAttr.TypeSize).ToArray();
                            binaryBufferIterator += pAttr.TypeSize;
                            string paramVal = FixLittleEndian(param);
                            if (i == 0 || pAttr.Code.Contains("None") || !pAttr.Visable)
                                continue;
                            AddCommandToXml(xmlCommands, pAttr.Code + "_" + i.ToString(), pAttr.Code, "", i.ToString(), ParseTypeVal(pAttr.Type, paramVal));
                        }

                    }
                    else
                    {
                        // Enum-backed arrays take their element list from the personality. A
                        // parameter that is neither a simple nor a structure array writes nothing
                        // and leaves the offset where it is.
                        ParameterBase param = personality.ParametersDictionary[pAttr.EnumType];
                        if (param is DriveSimpleArray)
                        {
                            DriveSimpleArray paramSimpArr = param as DriveSimpleArray;
                            // Slots run from StartingIndex to the smaller of the last declared
                            // slot and EndingIndex; with ArrSize 10 and EndingIndex 12, the loop
                            // stops at 9.
                            for (int i = paramSimpArr.StartingIndex; i <= Math.Min(pAttr.ArrSize - 1,paramSimpArr.EndingIndex); i++)
                            {
                                TryToAddCommandToXml(paramSimpArr, pAttr, binaryBuffer, xmlCommands, i);

                            }
                            // Skips the slots the personality does not cover. With TypeSize 8,
                            // ArrSize 10 and ActualSize 6, the offset moves 32 characters, which
                            // reaches the next field when the loop read ActualSize slots of
                            // TypeSize each.
                            binaryBufferIterator += pAttr.TypeSize * (pAttr.ArrSize - paramSimpArr.ActualSize);

                        }
                        else if (param is DriveStructureArray)
                        {
                            DriveStructureArray paramStructArr = param as DriveStructureArray;
                            // Elements are visited in the order DriveParameters.Values yields
                            // them, each with its EnumIndex as subindex. The remaining ArrSize
                            // minus Count slots are skipped afterwards.
                            foreach (DriveParameterModel dpm in paramStructArr.DriveParameters.Values)
                            {
                                TryToAddCommandToXml(dpm, pAttr, binaryBuffer, xmlCommands, dpm.EnumIndex);
                            }
                            binaryBufferIterator += pAttr.TypeSize * (pAttr.ArrSize - paramStructArr.DriveParameters.Count);
                        }
                    }
                }
            }

            // The output is ASCII XML with a declaration, tab indentation and each attribute on
            // its own line.
            XmlWriterSettings xmlSetting = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,
                ConformanceLevel = ConformanceLevel.Document,
                NewLineOnAttributes = true,
                Indent = true,
                IndentChars = "\t",
                Encoding = Encoding.ASCII
            };
            using (XmlWriter xmlWriter = XmlWriter.Create(foeXmlPath, xmlSetting))
            {
                xmlDoc.Save(xmlWriter);
                xmlWriter.Close();
                // Success is reported only after the document has been saved and the writer
                // closed.
                args.OperationStatus = OPERATION_STATUS.OS_SUCCESS;
                _umodel.SetParam(UpDownloadStaus.Success, args);
            }

        }

        /// <summary>
        /// Reads one enum array element and advances past it before deciding whether to write it,
        /// so hidden or read-only elements still keep later ones aligned. The size is the managed
        /// type's byte size times two when ParamType is set, so 4 bytes give 8 characters;
        /// otherwise the declared TypeSize is used. The value is always parsed with the declared
        /// field type.
        /// </summary>
        private void TryToAddCommandToXml(DriveParameterBase param, ParameterAttributes paramAttr, char[] binaryBuffer, XElement xmlCommands, int index)
        {
            int paramSize;
            if (param.ParamType != null)
            {
                paramSize = Marshal.SizeOf(param.ParamType) * 2;
            }
            else
            { paramSize = paramAttr.TypeSize; }
            char[] paramBinary = binaryBuffer.Skip(binaryBufferIterator).Take(paramSize).ToArray();
            binaryBufferIterator += paramSize;
            string paramVal = FixLittleEndian(paramBinary);
            if (!param.IsReadOnlyParameter && param.View)
            {
                AddCommandToXml(xmlCommands, paramAttr.Code + "_" + index, paramAttr.Code, "", index.ToString(), ParseTypeVal(paramAttr.Type, paramVal));
            }
        }


        /// <summary>
        /// Cuts the text from the first CUserParameters to the first CUserParametersStruct, keeps
        /// what lies between the first braces, and turns each line into an entry in declaration
        /// order. A missing CUserParametersStruct or closing brace gives Substring a negative
        /// length, and the catch returns false. One line that matches neither declaration pattern
        /// also fails the whole read.
        /// </summary>
        private bool ReadPersonalityParams(string path, ref List<ParameterAttributes> parameterAttributes)
        {
            try
            {
                string rawInfo = File.ReadAllText(path);
                int beginStrtArr = rawInfo.IndexOf("CUserParameters");
                int indx = rawInfo.IndexOf("CUserParametersStruct");
                int length = indx - beginStrtArr;
                rawInfo = rawInfo.Substring(beginStrtArr, length);
                beginStrtArr = rawInfo.IndexOf("{") + 1;
                indx = rawInfo.IndexOf("}");
                length = indx - beginStrtArr;
                rawInfo = rawInfo.Substring(beginStrtArr, length);
                string[] lines = rawInfo.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                parameterAttributes = new List<ParameterAttributes>();
                Regex arrRegex = new Regex(@"(?<type>\S*) \S*\[(?<arrSize>\d+)\]S*\S*Code=""(?<code>\w*)"",");
                Regex stdRegex = new Regex(@"(?<type>\S*) \S*Code=""(?<code>\w*)"",");
                Regex viewRegex = new Regex(@"View=""(?<view>\S*)""\S*,Edit=""(?<edit>\S{2}s*)"",");
                Regex enumRegex = new Regex(@"Enum=""(?<enum>\S*)""\s*,\s*H");
                foreach (string line in lines)
                {
                    ParameterAttributes pAttr = new ParameterAttributes();

                    // Array lines also satisfy the scalar pattern, because the \S* before Code can
                    // span a [n] suffix, so the array pattern has to be tried first.
                    if (arrRegex.IsMatch(line))
                    {
                        string type = arrRegex.Match(line).Result("${type}");
                        string arrSize = arrRegex.Match(line).Result("${arrSize}");
                        string code = arrRegex.Match(line).Result("${code}");
                        pAttr.TypeSize = ParseTypeSize(type);
                        pAttr.Type = type;
                        pAttr.ArrSize = Int32.Parse(arrSize);
                        pAttr.Code = code;

                    }
                    else if (stdRegex.IsMatch(line))
                    {
                        string type = stdRegex.Match(line).Result("${type}");
                        string code = stdRegex.Match(line).Result("${code}");
                        pAttr.TypeSize = ParseTypeSize(type);
                        pAttr.Type = type;
                        pAttr.ArrSize = 0;
                        pAttr.Code = code;
                    }
                    else
                    {
                        log.Error("failed parsing Personality");
                        return false;
                    }
                    // Visable is true when the Edit value contains Yes, and a line without a
                    // View/Edit pair counts as visible.
                    if (viewRegex.IsMatch(line))
                    {
                        string view = viewRegex.Match(line).Result("${view}");
                        string edit = viewRegex.Match(line).Result("${edit}");
                        pAttr.Visable = edit.Contains("Yes");
                    }
                    else
                    {
                        pAttr.Visable = true;
                    }
                    // Without an Enum attribute, EnumType stays null and the array is read as a
                    // plain array.
                    if (enumRegex.IsMatch(line))
                    {
                        string enumStr = enumRegex.Match(line).Result("${enum}");
                        pAttr.EnumType = enumStr;
                    }
                    else
                    {
                        pAttr.EnumType = null;
                    }
                    parameterAttributes.Add(pAttr);
                }
            }
            catch (Exception ex)
            {
                log.Error("exception in reading file, ex= " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reverses the byte order of hex text two characters at a time, so 78563412 becomes
        /// 12345678. An odd trailing digit forms a one-character pair. An empty input, as happens
        /// once the offset has passed the buffer end, yields an empty string.
        /// </summary>
        private string FixLittleEndian(char[] arr)
        {
            List<string> lstrArr = new List<string>();
            for (int i = 0; i < arr.Count(); i += 2)
            {
                lstrArr.Add(new string(arr.Skip(i).Take(2).ToArray()));
            }
            lstrArr.Reverse();
            string bigEndian = string.Empty;
            foreach (string pair in lstrArr)
            {
                bigEndian += pair;
            }
            return bigEndian;


        }

        /// <summary>
        /// Sizes are in hex characters: 32-bit types and float take 8, 16-bit types 4 and long long
        /// 16. Any other name yields 0, so that field consumes nothing.
        /// </summary>
        private int ParseTypeSize(string type)
        {
            switch (type)
            {
                case "int32":
                    return 8;
                case "int16":
                    return 4;

                case "Uint32":
                    return 8;
                case "Uint16":
                    return 4;
                case "long":
                    return 8;
                case "short":
                    return 4;
                case "float":
                    return 8;
                case "float32":
                    return 8;
                case "long long":
                    return 16;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 32-bit integer names parse as Int32 (0000000A gives 10) and 16-bit names as Int16. Float
        /// names reinterpret the 32 bits as a Single (3F800000 gives 1). Unlisted types and any
        /// parse failure, including an empty string, give an empty value.
        /// </summary>
        private string ParseTypeVal(string type, string val)
        {
            try
            {
                switch (type)
                {
                    case "long":
                    case "Uint32":
                    case "int32":
                        return Int32.Parse(val, System.Globalization.NumberStyles.HexNumber).ToString();
                    case "int16":
                    case "Uint16":
                    case "short":
                        return Int16.Parse(val, System.Globalization.NumberStyles.HexNumber).ToString();

                    case "float":
                    case "float32":
                        UInt32 bits = UInt32.Parse(val, System.Globalization.NumberStyles.AllowHexSpecifier);
                        byte[] floatVals = BitConverter.GetBytes(bits);
                        Single floatValue = BitConverter.ToSingle(floatVals, 0);
                        return floatValue.ToString();
                    default:
                        return "";

                }

            }
            catch (Exception e)
            {
                log.Error("exception in parsing param Type. ex= " + e);
                return "";
            }
        }

        /// <summary>
        /// The root holds AutoSaveFlag 1, the target's version, the checksum, the shared Command
        /// element and an empty Objects element, in that order.
        /// </summary>
        private XDocument CreateXMLDoc(XElement xmlCommands, string CRC)
        {

            XDocument xmlDoc = new XDocument(
                                new XElement("Parameters",
                                    new XElement("AutoSaveFlag", 1),
                                    new XElement("FirmwareVersion", _umodel.SelectedTarget.Version),
                                    new XElement("Checksum", (CRC)),
                                        xmlCommands,
                                        new XElement("Objects", "")
                                ));
            return xmlDoc;
        }

        /// <summary>
        /// Returns the target's answer to the command from GetHomingParametersChecksumCommand, or 0
        /// when there is no target or the command reports failure.
        /// </summary>
        private string GetCRC()
        {
            if (_umodel.SelectedTarget == null)
            {
                return "0";
            }

            string errStr;
            string checksum;
            if (!(_umodel.SelectedTarget as SingleAxisTargetModel).SendCommandCheckErr(_umodel.SelectedTarget.GetHomingParametersChecksumCommand(), out checksum, out errStr, 2000))
                return "0";

            return checksum;

        }

        /// <summary>
        /// Each command becomes an element named nodeName with Name, Index, Subindex and Value
        /// children; every caller passes an empty Index.
        /// </summary>
        private void AddCommandToXml(XElement xmlCommands, string nodeName, string name, string index, string subIndex, string value)
        {
            xmlCommands.Add(new XElement(nodeName,
                new XElement("Name", name),
                new XElement("Index", index),
                new XElement("Subindex", subIndex),
                new XElement("Value", value)
                ));
        }

        /// <summary>
        /// This overload does nothing, because the conversion needs the model and path tuple.
        /// </summary>
        public void Execute()
        {

        }
    }


    /// <summary>
    /// Layout of one declared field. ArrSize 0 marks a scalar, TypeSize counts hex characters per
    /// element, and EnumType is null unless an Enum attribute was found.
    /// </summary>
    internal class ParameterAttributes
    {
        public bool Visable;
        public int ArrSize;
        public int TypeSize;
        public String Type;
        public String Code;
        public String EnumType;
    }
    /// <summary>
    /// Progress and status carrier handed to SetParam. LockObject, LockObjectType and
    /// AllowFinishProc are also implemented explicitly with their own storage, so values set
    /// through ISingleAxisFunctionalityParams are separate from the public members of the same
    /// name.
    /// </summary>
    public class SingleAxisFunctionalityParamsArgs : ISingleAxisFunctionalityParams
    {
        public string description;
        public ushort percent;
        /// <summary>
        /// Every progress update sets the status back to in-process, so the final status has to be
        /// set after the last update.
        /// </summary>
        public void SetDescriptionAndPercent(string description, ushort precent)
        {
            this.description = description;
            this.percent = precent;
            OperationStatus = OPERATION_STATUS.OS_IN_PROCESS;
        }

        string ISingleAxisFunctionalityParams.Description
        {
            get { return description; }
        }

        ushort ISingleAxisFunctionalityParams.Percent
        {
            get { return percent;}
        }
        private DraleLix.Drive.EASComponents.UploadsAndDownloads.OPERATION_STATUS operationStatus;
        public DraleLix.Drive.EASComponents.UploadsAndDownloads.OPERATION_STATUS OperationStatus
        {
            get { return operationStatus; }
            set { operationStatus = value; }
        }

        public DraleLix.Drive.EASComponents.UploadsAndDownloads.OPERATION_TYPE OperationType
        {
            get { return OPERATION_TYPE.OT_UPLOAD_WITHOUT_XML_TEMPLATE; }
        }
        public ICommunicationInfo CommunicationInfo {get { return null; }}

        public object LockObject { get; set; }

        public Type LockObjectType { get; set; }

        string ISingleAxisFunctionalityParams.StorePath{get { return null; }}
        bool ISingleAxisFunctionalityParams.AllowFinishProc { get; set; }

        ICommunicationInfo ISingleAxisFunctionalityParams.CommunicationInfo
        {
            get { return null; }
        }


        object  ISingleAxisFunctionalityParams.LockObject   {get; set;}

        Type ISingleAxisFunctionalityParams.LockObjectType {get; set;}

        public bool AllowFinishProc;
    }
}
