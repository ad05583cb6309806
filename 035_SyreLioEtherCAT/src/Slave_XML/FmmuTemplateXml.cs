/*
 * Saves and loads I/O templates as XML under a Template root and finds template files on disk.
 * ToXML appends a template's name, input/output type, one device identity, FMMU element strings
 * and variable strings under the existing root. FromXml reads the same elements back into the
 * properties and collects every listed device into DeviceParameterList. The static scanners walk a
 * folder's files, wrap each file whose lower-cased extension matches, run FromXml on its Template
 * element and add the results to a shared list. DeviceParameter holds a vendor name, product code
 * and revision with a field-by-field comparison, and DeviceParameterEventArgs carries one.
 */
namespace SyreLio.EtherCAT.Slave_XML {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using Common.Logging;
    using Core.Base.Strings;
    using Core.XML;

    /// <summary>
    /// Fmmu Template 
    /// </summary>
    public class FmmuTemplateXml : XmlDocumentWrapperEx {
        /// <summary>
        /// FromXml reads into these buffers and does not reset them between Device elements or
        /// between calls. A Device lacking VendorName therefore takes the previous device's name:
        /// devices (A, 1, 2) then (no name, 3, 4) yield A, 3, 4 for the second.
        /// </summary>
        string vendorName;
        long productCode;
        long revisionNo;

        /// <summary>
        /// Starts as the file name without extension. FromXml replaces it when the XML has a
        /// NameTemplate element, and AddInList then sets it back to the file name.
        /// </summary>
        public string NameTemplate { get; set; }

        public InOutputType InOutType { get; set; }

        public List<DeviceParameter> DeviceParameterList { get; set; }

        /// <summary>
        /// Stays null until FromXml finds at least one FmmuElement. VariableList differs, because
        /// FromXml always sets it to a new list.
        /// </summary>
        public List<string> FmmuList { get; set; }

        public List<string> VariableList { get; set; }

        /// <summary>
        /// The root element name used by CreateXmlRoot and ToXML, and by both folder scanners to
        /// find the node they pass to FromXml.
        /// </summary>
        public string RootString = "Template";

        static readonly ILog Log = LogManager.GetLogger(typeof(FmmuTemplateXml));
        /// <summary>
        /// Only DeviceParameterList is created here, so FmmuList and VariableList stay null until
        /// FromXml runs. For a path such as Templates\Drive1.tmi, NameTemplate becomes Drive1.
        /// </summary>
        public FmmuTemplateXml(string path)
            : base(path) {
            DeviceParameterList = new List<DeviceParameter>();
            NameTemplate = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Gives the base wrapper a Template element as the document root.
        /// </summary>
        protected override XmlElement CreateXmlRoot() {
            var root = CreateElement(RootString);
            return root;
        }

        /// <summary>
        /// Creates the XML.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="listVariables">The list variables.</param>
        /// <param name="selectDevice">The select devices.</param>
        /// <param name="inOutType">Type of the in out.</param>
        /// <param name="selectVendorName">Name of the select vendor.</param>
        public void ToXML(List<string> list, List<string> listVariables, DeviceEtherCAT selectDevice, InOutputType inOutType, string selectVendorName) {
            // Everything is appended under an existing Template element, and when the document has
            // none the call writes nothing. Sections are appended rather than replaced, so a
            // second call adds a second copy of every section.
            XmlNode node = SelectSingleNode(RootString);
            if (node != null) {
                AppendNode(node, "NameTemplate", NameTemplate);
                // Writes the inOutType argument, not the InOutType property, which this method
                // leaves unchanged.
                AppendNode(node, "InOutType", inOutType.ToString());
                XmlNode devicesList = CreateNode(XmlNodeType.Element, "DeviceList", null);
                node.AppendChild(devicesList);
                // Only one Device is written, from selectDevice and selectVendorName, although
                // FromXml can read several.
                XmlNode devices = CreateNode(XmlNodeType.Element, "Device", null);
                devicesList.AppendChild(devices);
                AppendNode(devices, "VendorName", selectVendorName);
                AppendNode(devices, "ProductCode", selectDevice.ProductCode.ToString());
                AppendNode(devices, "RevisionNo", selectDevice.RevisionNo.ToString());
                XmlNode fmmuList = CreateNode(XmlNodeType.Element, "FmmuList", null);
                // Each string becomes one FmmuElement, in list order. The list is attached to the
                // root only after it is filled.
                foreach (var item in list) {
                    AppendNode(fmmuList, "FmmuElement", item);
                }
                node.AppendChild(fmmuList);

                {
                    XmlNode variableList = CreateNode(XmlNodeType.Element, "VariableList", null);
                    foreach (var item in listVariables) {
                        AppendNode(variableList, "Variable", item);
                    }
                    node.AppendChild(variableList);
                }
            }
        }

        public void FromXml(XmlNode node) {
            XmlNode nameTemplate = node.SelectSingleNode("NameTemplate");
            if (nameTemplate != null) {
                NameTemplate = nameTemplate.InnerText;
            }

            XmlNode inOut = node.SelectSingleNode("InOutType");
            if (inOut != null) {
                string inOutText = inOut.InnerText;
                // The comparison is exact and case-sensitive, so any other text, such as output or
                // an empty element, yields Input. A missing InOutType element leaves the property
                // as it was.
                if (inOutText.Equals(InOutputType.Output.ToString())) {
                    InOutType = InOutputType.Output;
                }
                else {
                    InOutType = InOutputType.Input;
                }
            }

            XmlNode nodeDevicesList = node.SelectSingleNode("DeviceList");
            if (nodeDevicesList != null) {
                XmlNodeList nodeDevices = nodeDevicesList.SelectNodes("Device");

                if (nodeDevices != null && nodeDevices.Count > 0) {
                    foreach (XmlNode nodeList in nodeDevices) {
                        XmlNode vendorNameNode = nodeList.SelectSingleNode("VendorName");
                        if (vendorNameNode != null) {
                            vendorName = vendorNameNode.InnerText;
                        }

                        XmlNode productCodeNode = nodeList.SelectSingleNode("ProductCode");
                        if (productCodeNode != null) {
                            productCode = GetLong(productCodeNode.InnerText);
                        }
                        XmlNode revisionNoNode = nodeList.SelectSingleNode("RevisionNo");
                        if (revisionNoNode != null) {
                            revisionNo = GetLong(revisionNoNode.InnerText);
                        }

                        // DeviceParameterList is appended to and never cleared, so running FromXml
                        // twice on the same object lists each device twice.
                        var Device = new DeviceParameter() { VendorName = vendorName, RevisionNo = revisionNo, ProductCode = productCode };
                        DeviceParameterList.Add(Device);
                    }
                }
            }

            XmlNode pdoList = node.SelectSingleNode("FmmuList");
            if (pdoList != null) {
                XmlNodeList listPdos = pdoList.SelectNodes("FmmuElement");
                if (listPdos != null && listPdos.Count > 0) {
                    // A fresh list replaces FmmuList only when elements exist. With none, the
                    // previous value stays, which is null on a new object.
                    FmmuList = new List<string>();
                    foreach (XmlNode item in listPdos) {
                        FmmuList.Add(item.InnerText);
                    }
                }
            }
            // VariableList is always replaced, so after FromXml it is non-null, and it is empty
            // when there are no Variable elements.
            VariableList = new List<string>();

            XmlNode vars = node.SelectSingleNode("VariableList");
            if (vars != null) {
                XmlNodeList listVars = vars.SelectNodes("Variable");
                if (listVars != null && listVars.Count > 0) {
                    foreach (XmlNode item in listVars) {
                        VariableList.Add(item.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString() {
            return NameTemplate;
        }

        /// <summary>
        /// Gets the TPDO/TRPDO list.
        /// </summary>
        /// <param name="devicesFolderPath">The devices folder path.</param>
        /// <param name="inOut">Type of the In/Out.</param>
        /// <returns>TPDO/TRPDO list.</returns>
        public static List<FmmuTemplateXml> GetDriveList(string devicesFolderPath, InOutputType inOut) {
            string ext;
            // Input selects .tmi and every other value selects .tmo. The extension only picks the
            // files; the later InOutType check decides which of them are kept.
            if (inOut == InOutputType.Input) {
                ext = ".tmi";
            }
            else {
                ext = ".tmo";
            }

            var list = new List<FmmuTemplateXml>();
            // The given folder is scanned first, so its templates come before user templates in
            // the result. The boolean result is not checked, so a failure here still moves on to
            // the user folder.
            AddInDriveList(devicesFolderPath, inOut, ext, list);

            // The per-user template folder lies under the local application data folder. When it
            // or its IOTemplates subfolder is missing, only the results from devicesFolderPath are
            // returned.
            string applicationFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"EtherCATTemplates");
            if (!Directory.Exists(applicationFolder)) {
                return list;
            }

            var userTemplateFolder = System.IO.Path.Combine(applicationFolder, @"IOTemplates");
            if (!Directory.Exists(userTemplateFolder)) {
                return list;
            }

            AddInDriveList(userTemplateFolder, inOut, ext, list);

            return list;
        }

        /// <summary>
        /// Adds the in drive list.
        /// </summary>
        /// <param name="devicesFolderPath">The devices folder path.</param>
        /// <param name="inOut">The in out.</param>
        /// <param name="xmlExt">The XML ext.</param>
        /// <param name="listWrapper">The list wrapper.</param>
        static bool AddInDriveList(string devicesFolderPath, InOutputType inOut, string xmlExt, List<FmmuTemplateXml> listWrapper) {
            try {
                if (Directory.Exists(devicesFolderPath)) {
                    string[] files = Directory.GetFiles(devicesFolderPath);

                    foreach (string file in files) {
                        string extTmp = System.IO.Path.GetExtension(file);
                        // Only the file's extension is lower-cased, so Drive.TMI matches .tmi.
                        // xmlExt must therefore be lower-case and include the leading dot, as
                        // Path.GetExtension returns it.
                        if (extTmp != null && extTmp.ToLower().Equals(xmlExt)) {
                            var wrapper = new FmmuTemplateXml(file);

                            XmlNode fmmuTemplate = wrapper.SelectSingleNode(wrapper.RootString);
                            if (fmmuTemplate == null) {
                                // A file without the root element is skipped, and the scan goes
                                // on with the files after it in the folder.
                                continue;
                            }

                            wrapper.FromXml(fmmuTemplate);

                            // A file whose stored InOutType differs from the requested one is
                            // dropped, even though its extension matched.
                            if (wrapper.InOutType == inOut) {
                                listWrapper.Add(wrapper);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // An exception ends the scan of this folder and false is returned. Wrappers added
                // before the exception stay in listWrapper.
                Log.Error("Exception in GetDriveList ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the fmmu template list.
        /// </summary>
        /// <param name="xmlExt">The XML ext.</param>
        public static List<FmmuTemplateXml> GetFmmuTemplateList(string xmlExt) {
            // Unlike GetDriveList, only the per-user IOTemplates folder is scanned and files are
            // not filtered by input/output type. Missing folders give an empty list.
            var list = new List<FmmuTemplateXml>();
            string applicationFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"EtherCATTemplates");
            if (!Directory.Exists(applicationFolder)) {
                return list;
            }

            var templateFolder = System.IO.Path.Combine(applicationFolder, @"IOTemplates");
            if (!Directory.Exists(templateFolder)) {
                return list;
            }

            AddInList(templateFolder, xmlExt, list);

            return list;
        }

        /// <summary>
        /// Adds the in list.
        /// </summary>
        /// <param name="devicesFolderPath">The devices folder path.</param>
        /// <param name="xmlExt">The XML ext.</param>
        /// <param name="listWrapper">The list wrapper.</param>
        /// <returns>true in success, false if fails </returns>
        static bool AddInList(string devicesFolderPath, string xmlExt, List<FmmuTemplateXml> listWrapper) {
            try {
                if (Directory.Exists(devicesFolderPath)) {
                    string[] files = Directory.GetFiles(devicesFolderPath);

                    foreach (string file in files) {
                        string extTmp = System.IO.Path.GetExtension(file);
                        if (extTmp != null && extTmp.ToLower().Equals(xmlExt)) {
                            var wrapper = new FmmuTemplateXml(file);

                            XmlNode fmmuTemplate = wrapper.SelectSingleNode(wrapper.RootString);
                            if (fmmuTemplate == null) {
                                continue;
                            }

                            // FromXml may set NameTemplate from the file's contents; the
                            // assignment after it makes the file name win.
                            wrapper.FromXml(fmmuTemplate);
                            //we need file name
                            wrapper.NameTemplate = System.IO.Path.GetFileNameWithoutExtension(file);

                            // Every matching file with a Template root is added, whatever its
                            // InOutType.
                            listWrapper.Add(wrapper);

                        }
                    }
                }
            }
            catch (Exception ex) {
                // As in AddInDriveList, wrappers added before the exception remain in listWrapper.
                Log.Error("Exception in GetFmmuInputTemplateList ", ex);
                return false;
            }

            return true;
        }
    }

    /// <summary>Device Parameter</summary>
    public class DeviceParameter {
        public string VendorName { get; set; }
        public long ProductCode { get; set; }
        public long RevisionNo { get; set; }

        /// <summary>
        /// This overload takes a DeviceParameter and does not override object.Equals, so
        /// collections and calls typed as object do not use it. A null VendorName on either side
        /// gives false, even when both are null, and a null param throws at the first check. Vendor
        /// names are compared case-sensitively, so ab and AB differ.
        /// </summary>
        public bool Equals(DeviceParameter param) {
            if (VendorName == null || param.VendorName == null) {
                return false;
            }

            if (!VendorName.Equals(param.VendorName)) {
                return false;
            }

            if (ProductCode != param.ProductCode) {
                return false;
            }

            if (RevisionNo != param.RevisionNo) {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Device Parameter Event Args
    /// </summary>
    public class DeviceParameterEventArgs : EventArgs {
        public DeviceParameter Parameter { get; set; }

        /// <summary>
        /// Event data that carries the device parameter passed in.
        /// </summary>
        public DeviceParameterEventArgs(DeviceParameter parameter) {
            Parameter = parameter;
        }
    }
}
