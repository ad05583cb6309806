/*
 * Base class for tool settings that save one load/save path as an XML element; ResetFolders does
 * nothing unless a subclass overrides it.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public abstract class ToolSettingsModel
    {
        [XmlElement]
        public string LoadSavePath { get; set; }

        public virtual void ResetFolders(UserFilesModel userFilesModel)
        {
        }
    }
}
