/*
 * Reads one module description from a device-description XML element into identity, names, PDO
 * tables, mailbox, DC operating mode and an image name. FromXml walks the child nodes in a fixed
 * order. It returns early when Type or Name is missing, leaving every later property as it was.
 * When that happens on a fresh instance, both PDO lists remain null. The image name comes from the
 * vendor and module type when icon data is present.
 */
using System.Collections.Generic;
using SyreLio.Core.Base.Utils;
using System.Xml;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    [System.Diagnostics.DebuggerDisplay("Module Ident={ModuleIdent.Ident}, Name={Name}")]
    public class Module
    {

        #region Fields

        private string _imageName;

        #endregion

        #region Properties

        public ModuleIdentEtherCAT ModuleIdent { get; set; }

        public uint? ModulePdoGroup { get; set; }

        public string ModuleClass { get; set; }

        public string Type { get; set; }

        public int LcId { get; set; }

        public string Name { get; set; }

        public Dictionary<long, RxTxPdoEtherCAT> RxPdoList { get; set; }

        public Dictionary<long, RxTxPdoEtherCAT> TxPdoList { get; set; }

        public MailboxEtherCAT Mailbox { get; set; }

        public string ImageName
        {
            get { return _imageName; }
            private set { _imageName = value; }
        }

        public string DcOpModeName { get; private set; }

        /// <summary>
        /// Needs ModuleIdent, which FromXml sets only when a Type element exists. Before that,
        /// reading this property dereferences null.
        /// </summary>
        public string DisplayName
        {
            get { return string.Format("{0},(Ident:{1})", Name, ModuleIdent.IdentHexStr); }
        }

        #endregion

        #region Methods

        public virtual void FromXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlModule)
        {
            // Type node
            var xmlModuleType = xmlModule.SelectSingleNode("Type");
            if (xmlModuleType == null)
            {
                return;
            }

            var strModuleIdent = XmlUtils.GetAttributeText(xmlModuleType, "ModuleIdent");
            // The helper's result is not checked here, so the ident is whatever the helper leaves
            // in a value that starts at 0.
            uint moduleIdent = 0;
            Utility.GetHexOrDecValue(strModuleIdent, ref moduleIdent);
            this.ModuleIdent = new ModuleIdentEtherCAT {Ident = moduleIdent};

            uint modulePdoGroup = 0;
            var strModulePdoGroup = XmlUtils.GetAttributeText(xmlModuleType, "ModulePdoGroup");
            // ModulePdoGroup stays null unless the attribute is present and parses as a hex or
            // decimal number.
            if (!string.IsNullOrEmpty(strModulePdoGroup) && Utility.GetHexOrDecValue(strModulePdoGroup, ref modulePdoGroup))
            {
                this.ModulePdoGroup = modulePdoGroup;
            }
            this.ModuleClass = XmlUtils.GetAttributeText(xmlModuleType, "ModuleClass");
            this.Type = xmlModuleType.InnerText;

            // Name node
            var xmlModuleName = xmlModule.SelectSingleNode("Name");
            // Returning here leaves RxPdoList, TxPdoList, Mailbox, DcOpModeName and ImageName
            // untouched.
            if (xmlModuleName == null)
            {
                return;
            }
            this.LcId = XmlUtils.GetAttributeInt(xmlModuleName, "LcId");

            this.Name = xmlModuleName.InnerText;

            // Rx PDO
            this.RxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            // The list is recreated on each call, so PDOs from an earlier read are discarded.
            var xmlRxPdos = xmlModule.SelectNodes("RxPdo");
            if (xmlRxPdos != null)
            {
                foreach (XmlNode xmlRxPdo in xmlRxPdos)
                {
                    var rxPdo = new RxTxPdoEtherCAT();
                    rxPdo.FromXml(xmlRxPdo);
                    // PDOs are keyed by Index. When a duplicate index appears, the first one read
                    // is kept and later ones are skipped.
                    if (!RxPdoList.ContainsKey(rxPdo.Index))
                    {
                        RxPdoList.Add(rxPdo.Index, rxPdo);
                    }
                }
            }
            // Tx PDO
            this.TxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            var xmlTxPdos = xmlModule.SelectNodes("TxPdo");
            if (xmlTxPdos != null)
            {
                foreach (XmlNode xmlTxPdo in xmlTxPdos)
                {
                    var txPdo = new RxTxPdoEtherCAT();
                    txPdo.FromXml(xmlTxPdo);
                    if (!TxPdoList.ContainsKey(txPdo.Index))
                    {
                        TxPdoList.Add(txPdo.Index, txPdo);
                    }
                }
            }
            // Mailbox node
            var xmlMailbox = xmlModule.SelectSingleNode("Mailbox");
            // Mailbox is replaced only when the element exists. Otherwise any earlier value stays.
            if (xmlMailbox != null)
            {
                Mailbox = new MailboxEtherCAT();
                Mailbox.FromXml(xmlMailbox);
            }

            // DC
            var xmlDcOpModeName = xmlModule.SelectSingleNode("DcOpModeName");
            if (xmlDcOpModeName != null)
            {
                DcOpModeName = xmlDcOpModeName.InnerText;
            }

            // Img name
            var strImage = XmlUtils.GetNodeValue(xmlModule, "ImageData16x14");
            // When icon data is present, the image name is built from vendor name + ".Module." +
            // Type and turned into a valid file name. That name and the data go to
            // GetIconFileName, which requires xmlWrapper.Vendor to be non-null. Otherwise a fixed
            // default image path is used.
            if (!string.IsNullOrEmpty(strImage))
            {
                ImageName = FileUtils.ToValidFileName(xmlWrapper.Vendor.Name + ".Module." + Type);
                ImageUtils.GetIconFileName(strImage, ImageName);
            }
            else
            {
                ImageName = "22x16/Module.png";
            }

        }

        #endregion
    }

}
