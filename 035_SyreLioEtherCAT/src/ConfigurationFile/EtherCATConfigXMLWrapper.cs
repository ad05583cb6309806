/*
 * Wraps the XML document of an EtherCAT configuration: it builds a default document and reads
 * slave settings back from it. GetSlaves first turns each Slave element under a configuration node
 * into a SlaveConfig. The Update methods then take that list and a special-resources node, and
 * each one applies one of that node's sections (DC, init, FMMU or slot data) to the matching
 * slaves. Slaves are matched by ID through GetSlaveConfigById, so the list from GetSlaves must
 * exist before any Update call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Properties;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class EtherCATConfigXMLWrapper : XmlDocumentWrapperEx
    {
        public EtherCATConfigXMLWrapper(string path)
            : base(path)
        {
            
        }

        /// <summary>
        /// Supplies the root element named EtherCATConfig; MakeDefault appends it after the header
        /// and comments.
        /// </summary>
        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement("EtherCATConfig");
        }

        /// <summary>
        /// Builds a new document in a fixed order: the XML declaration, then two comment nodes,
        /// then the root element, which is returned to the caller.
        /// </summary>
        protected override XmlElement MakeDefault()
        {
            // The declaration is written with ISO-8859-1, so text written into this document is
            // limited to that character set.
            const string encoding = "iso-8859-1";
            XmlProcessingInstruction declaration = CreateXMLHeader(encoding);
            AppendChild(declaration);

            // The first comment is the application name and its running product version, followed
            // by a licence string from the resources.
            var appStudioVersion = NotationConventions.ApplicationStudio + " v." + Application.ProductVersion;
            
            var comment = appStudioVersion + Resource._licensed_to_Gallerex;
            XmlComment xmlComment = CreateComment(comment);
            AppendChild(xmlComment);

            comment = Resource.Copyright__c__2010_2015_Gallerex__All_rights_reserved_;
            xmlComment = CreateComment(comment);
            AppendChild(xmlComment);

            XmlElement root = CreateXmlRoot();
            AppendChild(root);
            return root;
        }

        /// <summary>
        /// Adds a comment as the last child of the given node; a null node is skipped silently
        /// rather than raising an error.
        /// </summary>
        public void AppendComment(XmlNode xmlNode, string data)
        {
            if (xmlNode != null)
            {
                XmlComment xmlComment = CreateComment(data);
                xmlNode.AppendChild(xmlComment);
            }
        }

        /// <summary>
        /// Returns an empty list when the node has no Slave children, so callers never receive
        /// null.
        /// </summary>
        public List<SlaveConfig> GetSlaves(XmlNode xmlConfig, MasterMain masterMain)
        {
            var slaveConfigList = new List<SlaveConfig>();
            XmlNodeList slaveLst = Utility.SelectNodes(xmlConfig, "Slave");
            if (slaveLst != null)
            {
                foreach (XmlNode slaveNode in slaveLst)
                {
                    // The logical LRW and LRD start addresses from the master's cyclic settings
                    // are set on each slave before FromXml reads the slave node.
                    var slaveConfig = new SlaveConfig
                        {                   LogAdrLRWStart = masterMain.Cyclic.LogAdrLRWStart,
                                            LogAdrLRDStart = masterMain.Cyclic.LogAdrLRDStart,
                        };
                    slaveConfig.FromXml(slaveNode);
                    slaveConfigList.Add(slaveConfig);
                }
            }
            return slaveConfigList;
        }

        /// <summary>
        /// The special-resources node must not be null, because it is dereferenced before any
        /// check; a missing DC section just returns.
        /// </summary>
        public void UpdateDc(List<SlaveConfig> slaveConfigList, XmlNode xmlNodeGallerexSpecialResources, int cycleTime)
        {
            XmlNode xmlGallerexDc = xmlNodeGallerexSpecialResources.SelectSingleNode("GallerexDC");
            if (xmlGallerexDc == null) return;
            
            XmlNodeList xmlDcLst = Utility.SelectNodes(xmlGallerexDc, "Slave");
            if (xmlDcLst != null)
            {
                foreach (XmlNode xmlSlave in xmlDcLst)
                {
                    var slaveId = XmlUtils.GetAttributeInt(xmlSlave, "ID");
                    SlaveConfig slaveConfig = GetSlaveConfigById(slaveConfigList, slaveId);
                    // A slave is updated only when it is found by ID and every link down to its Dc
                    // object exists; other entries are skipped.
                    if (slaveConfig != null && slaveConfig.SlaveMain!=null && slaveConfig.SlaveMain.Device!=null && slaveConfig.SlaveMain.Device.Dc!=null)
                    {
                        // Passes this wrapper and the cycle time so the DC object can read its own
                        // settings from the slave element.
                        slaveConfig.SlaveMain.Device.Dc.FromXmlConfig(this, xmlSlave, cycleTime);
                    }
                }
            }
        }

        /// <summary>
        /// For each listed slave, replaces its lists of unchecked init commands and marks the
        /// matching init commands inactive.
        /// </summary>
        public void UpdateInit(List<SlaveConfig> slaveConfigList, XmlNode xmlNodeGallerexSpecialResources)
        {
            XmlNode xmlGallerexInit = xmlNodeGallerexSpecialResources.SelectSingleNode("GallerexInit");
            if (xmlGallerexInit == null) return;
            
            XmlNodeList xmlInitLst = Utility.SelectNodes(xmlGallerexInit, "Slave");
            if (xmlInitLst != null)
                foreach (XmlNode xmlSlave in xmlInitLst)
                {
                    var slaveId = XmlUtils.GetAttributeInt(xmlSlave, "ID");
                    SlaveConfig slaveConfig = GetSlaveConfigById(slaveConfigList, slaveId);
                    if (slaveConfig != null)
                    {
                        // The list is cleared only for slaves named in this section; other slaves
                        // keep their current lists.
                        slaveConfig.SlaveUncheckInitList.Clear();
                        XmlNode xmlInits = xmlSlave.SelectSingleNode("UncheckInits");
                        // The CoE and user lists below are cleared and refilled only when the
                        // UncheckInits element exists; without it, those lists are left as they
                        // were.
                        if (xmlInits != null)
                        {
                            var xmlUncheckLst = xmlInits.SelectNodes("UncheckInit");
                            if (xmlUncheckLst != null)
                                foreach (XmlNode xmlInit in xmlUncheckLst)
                                {
                                    // Matches by comparing each command's Comment with the element
                                    // text. Every command with an equal comment is deactivated,
                                    // and the text is added once per match. Nothing here sets
                                    // Active back to true.
                                    foreach (InitCmd initCmd in slaveConfig.InitCmdsList.Values)
                                    {
                                        if (initCmd.Comment.Equals(xmlInit.InnerText))
                                        {
                                            slaveConfig.SlaveUncheckInitList.Add(xmlInit.InnerText);
                                            initCmd.Active = false;
                                        }
                                    }
                                }
                            slaveConfig.SlaveMailbox.SlaveCoEUncheckInitList.Clear();
                            XmlNode xmlCoeInits = xmlSlave.SelectSingleNode("CoEInits");
                            if (xmlCoeInits != null)
                            {
                                xmlUncheckLst = xmlCoeInits.SelectNodes("UncheckInit");
                                if (xmlUncheckLst != null)
                                    foreach (XmlNode xmlInit in xmlUncheckLst)
                                    {
                                        slaveConfig.SlaveMailbox.SlaveCoEUncheckInitList.Add(xmlInit.InnerText);
                                    }
                            }
                            slaveConfig.SlaveMailbox.SlaveUserUncheckInitList.Clear();
                            XmlNode xmlUserInits = xmlSlave.SelectSingleNode("UserInits");
                            if (xmlUserInits != null)
                            {
                                xmlUncheckLst = xmlUserInits.SelectNodes("UncheckInit");
                                if (xmlUncheckLst != null)
                                    foreach (XmlNode xmlInit in xmlUncheckLst)
                                    {
                                        slaveConfig.SlaveMailbox.SlaveUserUncheckInitList.Add(xmlInit.InnerText);
                                    }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Rebuilds each listed slave's process image as a map from sync manager number to the
        /// object indexes assigned to it.
        /// </summary>
        public void UpdateFmmu(List<SlaveConfig> slaveConfigList, XmlNode xmlNodeGallerexSpecialResources)
        {
            XmlNode xmlGallerexFmmu = xmlNodeGallerexSpecialResources.SelectSingleNode("GallerexFmmu");
            if (xmlGallerexFmmu == null) return;

            XmlNodeList xmlSlotLst = Utility.SelectNodes(xmlGallerexFmmu, "Slave");
            if (xmlSlotLst != null)
                foreach (XmlNode xmlSlave in xmlSlotLst)
                {
                    var slaveId = XmlUtils.GetAttributeInt(xmlSlave, "ID");
                    SlaveConfig slaveConfig = GetSlaveConfigById(slaveConfigList, slaveId);
                    if (slaveConfig != null)
                    {
                        slaveConfig.SlaveMain.ProcessImageDictionary.Clear();

                        XmlNodeList xmlSMlst = xmlSlave.SelectNodes("SM");
                        if (xmlSMlst != null)
                        {
                            foreach (XmlNode xmlSM in xmlSMlst)
                            {
                                // ObjectsList is a run of four-character hex indexes. For example,
                                // ObjectsCount 2 with "1A002B00" yields "0x1A00" and "0x2B00". The
                                // text must hold at least ObjectsCount × 4 characters, or
                                // Substring throws.
                                var smNum = XmlUtils.GetAttributeInt(xmlSM, "SMNumber");
                                var objCnt = XmlUtils.GetAttributeInt(xmlSM, "ObjectsCount");
                                var objsLst = XmlUtils.GetAttributeText(xmlSM, "ObjectsList");

                                var objs = new List<string>();
                                for (int i = 0; i < objCnt; i++)
                                {
                                    var objId = "0x" + objsLst.Substring(i * 4, 4);
                                    objs.Add(objId);
                                } 
                                slaveConfig.SlaveMain.ProcessImageDictionary.Add(smNum, objs);
                            }
                        }
                    }
                }
        }
    
        /// <summary>
        /// Slave IDs in the file are the negated auto-increment addresses: ID 3 matches AutoIncAddr
        /// -3. Returns the first match, or null when none exists.
        /// </summary>
        private SlaveConfig GetSlaveConfigById(List<SlaveConfig> slaveConfigList, int id)
        {
            foreach (SlaveConfig slaveConfig in slaveConfigList)
            {
                if (slaveConfig.SlaveMain.AutoIncAddr == -id)
                {
                    return slaveConfig;
                }
            }
            return null;
        }

        internal void UpdateSlots(List<SlaveConfig> slaveConfigList, XmlNode xmlNodeGallerexSpecialResources)
        {
            XmlNode xmlGallerexSlots = xmlNodeGallerexSpecialResources.SelectSingleNode("GallerexSlots");
            if (xmlGallerexSlots == null) return;

            XmlNodeList xmlSlotLst = Utility.SelectNodes(xmlGallerexSlots, "Slave");
            if (xmlSlotLst != null)
            {
                foreach (XmlNode xmlSlave in xmlSlotLst)
                {
                    int slaveId = XmlUtils.GetAttributeInt(xmlSlave, "ID");

                    // A slave with no Slot children is skipped before any lookup is done.
                    XmlNodeList slotLst = xmlSlave.SelectNodes("Slot");
                    if (slotLst.Count > 0)
                    {
                        SlaveConfig slaveConfig = GetSlaveConfigById(slaveConfigList, slaveId);
                        if (slaveConfig != null)
                        {
                            SlaveMain slave = slaveConfig.SlaveMain;
                            if (slave != null)
                            {
                                // Slots are created only when the slave has none, so existing
                                // slots are reused and assigned again instead of being rebuilt.
                                if (slave.Slots.Count == 0) 
                                    slaveConfig.InitSlots();

                                for (int i = 0; i < slotLst.Count; i++)
                                {
                                    XmlNode Slot = slotLst.Item(i);
                                    // A Slot holding a Slots element is a container. Only the Slot
                                    // elements one level inside it are read, and the container's
                                    // own attributes are not used.
                                    XmlNode Slots = Slot.SelectSingleNode("Slots");
                                    if (Slots == null)
                                        ReadSlot(slaveConfig, slave, Slot);
                                    else
                                    {
                                        XmlNodeList nestedSlotLst = Slots.SelectNodes("Slot");
                                        for (int j = 0; j < nestedSlotLst.Count; j++)
                                        {
                                            XmlNode NestedSlot = nestedSlotLst.Item(j);
                                            ReadSlot(slaveConfig, slave, NestedSlot);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the module with the given identity to the slave's slot at the given position. A
        /// position with no slot is ignored.
        /// </summary>
        private void ReadSlot(SlaveConfig slaveCnf, SlaveMain slaveMain, XmlNode slot)
        {
            String name = XmlUtils.GetAttributeText(slot, "Name");
            int position = XmlUtils.GetAttributeInt(slot, "Position");
            // The value starts at zero and is filled by reference from the ModuleIdent text, which
            // may be written in hex or decimal.
            uint moduleIdent = 0; 
            Utility.GetHexOrDecValue(XmlUtils.GetAttributeText(slot, "ModuleIdent"), ref moduleIdent);

            SlaveSlot slotByPos = slaveMain.GetSlotByPos(position);
            if (slotByPos != null)
                slaveCnf.AssignModuleToSlot(slotByPos, slaveMain.GetModuleByIdent(moduleIdent));
        }
    }
}
