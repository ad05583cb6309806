namespace DraleLix.Drive.EASComponents.Personality
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using DraleLix.Common.EASComponents.Personality;

    /// <summary>
    /// Description of a single-axis drive, read from its personality file (the ROOT XML that a
    /// personality upload writes): parameters and arrays, recorder signals, error texts and the
    /// headers the program compiler needs.
    /// </summary>
    public class DrivePersonalityModel : PersonalityBase
    {
        private bool _hFilesLoadedWell;

        public DrivePersonalityModel()
        {
            deviceType = DeviceType.Drive;
            SignalsMetaData = new Dictionary<int, SignalMetaData>();
            ErrorCodes = new Dictionary<int, PersonalityError>();
            ExtendedErrors = new Dictionary<int, Dictionary<int, PersonalityError>>();
            ExceptionCodes = new Dictionary<ulong, PersonalityError>();
            AbortCodes = new Dictionary<ulong, PersonalityError>();
            CompilerSetupMetaDataDictionary = new Dictionary<string, string>();
            Groups = new List<string>();
        }

        /// <summary>The file last loaded.</summary>
        public string FilePath { get; private set; }

        public DeviceType deviceType { get; set; }

        public Dictionary<int, SignalMetaData> SignalsMetaData { get; private set; }

        public Dictionary<int, PersonalityError> ErrorCodes { get; private set; }

        public Dictionary<int, Dictionary<int, PersonalityError>> ExtendedErrors { get; private set; }

        public Dictionary<ulong, PersonalityError> ExceptionCodes { get; private set; }

        public Dictionary<ulong, PersonalityError> AbortCodes { get; private set; }

        /// <summary>Name=value pairs of CompilerSetup.ini.</summary>
        public Dictionary<string, string> CompilerSetupMetaDataDictionary { get; private set; }

        /// <summary>Parameter group names; DriveParameterBase.Group indexes this list.</summary>
        public List<string> Groups { get; private set; }

        /// <summary>Command table: entry (first letter - 'A') * 26 + (second letter - 'A') per command.</summary>
        public int[] MenemTabArr { get; private set; }

        public string CompilerFlagsH { get; private set; }

        public string CompilerMenemTabH { get; private set; }

        public string CompilerOpCodH { get; private set; }

        public string CompilerSysFuncsH { get; private set; }

        public string CompilerSetupIni { get; private set; }

        public int NumAxes { get; private set; }

        public int NumSockets { get; private set; }

        public int NumMaxBulkSets { get; private set; }

        /// <summary>
        /// True when every compiler header was found in the file.
        /// </summary>
        public bool hFilesLoadedWell()
        {
            return _hFilesLoadedWell;
        }

        /// <summary>
        /// Name of the parameter group with this number, or null when the personality names none.
        /// </summary>
        public string GetParameterGroup(int group)
        {
            return group >= 0 && group < Groups.Count ? Groups[group] : null;
        }

        /// <summary>
        /// Number of values the parameters hold: every element of a simple array (StartingIndex to
        /// EndingIndex), every member of a structure array (an empty one counts once), one per
        /// other parameter; reserved buffers count none.
        /// </summary>
        public int GetParametersDictionaryActualSize()
        {
            int size = 0;
            foreach (var parameter in ParametersDictionary.Values)
            {
                if (parameter is DriveReservedBuffer)
                    continue;
                int arraySize = GetArraySize(parameter);
                size += arraySize > 0 ? arraySize : 1;
            }
            return size;
        }

        /// <summary>
        /// Number of values of the named array: for AA with Size 11 (AA[1..10]) that is 10. 0 when
        /// the name is no array of this personality.
        /// </summary>
        public int GetArraySizeByName(string arrayName)
        {
            ParameterBase parameter;
            if (arrayName == null || ParametersDictionary == null || !ParametersDictionary.TryGetValue(arrayName, out parameter))
                return 0;
            return GetArraySize(parameter);
        }

        private static int GetArraySize(ParameterBase parameter)
        {
            var simpleArray = parameter as DriveSimpleArray;
            if (simpleArray != null)
                return simpleArray.EndingIndex - simpleArray.StartingIndex + 1;
            var structureArray = parameter as DriveStructureArray;
            return structureArray != null ? structureArray.DriveParameters.Count : 0;
        }

        public int GetIndexInMenemTabArr(string command)
        {
            string up = command.ToUpperInvariant();
            return ((up[0] - 'A') * 26) + (up[1] - 'A');
        }

        /// <summary>
        /// Reads the personality file. Problems with single entries are added to
        /// ErrorsWhileLoadingPersonality; false when the file cannot be read or parsed.
        /// </summary>
        public override bool LoadPersonality(string path)
        {
            FilePath = path;
            if (ErrorsWhileLoadingPersonality == null)
                ErrorsWhileLoadingPersonality = new List<ErrorDescription>();

            try
            {
                string xml = File.ReadAllText(path);
                var parser = new GoldDriveParser(xml, path, ErrorsWhileLoadingPersonality);

                Version = parser.ReadVersion();
                ParametersDictionary = parser.ReadParametersAndArrays();
                Groups = parser.GetGroupsDictionary();
                SignalsMetaData = parser.ReadRecorderSignals();
                ErrorCodes = parser.ReadErrorCodes();
                ExtendedErrors = parser.ReadExtendedErrors();
                ExceptionCodes = parser.ReadExceptionCodes();
                AbortCodes = parser.ReadAbortCodes();
                CompilerSetupMetaDataDictionary = parser.ReadComplierSetup() ?? new Dictionary<string, string>();
                MenemTabArr = parser.ReadMenemTabArray();
                CompilerFlagsH = parser.GetFlagsH();
                CompilerOpCodH = parser.GetOpCodH();
                CompilerSysFuncsH = parser.GetSysFuncsH();
                CompilerSetupIni = parser.GetCompilerSetupIni();
                CompilerMenemTabH = ReadNode(xml, "ROOT/MenemTab.h");
                NumAxes = parser.ReadNumAxes();
                NumSockets = parser.ReadNumSockets();
                NumMaxBulkSets = parser.ReadNumMaxBulkSets();
                _hFilesLoadedWell = parser.hFilesLoadedWell() && CompilerMenemTabH != null;
                parser.CloseParserObjects();

                ErrorsList = new Dictionary<int, ErrorItem>();
                foreach (var error in ErrorCodes)
                    ErrorsList[error.Key] = new ErrorItem(error.Key, error.Value.Description, null);
                return true;
            }
            catch (Exception e)
            {
                ErrorsWhileLoadingPersonality.Add(new ErrorDescription("Cannot load the personality file " + path, e));
                return false;
            }
        }

        private static string ReadNode(string xml, string nodeName)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var node = doc.SelectSingleNode(nodeName);
            return node == null ? null : node.InnerText;
        }
    }
}
