using System.Collections.Generic;

namespace SyreLio.Tuner.Model
{    
    /// <summary>
    /// The model underlying a page with displays properties
    /// to interact with, that validate their values
    /// </summary>
    public interface IParametersPageModel
    {
        /// <summary>
        /// Lets a page report how many of its properties currently fail validation, and which ones.
        /// </summary>
        bool HasInvalidParam { get; set; }
        Dictionary<string, string> InvalidProperties { get; }
        int InvalidParamsCount();
    }
}
