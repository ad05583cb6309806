using System;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.Tools.Model.GMASParameterExplorer
{
    using System.Collections;
    using System.Text;
    using SyreLio.Tools.Model;

    /// <summary>Summary description for <see cref="SubDataContainer{T}"/>.</summary>
    /// <typeparam name="T">The type of data.</typeparam>
    public class SubDataContainer<T> : ISubDataContainer, IValueFiller
    {
        /// <summary>
        /// The in change.
        /// </summary>
        protected bool inChange;

        /// <summary>Gets or sets the sub data.</summary>
        protected GMASDataUnit<T>[] SubData { get; set; }

        /// <summary>Initializes a new instance of the <see cref="SubDataContainer{T}"/> class.</summary>
        /// <param name="subData">The sub data.</param>
        public SubDataContainer(GMASDataUnit<T>[] subData)
        {
            this.SubData = subData;
            for (int i = 0; i < SubData.Length; i++)
            {
                if (SubData[i] != null)
                {
                    this.SubData[i].ValueChanged += item_ValueChanged;
                }
            }
        }

        /// <summary>The item_ value changed.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void item_ValueChanged(object sender, EventArgs e)
        {
            // Suppresses the write-back to the parent while FillValues is pushing values down, so
            // filling children does not loop back into the parent.
            if (!inChange)
            {
                UpdateParents();
            }
        }

        /// <summary>The update parents.</summary>
        protected virtual void UpdateParents()
        {
            // Collects every child value in order and hands the whole array to the parent, which
            // rebuilds its own value from it.
            var values = new T[SubData.Length];
            for (int i = 0; i < SubData.Length; i++)
            {
                values[i] = SubData[i].Value;
            }

            this.Parent.FillValues(values);
        }

        /// <summary>The fill values.</summary>
        /// <param name="arr">The arr.</param>
        public virtual void FillValues(Array arr)
        {
            // The flag is reset only on normal exit; if a child setter throws, it stays set and
            // later child edits no longer reach the parent.
            inChange = true;
            var subValues = new T[SubData.Length];
            // Reinterprets the raw bytes of the parent's value as an array of T, so a float or int
            // splits into two shorts in machine byte order. The byte count comes from the source
            // array, so it must not exceed the size of SubData.Length elements of T.
            Buffer.BlockCopy(arr, 0, subValues, 0, Buffer.ByteLength(arr));
            for (int i = 0; i < SubData.Length; i++)
            {
                SubData[i].Value = subValues[i];
            }

            inChange = false;
        }

        /// <summary>Gets or sets the parent.</summary>
        public IDataUnit Parent { get; set; }

        /// <summary>The get sub data.</summary>
        /// <returns>The <see cref="IList"/>.</returns>
        public IList GetSubData()
        {
            return SubData;
        }
    }

    /// <summary>Summary description for <see cref="BitSubDataContainer"/>.</summary>
    public class BitSubDataContainer : SubDataContainer<short>
    {
        /// <summary>Initializes a new instance of the <see cref="BitSubDataContainer"/> class.</summary>
        /// <param name="subData">The sub data.</param>
        public BitSubDataContainer(BitGMASDataUnit[] subData) : base(subData)
        {
        }

        /// <summary>The fill values.</summary>
        /// <param name="arr">The arr.</param>
        public override void FillValues(Array arr)
        {
            inChange = true;
            // Turns the register into a 16-character binary string, most significant bit first, so
            // SubData[0] holds bit 15. Example: 5 gives "0000000000000101", so SubData[14] and
            // SubData[15] become 1.
            string binary = Convert.ToString((short)arr.GetValue(0), 2).PadLeft(16, '0');
            for (int i = 0; i < 16; i++)
            {
                // Each child receives 0 or 1, and a container always needs exactly 16 children.
                SubData[i].Value = Convert.ToInt16(binary.Substring(i, 1));
            }

            inChange = false;
        }

        /// <summary>The update parents.</summary>
        protected override void UpdateParents()
        {
            // Rebuilds the binary string in the same most-significant-first order used by
            // FillValues. Any child value other than 0 or 1 makes the string fail to parse.
            var sb = new StringBuilder();
            for (int i = 0; i < 16; i++)
            {
                sb.Append(SubData[i].Value);
            }

            // Convert.ToInt16 with base 2 accepts all 16 digits, so a leading 1 gives a negative
            // short. Example: "1000000000000000" becomes -32768.
            this.Parent.SetValue(Convert.ToInt16(sb.ToString(), 2));
        }
    }

    /// <summary>Summary description for <see cref="BitGMASDataUnit"/>.</summary>
    public class BitGMASDataUnit : GMASDataUnit<short>
    {
        /// <summary><c>static</c>: The type.</summary>
        private static string type;

        /// <summary>The get default 16 bit array.</summary>
        /// <param name="region">The region.</param>
        /// <param name="adress">The adress.</param>
        /// <param name="childAlias">The child alias.</param>
        /// <returns>The <see cref="BitGMASDataUnit[]"/>.</returns>
        public static BitGMASDataUnit[] GetDefault16BitArray(int region, int adress, string childAlias)
        {
            // Always builds 16 bit children for one 16-bit register. The address is padded to five
            // digits and the bit index is appended after Resources.Dot.
            var subData = new BitGMASDataUnit[16];
            for (int i = 0; i < 16; i++)
            {
                subData[i] = new BitGMASDataUnit
                { Name = string.Format(
                    Resources.DataName, 
                    Resources.Bit_Prefix,
                    (i+1),
                    region, 
                    adress.ToString().PadLeft(5, '0') + Resources.Dot + i) };
            }

            return subData;
        }

        /// <summary>Initializes <c>static</c> members of the <see cref="BitGMASDataUnit"/> class.</summary>
        static BitGMASDataUnit()
        {
            type = string.Format(Resources.DataTypeFormat, 1);
        }

        /// <summary>Gets a value indicating whether has children.</summary>
        public override bool HasChildren
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>Summary description for <see cref="ShortGMASDataUnit"/>.</summary>
    public class ShortGMASDataUnit : GMASDataUnit<short>
    {
        /// <summary>The get default short array.</summary>
        /// <param name="region">The region.</param>
        /// <param name="childAlias">The child alias.</param>
        /// <param name="adress">The adress.</param>
        /// <returns>The <see cref="ShortGMASDataUnit[]"/>.</returns>
        public static ShortGMASDataUnit[] GetDefaultShortArray(int region, string childAlias, int adress)
        {
            // Always builds two 16-bit registers at adress and adress+1, so a 32-bit parent value
            // covers two consecutive register addresses.
            var arr = new ShortGMASDataUnit[2];
            for (int i = 0; i < 2; i++)
            {
                arr[i] = new ShortGMASDataUnit
                {
                    Adress = adress+i,
                    ChildAlias = childAlias + Resources.Line + Resources.Register_Prefix + Resources.Line + (i + 1), 
                    Name = string.Format(
                        Resources.DataName, 
                        Resources.Register_Prefix, 
                        (i+1), 
                        region, 
                        (adress+i).ToString().PadLeft(5, '0'))  
                };
            }

            return arr;
        }

        /// <summary>The fill children.</summary>
        protected override void FillChildren()
        {
            // The bit children are rebuilt from the current Value each time, so they always start
            // in sync with the register.
            this.SubContainer = new BitSubDataContainer(BitGMASDataUnit.GetDefault16BitArray(this.Region, this.Adress, this.ChildAlias));
            this.SubContainer.FillValues(new short[] { this.Value });
        }
    }

    /// <summary>The Float GMAS data unit.</summary>
    public class FloatGMASDataUnit : GMASDataUnit<float>
    {
        /// <summary>The fill children.</summary>
        protected override void FillChildren()
        {
            SubContainer = new SubDataContainer<short>(
                    ShortGMASDataUnit.GetDefaultShortArray(this.Region, this.ChildAlias, this.Adress));
            // The float is split byte-wise into two shorts, with no numeric conversion.
            SubContainer.FillValues(new float[] { this.Value });
        }
    }

    /// <summary>The long GMAS data unit.</summary>
    public class LongGMASDataUnit : GMASDataUnit<int>
    {
        /// <summary>The fill children.</summary>
        protected override void FillChildren()
        {
            SubContainer = new SubDataContainer<short>(
                    ShortGMASDataUnit.GetDefaultShortArray(this.Region, this.ChildAlias, this.Adress));
            // The int is split byte-wise into two shorts. On a little-endian machine the low word
            // goes to the first register.
            SubContainer.FillValues(new int[] { this.Value });
        }
    }
}
