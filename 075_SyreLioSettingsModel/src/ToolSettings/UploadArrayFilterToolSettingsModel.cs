using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Settings.Model.General;

namespace SyreLio.Settings.Model.ToolSettings
{
    /// <summary>
    /// Which drive arrays a parameters upload reads, per drive family: a family-wide state and,
    /// for the custom state, one saved choice per array.
    /// </summary>
    [Serializable]
    public class UploadArrayFilterToolSettingsModel : ToolSettingsModel
    {
        public UploadArrayFilterToolSettingsModel()
        {
            ArrayFiltersSimpleIQ = new List<ArrayFiltersWrapper>();
            ArrayFiltersGold = new List<ArrayFiltersWrapper>();
            ArrayFiltersTitan = new List<ArrayFiltersWrapper>();
        }

        [XmlAttribute]
        public ArrayState ArrayStateSimpleIQ { get; set; }

        [XmlAttribute]
        public ArrayState ArrayStateGold { get; set; }

        /// <summary>
        /// Whether a parameters upload also writes the XML file of the drive's parameters.
        /// </summary>
        [XmlAttribute]
        public bool UploadXmlFoeFile { get; set; }

        /// <summary>
        /// Whether a parameters download keeps the drive from restoring its saved parameters
        /// afterwards, leaving the downloaded values active.
        /// </summary>
        [XmlAttribute]
        public bool IsDownloadCommunication { get; set; }

        [XmlArray]
        public List<ArrayFiltersWrapper> ArrayFiltersSimpleIQ { get; set; }

        [XmlArray]
        public List<ArrayFiltersWrapper> ArrayFiltersGold { get; set; }

        [XmlArray]
        public List<ArrayFiltersWrapper> ArrayFiltersTitan { get; set; }

        /// <summary>
        /// First-run choice: every family uploads its arrays whole. The saved per-array choices
        /// start over as new, empty lists.
        /// </summary>
        public void OnFirstSetting()
        {
            ArrayStateSimpleIQ = ArrayState.UploadAll;
            ArrayStateGold = ArrayState.UploadAll;
            ArrayFiltersSimpleIQ = new List<ArrayFiltersWrapper>();
            ArrayFiltersGold = new List<ArrayFiltersWrapper>();
            ArrayFiltersTitan = new List<ArrayFiltersWrapper>();
        }

        /// <summary>
        /// The upload filters of a drive family by array name, or null for a device without saved
        /// choices. Gold and Platinum drives use the Gold choices. An array whose state is
        /// UploadAll (or None) gets no filter, an ignored array is skipped whole, and a custom
        /// one is read over the picked range.
        /// </summary>
        public Dictionary<string, ArrayFilters> GetArraysFilterByDeviceType(DeviceType deviceType)
        {
            List<ArrayFiltersWrapper> filters;
            ArrayState familyState;
            switch (deviceType)
            {
                case DeviceType.Gold:
                case DeviceType.Platinum:
                    filters = ArrayFiltersGold;
                    familyState = ArrayStateGold;
                    break;
                case DeviceType.SimpleIQ:
                    filters = ArrayFiltersSimpleIQ;
                    familyState = ArrayStateSimpleIQ;
                    break;
                default:
                    return null;
            }

            var result = new Dictionary<string, ArrayFilters>();
            if (filters == null)
            {
                return result;
            }

            foreach (ArrayFiltersWrapper filter in filters)
            {
                if (filter == null || filter.ArrayFilter == null || string.IsNullOrEmpty(filter.ArrayFilter.ArrayName))
                {
                    continue;
                }

                string name = filter.ArrayFilter.ArrayName;
                ArrayState state = familyState == ArrayState.Custom ? filter.ArrayState : familyState;
                if (state == ArrayState.Ignore)
                {
                    result[name] = new ArrayFilters(name, true, filter.MinIndex, filter.MinIndex);
                }
                else if (state == ArrayState.Custom)
                {
                    result[name] = new ArrayFilters(name, false, filter.CustomFirstIndex, filter.CustomLastIndex);
                }
            }

            return result;
        }
    }
}
