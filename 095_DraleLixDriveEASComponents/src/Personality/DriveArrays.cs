namespace DraleLix.Drive.EASComponents.Personality
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Array of one value type (for example AA[1..n]). Index 0 is not a value, so the values run
    /// from StartingIndex 1 to EndingIndex Size - 1.
    /// </summary>
    public class DriveSimpleArray : DriveParameterBase
    {
        public DriveSimpleArray(string name, string description, int size, int group, object defaultValue, Type type, bool isBulkReadSupported)
        {
            this.ParameterName = name;
            this.Description = description;
            this.Size = size;
            this.group = group;
            this.DefaultValue = defaultValue;
            this.ParamType = type;
            this.IsBulkReadSupported = isBulkReadSupported;
            this.View = true;
            this.Edit = true;
        }

        public override object DefaultValue { get; internal set; }

        public override bool View { get; internal set; }

        public bool Edit { get; internal set; }

        public bool IsBulkReadSupported { get; internal set; }

        public int StartingIndex
        {
            get { return 1; }
        }

        public int EndingIndex
        {
            get { return this.Size - 1; }
        }
    }

    /// <summary>
    /// Array whose members are described one by one by an enum of the personality (for example
    /// CA[n]); DriveParameters holds the members by index.
    /// </summary>
    public class DriveStructureArray : DriveParameterBase
    {
        public DriveStructureArray(string name, string description, int size, Type type, string enumName, int group, bool isBulkReadSupported)
        {
            this.ParameterName = name;
            this.Description = description;
            this.Size = size;
            this.ParamType = type;
            this.EnumName = enumName;
            this.group = group;
            this.IsBulkReadSupported = isBulkReadSupported;
            this.DriveParameters = new Dictionary<int, DriveParameterModel>();
            this.View = true;
        }

        /// <summary>Name of the enum of the personality that lists the members.</summary>
        public string EnumName { get; private set; }

        public Dictionary<int, DriveParameterModel> DriveParameters { get; private set; }

        public bool IsBulkReadSupported { get; internal set; }

        public override object DefaultValue { get; internal set; }

        public override bool View { get; internal set; }

        public object GetNumericValue(int index)
        {
            DriveParameterModel member;
            if (!DriveParameters.TryGetValue(index, out member) || member == null) return null;
            var value = member.DefaultValue;
            return value == null || value is string || value is bool || !(value is System.IConvertible) ? null : value;
        }
    }
}
