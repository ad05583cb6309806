using System;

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
        Custom
    }
}
