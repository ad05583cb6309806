using System;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Object for drive object index parameter.
    /// </summary>
    public class GMASDriveObjectParameter : MaestroParameter
    {
        private int _parameterIndex;
        private int _parameterSubIndex;
        private string _name;
        private Type _valueDataType;

        public GMASDriveObjectParameter()
        {
            // -1 marks the parameter as having no enum number, since it is addressed by index and
            // sub-index instead.
            this.eNumNumber = -1;
        }

        public int ParameterIndex
        {
            get { return _parameterIndex; }
            set { _parameterIndex = value; }
        }

        public int ParameterSubIndex
        {
            get { return _parameterSubIndex; }
            set { _parameterSubIndex = value; }
        }

        /// <summary>
        /// Gets the parameter's index with sub-index name.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrEmpty(_name))
                {
                    // Without an explicit name the address is shown, for example index 0x6041 with
                    // sub-index 0 gives "0x6041.0". The index is hex and the sub-index decimal.
                    return string.Format("0x{0:X}.{1}", ParameterIndex, ParameterSubIndex);
                }
                else
                {
                    return _name;
                }
            }
            set { _name = value; }
        }

        /// <summary>
        /// Gets the parameters name.
        /// </summary>
        public override string ParameterName
        {
            get { return Name; }
        }

        /// <summary>
        /// Gets or sets the type of the value data.
        /// </summary>
        /// <value>The type of the value data.</value>
        public Type ValueDataType
        {
            get { return _valueDataType; }
            set { _valueDataType = value; }
        }

        /// <summary>
        /// Gets the length of the parameter in bytes.
        /// Non-value types have a length of 2.
        /// </summary>
        public uint Length
        {
            get
            {
                // Marshal.SizeOf gives the unmanaged size, which can differ from the managed size.
                // ValueDataType must be set before this is read, or reading it throws.
                if (ValueDataType.IsValueType)
                {
                    return (uint)System.Runtime.InteropServices.Marshal.SizeOf(ValueDataType);
                }
                else
                {
                    return 2;
                }
            }
        }
    }
}
