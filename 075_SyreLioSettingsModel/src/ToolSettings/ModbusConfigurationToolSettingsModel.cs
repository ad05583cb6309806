/*
 * Keeps Modbus configuration tool settings: a reset LoadSavePath and a persisted hex-mode flag.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class ModbusConfigurationToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Written as an XML element; ResetFolders does not touch it.
        /// </summary>
        [XmlElement]
        public bool IsHexMode { get; set;  }

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.ModbusConfigurationFolder;
        }
    }
}
