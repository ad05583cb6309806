/*
 * Computes how far a module's object index is shifted for the slot it sits in. Each method reads a
 * per-slot increment and a per-slot-group increment, first from the device-wide slot container and
 * then from the slot itself, whose values replace the device defaults. The result is slot position
 * times slot increment plus group number times group increment, and each term is added only when
 * its flag asks for it.
 */
using System;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using Common.Logging;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public partial class EtherCATUtility
    {
        /// <summary>
        /// Get PDO Increment for slot 
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="dependOnSlot"></param>
        /// <param name="dependOnSlotGroup"></param>
        /// <returns></returns>
        public static uint GetSlotPdoIncrement(SlaveSlot slot, bool dependOnSlot, bool dependOnSlotGroup)
        {
            // Returns 0 for a null slot, and also 0 when neither flag is set.
            uint increment = 0;
            if (slot != null)
            {
                // These are the device-level defaults. A slot with no SlaveConfig uses only its
                // own values, and any value it lacks counts as 0.
                SlotsEtherCAT Container = null;
                if (slot.SlaveConfig != null)
                    Container = slot.SlaveConfig.SlaveMain.Device.Slots;

                uint cSPI = 0;
                uint cSGPI = 0;
                uint sl_group = 0;
                if (Container != null)
                {
                    if (Container.SlotPdoIncrement != null)
                        if (Container.SlotPdoIncrement != null)
                            cSPI = Container.SlotPdoIncrement.Value;
                    if (Container.SlotGroupPdoIncrement != null)
                        if (Container.SlotGroupPdoIncrement != null)
                            cSGPI = Container.SlotGroupPdoIncrement.Value;
                }
                // Slot-level values are read after the container ones so that they override them;
                // slot.SlotEtherCAT must not be null here.
                if (slot.SlotEtherCAT.SlotPdoIncrement != null)
                    if (slot.SlotEtherCAT.SlotPdoIncrement != null)
                        cSPI = slot.SlotEtherCAT.SlotPdoIncrement.Value;
                if (slot.SlotEtherCAT.SlotGroupPdoIncrement != null)
                    if (slot.SlotEtherCAT.SlotGroupPdoIncrement != null)
                        cSGPI = slot.SlotEtherCAT.SlotGroupPdoIncrement.Value;

                sl_group = 0;
                if (slot.SlotEtherCAT.SlotGroup != null)
                    if (slot.SlotEtherCAT.SlotGroup != null)
                        sl_group = slot.SlotEtherCAT.SlotGroup.Value;

                // Example: Position 2, SlotPdoIncrement 16, SlotGroup 1 and SlotGroupPdoIncrement
                // 256 with both flags set give 256 + 32 = 288. The arithmetic is on uint, so an
                // oversized product wraps rather than failing.
                if (dependOnSlotGroup)
                    increment += cSGPI * sl_group;
                if (dependOnSlot)
                    increment += slot.Position * cSPI;
                log.Debug(string.Format("PDO increment for slot '{0}' in Position={1}, -> {2}", slot.Name, slot.Position, increment));
            }
            return increment;
        }

        /// <summary>
        /// Get Index Increment for slot 
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="dependOnSlot"></param>
        /// <param name="dependOnSlotGroup"></param>
        /// <returns></returns>
        public static uint GetSlotIndexIncrement(SlaveSlot slot, bool dependOnSlot, bool dependOnSlotGroup)
        {
            // Follows the same override and sum rules as GetSlotPdoIncrement but uses the index
            // increments; InitializeCoEMBox adds this result to a module init command's index.
            uint increment = 0;
            if (slot != null)
            {
                SlotsEtherCAT Container = null;
                if (slot.SlaveConfig != null)
                    Container = slot.SlaveConfig.SlaveMain.Device.Slots;

                uint sl_group = 0;
                uint cSIdxI = 0;
                uint cSGIdxI = 0;

				if (Container != null)
				{
					if (Container.SlotIndexIncrement != null)
						if (Container.SlotIndexIncrement != null)
							cSIdxI = Container.SlotIndexIncrement.Value;
					if (Container.SlotGroupIndexIncrement != null)
						if (Container.SlotGroupIndexIncrement != null)
							cSGIdxI = Container.SlotGroupIndexIncrement.Value;
				}
                if (slot.SlotEtherCAT.SlotIndexIncrement != null)
                    if (slot.SlotEtherCAT.SlotIndexIncrement != null)
                        cSIdxI = slot.SlotEtherCAT.SlotIndexIncrement.Value;
                if (slot.SlotEtherCAT.SlotGroupIndexIncrement != null)
                    if (slot.SlotEtherCAT.SlotGroupIndexIncrement != null)
                        cSGIdxI = slot.SlotEtherCAT.SlotGroupIndexIncrement.Value;
                if (slot.SlotEtherCAT.SlotGroup != null)
                    if (slot.SlotEtherCAT.SlotGroup != null)
                        sl_group = slot.SlotEtherCAT.SlotGroup.Value;

                if (dependOnSlotGroup)
                    increment += sl_group * cSGIdxI;
                if (dependOnSlot)
                    increment += slot.Position * cSIdxI;
                log.Debug(string.Format("PDO  Index increment for slot '{0}' in Position={1}, -> {2}", slot.Name, slot.Position, increment));
            }
            return increment;
        }
    }

}
