/*
 * Loads a target's Config.xml into per-device process-data tables and device info. FromXML opens
 * the file, reads each Slave Info under Config into SlaveInfoList, builds SlaveGallerexPIList from
 * the sibling GallerexSpecialResources node, and then enriches those variables from Config's
 * ProcessImage section. The enrichment step looks variables up in SlaveGallerexPIList, so it has
 * to run after FromXml has filled that table. Type codes read as text are converted to either a
 * VAR_TYPE or a LARGE_VAR_TYPE, leaving the other set to -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Target.Model
{
    public class GmasGallerexPI
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasGallerexPI));

        /// <summary>
        /// Keyed by the slave ID attribute in GallerexPI; ProcessImage entries reach it through
        /// their "Slave N" name as key N-1.
        /// </summary>
        public Dictionary<int, SlaveGallerexPI> SlaveGallerexPIList { get; set; }

        /// <summary>
        /// Keyed by PhysAddr minus 1001, rebuilt on each FromXML call.
        /// </summary>
        public Dictionary<int,SlaveInfo> SlaveInfoList { get; set;}
        public int TotalIn { get; set; }

        public int TotalOut { get; set; }

        public GmasGallerexPI()
        {
        }

        /// <summary>
        /// Walks Inputs and then Outputs, logging a warning for each Variable that
        /// TryToExpandVariableGallerexPI rejects. Any exception is caught and logged, so variables
        /// updated before the failure keep their new values.
        /// </summary>
        public virtual void ProcessImageFromXml(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlConfigEtherCATConfig)
        {
            try
            {
                var processImageNode = xmlConfigEtherCATConfig.SelectSingleNode("ProcessImage");
                if (processImageNode == null)
                {
                    return;
                }

                var processImageinputs = processImageNode.SelectSingleNode("Inputs");
                if (processImageinputs != null)
                {
                    var xmlNodeListProcessImageInput = processImageinputs.SelectNodes("Variable");
                    if (xmlNodeListProcessImageInput != null)
                    {
                        foreach (XmlNode xmlNode in xmlNodeListProcessImageInput)
                        {
                            if (!TryToExpandVariableGallerexPI(xmlWrapper, xmlNode, InOutputTypeEnum.Input))
                            {
                                Log.Warn("Problem parsing Data in ProcessImage.Inputs.Variable xmlNode");
                            }
                        }
                    }
                }

                var processImageOutputs = processImageNode.SelectSingleNode("Outputs");
                if (processImageOutputs != null)
                {
                    var xmlNodeListProcessImageOutput = processImageOutputs.SelectNodes("Variable");
                    if (xmlNodeListProcessImageOutput != null)
                    {
                        foreach (XmlNode xmlNode in xmlNodeListProcessImageOutput)
                        {
                            if (!TryToExpandVariableGallerexPI(xmlWrapper, xmlNode, InOutputTypeEnum.Output))
                            {
                                Log.Warn("Problem parsing Data in ProcessImage.Outputs.Variable xmlNode");
                            }
                        }
                    }
                }
            }
            catch
            {
                Log.Error("Exception in ProcessImage parsing");
            }
        }

        /// <summary>
        /// Replaces SlaveGallerexPIList even when the GallerexPI node is missing, so a failed read
        /// leaves an empty table, not the previous one.
        /// </summary>
        public virtual bool FromXml(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlConfigEtherCATConfig)
        {
            SlaveGallerexPIList = new Dictionary<int, SlaveGallerexPI>();
            var xmlConfigGallerexPI = xmlConfigEtherCATConfig.SelectSingleNode("GallerexPI");
            if (xmlConfigGallerexPI == null)
            {
                return false;
            }
            
            // The attribute names differ in case ("TotalIN" vs "TotalOut") and are read exactly as
            // written.
            TotalIn = XmlUtils.GetAttributeInt(xmlConfigGallerexPI, "TotalIN");
            TotalOut = XmlUtils.GetAttributeInt(xmlConfigGallerexPI, "TotalOut");
            var xmlNodeListSlaves = xmlConfigGallerexPI.SelectNodes("slave");
            if (xmlNodeListSlaves != null)
            {
                foreach (XmlNode slaveXmlNode in xmlNodeListSlaves)
                {
                    SlaveGallerexPI slaveGallerexPI = new SlaveGallerexPI();
                    slaveGallerexPI.Id = XmlUtils.GetAttributeInt(slaveXmlNode, "ID");
                    var inputsslaveXmlNode = slaveXmlNode.SelectSingleNode("Inputs");
                    // Numbers the bits of code-"0" variables in list order; other types do not
                    // advance it. It restarts for outputs, so the first such input and the first
                    // such output both get 0, and it keeps counting past 7 within one list.
                    uint varOffsetCustomBit = 0; 
                    if (inputsslaveXmlNode != null)
                    {
                        slaveGallerexPI.InputSize = XmlUtils.GetAttributeInt(inputsslaveXmlNode, "Size");
                        var xmlNodeListInput = inputsslaveXmlNode.SelectNodes("Variable");
                        if (xmlNodeListInput != null)
                        {
                            varOffsetCustomBit = 0;
                            foreach (XmlNode node in xmlNodeListInput)
                            {
                                VariableGallerexPIEx variableGallerexPI = VariableGallerexPI(xmlWrapper, node, InOutputTypeEnum.Input);
                                if (variableGallerexPI.DataType == "0")
                                {//BOOL - Update according to Varoffset
                                    variableGallerexPI.BitNumberInByte = varOffsetCustomBit++;
                                }
                                slaveGallerexPI.InputList.Add(variableGallerexPI);
                            }
                        }
                    }

                    var outputsslaveXmlNode = slaveXmlNode.SelectSingleNode("Outputs");
                    if (outputsslaveXmlNode != null)
                    {
                        slaveGallerexPI.OutputSize = XmlUtils.GetAttributeInt(outputsslaveXmlNode, "Size");
                        var xmlNodeListOutput = outputsslaveXmlNode.SelectNodes("Variable");
                        if (xmlNodeListOutput != null)
                        {
                            varOffsetCustomBit = 0;
                            foreach (XmlNode node in xmlNodeListOutput)
                            {
                                VariableGallerexPIEx variableGallerexPI = VariableGallerexPI(xmlWrapper, node, InOutputTypeEnum.Output);
                                if (variableGallerexPI.DataType == "0")
                                {//BOOL - Update according to Varoffset
                                    variableGallerexPI.BitNumberInByte = varOffsetCustomBit++;
                                }
                                slaveGallerexPI.OutputList.Add(variableGallerexPI);
                            }
                        }
                    }
                    // A repeated ID throws from Dictionary.Add, which is not caught here, leaving
                    // the table holding only the slaves read before it.
                    SlaveGallerexPIList.Add(slaveGallerexPI.Id, slaveGallerexPI);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one variable from its attributes with both type fields at -1, then sets at most
        /// one of them: the small converter is tried first and the large one only if it fails.
        /// </summary>
        private VariableGallerexPIEx VariableGallerexPI(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlNodeVariable,  InOutputTypeEnum inOutputType)
        {
            VariableGallerexPIEx var = new VariableGallerexPIEx
            {
                InOutType = inOutputType,
                Alias = XmlUtils.GetAttributeText(xmlNodeVariable, "Alias"),
                DataType = XmlUtils.GetAttributeText(xmlNodeVariable, "VarType"),
                BitSize = XmlUtils.GetAttributeText(xmlNodeVariable, "BitSize"),
                BitOfsset = XmlUtils.GetAttributeText(xmlNodeVariable, "BitOffs"),
                Index = XmlUtils.GetAttributeInt(xmlNodeVariable, "Index"),
                SubIndex = XmlUtils.GetAttributeInt(xmlNodeVariable, "SubIndex"),
                VarOffset = XmlUtils.GetAttributeUint(xmlNodeVariable, "VarOffset"),
                Name = XmlUtils.GetAttributeText(xmlNodeVariable, "DisplayName")
            };

            DraleLix.GMAS.MMCLibDotNET.LARGE_VAR_TYPE largeVarType = var.LargeVarType = (LARGE_VAR_TYPE)(-1);
            DraleLix.GMAS.MMCLibDotNET.VAR_TYPE varType = var.VarType = (VAR_TYPE)(- 1);

            short size;
            if (!Int16.TryParse(var.BitSize, out size))
            {
                size = -1;
            }
            short byteSize;
            // byteSize is the parsed BitSize, or 0 when unparseable; with 0, code "11" fails the
            // small converter and becomes STRING in the large one.
            Int16.TryParse(var.BitSize, out byteSize);
            if (ConvertPiDataTypeToVarType(var.DataType, byteSize, out varType))
            {
                var.VarType = varType;
            }
            else if (ConvertPiDataTypeToVarType(var.DataType, out largeVarType))
            {
                var.LargeVarType = largeVarType;
            }

            return var;
        }

        /// <summary>
        /// Returns false only for an unusable slave_name, a missing or empty BitOffs child, or a
        /// null table; an unknown slave or unmatched offset still returns true with nothing
        /// changed.
        /// </summary>
        private bool TryToExpandVariableGallerexPI(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlNodeVariable, InOutputTypeEnum inOutType)
        {
            const string slave = "Slave ";
            //get slave
            string slave_name = XmlUtils.GetAttributeText(xmlNodeVariable, "slave_name");
            // Only the length is checked; the first six characters are dropped without checking
            // that they read "Slave ".
            if (slave_name == null || slave_name.Length <= slave.Length)
            {
                return false;
            }
            slave_name = slave_name.Substring(slave.Length);

            int slaveId;
            // For example, "Slave 3" parses to 3 and is looked up under key 2; "Slave 0" or
            // non-numeric text is rejected.
            if (!Int32.TryParse(slave_name, out slaveId) || slaveId < 1)
            {
                return false;
            }

            //get Variable BitOffs
            string BitOffs = "";
            var node = xmlNodeVariable.SelectSingleNode("BitOffs");
            if (node != null)
            {
                BitOffs = node.InnerText;
            }
            
            if (string.IsNullOrEmpty(BitOffs))
            {
                return false;
            }

            string dataType = "";
            node = xmlNodeVariable.SelectSingleNode("DataType");
            if (node != null)
            {
                dataType = node.InnerText;
            }
            
            if (SlaveGallerexPIList == null)
                return false;
            SlaveGallerexPI slaveGallerexPI;
            if (SlaveGallerexPIList.TryGetValue(slaveId - 1, out slaveGallerexPI))
            {
                VariableGallerexPIEx var;
                if (inOutType == InOutputTypeEnum.Input)
                {
                    // BitOffs is matched by exact string equality against the stored attribute
                    // text, so the two sections must write the offset identically; the first match
                    // wins.
                    var = slaveGallerexPI.InputList.Where(x => x.BitOfsset == BitOffs).FirstOrDefault();
                }
                else
                {
                    var = slaveGallerexPI.OutputList.Where(x => x.BitOfsset == BitOffs).FirstOrDefault();
                }
                if (var != null)
                {//update var with more info

                    // A DisplayName from the GallerexPI section takes precedence; only an empty
                    // one is filled from here.
                    if (string.IsNullOrEmpty(var.Name))
                    {
                        string name = "";
                        node = xmlNodeVariable.SelectSingleNode("Name");
                        if (node != null)
                        {
                            name = node.InnerText;
                            // Keeps the text after the last dot, e.g. "Dev.Inputs.Speed" becomes
                            // "Speed"; with no dot LastIndexOf gives -1 and the whole name is
                            // kept.
                            int indexOfLastPointPosition = name.LastIndexOf('.');
                            name = name.Substring(indexOfLastPointPosition+1);
                        }
                        var.Name = name;
                    }
                    
                    // Overwritten on every match, with an empty string when DataType is absent.
                    var.DisplayType = dataType;
                }
            }
            return true;
        }


        /// <summary>
        /// Resolves the file as the workspace file's folder plus Targets, targetName, Resources and
        /// Config.xml; a missing file returns false without any error message.
        /// </summary>
        public bool Load(string workspacePath, string targetName)
        {
            string targetDir;
            var XPfileConfig = Path.GetDirectoryName(workspacePath);
            if (XPfileConfig == null)
            {
                Log.Error("ERROR: Workspace Directory");
                return false;
            }
            targetDir = Path.Combine(XPfileConfig, "Targets");
            targetDir = Path.Combine(targetDir, targetName);
            targetDir = Path.Combine(targetDir, "Resources");
            
            //Load the specific Config 
            string fileConfig = Path.Combine(targetDir, "Config.xml");
            if (!File.Exists(fileConfig))
                return false;

            return FromXML(fileConfig);
        }

        /// <summary>
        /// Returns the GallerexPI result only; device info and ProcessImage are still read when
        /// that part is missing, yet the call reports false.
        /// </summary>
        public bool FromXML(string fileConfig)
        {
            XmlNode xmlConfig;
            var xmlWrapper = GetxmlConfigNode(fileConfig, out xmlConfig);
            if (xmlWrapper == null || xmlConfig == null)
            {
                return false;
            }


            // The GallerexSpecialResources node is a sibling of Config, so a parent is required to
            // reach it.
            if (xmlConfig.ParentNode != null)
            {
                var ndSlaves = xmlConfig.SelectNodes("Slave");
                if (ndSlaves != null)
                {
                    // Reuses and clears an existing table, so references held elsewhere see the
                    // new contents.
                    if (SlaveInfoList == null)
                        SlaveInfoList = new Dictionary<int, SlaveInfo>();
                    else
                    {
                        SlaveInfoList.Clear();
                    }
                    foreach (XmlNode ndSlave in ndSlaves)
                    {
                        var xmlInfo  = ndSlave.SelectSingleNode("Info");
                        if (xmlInfo != null)
                        {
                            var slaveInfo = new SlaveInfo();
                            // A missing ProductName, Name or PhysAddr child, or a non-numeric
                            // PhysAddr, throws out of FromXML, which has no catch here.
                            slaveInfo.ProductName = xmlInfo.SelectSingleNode("ProductName").InnerText;
                            slaveInfo.NodeName = xmlInfo.SelectSingleNode("Name").InnerText;
                            // For example, PhysAddr 1001 gives Id 0 and 1003 gives Id 2;
                            // Dictionary.Add throws on a repeated Id.
                            slaveInfo.Id = Int32.Parse( xmlInfo.SelectSingleNode("PhysAddr").InnerText ) - 1001;
                            SlaveInfoList.Add(slaveInfo.Id, slaveInfo);
                        }
                    }
                }
                var gallerexSpecialResourcesNode = xmlConfig.ParentNode.SelectSingleNode("GallerexSpecialResources");
                bool retVal = false;
                if (gallerexSpecialResourcesNode != null)
                {
                    retVal = FromXml(xmlWrapper, gallerexSpecialResourcesNode);
                }

                // Runs after FromXml so the lookups find the freshly built table, and runs even
                // when FromXml returned false or was skipped.
                ProcessImageFromXml(xmlWrapper, xmlConfig);
                return retVal;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file cannot be loaded or lacks EtherCATConfig; when only Config is
        /// missing it returns the document with xmlConfig null. Each case shows a critical
        /// "corrupted" message with the file path.
        /// </summary>
        private XmlDocumentWrapperEx GetxmlConfigNode(string fileCofig, out XmlNode xmlConfig)
        {
            xmlConfig = null;
            XmlDocumentWrapperEx xmlDoc;
            try
            {
                xmlDoc = new XmlDocumentWrapperEx(fileCofig);
            }
            catch (Exception)
            {

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "corrupted", new[] { fileCofig });
                return null;
            }

            var ndConfig = xmlDoc.SelectSingleNode("EtherCATConfig");
            if (ndConfig == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "corrupted", new[] { fileCofig });
                return null;
            }

            xmlConfig = ndConfig.SelectSingleNode("Config");
            if (xmlConfig == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "corrupted", new[] { fileCofig });
                return xmlDoc;
            }
            return xmlDoc;
        }

        
        /// <summary>
        /// Maps the numeric type code text to a VAR_TYPE and returns true; unlisted codes return
        /// false with -1 so the caller can try the large converter.
        /// </summary>
        private bool ConvertPiDataTypeToVarType(string type, short size, out VAR_TYPE varT)
        {
            switch (type)
            {
                case "0":
                    varT = VAR_TYPE.UINT8;
                    break;
                case "1":
                    varT = VAR_TYPE.INT8;
                    break;
                case "2":
                    varT = VAR_TYPE.UINT8;
                    break;
                case "3":
                    varT = VAR_TYPE.INT16;
                    break;
                case "4":
                    varT = VAR_TYPE.UINT16;
                    break;
                case "5":
                    varT = VAR_TYPE.INT32;
                    break;
                case "6":
                    varT = VAR_TYPE.UINT32;
                    break;
                case "9":
                    varT = VAR_TYPE.REAL32;
                    break;
                case "11":
                    // Picks the smallest integer type that holds the bit size: 8 gives INT8, 12
                    // gives INT16, 20 or 64 gives INT32.
                    if (size > 0)
                    {
                        if (size <= 8)
                        { // 8 bit size is single Byte INT8
                            varT = VAR_TYPE.INT8;
                        }
                        else if (size <= 16)
                        { // 16 bit size == 2 bytes - INT16
                            varT = VAR_TYPE.INT16;
                        }
                        else
                        { // 32 bit size == 4 bytes - INT32 
                            varT = VAR_TYPE.INT32;
                        }
                    }
                    else
                    {
                        varT = (VAR_TYPE)(-1);
                        return false;
                    }
                    break;
                default:
                    varT = (VAR_TYPE)(-1);
                    return false; //RealType that needs to be Large Var Type
            } //fast Int Type that needs to be a Var Type
            return true;
        }

        /// <summary>
        /// Handles the codes that need a LARGE_VAR_TYPE; any other code returns false with -1 and
        /// leaves the variable untyped.
        /// </summary>
        private bool ConvertPiDataTypeToVarType(string type, out LARGE_VAR_TYPE largeVarType)
        {
            switch (type)
            {
                case "7":
                    largeVarType = LARGE_VAR_TYPE.INT64;
                    break;
                case "8":
                    largeVarType = LARGE_VAR_TYPE.UINT64;
                    break;
                case "10":
                    largeVarType = LARGE_VAR_TYPE.FLOAT64;
                    break;
                // Reached for "11" only when the small converter failed, that is when the bit size
                // was zero, negative or unparseable.
                case "11":
                    largeVarType = LARGE_VAR_TYPE.STRING;
                    break;
                case "12":
                    largeVarType = LARGE_VAR_TYPE.STRING;
                    break;
                default:
                    largeVarType = (LARGE_VAR_TYPE)(-1);
                    return false;
            }
            return true;
        }
    }
}
