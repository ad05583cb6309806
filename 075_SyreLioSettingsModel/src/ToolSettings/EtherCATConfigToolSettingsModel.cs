/*
 * Holds EtherCAT configuration tool settings: four uint timeouts, a frame size limit, two output
 * flags, template and settings paths, and a compression flag. The constructor sets defaults, which
 * XmlSerializer then overwrites with whatever the stored XML holds. Most members are written as
 * XML attributes. EtherCATConfigSettingsPath is a child element. IsSCompressConfigurationFile has
 * no attribute, so it is serialized as an element by default. ResetFolders repoints three of the
 * paths at user folders, and Clone gives a shallow copy.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class EtherCATConfigToolSettingsModel : ToolSettingsModel, ICloneable
    {
        private uint _timeoutsToPo;
        private uint _timeoutsToB;
        private uint _timeoutsFromSotoOp;
        private uint _mailboxTimeout;
        private int _maxFrameSize;
        private bool _forceSplitFrames;
        private bool _writeCDATA;
        private string _fmmuTemplatePath;
        private string _initTemplatePath;
        private string _etherCATConfigSettingsPath;
        private bool _isSCompressConfigurationFile;

        [XmlAttribute]
        public uint TimeoutsToPo
        {
            get { return _timeoutsToPo; }
            set { _timeoutsToPo = value; }
        }

        [XmlAttribute]
        public uint TimeoutsToB
        {
            get { return _timeoutsToB; }
            set { _timeoutsToB = value; }
        }

        [XmlAttribute]
        public uint TimeoutsFromSotoOP
        {
            get { return _timeoutsFromSotoOp; }
            set { _timeoutsFromSotoOp = value; }
        }

        [XmlAttribute]
        public uint MailboxTimeout
        {
            get { return _mailboxTimeout; }
            set { _mailboxTimeout = value; }
        }

        [XmlAttribute]
        public int MaxFrameSize
        {
            get { return _maxFrameSize; }
            set { _maxFrameSize = value; }
        }

        [XmlAttribute]
        public bool ForceSplitFrames
        {
            get { return _forceSplitFrames; }
            set { _forceSplitFrames = value; }
        }

        [XmlAttribute]
        public bool WriteCDATA
        {
            get { return _writeCDATA; }
            set { _writeCDATA = value; }
        }

        [XmlAttribute]
        public string FmmuTemplatePath
        {
            get { return _fmmuTemplatePath; }
            set { _fmmuTemplatePath = value; }
        }

        [XmlAttribute]
        public string InitTemplatePath
        {
            get { return _initTemplatePath; }
            set { _initTemplatePath = value; }
        }

        [XmlElement]
        public string EtherCATConfigSettingsPath
        {
            get { return _etherCATConfigSettingsPath; }
            set { _etherCATConfigSettingsPath = value; }
        }

        public bool IsSCompressConfigurationFile { get { return _isSCompressConfigurationFile; } set { _isSCompressConfigurationFile = value; } }

        /// <summary>
        /// Sets all four timeouts to 10000 and the frame size to 1514. Everything else starts at
        /// false or null until ResetFolders or deserialization runs.
        /// </summary>
        public EtherCATConfigToolSettingsModel()
        {
            _timeoutsFromSotoOp = 10000;
            _timeoutsToB = 10000;
            _timeoutsToPo = 10000;
            _mailboxTimeout = 10000;
            _isSCompressConfigurationFile = false;

            _maxFrameSize = 1514;
            ForceSplitFrames = false;
            WriteCDATA = false;
        }

        /// <summary>
        /// Both the settings path and the FMMU template path get the same config settings folder.
        /// InitTemplatePath is left unchanged.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.EtherCATSlaveUserLibrary;
            EtherCATConfigSettingsPath = userFilesModel.EtherCATConfigSettingsFolder;
            FmmuTemplatePath = userFilesModel.EtherCATConfigSettingsFolder;
        }

        /// <summary>
        /// Makes a shallow copy. The fields declared here are value types or immutable strings, so
        /// editing the copy's properties does not change this instance.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
