using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    public enum ArrayState
    {
        /// <summary>
        /// None is the zero value, so a field of this type that was never set reads as None.
        /// </summary>
        None,
        /// <summary>
        /// Copy all Indices 
        /// </summary>
        UploadAll,
        /// <summary>
        /// Ignore Array Content
        /// </summary>
        Ignore, 
        /// <summary>
        /// Copy Selected Indices
        /// </summary>
        Custom,

        // The callers name the same three states in several spellings; each spelling shares the
        // value of its state and is left out of the XML, so files keep the names above.
        [XmlIgnore] All = UploadAll,
        [XmlIgnore] UploadAllArrays = UploadAll,
        [XmlIgnore] Defaults = UploadAll,
        [XmlIgnore] Default = Ignore,
        [XmlIgnore] UploadNone = Ignore,
        [XmlIgnore] IgnoreAllArrays = Ignore,
        [XmlIgnore] NoArrays = Ignore,
        [XmlIgnore] CustomizedUpload = Custom,
        [XmlIgnore] CustomArrayFilter = Custom
    }
}
