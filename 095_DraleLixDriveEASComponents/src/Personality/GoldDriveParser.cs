/*
 * Reads a single-axis personality from an XML string: the constructor loads it, and each read
 * method takes the text of one child of ROOT that holds a header or ini-style file.
 * ReadParametersAndArrays splits the version.h text at braces. It turns the user-parameter block
 * into top-level entries through ParseParameterLine and the shared DriveParsingCommon. It then
 * appends each later struct block's members to the structure array of the same name already in the
 * dictionary. Faulty lines are recorded in the shared error list and skipped, and missing header
 * nodes clear the loaded-well flag. CloseParserObjects drops the document, so it must come after
 * all reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using DraleLix.Common.EASComponents.Personality;

namespace DraleLix.Drive.EASComponents.Personality
{
    public class GoldDriveParser : DriveParserBase
    {
        /// <summary>
        /// Set by the constructor and nulled by CloseParserObjects; every read method dereferences
        /// it.
        /// </summary>
        private XmlDocument xmlDoc;

        public GoldDriveParser(string personalityXml, string path, List<ErrorDescription> errorsWhileLoadingPersonality) : base(path, errorsWhileLoadingPersonality)
        {
            xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(personalityXml);
            }
            catch (Exception e)
            {
                // Any load failure, such as malformed XML, is rethrown as a plain Exception whose
                // message holds the original message.
                throw new Exception("Cannot parse Personality file. Exception = " + e.Message);
            }
        }

        public override string ReadVersion()
        {
            // An absent node gives null rather than an exception.
            var version = xmlDoc.SelectSingleNode("ROOT/version");
            return version == null ? null : version.InnerText;
        }

        public override Dictionary<string, ParameterBase> ReadParametersAndArrays()
        {
            var dict = new Dictionary<string, ParameterBase>();
            // Unlike most reads here, a missing or empty version.h throws, because no parameters
            // can be built without it.
            var vhNode = xmlDoc.SelectSingleNode("ROOT/version.h");
            if (vhNode == null)
                throw new Exception("Cannot parse Personality file. Node version.h was not found");
            var versionHeaderText = vhNode.InnerText;
            if (string.IsNullOrEmpty(versionHeaderText))
                throw new Exception("Cannot parse Personality file. Node version.h has no content");

            // Some enum lines are a mess. There is a bracket in a comment inside enum user. So there a need to unify the line.
            var headerLines = versionHeaderText.Split('\n', '\r');
            // A line such as "} CUserParameters; // see {x}" becomes just "}", so braces after the
            // closing brace cannot create extra pieces in the split below.
            for (int i = 0; i < headerLines.Count(); i++)
            {
                if (headerLines[i].StartsWith("}"))
                    headerLines[i] = "}";
            }

            // Splitting on both braces yields alternating pieces: text before a "{" is a header
            // such as "typedef enum CUserParameters", text between braces is a body.
            var nodes = string.Join("\n",headerLines).Split('{', '}');
            // Fewer than two pieces means the text contains no brace at all.
            if (nodes.Count() < 2)
                throw new Exception("Cannot parse Personality file. Node version.h has no data blocks");

            // Carries the name taken from a header piece over to the body piece that follows it.
            string blockType = null;
            foreach (var dataBlock in nodes)
            {
                // For "typedef enum CUserParameters" the keywords are removed and the rest
                // trimmed, so blockType becomes "CUserParameters".
                var content = dataBlock.TrimStart(' ', '\r', '\n', '\t', ';');
                if (content.StartsWith("enum") || content.StartsWith("struct") || content.StartsWith("typedef"))
                    blockType = content.Replace("enum", "").Replace("struct", "").Replace("typedef", "").Trim();
                // A body with no header before it, such as the rest after the user parameters when
                // they are the last block, is skipped.
                else if (blockType == null)
                    continue;
                else if (blockType.Contains("CUserParameters"))
                {
                    // Each non-blank line of the user block becomes one entry; a repeated
                    // ParameterName makes Dictionary.Add throw, which is not caught here.
                    var lines = dataBlock.Split('\r', '\n');
                    lines = lines.Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();

                    foreach (string line in lines)
                    {
                        var param = ParseParameterLine(line);
                        if (param != null)
                            dict.Add(param.ParameterName, param);
                    }

                    // Only the user block resets blockType; after a struct body the name is kept,
                    // so a later piece that does not start with enum, struct or typedef is read as
                    // more members of that struct.
                    blockType = null;
                }
                else
                {
                    var lines = dataBlock.Split('\r', '\n');

                    foreach (string line in lines)
                    {
                        if (string.IsNullOrWhiteSpace(line))
                            continue;

                        // Members are attached only to a DriveStructureArray already created from
                        // the user block, so the user block must come before the struct blocks;
                        // lines of an unknown struct are dropped without an error.
                        var parentstruct = GetMatchingDriveStructureArray(dict, blockType);
                        if (parentstruct == null) continue;
                        var param = ParseParameterLine(line, true, parentstruct.ParamType);
                        if (param == null) continue;
                        var driveParameterModel = param as DriveParameterModel;
                        //Assign the parent struct type for this member.
                        driveParameterModel.ParamType = parentstruct.ParamType;

                        //Change the name of the structure member: For display in recorder only.
                        var strarr = driveParameterModel.ParameterName.Split('[');
                        strarr[0] = parentstruct.ParameterName;
                        driveParameterModel.ParameterName = string.Join("[", strarr);

                        //Append the member to the parent struct
                        parentstruct.DriveParameters.Add(driveParameterModel.EnumIndex, driveParameterModel);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns an empty dictionary when ROOT or Vectors.ini is missing; parse failures inside
        /// ParseRecorderVectors are rethrown with the original message.
        /// </summary>
        public override Dictionary<int, SignalMetaData> ReadRecorderSignals()
        {
            var _signalsMetaData = new Dictionary<int, SignalMetaData>();
            try
            {
                var motionNode = xmlDoc.SelectSingleNode("ROOT");
                if (motionNode == null)
                    return _signalsMetaData;
                var recorderVectorNode = motionNode.SelectSingleNode("Vectors.ini");
                if (recorderVectorNode == null)
                    return _signalsMetaData;
                string recVectors = recorderVectorNode.InnerText;
                ParseRecorderVectors(recVectors, _signalsMetaData);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Read Drive Recorder Singnals From Personality Exception = " + e.Message);
            }
            return _signalsMetaData;
        }

        public override Dictionary<int, PersonalityError> ReadErrorCodes()
        {
            // Each line of Text_10 is "code,description"; lines without a comma or with a
            // non-numeric first field are skipped, and for a repeated code the first line wins.
            var gallerexErrors = new Dictionary<int, PersonalityError>();
            var gallerexError = xmlDoc.SelectSingleNode("ROOT/Text_10");
            if (gallerexError == null)
                throw new Exception("Error block missing in Single Axis Personality file.");
            var error = gallerexError.InnerText;
            var lines = error.Split('\n');
            foreach (var line in lines)
            {
                var code = -1;
                var fields = line.Split(',');
                // For "12,Over current, phase A" the key is 12 and the description is "Over
                // current, phase A", since only the first comma splits.
                if (fields.Length > 1 && Int32.TryParse(fields[0].Trim(), out code) && !gallerexErrors.ContainsKey(code))
                    gallerexErrors.Add(code, new PersonalityError { Description = line.Substring(line.IndexOf(',') + 1).Trim() });
            }
            return gallerexErrors;
        }

        /// <summary>
        /// This drive type has no extended, exception or abort tables, so these three methods
        /// return empty dictionaries.
        /// </summary>
        public override Dictionary<int, Dictionary<int, PersonalityError>> ReadExtendedErrors()
        {
            return new Dictionary<int, Dictionary<int, PersonalityError>>();
        }

        public override Dictionary<ulong, PersonalityError> ReadExceptionCodes()
        {
            return new Dictionary<ulong, PersonalityError>();
        }

        public override Dictionary<ulong, PersonalityError> ReadAbortCodes()
        {
            return new Dictionary<ulong, PersonalityError>();
        }

        public override void CloseParserObjects()
        {
            // After this, every method that queries xmlDoc throws a NullReferenceException.
            xmlDoc = null;
        }

        /// <summary>
        /// Returns null when ROOT or CompilerSetup.ini is missing, but an empty or partial
        /// dictionary when parsing fails.
        /// </summary>
        public override Dictionary<string, string> ReadComplierSetup()
        {
            Dictionary<string, string> compilerSetupIni = new Dictionary<string, string>();
            try
            {
                var motionNode = xmlDoc.SelectSingleNode("ROOT");
                if (motionNode == null)
                    return null;
                var compilerSetup = motionNode.SelectSingleNode("CompilerSetup.ini");
                if (compilerSetup == null)
                    return null;
                string strFile = compilerSetup.InnerText;
                // Only word characters on both sides of "=" with no spaces: "MaxTasks=8" matches,
                // while "MaxTasks = 8" yields no pair.
                var matches = System.Text.RegularExpressions.Regex.Matches(strFile, "(?<Name>[a-zA-Z_0-9]+)=(?<Value>[a-zA-Z_0-9]+)");
                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    var name = match.Groups["Name"];
                    var value = match.Groups["Value"];
                    if (name != null && value != null)
                        compilerSetupIni.Add(name.Value, value.Value);
                }
            }
            catch (Exception e)
            {
                // A repeated name makes Add throw; the pairs added before it are kept and the
                // error is recorded instead of thrown.
                this._errorsWhileLoadingPersonality.Add(new ErrorDescription("Error in Parsing of compiler setup information" ,e));
            }
            return compilerSetupIni;
        }

        /// <summary>
        /// Considers only lines that start with "{". "{3,1,4,Speed}" splits into "", "3", "1", "4",
        /// "Speed", "", giving index 3, type 1, size 4 and name "Speed". Indexes of zero or less
        /// are skipped, and a repeated index keeps the first entry.
        /// </summary>
        private void ParseRecorderVectors(String recVectors, Dictionary<int, SignalMetaData> _signalsMetaData)
        {
            char[] sep1 = { '\n' };
            String[] lines = recVectors.Split(sep1);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0 && lines[i].Substring(0, 1).Equals("{"))
                {
                    String strSignal = lines[i];
                    char[] seperator = { '{', ',', '}' };
                    String[] parameter = strSignal.Split(seperator);
                    var parameterIndex = ParseInt32(parameter[1]);
                    if (parameterIndex > 0)
                    {
                        var parameterType = ParseInt32(parameter[2]);
                        var parameterSize = ParseInt32(parameter[3]);
                        var parameterName = parameter[4];
                        parameterName = parameterName.Trim();
                        var metaData = new SignalMetaData() { SignalIndex = parameterIndex, SignalSize = parameterSize, SignalType = parameterType, Name = parameterName };
                        // Eight pieces come from "{3,1,4,Speed,User,Grp}", which adds the
                        // untrimmed NameUser "User" and NameGroup "Grp".
                        if (parameter.Length == 8)
                        {
                            metaData.NameUser = parameter[5];
                            metaData.NameGroup = parameter[6];
                        }
                        if (!_signalsMetaData.ContainsKey(metaData.SignalIndex))
                            _signalsMetaData.Add(metaData.SignalIndex, metaData);

                    }
                }
            }
        }

        /// <summary>
        /// Expects "&lt;type&gt; &lt;name&gt;[&lt;size&gt;], // Key=Value, ..." for user lines. For
        /// struct lines the text before the first "/" is the member declaration. Any exception,
        /// including a line with no "/" where Substring gets -1, is recorded with the file path and
        /// line, and null is returned so callers skip the line.
        /// </summary>
        private DriveParameterBase ParseParameterLine(string line, bool isStructParam = false, Type fatherParamType = null)
        {
            try
            {
                string enumIndex=string.Empty;
                string help = string.Empty;
                string group = string.Empty;
                string viewLevel = string.Empty;
                string editLevel = string.Empty;
                string grade = string.Empty;
                string defaultParam = string.Empty;
                string enumName = string.Empty;
                string arraySize = null;
                Type type = fatherParamType;

                var slashIndex = line.IndexOf('/');
                //split the line at the forward slash to get the parameter name and values{Code, Help, View, etc}
                var symbolAndName = line.Substring(0, slashIndex).TrimEnd(',', ';', ' ', '\t');
                // Skips the two slashes of the "//" before splitting the key=value list on commas.
                var parts = line.Substring(slashIndex + 2).Split(',');
                //get the array size and the type
                if (!isStructParam)
                {
                    // The size is read between the first "[" and the first "]": "int32 Gains[4]"
                    // gives "4"; with no "]" it is "1"; a non-numeric size later leaves arrSize
                    // null.
                    var strstart = symbolAndName.IndexOf('[')+1;
                    var strend = symbolAndName.IndexOf(']');
                    if (strend == -1)
                        arraySize = "1";
                    else
                        arraySize = symbolAndName.Substring(strstart, strend - strstart);
                    
                    // get the parameter type: 
                    type = ToType(symbolAndName.Split(' ').First().Replace(@"\", " ").Replace("\"", " ").Trim());


                }
                else
                {
                    //Extract the param name & index from the structure line.
                    // parameters are expressed as :
                    //CMD,		CL_REFERENCE_TYPE_NONE = 0,
                    var param = symbolAndName.Split('_', '=', ',');

                    int memberIndex;
                    if (!Int32.TryParse(param[param.Count() - 1], out memberIndex))
                        return null;

                    enumIndex = string.Format("{0}[{1}]",param[0].Trim(),param[param.Count() - 1].Trim());

                    

                }

                // Keys are matched by prefix, unknown keys are ignored, and a repeated key
                // overwrites the earlier value; a "Code" key also replaces the enumIndex built for
                // a struct member.
                foreach (var part in parts)
                {
                    if (string.IsNullOrWhiteSpace(part))
                        continue;
                    var trimmedString = part.TrimStart();
                    if (trimmedString.StartsWith("Help"))
                        help = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Group"))
                        group = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("View"))
                        viewLevel = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Edit"))
                        editLevel = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Code"))
                        enumIndex = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Enum"))
                        enumName = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Grade"))
                        grade = GetParamValue(trimmedString);
                    else if (trimmedString.StartsWith("Default"))
                        defaultParam = GetParamValue(trimmedString);
                }

                
                // Struct members leave arraySize null, so their arrSize stays null.
                int? arrSize = null;
                int parsedSize;
                if (int.TryParse(arraySize, out parsedSize))
                    arrSize = parsedSize;

                //Convert extracted parameter to EAS
                return _driveParsingCommon.ConvertToIDriveParamsData(enumName, arrSize, enumIndex, help, group, type, grade,
                     defaultParam, false, editLevel.ToLower() == "yes", viewLevel.ToLower() == "yes", enumIndex.ToLower() == "none");
            }
            catch (Exception e)
            {
                this._errorsWhileLoadingPersonality.Add(new ErrorDescription("While loading the Personality file of gold(" + this.filePath + "), there was a problem. The problematic row: " + line, e));
                return null;
            }
        }

        /// <summary>
        /// Takes the text after the first "=", then trims spaces, quotes and backslashes from the
        /// ends: " Help=\"Speed limit\"" gives "Speed limit"; with no "=" the whole string is
        /// trimmed.
        /// </summary>
        public string GetParamValue(string str)
        {
            var index = str.IndexOf('=');
            if (index != -1)
                str = str.Substring(index + 1);
            var trim = str.Trim().Trim('\"');
            return trim.Trim('\\');
        }

        public override int[] ReadMenemTabArray()
        {
            int[] commandArr = null;
            try
            {
                // A missing node returns null with no error and leaves the flag set.
                var element = xmlDoc.SelectSingleNode("ROOT/MenemTab.h");
                if (element != null)
                {
                    string[] strarr =
                        element.InnerText.Split(new[] {",\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                    // 676 is 26 × 26, one slot for each two-letter index that
                    // GetIndexInMenemTabArr can produce.
                    if (strarr.Length != 676)
                        _errorsWhileLoadingPersonality.Add(
                            (ErrorDescription)string.Format("CommandArray not loaded correctly for Personality [{0}]", filePath));
                    commandArr = new int[strarr.Length];
                    for (int i = 0; i < strarr.Length; i++)
                    {
                        commandArr[i] = Int32.Parse(strarr[i]);
                    }
                 }
            }
            catch (Exception e)
            {
                _errorsWhileLoadingPersonality.Add(new ErrorDescription("Error in Parsing of LoadCommandArray ", e));
                // A parse failure in any entry records an error and marks the header load as
                // failed.
                _hFilesLoadedWell = false;
            }
            return commandArr;
        }

        public override int GetIndexInMenemTabArr(string str)
        {
            string up = str.ToUpper();
            // Uses only the first two characters: "AB" gives 0 × 26 + 1 = 1 and "zz" gives 25 × 26
            // + 25 = 675; a shorter string throws, and non-letters fall outside 0–675.
            int commandIndex = ((up[0] - 'A') * 26) + (up[1] - 'A');
            return commandIndex;
        }

        public override String GetFlagsH()
        {
            String flagsString = TryToGetHNodeContent("ROOT/Flags.h");
            return flagsString;
        }

        public override String GetOpCodH()
        {
            String opCodeString = TryToGetHNodeContent("ROOT/OpCod.h");
            return opCodeString;
        }

        public override String GetSysFuncsH()
        {
            String sysFuncsString = TryToGetHNodeContent("ROOT/Sys_Funcs.h");
            return sysFuncsString;
        }

        public override String GetCompilerSetupIni()
        {
            String compilerString = TryToGetHNodeContent("ROOT/CompilerSetup.ini");
            return compilerString;
        }

        /// <summary>
        /// A missing node returns an empty string and clears _hFilesLoadedWell; a present but empty
        /// node also returns an empty string but leaves the flag set.
        /// </summary>
        private String TryToGetHNodeContent(string nodeName)
        {
            var element = xmlDoc.SelectSingleNode(nodeName);
            if (element == null)
            {
                _hFilesLoadedWell = false;
                return string.Empty;
            }
            return element.InnerText;
        }

        /// <summary>
        /// The counts are fixed for this drive type: one axis, no sockets and no bulk sets.
        /// </summary>
        public override int ReadNumAxes()
        {
            return 1;
        }

        public override int ReadNumSockets()
        {
            return 0;
        }

        public override int ReadNumMaxBulkSets()
        {
            return 0;
        }

        /// <summary>
        /// Matching ignores case; "long" maps to Int32, "short" to Int16, and any other name gives
        /// null.
        /// </summary>
        private static Type ToType(string type)
        {
            if (type == null)
                return null;
            switch (type.ToLower())
            {
                case "int16":
                    return typeof(Int16);
                case "int32":
                    return typeof(Int32);
                case "uint16":
                    return typeof(UInt16);
                case "uint32":
                    return typeof(UInt32);
                case "long":
                    return typeof(Int32);
                case "short":
                    return typeof(Int16);
                case "float32":
                case "float":
                    return typeof(Single);
                case "long long":
                    return typeof(Int64);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Scans every value in order and returns the first structure array whose EnumName equals
        /// structName exactly, or null.
        /// </summary>
        private DriveStructureArray GetMatchingDriveStructureArray(Dictionary<string, ParameterBase> parameters, string structName)
        {
            foreach (var par in parameters.Values)
            {
                if (par is DriveStructureArray)
                {
                    var parstruct = par as DriveStructureArray;
                    if (parstruct.EnumName == structName)
                        return parstruct;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the invariant culture and NumberStyles.Any, so padded text such as " 12 " parses;
        /// invalid text throws to the caller.
        /// </summary>
        private int ParseInt32(string str)
        {
            return Int32.Parse(str, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
