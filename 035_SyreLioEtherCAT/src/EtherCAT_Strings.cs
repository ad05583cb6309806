/*
 * Collects the string constants that name the XML elements, attributes and Gallerex sections of
 * the EtherCAT configuration, so every reader and writer shares one spelling. XML names are
 * case-sensitive, so each value must keep its exact case, spacing and plural ending. Only
 * EtherCATConfig is public; every other constant is internal.
 */
namespace SyreLio.EtherCAT
{
    public static class EtherCAT_Strings
    {
        #region Gallerex DS Class
        /// <summary>
        /// Names of the Gallerex-specific sections kept alongside the standard configuration data.
        /// </summary>
        internal const string GallerexDC = "GallerexDC";
        internal const string GallerexFmmu = "GallerexFmmu";
        internal const string GallerexInit = "GallerexInit";
        internal const string GallerexPI = "GallerexPI";
        internal const string GallerexSlots = "GallerexSlots";
        internal const string GallerexSpecialResources = "GallerexSpecialResources";
        #endregion

        #region Configuration Xml Tags

        /// <summary>
        /// Because this is a public const, its text is copied into other assemblies at build time.
        /// A change reaches them only after they are recompiled.
        /// </summary>
        public const string EtherCATConfig = "EtherCATConfig";

        /// <summary>
        /// Internal constants are reachable only within this assembly and any friend assembly it
        /// names.
        /// </summary>
        internal const string Alias = "Alias";
        internal const string Ado = "Ado";
        internal const string Adp = "Adp";
        internal const string Alignment = "Alignment";
        internal const string BeforeSlave = "BeforeSlave";
        internal const string BitOffs = "BitOffs";
        internal const string BitSize = "BitSize";
        internal const string Cmd = "Cmd";
        internal const string CoEInits = "CoEInits";
        internal const string Comment = "Comment";
        internal const string Config = "Config";
        internal const string CycleTime = "CycleTime";
        internal const string CycleTimeFactor = "CycleTimeFactor";
        internal const string CycleTimeShiftFactor = "CycleTimeShiftFactor";
        internal const string Cyclic = "Cyclic";
        internal const string Data = "Data";
        internal const string DataLength = "DataLength";
        internal const string DataMask = "DataMask";
        internal const string Default = "Default";
        internal const string DependOnSlot = "DependOnSlot";
        internal const string DependOnSlotGroup = "DependOnSlotGroup";
        internal const string DisplayName = "DisplayName";
        internal const string DownloadModuleAddressList = "DownloadModuleAddressList";
        internal const string DownloadModuleIdentList = "DownloadModuleIdentList";
        internal const string ExternalDrivers = "ExternalDrivers";
        internal const string Frame = "Frame";
        internal const string ID = "ID";
        internal const string IdentifyModuleBy = "IdentifyModuleBy";
        internal const string ImageData16x14 = "ImageData16x14";
        internal const string Index = "Index";
        internal const string InitCmd = "InitCmd";
        internal const string Inputs = "Inputs";
        /// <summary>
        /// These are spelled as the EtherCAT logical read and logical write command mnemonics.
        /// </summary>
        internal const string LRD = "LRD";
        internal const string LWR = "LWR";
        /// <summary>
        /// This value contains a space, which XML names cannot contain. This value, together with
        /// set fmmu and set sm, can therefore appear only as text or attribute values, never as a
        /// tag name.
        /// </summary>
        internal const string mailbox_state = "mailbox state";
        internal const string MaxErrors = "MaxErrors";
        internal const string MaxInstances = "MaxInstances";
        internal const string MaxSlotCount = "MaxSlotCount";
        internal const string MaxSlotGroupCount = "MaxSlotGroupCount";
        internal const string MBCycleTime = "MBCycleTime";
        internal const string MinInstances = "MinInstances";
        internal const string ModuleClass = "ModuleClass";
        internal const string ModuleIdent = "ModuleIdent";
        internal const string ModulePdoGroup = "ModulePdoGroup";
        internal const string Name = "Name";
        internal const string ObjectsCount = "ObjectsCount";
        internal const string ObjectsList = "ObjectsList";
        internal const string Outputs = "Outputs";
        internal const string OverwrittenByModule = "OverwrittenByModule";
        internal const string Position = "Position";
        internal const string ProductCode = "ProductCode";
        internal const string Requires = "Requires";
        internal const string ResID = "ResID";
        internal const string Retries = "Retries";
        internal const string RxPdo = "RxPdo";
        internal const string RevisionNo = "RevisionNo";
        internal const string set_fmmu = "set fmmu";
        internal const string set_sm = "set sm";
        internal const string Size = "Size";
        /// <summary>
        /// Slave and slave differ only in case. XML treats them as different names, so neither can
        /// stand in for the other.
        /// </summary>
        internal const string Slave = "Slave";
        internal const string slave = "slave";
        /// <summary>
        /// Slot, Slots and SlotGroup are separate names, as are UncheckInit and UncheckInits.
        /// Adding or dropping a trailing s gives a different tag.
        /// </summary>
        internal const string Slot = "Slot";
        internal const string SlotGroup = "SlotGroup";
        internal const string SlotGroupIndexIncrement = "SlotGroupIndexIncrement";
        internal const string SlotGroupPdoIncrement = "SlotGroupPdoIncrement";
        internal const string SlotIndexIncrement = "SlotIndexIncrement";
        internal const string SlotPdoIncrement = "SlotPdoIncrement";
        internal const string Slots = "Slots";
        internal const string SlotSelections = "SlotSelections";
        internal const string SM = "SM";
        internal const string SMNumber = "SMNumber";
        internal const string SubIndex = "SubIndex";
        internal const string Timeout = "Timeout";
        /// <summary>
        /// The suffixes of TotalIN and TotalOut are capitalised differently. Keep each exactly as
        /// written, because a case change gives a name that no longer matches.
        /// </summary>
        internal const string TotalIN = "TotalIN";
        internal const string TotalOut = "TotalOut";
        internal const string Transition = "Transition";
        internal const string TxPdo = "TxPdo";
        internal const string UncheckInit = "UncheckInit";
        internal const string UncheckInits = "UncheckInits";
        internal const string UserInits = "UserInits";
        internal const string Validate = "Validate";
        internal const string Variable = "Variable";
        internal const string VarOffset = "VarOffset";
        internal const string VarType = "VarType";
        #endregion
    }
}
