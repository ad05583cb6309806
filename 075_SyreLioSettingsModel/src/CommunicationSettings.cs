/*
 * Settings category with one flag, AllowChangingDriveConnectionPort, a plain field-backed property
 * that XmlSerializer skips, so it stays false after deserialization unless code sets it.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class CommunicationSettings : CategoryItem
    {
        private bool _allowChangingDriveConnectionPort;
        public CommunicationSettings()
            : base("CommunicationSettings")
        {
        }

        [XmlIgnore]
        public bool AllowChangingDriveConnectionPort
        {
            get
            {
                return _allowChangingDriveConnectionPort;
            }
            set
            {
                _allowChangingDriveConnectionPort = value;
            }
        }
    }
}
