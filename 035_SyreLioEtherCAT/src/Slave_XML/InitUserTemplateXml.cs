/*
 * Loads and saves templates of user-added mailbox init commands, each stored as a .tmic XML file
 * with a Template root. ToXML writes the selected device's vendor name, product code and revision,
 * plus every enabled command. FromXml reads the device entries and commands back into lists.
 * GetInitUserTemplateList scans one or two folders, builds and parses a wrapper for each matching
 * file, and names each template after its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Properties;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class InitUserTemplateXml : XmlDocumentWrapperEx
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FmmuTemplateXml));
        /// <summary>
        /// These three fields carry over between Device elements in FromXml. A Device that lacks
        /// ProductCode takes the previous Device's value, for example 5 after a Device with
        /// ProductCode 5.
        /// </summary>
        private String vendorName;
        private long productCode;
        private long revisionNo;

        public String NameTemplate { get; set; }
        public String RootString = "Template";
        public List<DeviceParameter> DeviceParameterList { get; set; }
        public List<String> InitCmdList { get; set; }
        public List<InitCmdsMailbox> InitCmdsMailboxList { get; set; }
        public List<String> VariableList { get; set; }

        public InitUserTemplateXml(String path)
            : base(path)
        {
            DeviceParameterList = new List<DeviceParameter>();
            // The template name is the file name without its extension, so "Axis.tmic" gives
            // "Axis".
            NameTemplate = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(RootString);
        }

        public void ToXML(Dictionary<String, InitCmdsMailbox> coEListUser, DeviceEtherCAT selectDevice, String selectVendorName)
        {
            // Writing needs an existing Template root; without one nothing is added. Each call
            // appends another DeviceList and InitUserList.
            var xmlRoot = SelectSingleNode(RootString);
            if (xmlRoot != null)
            {
                var nodeDeviceList = CreateNode(XmlNodeType.Element, "DeviceList", null);
                xmlRoot.AppendChild(nodeDeviceList);

                var nodeDevice = CreateNode(XmlNodeType.Element, "Device", null);
                nodeDeviceList.AppendChild(nodeDevice);

                AppendNode(nodeDevice, "VendorName", selectVendorName);
                AppendNode(nodeDevice, "ProductCode", selectDevice.ProductCode.ToString());
                AppendNode(nodeDevice, "RevisionNo", selectDevice.RevisionNo.ToString());

                var nodeInitUserList = CreateNode(XmlNodeType.Element, "InitUserList", null);
                // Disabled commands are left out, and only the values are written, so the
                // dictionary keys do not appear in the file.
                foreach (var initCmd in coEListUser)
                {
                    if (initCmd.Value.Enable)
                    {
                        initCmd.Value.ToXml(this, nodeInitUserList);
                    }
                }
                xmlRoot.AppendChild(nodeInitUserList);
            }
        }

        public void FromXml(XmlNode node)
        {
            //Device Parameters List
            var nodeDeviceParametersList = node.SelectSingleNode("DeviceList");
            if (nodeDeviceParametersList != null)
            {
                // Every Device element adds one DeviceParameter. The list is created in the
                // constructor and never cleared, so parsing again appends to it.
                var nodeDeviceList = nodeDeviceParametersList.SelectNodes("Device");
                if (nodeDeviceList != null && nodeDeviceList.Count > 0)
                {
                    foreach (XmlNode nodeDevice in nodeDeviceList)
                    {
                        var nodeVendorName = nodeDevice.SelectSingleNode("VendorName");
                        if (nodeVendorName != null)
                        {
                            vendorName = nodeVendorName.InnerText;
                        }

                        var nodeProductCode = nodeDevice.SelectSingleNode("ProductCode");
                        if (nodeProductCode != null)
                        {
                            productCode = GetLong(nodeProductCode.InnerText);
                        }

                        var nodeRevisionNo = nodeDevice.SelectSingleNode("RevisionNo");
                        if (nodeRevisionNo != null)
                        {
                            revisionNo = GetLong(nodeRevisionNo.InnerText);
                        }
                        var parameter = new DeviceParameter { VendorName = vendorName, RevisionNo = revisionNo, ProductCode = productCode };
                        DeviceParameterList.Add(parameter);
                    }
                }
            }

            //Init User Command List
            var nodeInitUserList = node.SelectSingleNode("InitUserList");
            // Unlike DeviceParameterList, the command list is renewed on each call.
            InitCmdsMailboxList = new List<InitCmdsMailbox>();
            if (nodeInitUserList != null)
            {
                var nodeInitCommandList = nodeInitUserList.SelectNodes("InitCmd");
                if (nodeInitCommandList != null && nodeInitCommandList.Count > 0)
                {
                    // InitCmdList is created only when at least one InitCmd exists. With none, it
                    // keeps its earlier value, which is null for a fresh template.
                    InitCmdList = new List<String>();
                    foreach (XmlNode nodeInitCommand in nodeInitCommandList)
                    {
                        // Each command is built with the resource text for user-added commands
                        // before its XML is read. Its GetKeyUser value is kept alongside it.
                        var initCmd = new InitCmdsMailbox(Resource.InitUserTemplateXml_FromXml_User_added);
                        initCmd.FromXml(nodeInitCommand);
                        InitCmdList.Add(initCmd.GetKeyUser());
                        InitCmdsMailboxList.Add(initCmd);
                    }
                }
            }
        }

        public override string ToString()
        {
            return NameTemplate;
        }

        public static List<InitUserTemplateXml> GetInitUserTemplateList(string initUserFolderPath)
        {
            var xmlExt = ".tmic";
            var listWrapper = new List<InitUserTemplateXml>();
            // Templates from the given folder come first, and the per-user template folder is
            // scanned after it. If the given folder is that same folder, each file appears twice.
            AddInList(initUserFolderPath, xmlExt, listWrapper);

            // The per-user folder lies under the local application data folder. When it or its
            // InitCommandTemplates subfolder is missing, the list from the given folder is
            // returned as is.
            var gallerexEcatFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.
                                           LocalApplicationData), "SyreLio\\Application Studio\\",
                                           "EtherCATTemplates");
            if (!Directory.Exists(gallerexEcatFolderPath))
            {
                return listWrapper;
            }
            var initUserTmplFolderPath = System.IO.Path.Combine(gallerexEcatFolderPath, "InitCommandTemplates");
            if (!Directory.Exists(initUserTmplFolderPath))
            {
                return listWrapper;
            }
            AddInList(initUserTmplFolderPath, xmlExt, listWrapper);
            return listWrapper;
        }

        /// <summary>
        /// Scans only the per-user template folder; a missing folder gives an empty list.
        /// </summary>
        public static List<InitUserTemplateXml> GetInitUserTemplateList()
        {
            var xmlExt = ".tmic";
            var listWrapper = new List<InitUserTemplateXml>();

            var gallerexEcatFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.
                                           LocalApplicationData), "SyreLio\\Application Studio\\",
                                           "EtherCATTemplates");
            if (!Directory.Exists(gallerexEcatFolderPath))
            {
                return listWrapper;
            }
            var initUserTmplFolderPath = System.IO.Path.Combine(gallerexEcatFolderPath, "InitCommandTemplates");
            if (!Directory.Exists(initUserTmplFolderPath))
            {
                return listWrapper;
            }
            AddInList(initUserTmplFolderPath, xmlExt, listWrapper);
            return listWrapper;
        }

        /// <summary>
        /// The extension check ignores case. A matching file without a Template root is skipped.
        /// Any exception ends the scan and is logged, keeping templates
        /// already added.
        /// </summary>
        private static bool AddInList(string devicesFolderPath, string xmlExt, List<InitUserTemplateXml> listWrapper)
        {
            try
            {
                if (Directory.Exists(devicesFolderPath))
                {
                    // Only files directly in the folder are scanned, not files in subfolders.
                    var files = Directory.GetFiles(devicesFolderPath);
                    foreach (var file in files)
                    {
                        var ext = System.IO.Path.GetExtension(file);
                        if (ext != null && ext.ToLower().Equals(xmlExt))
                        {
                            var template = new InitUserTemplateXml(file);
                            var xmlRoot = template.SelectSingleNode(template.RootString);
                            if (xmlRoot == null)
                            {
                                continue;
                            }
                            // Parsing starts at the Template root, so FromXml finds DeviceList and
                            // InitUserList as its children.
                            template.FromXml(xmlRoot);
                            template.NameTemplate = System.IO.Path.GetFileNameWithoutExtension(file);
                            listWrapper.Add(template);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Error("Exception in GetInitUserTemplateList ", exp);
                // The callers in this class ignore the result, so a failed scan still returns the
                // templates collected so far.
                return false;
            }
            return true;
        }
    }
}
