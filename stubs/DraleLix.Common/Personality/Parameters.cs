// Stand-in for the maker's DraleLix.Common.EASComponents library (Personality): what a personality
// file says about one parameter or recorder signal.
using System;

namespace DraleLix.Common.EASComponents.Personality
{
    public interface IParameter
    {
        string ParameterName { get; }
    }

    public abstract class ParameterBase : IParameter
    {
        public virtual string ParameterName { get; set; }
        public string Description { get; set; }
        /// <summary>CLR type of the value.</summary>
        public Type ParamType { get; set; }
        public virtual bool IsReadOnlyParameter { get; set; }
    }

    /// <summary>A parameter value of any type, read without knowing the type.</summary>
    public interface IGenericParamValue
    {
        event EventHandler ValuechangedEvent;
        object GetGenericValue();
    }

    /// <summary>Value type given to parameters whose type the personality does not name.</summary>
    public class Unknown
    {
    }

    /// <summary>One signal the device recorder can record.</summary>
    [Serializable]
    public class SignalMetaData
    {
        public SignalMetaData()
        {
        }

        public SignalMetaData(int signalIndex, int signalSize, int signalType, string name)
        {
            SignalIndex = signalIndex;
            SignalSize = signalSize;
            SignalType = signalType;
            Name = name;
        }

        /// <summary>Index of the signal in the recorder's signal table.</summary>
        public int SignalIndex { get; set; }
        /// <summary>Bytes per sample.</summary>
        public int SignalSize { get; set; }
        /// <summary>1 for a floating point signal, 0 for an integer one.</summary>
        public int SignalType { get; set; }
        /// <summary>Its name; the first one it is given is its base name too, unless a base name was set.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                BaseName = BaseName ?? value;
            }
        }
        private string _name;
        /// <summary>Its name without the units the program adds to it.</summary>
        public string BaseName { get; set; }
        public string NameUser { get; set; }
        public string NameGroup { get; set; }
        public string NameUnit { get; set; }
        public int Cat { get; set; }
        public bool AxisRelated { get; set; }
        public bool SocketRelated { get; set; }

        public SignalMetaData Clone()
        {
            return (SignalMetaData)MemberwiseClone();
        }
    }
}
