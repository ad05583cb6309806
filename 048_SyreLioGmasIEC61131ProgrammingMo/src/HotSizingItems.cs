/*
 * Keeps an observable list of HotSizingItem entries, one for each known name, and converts it to
 * and from a comma-separated NAME=number string of allocated counts. Initialize parses that string
 * and adds or replaces items by name, with fixed titles and maxima; the folder constructor then
 * fills in used counts from a CompilerReport. Lookups compare names without regard to case, and
 * the typed Get and Set methods each pass one fixed name to the generic ones. ToString writes all
 * thirteen names in a fixed order, and equality compares only that string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class HotSizingItems : ObservableCollection<HotSizingItem>, ICloneable
    {
        /// <summary>
        /// Thirteen names, each allocated zero. It is used when Initialize gets a null, empty or
        /// whitespace value, and by the parameterless constructor.
        /// </summary>
        public static readonly string Default = "D8=0,D16=0,D32=0,D64=0,TMR=0,ACTMR=0,STR=0,STRBUF=0,FBI=0,FBIBUF=0,PUB=0,CT=0,POU=0";

        #region Constructor

        /// <summary>
        /// Starts from an empty collection, so the items are exactly the names Initialize
        /// recognises in value; unknown names are dropped.
        /// </summary>
        public HotSizingItems(string value)
        {
            Initialize(value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HotSizingItems()
            : this(Default)
        {
        }

        /// <summary>
        /// The items must exist before ReadCompilerReport runs, because SetUsedNum ignores names
        /// that are not in the collection.
        /// </summary>
        public HotSizingItems(string value, string folder)
            : this(value)
        {
            // Initialize runs again after this(value). Because AddItem replaces by name, the
            // collection still ends with one item per name, each a new instance with a used count
            // of zero.
            Initialize(value);
            ReadCompilerReport(folder);
        }

        /// <summary>
        /// Each item is cloned and added with Add rather than AddItem, so the order and any
        /// duplicate names are kept as given. A null sequence gives an empty collection.
        /// </summary>
        public HotSizingItems(IEnumerable<HotSizingItem> items)
        {
            if (items == null)
                return;

            foreach (var item in items)
            {
                this.Add((HotSizingItem) item.Clone());
            }
        }
        #endregion
        
        #region ICloneable Methods
        /// <summary>
        /// Make Clone from this object
        /// </summary>
        public object Clone()
        {
            // The item-copying constructor makes the clone hold cloned items.
            return new HotSizingItems(this);
        }
        #endregion

        #region Class Methods and Operators
        /// <summary>
        /// Initialize from string.
        /// Example: D8=523,D16=7,D32=12,D64=12,TMR=0,ACTMR=0,STR=0,STRBUF=0,FBI=0,FBIBUF=0,PUB=0,CT=8,POU=32000
        /// </summary>
        public void Initialize(string value)
        {
            // ToUpper lets lower-case names match the upper-case switch labels; for example,
            // "d8=5, pou = 10" becomes "D8=5, POU = 10".
            value = string.IsNullOrWhiteSpace(value) ? HotSizingItems.Default : value.ToUpper();

            // RemoveEmptyEntries drops blank pieces such as the one between two adjacent commas.
            var variables = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach(var strItem in variables)
            {
                // The pattern is not anchored, so it takes the first name=digits run inside the
                // piece. " POU = 10" yields var POU and num 10, while "D8=-1" has no digits right
                // after '=' and is skipped.
                var pattern = new Regex(@"\s*(?<var>[a-zA-Z0-9]+)(\s*)?=(\s*)?(?<num>[0-9]+)(\s*)?");
                if (pattern.IsMatch(strItem))
                {
                    var match = pattern.Match(strItem);
                    var strVar = match.Result("${var}");
                    var strNum = match.Result("${num}");
                    // Only digits reach Parse, but a value above the uint maximum still makes it
                    // throw an OverflowException out of Initialize.
                    var num = UInt32.Parse(strNum);
                    // Names outside these thirteen cases are ignored. Each recognised name gets a
                    // new item with used 0 and a fixed maximum, and AddItem replaces any item of
                    // the same name. So a later duplicate in the string wins, and items not
                    // mentioned stay as they were.
                    switch (strVar)
                    {
                        case "D8":      AddItem(new HotSizingItem("D8", "BOOL/SINT Varsiables", Properties.Resources.HotSizing_Number_of_8_bit_variables, num, 0, 65534 )); break;
                        case "D16":     AddItem(new HotSizingItem("D16", "INT Varsiables", Properties.Resources.HotSizing_Number_of_16_bit_variables, num, 0, 65534)); break;
                        case "D32":     AddItem(new HotSizingItem("D32", "DINT/REAL Varsiables", Properties.Resources.HotSizing_Number_of_32_bit_variables, num, 0, 65534)); break;
                        case "D64":     AddItem(new HotSizingItem("D64", "LINT/LREAL Varsiables", Properties.Resources.HotSizing_Number_of_64_bit_variables, num, 0, 65534)); break;
                        case "TMR":     AddItem(new HotSizingItem("TMR", "TIME Varsiables", Properties.Resources.HotSizing_Number_of_TIME_variables, num, 0, 65534)); break;
                        case "ACTMR":   AddItem(new HotSizingItem("ACTMR", "Active Timers", Properties.Resources.HotSizing_Number_of_active_timers, num, 0, 65534)); break;
                        case "STR":     AddItem(new HotSizingItem("STR", "STRING Variables", Properties.Resources.HotSizing_Number_of_STRING_variables, num, 0, 65534)); break;
                        case "STRBUF":  AddItem(new HotSizingItem("STRBUF", "STRING Buffers", Properties.Resources.HotSizing_Size_of_STRING_buffers_in_characters, num, 0, 0xFFFFFFFE)); break;
                        case "FBI":     AddItem(new HotSizingItem("FBI", "FB Instances", Properties.Resources.HotSizing_Number_of_C_function_block_instances, num, 0, 65534)); break;
                        case "FBIBUF":  AddItem(new HotSizingItem("FBIBUF", "FB Instances Data", Properties.Resources.HotSizing_Size_of_C_function_blocks_private_data_in_bytes, num, 0, 0xFFFFFFFE)); break;
                        case "PUB":     AddItem(new HotSizingItem("PUB", "Published Variables", Properties.Resources.HotSizing_Number_of_published_variables_with_a_profile, num, 0, 65534)); break;
                        case "CT":      AddItem(new HotSizingItem("CT", "Complex Varsiables Segment", Properties.Resources.HotSizing_Size_of_CTSEG_segment_complex_variables, num, 0, 0xFFFFFFFE)); break;
                        case "POU":     AddItem(new HotSizingItem("POU", "POUs", Properties.Resources.HotSizing_Number_of_POUs, num, 0, 32000)); break;
                    }

                }
            }
        }

        /// <summary>
        /// Read Compiler Report File.
        /// </summary>
        private void ReadCompilerReport(string folder)
        {
          var report = new CompilerReport();
          // When the report cannot be initialised for the folder, the used counts keep the zero
          // that Initialize gave them.
          if (!report.Initialize(folder))
            return;

          SetUsedD8(report.UsedD8);
          SetUsedD16(report.UsedD16);
          SetUsedD32(report.UsedD32);
          SetUsedD64(report.UsedD64);
          SetUsedTMR(report.UsedTMR);
          SetUsedACTMR(report.UsedACTMR);
          SetUsedSTR(report.UsedSTR);
          SetUsedSTRBUF(report.UsedSTRBUF);
          SetUsedFBI(report.UsedFBI);
          SetUsedFBIBUF(report.UsedFBIBUF);
          SetUsedPUB(report.UsedPUB);
          SetUsedCT(report.UsedCT);
          SetUsedPOU(report.UsedPOU);
        }

        public override string ToString()
        {
            // Missing items are written as 0 because GetAllocateNum returns 0 for them. The output
            // always has all thirteen names in this order, and Initialize can read it back.
            return String.Format("D8={0},D16={1},D32={2},D64={3},TMR={4},ACTMR={5},STR={6},STRBUF={7},FBI={8},FBIBUF={9},PUB={10},CT={11},POU={12}",
                            GetAllocateD8(), GetAllocateD16(), GetAllocateD32(), GetAllocateD64(), 
                            GetAllocateTMR(), GetAllocateACTMR(), GetAllocateSTR(), GetAllocateSTRBUF(), 
                            GetAllocateFBI(), GetAllocateFBIBUF(), GetAllocatePUB(), GetAllocateCT(), GetAllocatePOU());
        }
        #endregion

        #region HotSizingItem Methods
        /// <summary>
        /// Add or replace item to collection
        /// </summary>
        public void AddItem(HotSizingItem item)
        {
            if (item == null)
                return;
            
            // The name lookup ignores case, so "d8" replaces an existing "D8". The new item is
            // appended, which moves a replaced entry to the end and raises separate remove and add
            // notifications.
            var existingItem = GetItemByName(item.Name);
            if (existingItem != null)
                Remove(existingItem);

            this.Add(item);
        }

        /// <summary>
        /// Find item in collection by Name
        /// </summary>
        public HotSizingItem GetItemByName(string name)
        {
            // Reads the underlying Items list and returns the first match, or null when there is
            // none.
            return this.Items.FirstOrDefault(item => (string.Compare(name, item.Name, StringComparison.InvariantCultureIgnoreCase) == 0));
        }

        /// <summary>
        /// Find item in collection by Title
        /// </summary>
        public HotSizingItem GetItemByTitle(string title)
        {
            return this.Items.FirstOrDefault(item => (string.Compare(title, item.Title, StringComparison.InvariantCultureIgnoreCase) == 0));
        }

        /// <summary>
        /// Set allocated number to Item
        /// </summary>
        public void SetAllocateNum(string name, uint num)
        {
            var item = GetItemByName(name);
            // An unknown name does nothing. Otherwise the item's setter raises its own
            // notifications for the count and for validity.
            if (item == null)
                return;
          
            item.AllocateNum = num;
        }

        /// <summary>
        /// Set used number to Item
        /// </summary>
        public void SetUsedNum(string name, uint num)
        {
            var item = GetItemByName(name);
            if (item == null)
                return;

            item.UsedNum = num;
        }

        public uint GetAllocateNum(string name)
        {
            var item = GetItemByName(name);
            // A result of 0 for a missing name cannot be told apart from an item whose count is 0.
            return item != null ? item.AllocateNum : 0x0;
        }

        public uint GetUsedNum(string name)
        {
            var item = GetItemByName(name);
            return item != null ? item.UsedNum : 0x0;
        }

        public uint GetMaxNum(string name)
        {
            var item = GetItemByName(name);
            return item != null ? item.MaxNum : 0x0;
        }

        /// <summary>
        /// These typed shortcuts return null when the named item is missing.
        /// </summary>
        public HotSizingItem GetD8()
        {
            return GetItemByName("D8");
        }

        public HotSizingItem GetD16()
        {
            return GetItemByName("D16");
        }

        public HotSizingItem GetD32()
        {
            return GetItemByName("D32");
        }

        public HotSizingItem GetD64()
        {
            return GetItemByName("D64");
        }

        public HotSizingItem GetTMR()
        {
            return GetItemByName("TMR");
        }

        public HotSizingItem GetACTMR()
        {
            return GetItemByName("ACTMR");
        }

        public HotSizingItem GetSTR()
        {
            return GetItemByName("STR");
        }

        public HotSizingItem GetSTRBUF()
        {
            return GetItemByName("STRBUF");
        }

        public HotSizingItem GetFBI()
        {
            return GetItemByName("FBI");
        }

        public HotSizingItem GetFBIBUF()
        {
            return GetItemByName("FBIBUF");
        }

        public HotSizingItem GetPUB()
        {
            return GetItemByName("PUB");
        }

        public HotSizingItem GetCT()
        {
            return GetItemByName("CT");
        }

        public HotSizingItem GetPOU()
        {
            return GetItemByName("POU");
        }
        #endregion

        #region Aloocated Nums

        public uint GetAllocateD8()
        {
            return GetAllocateNum("D8");
        }

        public uint GetAllocateD16()
        {
            return GetAllocateNum("D16");
        }

        public uint GetAllocateD32()
        {
            return GetAllocateNum("D32");
        }

        public uint GetAllocateD64()
        {
            return GetAllocateNum("D64");
        }

        public uint GetAllocateTMR()
        {
            return GetAllocateNum("TMR");
        }

        public uint GetAllocateACTMR()
        {
            return GetAllocateNum("ACTMR");
        }

        public uint GetAllocateSTR()
        {
            return GetAllocateNum("STR");
        }

        public uint GetAllocateSTRBUF()
        {
            return GetAllocateNum("STRBUF");
        }

        public uint GetAllocateFBI()
        {
            return GetAllocateNum("FBI");
        }

        public uint GetAllocateFBIBUF()
        {
            return GetAllocateNum("FBIBUF");
        }

        public uint GetAllocatePUB()
        {
            return GetAllocateNum("PUB");
        }

        public uint GetAllocateCT()
        {
            return GetAllocateNum("CT");
        }

        public uint GetAllocatePOU()
        {
            return GetAllocateNum("POU");
        }


        /// <summary>
        /// Each of these setters forwards to SetAllocateNum, so it does nothing when its item is
        /// absent.
        /// </summary>
        public void SetAllocateD8(uint val)
        {
            SetAllocateNum("D8", val);
        }

        public void SetAllocateD16(uint val)
        {
            SetAllocateNum("D16", val);
        }

        public void SetAllocateD32(uint val)
        {
            SetAllocateNum("D32", val);
        }

        public void SetAllocateD64(uint val)
        {
            SetAllocateNum("D64", val);
        }

        public void SetAllocateTMR(uint val)
        {
            SetAllocateNum("TMR", val);
        }

        public void SetAllocateACTMR(uint val)
        {
            SetAllocateNum("ACTMR", val);
        }

        public void SetAllocateSTR(uint val)
        {
            SetAllocateNum("STR", val);
        }

        public void SetAllocateSTRBUF(uint val)
        {
            SetAllocateNum("STRBUF", val);
        }

        public void SetAllocateFBI(uint val)
        {
            SetAllocateNum("FBI", val);
        }

        public void SetAllocateFBIBUF(uint val)
        {
            SetAllocateNum("FBIBUF", val);
        }

        public void SetAllocatePUB(uint val)
        {
            SetAllocateNum("PUB", val);
        }

        public void SetAllocateCT(uint val)
        {
            SetAllocateNum("CT", val);
        }

        public void SetAllocatePOU(uint val)
        {
            SetAllocateNum("POU", val);
        }
        #endregion

        #region Used Nums
        /// <summary>
        /// Each of these getters returns 0 when its item is absent.
        /// </summary>
        public uint GetUsedD8()
        {
            return GetUsedNum("D8");
        }

        public uint GetUsedD16()
        {
            return GetUsedNum("D16");
        }

        public uint GetUsedD32()
        {
            return GetUsedNum("D32");
        }

        public uint GetUsedD64()
        {
            return GetUsedNum("D64");
        }

        public uint GetUsedTMR()
        {
            return GetUsedNum("TMR");
        }

        public uint GetUsedACTMR()
        {
            return GetUsedNum("ACTMR");
        }

        public uint GetUsedSTR()
        {
            return GetUsedNum("STR");
        }

        public uint GetUsedSTRBUF()
        {
            return GetUsedNum("STRBUF");
        }

        public uint GetUsedFBI()
        {
            return GetUsedNum("FBI");
        }

        public uint GetUsedFBIBUF()
        {
            return GetUsedNum("FBIBUF");
        }

        public uint GetUsedPUB()
        {
            return GetUsedNum("PUB");
        }

        public uint GetUsedCT()
        {
            return GetUsedNum("CT");
        }

        public uint GetUsedPOU()
        {
            return GetUsedNum("POU");
        }

        /// <summary>
        /// Each of these setters forwards to SetUsedNum, so it does nothing when its item is
        /// absent; ReadCompilerReport calls all thirteen.
        /// </summary>
        public void SetUsedD8(uint val)
        {
            SetUsedNum("D8", val);
        }

        public void SetUsedD16(uint val)
        {
            SetUsedNum("D16", val);
        }

        public void SetUsedD32(uint val)
        {
            SetUsedNum("D32", val);
        }

        public void SetUsedD64(uint val)
        {
            SetUsedNum("D64", val);
        }

        public void SetUsedTMR(uint val)
        {
            SetUsedNum("TMR", val);
        }

        public void SetUsedACTMR(uint val)
        {
            SetUsedNum("ACTMR", val);
        }

        public void SetUsedSTR(uint val)
        {
            SetUsedNum("STR", val);
        }

        public void SetUsedSTRBUF(uint val)
        {
            SetUsedNum("STRBUF", val);
        }

        public void SetUsedFBI(uint val)
        {
            SetUsedNum("FBI", val);
        }

        public void SetUsedFBIBUF(uint val)
        {
            SetUsedNum("FBIBUF", val);
        }

        public void SetUsedPUB(uint val)
        {
            SetUsedNum("PUB", val);
        }

        public void SetUsedCT(uint val)
        {
            SetUsedNum("CT", val);
        }

        public void SetUsedPOU(uint val)
        {
            SetUsedNum("POU", val);
        }
        #endregion 

        #region Equality Members

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;

            // The cast cannot fail because the exact runtime types were just compared, so a
            // derived type never equals a base instance.
            var other = (HotSizingItems)obj;
            // Only allocated counts take part, because ToString writes nothing else; titles, used
            // counts and maxima are ignored.
            return (string.Compare(ToString(), other.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public override int GetHashCode()
        {
            // The format string fixes the upper-case names and the values are digits, so objects
            // that Equals treats as equal give identical strings and the same hash.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// The null checks call object.Equals(object, object) instead of ==, because == on these
        /// operands would enter this operator again.
        /// </summary>
        public static bool operator ==(HotSizingItems objA, HotSizingItems objB)
        {
            // If both are null, or both are same instance, return true.
            if (Equals(objA, null) && Equals(objB, null))
                return true;

            // If one is null, but not both, return false.
            if (Equals(objA, null) || Equals(objB, null))
                return false;

            return (objA.Equals(objB));
        }

        public static bool operator !=(HotSizingItems objA, HotSizingItems objB)
        {
            // Defined through == so that the two operators always give opposite answers.
            return !(objA == objB);
        }
        #endregion
    }
}
