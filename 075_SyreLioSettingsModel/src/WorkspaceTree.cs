/*
 * A settings category named "WorkspaceTree" that holds three on/off options, each written as an
 * XML attribute. FilterNonRelevantDevices starts false; ShowAdditionalDeviceData and
 * MaintainDeviceSelection start true.
 */
using System;
using System.Xml.Serialization;
using SyreLio.Core.Base;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class WorkspaceTree : CategoryItem
    {
        private bool _filterNonRelevantDevices;
        /// <summary>
        /// XmlSerializer creates the object through the parameterless constructor, so an attribute
        /// missing from the file keeps the initial value set here.
        /// </summary>
        private bool _showAdditionalDeviceData = true;
        private bool _maintainDeviceSelection = true;

        public WorkspaceTree() : base("WorkspaceTree")
        {
        }

        
        [XmlAttribute]
        public bool FilterNonRelevantDevices
        {
            get { return _filterNonRelevantDevices; }
            set { _filterNonRelevantDevices = value; }
        }

        [XmlAttribute]
        public bool ShowAdditionalDeviceData
        {
            get { return _showAdditionalDeviceData; }
            set { _showAdditionalDeviceData = value; }
        }

        [XmlAttribute]
        public bool MaintainDeviceSelection
        {
            get { return _maintainDeviceSelection; }
            set { _maintainDeviceSelection = value; }
        }
    }
}
