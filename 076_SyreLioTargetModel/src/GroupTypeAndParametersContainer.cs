using System.Collections.Generic;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// A Class that holds the parameters group type,
    /// and a dictionary with it's parameters
    /// </summary>
    public class GroupTypeAndParametersContainer
    {
        /// <summary>
        /// A variable to hold this container's parameters group type
        /// </summary>
        public ParametersGroupType ParametersGroupType { get; set; }
        
        /// <summary>
        /// Keyed by parameter name, so each name can hold only one entry per group; no lookup by
        /// ParamNum is offered here.
        /// </summary>
        private Dictionary<string,UploadedParameterBase> _parameters;
        
        /// <summary>
        /// A variable to hold this container's parameters
        /// </summary>
        public Dictionary<string, UploadedParameterBase> Parameters
        {
            // The getter hands out the same dictionary instance, so callers that add or remove
            // entries change this container directly.
            get { return _parameters; }
            // Accepts null as given; nothing here creates a default dictionary, so readers of
            // Parameters must expect null until it is set.
            set { _parameters = value; }
        }
    }

    /// <summary>
    /// abstract base class for the parameters container for gmas online component.
    /// </summary>
    public abstract class UploadedParameterBase
    {
        /// <summary>
        /// This parameters name
        /// </summary>
        public string ParameterName {get; set;}
        /// <summary>
        /// the number of parameter in level/parameters array
        /// </summary>
        public int ParamNum { get; set; }
        /// <summary>
        /// True IFF value is an array
        /// </summary>
        public bool IsArray { get; protected set; }  
    }

    /// <summary>
    /// holds gmas component parameter data which is of a single value type such as: integer or double
    /// </summary>
    public class UploadedParameterSingle : UploadedParameterBase
    {
        /// <summary>
        /// This parameter value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public UploadedParameterSingle()
        {
            // IsArray has a protected setter, so each derived constructor must set it; this keeps
            // it false for single values.
            IsArray = false;
        }

        /// <summary>
        /// Creates the data container
        /// </summary>
        public UploadedParameterSingle(string parameterName, int paramNum, object value)
        {
            ParameterName = parameterName;
            ParamNum = paramNum;
            Value = value;
            // Value is held as a plain object with no type check, so callers must know the
            // expected numeric type when reading it back.
            IsArray = false;
        }
    }


    /// <summary>
    /// holds gmas component parameter data which is of an array value type
    /// </summary>
    public class UploadedParameterArray : UploadedParameterBase
    {
        /// <summary>
        /// This parameter elements values
        /// </summary>
        public Dictionary<int, object> Values { get; set; }

        /// <summary>
        /// Creates the data container
        /// </summary>
        /// <param name="values">parameter value</param>
        /// <param name="count">parameter's elements count</param>
        public UploadedParameterArray(Dictionary<int,object> values, int count)
        {
            // The dictionary is kept by reference and not checked against count, so Values may
            // hold fewer or more keys than Count says.
            Values = values;
            IsArray = true;
            // Count is set separately from Values, so a sparse array with indexes 0 and 5 could
            // carry Count = 6 while holding only two entries.
            Count = count;
        }

        /// <summary>
        /// Creates the data container
        /// </summary>
        /// <param name="parameterName">parameter name</param>
        /// <param name="paramNum">parameter arr</param>
        /// <param name="values">parameter value</param>
        /// <param name="count">parameter's elements count</param>
        public UploadedParameterArray(string parameterName, int paramNum, Dictionary<int, object> values, int count)
        {
            // This overload also sets the name and number, which the shorter overload leaves at
            // null and zero.
            ParameterName = parameterName;
            ParamNum = paramNum;
            Values = values;
            IsArray = true;
            Count = count;
        }

        /// <summary>
        /// the array's members count
        /// </summary>
        public int Count { get; set; }
    }
}
