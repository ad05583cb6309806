/*
 * Pairs a DeviceType value with a description string; both are plain settable properties with no
 * logic.
 */
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    /// <summary>
    /// DeviceType with Description
    /// </summary>
    public class DeviceTypeEx
    {       
        public DeviceType DeviceType { get; set; }
        
        public string Desc { get; set; }
    }
}
