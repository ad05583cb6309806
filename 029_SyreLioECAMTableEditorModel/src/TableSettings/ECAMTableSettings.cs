/*
 * Base for the drive and GMAS settings types. It holds the IgnoreEvents flag that subclasses check
 * before publishing some global events.
 */
using SyreLio.View.Model.TableEditor;
using DraleLix.Drive.EASComponents.Personality;
using SyreLio.Target.Model;
using SyreLio.ECAMTableEditor.Model.Data;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.ECAMTableEditor.Model.TableSettings
{
    public abstract class ECAMTableSettings : GeneralSettingsModel
    {
        /// <summary>
        /// The default master gap value.
        /// </summary>
        public static readonly int DefaultMasterGapValue = 10000;

        private bool ignoreEvents = false;

        public bool IgnoreEvents
        {
            get { return ignoreEvents; }
            set { ignoreEvents = value; }
        }

        /// <summary>
        /// Sends the changed event.
        /// </summary>
        protected void SendChangedEvent()
        {
            // Publishes with this instance as the data, and does so even when IgnoreEvents is set.
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpdateECAMMultiTableIsDirty, this);
        }

        /// <summary>
        /// Each subclass returns a new instance of its own type with its settings copied.
        /// </summary>
        public abstract ECAMTableSettings Clone();
    }
}
