/*
 * Pairs a numbered event with the name and selection flag kept by CategoryFiltersData.
 * EnabledChecked is derived from the number and is never serialized.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class EventFiltersData : CategoryFiltersData
    {
        [XmlAttribute]
        public int NumberEvent { get; set; }

        /// <summary>
        /// Returns false for event numbers 10, 13, 19 and 22 and true for any other number. For
        /// example, NumberEvent 19 gives false and 20 gives true.
        /// </summary>
        [XmlIgnore]
        public bool EnabledChecked
        {
            get
            {
                switch (NumberEvent)
                {
                    case 10:
                    case 13:
                    case 19:
                    case 22:
                        return false;
                    default: return true;
                }
            }
        }

        public EventFiltersData() { }
        public EventFiltersData(int number, string name, bool select)
            : base(name, select)
        { NumberEvent = number; }

        /// <summary>
        /// Builds a new instance through the three-argument constructor, so only the number, name
        /// and selection are copied.
        /// </summary>
        public EventFiltersData Clone()
        {
            return new EventFiltersData(NumberEvent, NameEvent, SelectEvent);
        }
    }
}
