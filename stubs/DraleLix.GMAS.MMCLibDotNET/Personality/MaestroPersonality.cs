// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.Personality): the
// controller's personality (its parameters, features, recorder signals and error texts), read
// from a personality file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DraleLix.Common.EASComponents.Personality;

namespace DraleLix.GMAS.MMCLibDotNET.Personality
{
    /// <summary>How a parameter value is shown.</summary>
    public enum DisplayType
    {
        DefaultAlias = 0,
        Dec = 1,
        Hexdecimal = 2,
        DataType = 3,
    }

    /// <summary>Which controllers a recorder signal applies to (bits).</summary>
    public enum MaestroCommunicationProtocol : uint
    {
        Common = 0,
        CanMaestro = 1,
        EthercatMaestro = 2,
    }

    /// <summary>One controller parameter: its number ("eNum"), kind, limits and how it is shown.</summary>
    public class MaestroParameter : ParameterBase
    {
        public MaestroParameter()
        {
            Values = new string[1];
            ArraySize = 1;
        }

        public int eNumNumber { get; set; }
        /// <summary>"0" for a whole number (boolean list) parameter, "1" for a floating point one.</summary>
        public string ValueType { get; set; }
        public int ArraySize { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Default { get; set; }
        /// <summary>Parameter group number (see <see cref="MaestroPersonality.GetParameterGroup"/>).</summary>
        public int Group { get; set; }
        public DisplayType Display { get; set; }
        public bool IsAxisParameter { get; set; }
        public bool IsGlobalParameter { get; set; }
        public bool IsVectorParameter { get; set; }
        /// <summary>Last known values, one a place of the array, as text.</summary>
        public string[] Values { get; set; }
    }

    /// <summary>A recorder signal of the controller, with the controllers it applies to.</summary>
    [Serializable]
    public class SignalMetaDataEx : SignalMetaData
    {
        public SignalMetaDataEx()
        {
        }

        public SignalMetaDataEx(int signalIndex, int signalSize, int signalType, string name)
            : base(signalIndex, signalSize, signalType, name)
        {
        }

        public uint Protocols { get; set; }
        public bool InAxes { get; set; }
        public bool InGroup { get; set; }
        public bool InIO { get; set; }
        public int IndexAxisOrGroup { get; set; }
    }

    /// <summary>The recorder signals of a personality and how the recorder lists them.</summary>
    public class MaestroRecorderSignals
    {
        public MaestroRecorderSignals()
        {
            SignalMetaDataDictionary = new Dictionary<int, SignalMetaDataEx>();
            RecCategoriesList = new Dictionary<string, int>();
            RecOrderList = new Dictionary<int, string>();
        }

        /// <summary>Signals by signal index.</summary>
        public Dictionary<int, SignalMetaDataEx> SignalMetaDataDictionary { get; private set; }
        /// <summary>Signal groups by name, with their order.</summary>
        public Dictionary<string, int> RecCategoriesList { get; private set; }
        /// <summary>Group names by order.</summary>
        public Dictionary<int, string> RecOrderList { get; private set; }
    }

    /// <summary>
    /// The controller personality. The stand-in reads an XML file: a root element, Root (attribute
    /// Version), holding ParameterGroup (Number, Name), Parameter (Name, Number, ValueType, ArraySize,
    /// Min, Max, Default, Group, Display, Scope = Axis|Global|Vector, Description, ReadOnly),
    /// Feature (Name, Version) and Signal (Index, Size, Type, Name, Group, Unit, Protocols, Scope =
    /// Axis|Group|IO|Global) elements, and the error lists Errors (the controller's codes, read by
    /// the program's own reader too: 076's RecordVectorsList), EmergencyErrors and
    /// DriveAbortErrors, each entry with ID, Text and Resolution elements.
    /// </summary>
    public class MaestroPersonality : PersonalityBase
    {
        public MaestroPersonality()
        {
            FeaturesDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            MaestroRecorderSignals = new MaestroRecorderSignals();
            EmergencyErrorList = new Dictionary<int, ErrorItem>();
            DriveAbortErrorList = new Dictionary<int, ErrorItem>();
            ParameterGroups = new Dictionary<int, string>();
        }

        /// <summary>The file the personality was read from.</summary>
        public string FilePath { get; private set; }

        public MaestroRecorderSignals MaestroRecorderSignals { get; private set; }

        /// <summary>Texts of the drives' emergency codes, by code.</summary>
        public Dictionary<int, ErrorItem> EmergencyErrorList { get; private set; }

        /// <summary>Texts of SDO abort codes, by code.</summary>
        public Dictionary<int, ErrorItem> DriveAbortErrorList { get; private set; }

        private Dictionary<int, string> ParameterGroups { get; set; }

        public string GetParameterGroup(int group)
        {
            string name;
            return ParameterGroups.TryGetValue(group, out name) ? name : group.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Features the firmware has, with the version each came in.</summary>
        public Dictionary<string, string> FeaturesDictionary { get; private set; }

        public bool ContainesFeature(string feature)
        {
            return FeaturesDictionary.ContainsKey(feature);
        }

        public override bool LoadPersonality(string path)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(path);
            }
            catch (Exception ex)
            {
                ErrorsWhileLoadingPersonality.Add(new ErrorDescription("cannot read personality file " + path, ex));
                return false;
            }
            FilePath = path;
            var root = document.Root;
            Version = (string)root.Attribute("Version") ?? Version;
            foreach (var e in root.Descendants("ParameterGroup"))
            {
                ParameterGroups[(int?)e.Attribute("Number") ?? 0] = (string)e.Attribute("Name");
            }
            foreach (var e in root.Descendants("Parameter"))
            {
                var name = (string)e.Attribute("Name");
                if (string.IsNullOrEmpty(name))
                {
                    ErrorsWhileLoadingPersonality.Add(new ErrorDescription("parameter without a name"));
                    continue;
                }
                var scope = (string)e.Attribute("Scope") ?? "Global";
                DisplayType display;
                var parameter = new MaestroParameter
                {
                    ParameterName = name,
                    eNumNumber = (int?)e.Attribute("Number") ?? 0,
                    ValueType = (string)e.Attribute("ValueType") ?? "1",
                    ArraySize = (int?)e.Attribute("ArraySize") ?? 1,
                    Min = (double?)e.Attribute("Min") ?? double.MinValue,
                    Max = (double?)e.Attribute("Max") ?? double.MaxValue,
                    Default = (double?)e.Attribute("Default") ?? 0,
                    Group = (int?)e.Attribute("Group") ?? 0,
                    Display = Enum.TryParse((string)e.Attribute("Display") ?? string.Empty, out display) ? display : DisplayType.DefaultAlias,
                    IsAxisParameter = scope.Contains("Axis"),
                    IsGlobalParameter = scope.Contains("Global"),
                    IsVectorParameter = scope.Contains("Vector"),
                    Description = (string)e.Attribute("Description"),
                    IsReadOnlyParameter = (bool?)e.Attribute("ReadOnly") ?? false,
                };
                parameter.ParamType = parameter.ValueType == "0" ? typeof(int) : typeof(double);
                parameter.Values = Enumerable.Repeat(parameter.Default.ToString(CultureInfo.InvariantCulture), Math.Max(1, parameter.ArraySize)).ToArray();
                ParametersDictionary[name] = parameter;
            }
            foreach (var e in root.Descendants("Feature"))
            {
                FeaturesDictionary[(string)e.Attribute("Name") ?? string.Empty] = (string)e.Attribute("Version") ?? string.Empty;
            }
            var signals = MaestroRecorderSignals;
            foreach (var e in root.Descendants("Signal"))
            {
                var scope = (string)e.Attribute("Scope") ?? "Global";
                var signal = new SignalMetaDataEx((int?)e.Attribute("Index") ?? 0, (int?)e.Attribute("Size") ?? 4, (int?)e.Attribute("Type") ?? 0, (string)e.Attribute("Name"))
                {
                    NameGroup = (string)e.Attribute("Group"),
                    NameUnit = (string)e.Attribute("Unit"),
                    Protocols = (uint?)e.Attribute("Protocols") ?? 0,
                    InAxes = scope.Contains("Axis"),
                    InGroup = scope.Contains("Group"),
                    InIO = scope.Contains("IO"),
                };
                signals.SignalMetaDataDictionary[signal.SignalIndex] = signal;
                if (!string.IsNullOrEmpty(signal.NameGroup) && !signals.RecCategoriesList.ContainsKey(signal.NameGroup))
                {
                    signals.RecOrderList[signals.RecCategoriesList.Count] = signal.NameGroup;
                    signals.RecCategoriesList[signal.NameGroup] = signals.RecCategoriesList.Count;
                }
            }
            ReadErrors(root.Element("Errors"), ErrorsList);
            ReadErrors(root.Element("EmergencyErrors"), EmergencyErrorList);
            ReadErrors(root.Element("DriveAbortErrors"), DriveAbortErrorList);
            return true;
        }

        /// <summary>Each child holds ID, Text and, optionally, Resolution elements; the first entry for an ID is kept.</summary>
        private static void ReadErrors(XElement list, Dictionary<int, ErrorItem> errors)
        {
            if (list == null)
            {
                return;
            }
            foreach (var e in list.Elements())
            {
                int code;
                if (e.Element("ID") == null || e.Element("Text") == null || !int.TryParse(e.Element("ID").Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out code) || errors.ContainsKey(code))
                {
                    continue;
                }
                errors[code] = new ErrorItem(code, e.Element("Text").Value, (string)e.Element("Resolution"));
            }
        }
    }
}
