using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class OpModeEtherCAT
    {
        #region Memeber Variables

        /// <summary> /// This Property Contains the operation mode name as appears in the EtherCAT configuration clalld _eltsName. * 
        public string NameOpModeSelect { get; set; }

        public long AssignActivate { get; set; }

        /// <summary> /// This Property Contains the operation mode name as appears in the EtherCAT configuration clalld _eltsName. * 
        public string Name { get; set; }

        public string Desc { get; set; }

        /// <summary> /// If cycle time is used instead of factor , this variable contains the actual cycle time. [us]. * __TestStatus__[Integrational-Tested]
        public int CycleTimeSync0 { get; set; }

        /// <summary> /// If factor is used instead of cycle time , this variable contains the actual factor. * __TestStatus__[Integrational-Tested]
        public int Factor { get; set; }

        /// <summary> /// this variable is using this units are used instead of nanoseconds, ie cycle time = Base cycle time * factor. * __TestStatus__[Integrational-Tested]
        public bool UsingFactorSync0 { get; set; }

        /// <summary> /// If Shift time is used instead of factor , this variable contains the actual Shift time. [us]. * __TestStatus__[Integrational-Tested]
        public int ShiftTimeSync0 { get; set; }

        /// <summary> /// If Shift time factor is used instead of Shift time , this variable contains the actual factor. * __TestStatus__[Integrational-Tested]
        public int FactorShiftTimeSync0 { get; set; }

        /// <summary> /// DC timing used for inputs - for IRIG. * 
        public bool DcTimingUsedForInputs { get; set; }

        /// <summary> /// If Cycle time is used instead of factor , this variable contains the actual cycle time. [us]. * __TestStatus__[Integrational-Tested]
        public int CycleTimeSync1 { get; set; }

        /// <summary> /// If Cycle time is used instead of factor , this variable contains the actual Cycle time factor. * __TestStatus__[Integrational-Tested]
        public int Factor1 { get; set; }

        /// <summary> /// If shift time is used instead of factor , this variable contains the actual Shift time. [us]. * __TestStatus__[Integrational-Tested]
        public int ShiftTimeSync1 { get; set; }

        /// <summary> /// This Property Contains the SyncManager list_lSmDcList. * 
        public Dictionary<int, SmDc> SmDcList { get; set; }

        /// <summary> /// This Property Contains the Fixed cycle time Value_lFixedCycleTimeValue. * 
        public int FixedCycleTimeValue { get; set; }

        /// <summary> /// This Property Contains the UsingFactorSync0Value Value_lUsingFactorSync0Value.  * 
        public int UsingFactorSync0Value { get; set; }

        /// <summary> /// This Property Contains the UsingFactorShift0 Value_lUsingFactorShift0.  * 
        public bool UsingFactorShift0 { get; set; }

        /// <summary> /// This Property Contains the UsingFactorShift Value_lUsingFactorShift.  * 
        public int UsingFactorShiftTime { get; set; }

        /// <summary> /// This Property Contains the DcTimingUsedForInputs Value_lDcTimingUsedForInputs.  * 
        public int DcTimingUsedForInputsValue { get; set; }

        public int TotalShiftTime { get; set; }

        public int FixedShiftTime { get; set; }

        /// <summary> /// IRIG base sync shift time. * 
        public int BaseSyncShiftTime { get; set; }

        /// <summary> /// IRIG sync shift time per slave. * 
        public int SyncShiftTimePerSlave { get; set; }

        /// <summary> /// This Property Contains the UsingSync1Unit Value.  * 
        public bool UsingSync1Unit { get; set; }
        #endregion Memeber Variables

        #region Constructor
        public OpModeEtherCAT()
        {
            // Factor mode is the default. With Factor left at 0, CalculateDcParameter leaves
            // FixedCycleTimeValue at 0 until a factor is set.
            UsingFactorSync0 = true;
            BaseSyncShiftTime = -10;
            SyncShiftTimePerSlave = -1;
            FactorShiftTimeSync0 = 0;
            SmDcList = new Dictionary<int, SmDc>();
        }
        #endregion Constructor

        /// <summary>
        /// Returns the per-position input offset (base plus step times position), or 0 when inputs
        /// do not use DC timing.
        /// </summary>
        public int GetDCTimingUsedForInputs(int slavePositionInConfig)
        {
            if (DcTimingUsedForInputs)
            {
                return this.BaseSyncShiftTime + (this.SyncShiftTimePerSlave * slavePositionInConfig);
            }
            return 0;
        }

        /// <summary>
        /// Must run after FromXml or FromXmlConfig. It takes the bus cycle in the same microsecond
        /// unit as the properties, along with the drive's position on the bus, and it overwrites
        /// CycleTimeSync0 (if 0), CycleTimeSync1, UsingSync1Unit and the derived values.
        /// </summary>
        public void CalculateDcParameter(int cycleTime, int slavePositionInConfig)
        {
            int lTempSync0ShiftTime;

            //calculate the CycleTimeSync0 if Factor is used.
            if (this.CycleTimeSync0 == 0)
            {
                // Writes back into the property. After the first call, a cycle time of 0 is
                // replaced for good, and later calls with another cycleTime keep the first value.
                this.CycleTimeSync0 = cycleTime;
            }
            // A positive factor multiplies the cycle and a negative one divides it. Example: a
            // cycle of 1000 with factor -4 gives 250, and with factor 3 gives 3000. With a factor
            // of 0 the previous value is kept.
            if (this.Factor > 0)
            {
                this.UsingFactorSync0Value = cycleTime * this.Factor;
            }
            else if (this.Factor < 0)
            {
                this.UsingFactorSync0Value = cycleTime / Math.Abs(this.Factor);
            }


            //calculate the fixed cycle time
            if (this.UsingFactorSync0)
            {
                this.FixedCycleTimeValue = this.UsingFactorSync0Value;
            }
            else
            {
                this.FixedCycleTimeValue = this.CycleTimeSync0;
            }

            //calculate the UsingFactorShift0 if Factor is used.
            if (this.FactorShiftTimeSync0 > 0)
            {
                this.UsingFactorShiftTime = cycleTime * this.FactorShiftTimeSync0;
            }

            // Same rule as the Sync0 factor. A shift factor of 0 leaves UsingFactorShiftTime
            // unchanged from earlier calls.
            if (this.FactorShiftTimeSync0 < 0)
            {
                this.UsingFactorShiftTime = cycleTime / Math.Abs(this.FactorShiftTimeSync0);
            }


            //Valculate the DC timing for inputs by Line Postion.

            this.DcTimingUsedForInputsValue = this.BaseSyncShiftTime + (this.SyncShiftTimePerSlave * slavePositionInConfig);


            //Valculate the Sync0 timing for Shift Time Sync0 .
            if (this.UsingFactorShift0)
            {
                lTempSync0ShiftTime = this.UsingFactorShiftTime;
            }
            else
            {
                lTempSync0ShiftTime = this.ShiftTimeSync0;
            }
            // The input timing offset is added only when DcTimingUsedForInputs is set.
            // DcTimingUsedForInputsValue above is filled in either way.
            lTempSync0ShiftTime = lTempSync0ShiftTime + this.GetDCTimingUsedForInputs(slavePositionInConfig);

            //calculte the cycle time sync 1 for factor
            if (this.Factor1 != 0)
            {
                if (this.Factor1 > 0)
                {
                    // A positive Factor1 scales the resolved Sync0 cycle. A negative one scales
                    // the raw bus cycle and marks the unit flag, so the two signs use different
                    // bases.
                    this.CycleTimeSync1 = this.FixedCycleTimeValue * this.Factor1;
                    this.UsingSync1Unit = false;
                }
                else if (this.Factor1 < 0)
                {
                    this.CycleTimeSync1 = cycleTime * Math.Abs(this.Factor1);
                    this.UsingSync1Unit = true;
                }
            }
            else
            {
                this.CycleTimeSync1 = 0;
                this.UsingSync1Unit = true;
            }

            // Example: with a total of 5 from Sync0 and its input offset, a Sync1 cycle of 1000
            // and a Sync1 shift of 0, the total shift is 5 - 1000 + 0 = -995. The Sync1 cycle is
            // taken off, so a default Sync1 cycle equal to Sync0 pushes the result far negative.
            this.TotalShiftTime = lTempSync0ShiftTime - this.CycleTimeSync1 + this.ShiftTimeSync1;
        }

        #region TO from XML
        /// <summary> /// The function reads from an XML node the configuration definitions. The function then assigns the values to the class variables. * __TestStatus__[Integrational-Tested]
        /// <param name="node"> in: XmlNode with operation mode configurations. </param>
        public void FromXml(XmlNode node)
        {
            XmlNode lNode;

            lNode = node.SelectSingleNode("Name");
            if (lNode != null)
            {
                Name = lNode.InnerText;
            }

            lNode = node.SelectSingleNode("Desc");
            if (lNode != null)
            {
                Desc = lNode.InnerText;
            }

            lNode = node.SelectSingleNode("AssignActivate");
            if (lNode != null)
            {
                uint lValue = 0;
                if (Utility.GetHexOrDecValue(lNode.InnerText, ref lValue))
                {
                    AssignActivate = lValue;
                }
            }

            XmlNode lNodeTime = node.SelectSingleNode("CycleTimeSync0");
            if (lNodeTime != null)
            {
                // The file holds nanoseconds and the properties hold microseconds. Integer
                // division drops the remainder, so any value under 1000 ns reads as 0 and then
                // counts as "use factor".
                CycleTimeSync0 = (XmlUtils.GetInt(lNodeTime.InnerText)) / 1000;
                Factor = XmlUtils.GetInt(XmlUtils.GetAttributeText(lNodeTime, "Factor"));
                // A zero time with a nonzero factor selects factor mode. When both are zero,
                // factor mode is used with a factor of 1. When an explicit time is given, the
                // factor is forced to 1 and ignored.
                if (Factor != 0 && CycleTimeSync0 == 0)
                {
                    UsingFactorSync0 = true;
                }
                else if (Factor == 0 && CycleTimeSync0 == 0)
                {
                    UsingFactorSync0 = true;
                    Factor = 1;
                }
                else
                {
                    UsingFactorSync0 = false;
                    Factor = 1;
                }
            }
            else
            {
                UsingFactorSync0 = true;
                Factor = 1;
                CycleTimeSync0 = 0;
            }

            lNodeTime = node.SelectSingleNode("ShiftTimeSync0");
            if (lNodeTime != null)
            {
                ShiftTimeSync0 = (XmlUtils.GetInt(lNodeTime.InnerText)) / 1000;
                FactorShiftTimeSync0 = XmlUtils.GetInt(XmlUtils.GetAttributeText(lNodeTime, "Factor"));
                // Factor mode for the shift applies only when a factor is given and the shift time
                // read as 0. After sub-microsecond truncation, a shift under 1000 ns with a factor
                // also counts as factor mode.
                UsingFactorShift0 = ((this.FactorShiftTimeSync0 != 0) && (this.ShiftTimeSync0 == 0));

                string laInput = XmlUtils.GetAttributeText(lNodeTime, "Input");
                if (string.IsNullOrEmpty(laInput) == false)
                {
                    // The attribute counts as true only for the exact text "1". Any other
                    // non-empty text clears DcTimingUsedForInputs.
                    laInput = (laInput.Equals("1")) ? "true" : "false";
                    bool lDcTimingUsedForInputs;
                    StringHelper.TryParseBool(laInput, out lDcTimingUsedForInputs);
                    this.DcTimingUsedForInputs = lDcTimingUsedForInputs;
                }

            }

            lNodeTime = node.SelectSingleNode("CycleTimeSync1");
            if (lNodeTime != null)
            {
                CycleTimeSync1 = (XmlUtils.GetInt(lNodeTime.InnerText)) / 1000;
                Factor1 = XmlUtils.GetInt(XmlUtils.GetAttributeText(lNodeTime, "Factor"));
            }
            else
            {
                // The fallback uses CycleTimeSync0 as it stands now. Reading Sync0 first is
                // required, and a Sync0 in factor mode makes this 0.
                CycleTimeSync1 = CycleTimeSync0;
                Factor1 = 1;
            }

            // Runs whether or not the node was present. A Sync1 node with a zero time and a zero
            // factor falls back to the Sync0 cycle, the same as a missing node.
            if (Factor1 == 0 && CycleTimeSync1 == 0)
            {
                CycleTimeSync1 = CycleTimeSync0;
                Factor1 = 1;
            }

            lNodeTime = node.SelectSingleNode("ShiftTimeSync1");
            if (lNodeTime != null)
            {
                ShiftTimeSync1 = (XmlUtils.GetInt(lNodeTime.InnerText)) / 1000;
            }

            XmlNodeList lNodeList = node.SelectNodes("Sm");
            if (lNodeList != null)
            {
                foreach (XmlNode item in lNodeList)
                {
                    SmDc lSm = new SmDc();
                    lSm.FromXml(item);
                    // A duplicate Sm number keeps the first entry, and the later ones are dropped
                    // without notice.
                    if (!SmDcList.ContainsKey(lSm.No))
                    {
                        SmDcList.Add(lSm.No, lSm);
                    }
                }
            }
        }
        #endregion

        #region UTILITIES

        public OpModeEtherCAT Clone()
        {
            // This is a shallow copy, so SmDcList is the same dictionary instance in both objects.
            // Adding to one adds to the other.
            return (OpModeEtherCAT)this.MemberwiseClone();
        }

        /// <summary>
        /// Restores settings saved by ToXmlConfig, where times are already microseconds and are not
        /// divided by 1000. Missing nodes leave the current values as they are.
        /// </summary>
        public void FromXmlConfig(XmlNode node, int cycleTime)
        {
            XmlNode lNode;

            lNode = node.SelectSingleNode("AssignActivate");
            if (lNode != null)
            {
                uint lValue = 0;
                if (Utility.GetHexOrDecValue(lNode.InnerText, ref lValue))
                {
                    this.AssignActivate = lValue;
                }
            }

            XmlNode lNodeTime = node.SelectSingleNode("CycleTimeSync0");
            if (lNodeTime != null)
            {
                this.CycleTimeSync0 = XmlUtils.GetAttributeInt(lNodeTime, "CycleTime");
                this.Factor = XmlUtils.GetAttributeInt(lNodeTime, "Factor");
                this.UsingFactorSync0 = XmlUtils.GetAttributeBool(lNodeTime, "UsingFactor", false);
            }

            lNodeTime = node.SelectSingleNode("ShiftTimeSync0");
            if (lNodeTime != null)
            {
                this.ShiftTimeSync0 = XmlUtils.GetAttributeInt(lNodeTime, "ShiftTime");
                this.FactorShiftTimeSync0 = XmlUtils.GetAttributeInt(lNodeTime, "FactorShiftTime");
                this.DcTimingUsedForInputs = XmlUtils.GetAttributeBool(lNodeTime, "DcTimingUsedForInputs", false);
            }

            lNodeTime = node.SelectSingleNode("CycleTimeSync1");
            if (lNodeTime != null)
            {
                this.CycleTimeSync1 = XmlUtils.GetAttributeInt(lNodeTime, "CycleTime");
                this.Factor1 = XmlUtils.GetAttributeInt(lNodeTime, "Factor");
                this.UsingSync1Unit = XmlUtils.GetAttributeBool(lNodeTime, "UsingUnit", false);
                this.ShiftTimeSync1 = XmlUtils.GetAttributeInt(lNodeTime, "ShiftTime");
            }
        }

        /// <summary>
        /// Writes the attribute names that FromXmlConfig reads back. Renaming either side breaks
        /// the round trip. SmDcList and the derived values are not saved.
        /// </summary>
        public void ToXmlConfig(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            xmlWrapper.AppendNode(xmlNode, "AssignActivate", this.AssignActivate);
            XmlNode lNode = xmlWrapper.AppendNode(xmlNode, "CycleTimeSync0", null);
            xmlWrapper.AppendObjectAttribute(lNode, "CycleTime", this.CycleTimeSync0);
            xmlWrapper.AppendObjectAttribute(lNode, "Factor", this.Factor);
            xmlWrapper.AppendObjectAttribute(lNode, "UsingFactor", this.UsingFactorSync0);

            XmlNode lNodeTime = xmlWrapper.AppendNode(xmlNode, "ShiftTimeSync0", null);
            xmlWrapper.AppendObjectAttribute(lNodeTime, "ShiftTime", this.ShiftTimeSync0);
            xmlWrapper.AppendObjectAttribute(lNodeTime, "FactorShiftTime", this.FactorShiftTimeSync0);
            xmlWrapper.AppendObjectAttribute(lNodeTime, "DcTimingUsedForInputs", this.DcTimingUsedForInputs);

            XmlNode lNodeTime1 = xmlWrapper.AppendNode(xmlNode, "CycleTimeSync1", null);
            xmlWrapper.AppendObjectAttribute(lNodeTime1, "CycleTime", this.CycleTimeSync1);
            xmlWrapper.AppendObjectAttribute(lNodeTime1, "Factor", this.Factor1);
            xmlWrapper.AppendObjectAttribute(lNodeTime1, "ShiftTime", this.ShiftTimeSync1);
            xmlWrapper.AppendObjectAttribute(lNodeTime1, "UsingUnit", this.UsingSync1Unit);
        }
        #endregion
    }
}
