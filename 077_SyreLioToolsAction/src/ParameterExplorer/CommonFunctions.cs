/*
 * Static helpers behind a parameter explorer grid that read, compare, store and display device
 * parameters for two kinds of target: a single-axis drive and a Maestro target. Drive parameters
 * are read one at a time over the target's command channel. They are written to a text file of
 * "key: value" header lines and "key=value" lines and read back from it, and AddGroupsToGrid lays
 * them out from the personality. Maestro parameters come from an XML file: ParseXML and
 * ParseFromRoot fill a GMASParametersContainer, then UpdateParameters builds the grid and
 * MaestroInfoFromRoot builds the info header and its conflicts from the same container and
 * personality. Each tree node is added to its parent's Children and given that Parent, and the
 * info header is kept as the first item of the grid data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Class-wide logger, used for XML load failures and parameter-file read failures;
        /// InsertMaestroGroupToGrid and GetRow fetch a local logger for the same type instead.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonFunctions));

        /// <summary>
        /// Passed as the timeout to SendCommandCheckErr when one parameter is read; SVCommand
        /// passes its own value of 4000 instead.
        /// </summary>
        private const int Timeout = 2000;

        /// <summary>
        /// Name of the top XML element that MaestroInfo and ParseXML select first. A file whose top
        /// element has another name yields no info in MaestroInfo and a failed load in ParseXML,
        /// because a null root makes ParseFromRoot throw into its catch.
        /// </summary>
        public const string ROOT = "root";
        /// <summary>
        /// Child of the root whose version attribute holds the file version. It is read raw for
        /// display and saving, and reformatted by GetFileDescription for the personality lookup.
        /// </summary>
        public const string FILE_DESCRIPTION = "FILE_DESCRIPTION";
        private const string MMC_PARAMETERS_FILE = "MMC_PARAMETERS_FILE";
        private const string VERSION = "version";
        private const string RESOURCES = "RESOURCES";
        private const string TYPE = "TYPE";
        private const string NAME = "NAME";
        /// <summary>
        /// TYPE attribute value of the RESOURCES node that holds global parameters; GetParameters
        /// stores that group under the fixed key "Global" rather than under a NAME attribute.
        /// </summary>
        private const string MMCTYPE = "MMC";
        /// <summary>
        /// TYPE values "1" through "7" all mark axis groups, and each of these groups is named by
        /// its NAME attribute.
        /// </summary>
        private const string TYPE1 = "1";
        private const string TYPE2 = "2";
        private const string TYPE3 = "3";
        private const string TYPE4 = "4";
        private const string TYPE5 = "5";
        private const string TYPE6 = "6";
        private const string TYPE7 = "7";
        private const string VECTORTYPE = "Vector";
        private const string SIZE = "SIZE";
        /// <summary>
        /// Format for the per-element attribute names of an array parameter: the element at
        /// zero-based position k is read from attribute VAL{k}, e.g. VAL0, VAL1.
        /// </summary>
        private const string VALINDEX = "VAL{0}";
        private const string VAL = "VAL";
        private const string MMC_PARAMETERS = "MMC_PARAMETERS";
        private const string REG_PARAMETERS = "REG_PARAMETERS";
        private const string ARR_PARAMETERS = "ARR_PARAMETERS";
        /// <summary>
        /// Key of the info entry kept in drive parameter files; FillInfo shows it under the
        /// file-version label instead of under its own name.
        /// </summary>
        public const string DriveFWVersion = "% Drive FW Version";

        #region Get

        /// <summary>
        /// Reads one parameter from a connected drive by sending its name as a command. The
        /// response goes into both parameter containers, and the value parsed by the up-to-date
        /// container is copied into item.Value. Returns false only for a lost connection, after
        /// replacing the error text. A failed command on a live connection appends a line to error
        /// and still returns true, so one builder can collect failures from many rows. If the
        /// container can't resolve the name, item.Value keeps its old value.
        /// </summary>
        public static bool GetValueFromDriveWithError(this SingleAxisTargetModel target, StringBuilder error, TargetRow item)
        {
            object result = null;
            if (!target.Connected)
            {
                // Clearing before appending makes the connection message replace any failures
                // collected from earlier items.
                error.Clear().Append(Resource.ConnectionErrors);
                return false;
            }

            // The parameter name itself is sent as the query; rawResult is used only to build the
            // failure message.
            if (target.SendCommandCheckErr(item.Name, out string response, out string rawResult, Timeout))
            {
                // Both containers are updated from the same response so they stay in step, but
                // only UpToDateParamsContainer is queried for the value shown.
                target.UpToDateParamsContainer.UpdateParamByCommand(item.Name, response);
                target.ParamsContainer.UpdateParamByCommand(item.Name, response);
                if (target.UpToDateParamsContainer.GetValueByFullName(item.Name, ref result))
                {
                    item.Value = result;
                }
            }
            else
            {
                // If Connected property is false, we can asume that the error message is "Connection Error"
                if (!target.Connected)
                {
                    error.Clear().Append(Resource.ConnectionError);
                    return false;
                }
                // With the connection still up, the failure is appended rather than replacing the
                // text, giving one line per failed parameter.
                error.AppendLine(string.Format(Resource.LoadParameterFailed, item.Name, rawResult));
            }

            return true;
        }

        /// <summary>
        /// Asks a Maestro target to save its parameters, which works only over GMAS communication;
        /// any other communication type returns false with no message. Only
        /// COMMAND_RESULT.OBJECT_RETURNED_ERROR counts as failure, and every other result returns
        /// true. On that error, the GMAS error id is turned into a device message for the target's
        /// personality version. The message is shown when the processor reports it valid, and false
        /// is returned either way.
        /// </summary>
        public static bool SaveParameters(this MaestroTargetModel maestro)
        {
            if (maestro.Communication is IGMASCommunication communicationGmas)
            {
                // err is filled through ref by the call and read only when the device reports an
                // error.
                GMAS_ERROR err = new GMAS_ERROR();
                COMMAND_RESULT res = communicationGmas.SaveParameters(ref err);
                if (res == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                {
                    DeviceErrorMessage errorMsg;
                    bool isValid = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, maestro.Version, out errorMsg);
                    if (isValid)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorMsg);
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the fixed "SV" command with a timeout of 4000, twice the read Timeout, and
        /// discards the response text. On failure it shows a drive-command error built from the raw
        /// result and returns false.
        /// </summary>
        public static bool SVCommand(this SingleAxisTargetModel target)
        {
            const string sv = "SV";
            bool result = target.SendCommandCheckErr(sv, out _, out string rawResult, 4000);

            if (!result)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(sv, rawResult);
                return false;
            }
            return true;
        }

        #region Info Header's functions

        /// <summary>
        /// Resets the info header of the selected model's data so it holds one read-only info row
        /// with the given personality version. GetInfoHeader creates that header at position 0 when
        /// the first item isn't one already.
        /// </summary>
        public static void InitDeviceModeInfoHeader(ParametersExplorerModel toolModel, string personalityVersion)
        {
            ParametersExplorerHeader info = GetInfoHeader(toolModel.SelectedModel.Data);
            info.Children.Clear();
            info.Children.Add(new TargetRow(typeof(object))
            {
                Name = Resource.Personality_Version,
                Value = personalityVersion,
                IsReadOnly = true,
                IsInfo = true,
                Parent = info
            });
        }

        /// <summary>
        /// Builds the info header for a drive parameter file: a personality-version row, then one
        /// row per entry of parametersValue in key order. Keys starting with '%' become file info
        /// rows. Every other key is treated as a conflict and placed under a Conflicts header,
        /// which is attached only if it got a row. getTargetRow turns each value and display name
        /// into a row, so the caller decides the row type and value conversion. Rows are appended
        /// to whatever the header already holds.
        /// </summary>
        public static void FillInfo(ParametersExplorerModel param, PersonalityBase personality, ParametersExplorerHeader header, Dictionary<string, string> parametersValue, Func<object, string, TargetRow> getTargetRow)
        {
            var personalityRow = new TargetRow(typeof(object))
            {
                Name = Resource.Personality_Version,
                Value = personality.Version,
                IsReadOnly = true,
            };
            personalityRow.Parent = header;
            header.Children.Add(personalityRow);
            personalityRow.IsInfo = true;

            var conflicts = new ParametersExplorerHeader { Name = Resource.Conflicts, Loaded = true };
            // Sorting by key is what brings entries of one array, such as "ABC[1]" and "ABC[2]",
            // together for the last-child check in GetMatchHeader.
            foreach (var itemInfo in parametersValue.OrderBy(item => item.Key))
            {
                if (itemInfo.Key.StartsWith("%"))
                {
                    string infoName;
                    // The drive firmware-version entry is relabelled as the file version. Other
                    // info keys lose only the leading '%', so "% Foo" shows as " Foo" with its
                    // space kept.
                    if (itemInfo.Key == DriveFWVersion)
                    {
                        infoName = Resource.FileVersion;
                    }
                    else
                    {
                        infoName = itemInfo.Key.Substring(1);
                    }

                    var targetRow = getTargetRow(itemInfo.Value, infoName);
                    targetRow.IsInfo = true;
                    header.Children.Add(targetRow);
                    targetRow.Parent = header;
                    targetRow.IsReadOnly = true;
                }
                else
                {
                    var parent = conflicts;
                    // A key containing '[' is an array element: the text before the bracket names
                    // a sub-header under Conflicts, e.g. "ABC[3]" goes under "ABC". Keys without a
                    // bracket sit directly under Conflicts.
                    int openBracketIndex = itemInfo.Key.IndexOf("[");
                    if (openBracketIndex != -1)
                    {
                        var arrayName = itemInfo.Key.Substring(0, openBracketIndex);
                        var newParent = GetMatchHeader(conflicts, arrayName);
                        // No header for this array sits at the end of Conflicts, so one is created
                        // and appended; a later run of the same array name after other keys would
                        // get a second header.
                        if (newParent == null)
                        {
                            newParent = new ParametersExplorerHeader { Name = arrayName, Loaded = true };
                            conflicts.Children.Add(newParent);
                            newParent.Parent = conflicts;
                            newParent.IsInfo = true;
                        }
                        parent = newParent;
                    }

                    var row = getTargetRow(itemInfo.Value, itemInfo.Key);
                    row.IsInfo = true;
                    parent.Children.Add(row);
                    row.Parent = parent;
                }
            }

            // Conflicts is attached only when it holds rows, so a file with only '%' keys shows no
            // Conflicts node.
            if (conflicts.Children.Count > 0)
            {
                header.Children.Add(conflicts);
                conflicts.Parent = header;
                conflicts.IsInfo = true;
            }
        }

        /// <summary>
        /// Returns the last child of the conflicts header when it is a header named arrayName,
        /// otherwise null. Earlier children are never searched, which works only because FillInfo
        /// feeds keys in sorted order.
        /// </summary>
        private static ParametersExplorerHeader GetMatchHeader(ParametersExplorerHeader conflictsHeader, string arrayName)
        {
            if (conflictsHeader.Children.Count > 0)
            {
                if (conflictsHeader.Children[conflictsHeader.Children.Count - 1] is ParametersExplorerHeader groupRow && groupRow.Name == arrayName)
                {
                    return groupRow;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the info header kept at index 0 of data. An existing one, recognised by IsInfo,
        /// is reused after its children are cleared; otherwise a new one is inserted at index 0
        /// with the given parent. data must be non-empty and start with a ParametersExplorerHeader:
        /// an empty list makes the indexing throw, and another first item makes the IsInfo read
        /// throw.
        /// </summary>
        public static ParametersExplorerHeader GetInfoHeader(IList<IChildrenContainer> data, IParentContainer parent = null)
        {
            ParametersExplorerHeader infoHeader;
            if ((data[0] as ParametersExplorerHeader).IsInfo)
            {
                infoHeader = data[0] as ParametersExplorerHeader;
                infoHeader.Children.Clear();
            }
            else
            {
                infoHeader = new ParametersExplorerHeader { Name = Resource.Info, Loaded = true, IsInfo = true, Parent = parent };
                // A new header gets an observable children collection, while a reused one keeps
                // whatever collection it already had.
                infoHeader.Children = new ObservableCollection<IChildrenContainer>();
                data.Insert(0, infoHeader);
            }
            return infoHeader;
        }

        /// <summary>
        /// Loads the Maestro XML file at fileName and fills the info header of the selected model's
        /// data from its root. A missing root element returns without touching the grid. Errors
        /// from XmlDocument.Load are not caught here and reach the caller.
        /// </summary>
        public static void MaestroInfo(ParametersExplorerModel param, GMASParametersContainer container, PersonalityBase personality, string fileName, System.Action<GmasRow, object> setAction)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlNode root = doc.SelectSingleNode(ROOT);
            if (root == null)
            {
                return;
            }

            MaestroInfoFromRoot(param, container, personality, setAction, root, param.SelectedModel.Data);
        }

        /// <summary>
        /// Fills the info header with the personality version, the file's raw version and a
        /// Conflicts subtree of uploaded parameters the personality can't show. A parameter
        /// conflicts when the personality lacks it, when its group type doesn't match the
        /// parameter's kind in IsMatchType, or, for arrays, when it has more entries than the
        /// personality array size allows. Each uploaded group gets a header that joins Conflicts
        /// only if it has a conflict, and Conflicts joins the info header only if any group does.
        /// root must contain FILE_DESCRIPTION with a version attribute, or this throws.
        /// </summary>
        public static void MaestroInfoFromRoot(ParametersExplorerModel param, GMASParametersContainer container, PersonalityBase personality, System.Action<GmasRow, object> setAction, XmlNode root, IList<IChildrenContainer> data, IParentContainer parent = null)
        {
            ParametersExplorerHeader header = GetInfoHeader(data, parent);
            header.Children.Add(new GmasRow(typeof(object)) { Name = Resource.Personality_Version, Value = personality.Version, IsReadOnly = true, Parent = header, IsInfo = true });

            XmlNode fileDescription = root.SelectSingleNode(FILE_DESCRIPTION);
            XmlAttribute versionAttribute = fileDescription.Attributes[VERSION];
            string loadedVersion = versionAttribute.Value;
            // setAction stores the value, so the caller controls how the version string is kept in
            // the row.
            GmasRow parameterRow = new GmasRow(typeof(object)) { Name = Resource.FileVersion, IsReadOnly = true };
            setAction(parameterRow, loadedVersion);
            parameterRow.IsReadOnly = true;
            header.Children.Add(parameterRow);
            parameterRow.IsInfo = true;
            parameterRow.Parent = header;
            bool hasConflicts = false;
            ParametersExplorerHeader conflictsHeader = new ParametersExplorerHeader { Name = Resource.Conflicts, Loaded = true };
            foreach (var owner in container.Parameters)
            {
                ParametersExplorerHeader groupHeader = new ParametersExplorerHeader { Name = owner.Key, Loaded = true };
                var groupType = owner.Value.ParametersGroupType;
                var parameters = owner.Value.Parameters;
                var hasGroupConflicts = false;
                foreach (var parameter in parameters)
                {
                    // Unknown or wrong-kind parameters are reported in full: arrays from index 0
                    // so every stored element appears, and single values as one row.
                    if (!personality.ParametersDictionary.TryGetValue(parameter.Key, out var personalityParam) || !IsMatchType(owner.Value, personalityParam as MaestroParameter))
                    {
                        if (parameter.Value.IsArray)
                        {
                            AddArrayParameter(ref hasConflicts, owner, groupHeader, ref hasGroupConflicts, parameter, personalityParam as MaestroParameter, 0, setAction);
                        }
                        else
                        {
                            hasGroupConflicts = true;
                            hasConflicts = true;
                            AddConflict(owner, groupHeader, parameter.Key, ((UploadedParameterSingle)parameter.Value).Value, setAction);
                        }

                        continue;
                    }

                    var maestroPersonalityParam = personalityParam as MaestroParameter;
                    // Example: personality ArraySize 4 and an uploaded Count of 6 give 4 < 7, so
                    // stored elements 4, 5 and 6 are reported. InsertMaestroGroupToGrid shows only
                    // indices 1 to ArraySize - 1, so these are exactly the elements left out of
                    // the grid. With a Count of 3, 4 < 4 is false and nothing is reported.
                    if (parameter.Value.IsArray && maestroPersonalityParam.ArraySize < ((UploadedParameterArray)parameter.Value).Count + 1)
                    {
                        AddArrayParameter(ref hasConflicts, owner, groupHeader, ref hasGroupConflicts, parameter, maestroPersonalityParam, maestroPersonalityParam.ArraySize, setAction);
                    }
                }

                // Every uploaded group gets a header object, but it joins Conflicts only if one of
                // its parameters set hasGroupConflicts.
                if (hasGroupConflicts)
                {
                    conflictsHeader.Children.Add(groupHeader);
                    groupHeader.Parent = conflictsHeader;
                    groupHeader.IsInfo = true;
                }
            }

            if (hasConflicts)
            {
                header.Children.Add(conflictsHeader);
                conflictsHeader.IsInfo = true;
                conflictsHeader.Parent = header;
            }
        }

        /// <summary>
        /// Adds a header named after the array under groupHeader, then one conflict row per stored
        /// element from startIndex through Count, named like "P[5]" and carrying its index. The
        /// array header is added even when no element is found in that range. Both flags are set
        /// only when at least one element row is added. ReadArrParametersList stores elements under
        /// keys starting at 1, so a startIndex of 0 finds nothing at index 0.
        /// </summary>
        private static void AddArrayParameter(ref bool hasConflicts, KeyValuePair<string, GroupTypeAndParametersContainer> group, ParametersExplorerHeader groupHeader, ref bool hasGroupConflicts, KeyValuePair<string, UploadedParameterBase> parameter, MaestroParameter maestroParameter, int startIndex, System.Action<GmasRow, object> setValue)
        {
            UploadedParameterArray arrParameter = (UploadedParameterArray)parameter.Value;
            ParametersExplorerHeader arrayHeader = new ParametersExplorerHeader { Name = arrParameter.ParameterName, Loaded = true };
            groupHeader.Children.Add(arrayHeader);
            arrayHeader.IsInfo = true;
            arrayHeader.Parent = groupHeader;
            for (int i = startIndex; i < arrParameter.Count + 1; i++)
            {
                if (arrParameter.Values.TryGetValue(i, out object value))
                {
                    hasGroupConflicts = true;
                    hasConflicts = true;
                    string parameterName = string.Format("{0}[{1}]", parameter.Key, i);
                    AddConflict(group, arrayHeader, parameterName, value, setValue, i);
                }
            }
        }

        /// <summary>
        /// Creates one info row typed double for a conflicting value, tagged with its group's type,
        /// the group name as ParentName and arrIndex (-1 for a single parameter). setValue stores
        /// the value before the row is linked under groupHeader.
        /// </summary>
        private static void AddConflict(KeyValuePair<string, GroupTypeAndParametersContainer> group, ParametersExplorerHeader groupHeader, string name, object value, System.Action<GmasRow, object> setValue, int arrIndex = -1)
        {
            GmasRow infoRow = new GmasRow(typeof(double)) { Name = name, GmasParameterType = group.Value.ParametersGroupType, ParentName = group.Key, ArrIndex = arrIndex, IsInfo = true };
            setValue(infoRow, value);
            groupHeader.Children.Add(infoRow);
            infoRow.Parent = groupHeader;
        }

        /// <summary>
        /// Checks that a personality parameter may appear in the kind of group it was uploaded in.
        /// A group type other than Global, Axis or Vector never matches, so all of its parameters
        /// become conflicts.
        /// </summary>
        private static bool IsMatchType(GroupTypeAndParametersContainer group, MaestroParameter personalityParam)
        {
            switch (group.ParametersGroupType)
            {
                case ParametersGroupType.Global:
                    return personalityParam.IsGlobalParameter;
                case ParametersGroupType.Axis:
                    return personalityParam.IsAxisParameter;
                case ParametersGroupType.Vector:
                    return personalityParam.IsVectorParameter;
                default:
                    return false;
            }
        }

        #endregion

        #region writes to file
        /*
         * Handles with the saved file
         */
        public static void WriteResponsesToFile(string path, Dictionary<string, string> parameters)
        {
            // A null or empty path writes nothing. Otherwise the file at path is overwritten
            // (append is false) with the text from GetParametersText.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            string text = GetParametersText(parameters);

            // parse fileContent to file
            StreamWriter writer = new StreamWriter(path, false);
            writer.Write(text);
            writer.Close();
        }

        /// <summary>
        /// Writes the leading '%' entries as header lines "key: value" ending in CRLF, then every
        /// later entry as "key=value" ending in LF; GetFileParameters splits on both ':' and '=' to
        /// read either form back. Only '%' keys before the first other key count as headers. The
        /// dictionary must be non-empty, have non-empty keys and hold at least one key not starting
        /// with '%', since ElementAt(0), Key[0] and ElementAt(++i) index without checks.
        /// </summary>
        public static string GetParametersText(Dictionary<string, string> parameters)
        {
            int i = 0;
            string text = string.Empty;

            // get headers
            var keyValues = parameters.ElementAt(0);
            while (keyValues.Key[0] == '%')
            {
                string key = keyValues.Key;
                string value = keyValues.Value;

                // The upload-date header is written with the current local time in the default
                // format instead of its stored value.
                if (key == "% Upload date")
                {
                    value = System.DateTime.Now.ToString();
                }

                text += string.Format("{0}: {1}\r\n", key, value);

                // i is shared with the value loop below, so values start right after the last
                // header entry.
                keyValues = parameters.ElementAt(++i);
            }

            // get values
            for (; i < parameters.Count; i++)
            {
                keyValues = parameters.ElementAt(i);
                // Example: entries {"% Drive FW Version": "X", "ABC": "5"} produce "% Drive FW
                // Version: X\r\nABC=5\n".
                text = text + keyValues.Key + "=" + keyValues.Value + "\n";
            }

            return text;
        }

        #endregion

        /*
         * reads from file
         * doesn't check if file was actually saved with this tool
         */
        public static Dictionary<string, string> GetFileParameters(string fileLecation)
        {
            // Reads a parameter file line by line into name/value pairs, splitting each line on
            // '=' or ':' and trimming both sides; a repeated name keeps its last value. A line
            // with neither separator makes nameAndValue[1] throw. That exception is caught: it is
            // logged, a warning naming the file is shown and null is returned. The StreamReader is
            // opened before the try, so a failure to open the file is not caught here.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            using (StreamReader sr = new StreamReader(fileLecation))
            {
                try
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only the first two pieces are used: "A: b: c" gives the name "A" and the
                        // value "b".
                        string[] nameAndValue = line.Split(new char[] { '=', ':' });
                        string nameOfParameter = nameAndValue[0].Trim();
                        string valueOfParameter = nameAndValue[1].Trim();

                        if (parameters.ContainsKey(nameOfParameter))
                        {
                            parameters[nameOfParameter] = valueOfParameter;
                        }
                        else
                        {
                            parameters.Add(nameOfParameter, valueOfParameter);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.ToString());
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "failedToLoadParameters", fileLecation);
                    return null;
                }
            }

            return parameters;
        }

        /// <summary>
        /// Builds the drive grid from a personality. Visible parameters, taken in name order, go
        /// under one header per parameter group; a header is created the first time its group gets
        /// a row, and the headers are returned sorted by name. Reserved buffers and hidden
        /// parameters are skipped. So is any parameter whose group number has no name in the
        /// personality, or that yields no row. Arrays become sub-headers with one row per element,
        /// and values start unset.
        /// </summary>
        public static ObservableCollection<IChildrenContainer> AddGroupsToGrid(DrivePersonalityModel personality, SingleAxisTargetModel targetModel, IParentContainer parent = null)
        {
            IList<IChildrenContainer> tempChildrenList = new List<IChildrenContainer>();

            // add parameters
            foreach (DriveParameterBase parameter in personality.ParametersDictionary.Values.OrderBy(p => p.ParameterName))
            {
                if (parameter is DriveReservedBuffer)
                {
                    continue;
                }

                IChildrenContainer row = null;

                // if show parameter & row is the first parameter in the group, must add the row to the data first
                if (parameter.View)
                {
                    // A group of int.MinValue on an array routes it through the switch. A
                    // structure array then takes the group of its first visible element and has
                    // its rows built here. Any parameter still at int.MinValue after the switch is
                    // left out.
                    int group = parameter.Group;
                    switch (group)
                    {
                        case int.MinValue when parameter is DriveStructureArray:
                            {
                                // Only visible elements become rows; if none are visible, row
                                // stays null, group stays int.MinValue and the array is dropped.
                                IEnumerable<DriveParameterModel> arrayDictionary = (parameter as DriveStructureArray).DriveParameters.Values.Where(item => item.View);
                                if (arrayDictionary.Any())
                                {
                                    group = arrayDictionary.ElementAt(0).Group;
                                    row = AddArrayItemsStructureArray(parameter, arrayDictionary);
                                }
                                break;
                            }

                        case int.MinValue when parameter is DriveSimpleArray:
                            {
                                DriveSimpleArray arrayDictionary = parameter as DriveSimpleArray;
                                // A simple array is built here only when it has elements
                                // (ActualSize above 0) and is visible.
                                if (arrayDictionary.ActualSize > 0 && arrayDictionary.View)
                                {
                                    group = arrayDictionary.Group;
                                    row = AddArrayItemsSimpleArray(parameter, arrayDictionary);
                                }
                                break;
                            }
                    }

                    if (group != int.MinValue)
                    {
                        // Headers are found by group number among those added so far. The list
                        // holds only headers, so the cast to ParametersExplorerHeader applies to
                        // each item.
                        HeaderDataUnit headerDataUnit = tempChildrenList.FirstOrDefault(item => (item as ParametersExplorerHeader).Group == group) as HeaderDataUnit;
                        if (headerDataUnit == null)
                        {
                            string groupName = personality.GetParameterGroup(group);
                            // A group number the personality can't name gives null, and the
                            // parameter is dropped instead of getting an unnamed header.
                            if (groupName != null)
                            {
                                headerDataUnit = new ParametersExplorerHeader { Name = groupName, Group = group, Parent = parent, Children = new List<IChildrenContainer>() };
                                // A row already built in the switch is reused; otherwise it is
                                // built now, which can still give null for an array with no
                                // visible elements.
                                if (row == null)
                                {
                                    row = AddSingleAxisRow(parameter);
                                }

                                // The header joins the list only together with its first row, so
                                // no empty group header is returned. A later parameter of the same
                                // group will try to create the header again.
                                if (row != null)
                                {
                                    tempChildrenList.Add(headerDataUnit);
                                    headerDataUnit.Children.Add(row);
                                    (row as IParentContainer).Parent = headerDataUnit as IParentContainer;
                                }
                            }
                        }
                        else
                        {
                            if (row == null)
                            {
                                row = AddSingleAxisRow(parameter);
                            }
                            if (row != null)
                            {
                                headerDataUnit.Children.Add(row);
                                (row as IParentContainer).Parent = headerDataUnit as IParentContainer;
                            }
                        }
                    }
                }
            }

            // The final order is by header name, not by group number.
            return new ObservableCollection<IChildrenContainer>(tempChildrenList.OrderBy(c => c.Name));
        }

        /// <summary>
        /// Adds one row per index from StartingIndex to EndingIndex inclusive. For example, 0 to 3
        /// gives rows [1], [2] and [3], since AddArrayItem drops index 0. Each row takes both its
        /// type and its terms from the array parameter.
        /// </summary>
        private static IChildrenContainer AddArrayItemsSimpleArray(DriveParameterBase paramGroup, DriveSimpleArray paramGroupSa)
        {
            HeaderDataUnit arrayHeaderDataUnit = new ParametersExplorerHeader { Name = paramGroup.ParameterName };
            arrayHeaderDataUnit.Children = new List<TargetRow>();
            for (int spi = paramGroupSa.StartingIndex; spi <= paramGroupSa.EndingIndex; spi++)
            {
                AddArrayItem(paramGroup, spi, paramGroupSa, arrayHeaderDataUnit);
            }
            return arrayHeaderDataUnit;
        }

        /// <summary>
        /// Adds one row per given element, indexed by its EnumIndex and typed by the array
        /// parameter, but taking description, read-only flag and default from the element.
        /// </summary>
        private static IChildrenContainer AddArrayItemsStructureArray(DriveParameterBase paramGroup, IEnumerable<DriveParameterModel> arrayDictionary)
        {
            HeaderDataUnit arrayHeaderDataUnit = new ParametersExplorerHeader { Name = paramGroup.ParameterName };
            arrayHeaderDataUnit.Children = new List<TargetRow>();
            foreach (DriveParameterModel spi in arrayDictionary)
            {
                AddArrayItem(paramGroup, spi.EnumIndex, spi, arrayHeaderDataUnit);
            }
            return arrayHeaderDataUnit;
        }

        /*
         * Handles one parameter adds to the table's datasource
         */
        private static IChildrenContainer AddSingleAxisRow(DriveParameterBase parameter)
        {
            // An array becomes a header of element rows, or null when it gives no rows, using the
            // same checks AddGroupsToGrid makes in its switch. Any other parameter becomes one row
            // with no value, ArrIndex -1, and the personality's description, read-only flag and
            // default.
            if (parameter is DriveStructureArray || parameter is DriveSimpleArray)
            {
                IChildrenContainer arrayHeaderDataUnit = null;
                if (parameter is DriveStructureArray)
                {
                    IEnumerable<DriveParameterModel> arrayDictionary = (parameter as DriveStructureArray).DriveParameters.Values.Where(item => item.View);
                    if (arrayDictionary.Any())
                    {
                        arrayHeaderDataUnit = AddArrayItemsStructureArray(parameter, arrayDictionary);
                    }
                }
                else
                {
                    DriveSimpleArray arrayDictionary = parameter as DriveSimpleArray;
                    if (arrayDictionary.ActualSize > 0 && arrayDictionary.View)
                    {
                        arrayHeaderDataUnit = AddArrayItemsSimpleArray(parameter, arrayDictionary);
                    }
                }

                if (arrayHeaderDataUnit == null || arrayHeaderDataUnit.Children.Count <= 0)
                {
                    return null;
                }

                return arrayHeaderDataUnit;
            }

            return new TargetRow(parameter.ParamType)
            {
                Name = parameter.ParameterName,
                Description = parameter.Description,
                Value = null,
                ArrIndex = -1,
                IsReadOnly = parameter.IsReadOnlyParameter,
                DefaultValue = parameter.DefaultValue
            };
        }

        /*
         * Handles one parameter adds to the table's datasource
         */
        private static void AddArrayItem(DriveParameterBase parameter, int index, DriveParameterBase term, HeaderDataUnit arrayHeaderDataUnit)
        {
            // Indices of 0 or below produce no row, so an array numbered from 0 loses that element
            // in the grid.
            if (index <= 0)
            {
                return;
            }

            // The row is read-only if either the element or the whole array is, and its name is
            // the array name plus the index, e.g. "P[2]".
            TargetRow gmr = new TargetRow(parameter.ParamType)
            {
                Name = parameter.ParameterName + "[" + index + "]",
                Description = term.Description,
                ArrIndex = index,
                IsReadOnly = term.IsReadOnlyParameter || parameter.IsReadOnlyParameter,
                DefaultValue = term.DefaultValue
            };

            arrayHeaderDataUnit.Children.Add(gmr);
            gmr.Parent = arrayHeaderDataUnit as IParentContainer;
        }

        #region Maestro

        /// <summary>
        /// Parses a Maestro parameter XML file into the wrapper's container. A missing file returns
        /// false without a message. Load errors are logged, shown as a warning naming targetName,
        /// and return false. ParseFromRoot then reports its own failures the same way, and a
        /// document without the root element reaches it as null and fails there.
        /// </summary>
        public static bool ParseXML(string path, GMASParametersContainerWrraper maestroParametersFile, string targetName, string version)
        {
            XmlNode root = null;
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                root = doc.SelectSingleNode(ROOT);
            }
            catch (Exception e)
            {
                log.Error("Exception when parsing xml, exception = " + e);
                FailedToLoadMaestroParameters(targetName);
                return false;
            }

            return ParseFromRoot(root, maestroParametersFile, targetName, version);
        }

        /// <summary>
        /// Reads the file version and picks the matching Maestro personality, falling back to the
        /// default one with IsDefualtVersion set. It then fills the container's Version, Parameters
        /// and AllLoaded. Any exception shows a warning and returns false, for example a missing
        /// FILE_DESCRIPTION node or a version shorter than four characters. Fields set before the
        /// failure, such as VersionToSave, stay set.
        /// </summary>
        public static bool ParseFromRoot(XmlNode root, GMASParametersContainerWrraper maestroParametersFileWrapre, string targetName, string version)
        {
            try
            {
                // get Version
                GMASParametersContainer maestroParametersFile = maestroParametersFileWrapre.GetParametersContainer();
                XmlNode fileDescription = root.SelectSingleNode(FILE_DESCRIPTION);
                // The raw attribute text is kept for writing the file back, while the formatted
                // form below is used only to look up a personality.
                maestroParametersFileWrapre.VersionToSave = GetOriginalFileDescription(fileDescription);

                string fileVersion = GetFileDescription(fileDescription);

                // set personality
                MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, fileVersion) as MaestroPersonality;
                if (personality == null)
                {
                    // use latest personality
                    personality = PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.Maestro) as MaestroPersonality;
                    maestroParametersFile.IsDefualtVersion = true;
                }

                // The container's version comes from the chosen personality's file, so with a
                // fallback personality the default's version is recorded rather than the file's.
                maestroParametersFile.Version = PersonalityUtils.GetGmasPersonalityFullVersion(personality.FilePath);

                // A missing MMC_PARAMETERS_FILE node gives null here, which makes GetParameters
                // throw into the catch below.
                maestroParametersFile.Parameters = GetParameters(root.SelectSingleNode(MMC_PARAMETERS_FILE), personality);
                maestroParametersFile.AllLoaded = true;
                return true;
            }
            catch
            {
                FailedToLoadMaestroParameters(targetName);
                return false;
            }
        }

        public static void FailedToLoadMaestroParameters(string targetName)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "failedToUploadParameters", targetName);
        }

        /// <summary>
        /// Turns each RESOURCES child into one parameter group keyed by name. Type "MMC" is stored
        /// under "Global", types "1" to "7" become axes and "Vector" becomes a vector, each named
        /// by its NAME attribute; other types are skipped. Dictionary.Add throws on a repeated
        /// name, which ParseFromRoot reports as a failed load. UpdateMaestroDataInModel looks up
        /// the global group by Resource.Global, so global rows appear only when that resource
        /// equals this key.
        /// </summary>
        private static Dictionary<string, GroupTypeAndParametersContainer> GetParameters(XmlNode xmlNode, MaestroPersonality personality)
        {
            Dictionary<string, GroupTypeAndParametersContainer> parameters = new Dictionary<string, GroupTypeAndParametersContainer>();
            string type;
            string axisName;
            string vectorName;
            foreach (XmlNode node in xmlNode.SelectNodes(RESOURCES))
            {
                type = node.Attributes[TYPE].InnerText;
                switch (type)
                {
                    case MMCTYPE:
                        parameters.Add("Global", GetGroupParameters(node, "Global", ParametersGroupType.Global, personality));
                        break;

                    case TYPE1:
                    case TYPE2:
                    case TYPE3:
                    case TYPE4:
                    case TYPE5:
                    case TYPE6:
                    case TYPE7:
                        axisName = node.Attributes[NAME].InnerText;
                        parameters.Add(axisName, GetGroupParameters(node, axisName, ParametersGroupType.Axis, personality));
                        break;

                    case VECTORTYPE:
                        vectorName = node.Attributes[NAME].InnerText;
                        parameters.Add(vectorName, GetGroupParameters(node, vectorName, ParametersGroupType.Vector, personality));
                        break;
                }
            }

            return parameters;
        }

        /// <summary>
        /// Creates an empty container of the given group type and fills it from the node's regular
        /// and array parameter lists.
        /// </summary>
        private static GroupTypeAndParametersContainer GetGroupParameters(XmlNode node, string axisName, ParametersGroupType type, MaestroPersonality personality)
        {
            GroupTypeAndParametersContainer groupParameters = GetGroup(type);
            GetGroupParameters(node, axisName, groupParameters, type, personality);
            return groupParameters;
        }

        /// <summary>
        /// The node must have an MMC_PARAMETERS child, or this throws. Regular parameters are read
        /// before arrays, and both write through the indexer, so an array with the same name as a
        /// regular parameter replaces it.
        /// </summary>
        private static void GetGroupParameters(XmlNode node, string groupName, GroupTypeAndParametersContainer group, ParametersGroupType groupType, MaestroPersonality personality)
        {
            XmlNode n = node.SelectSingleNode(MMC_PARAMETERS);

            XmlNode regParamList = n.SelectSingleNode(REG_PARAMETERS);
            ReadRegParametersList(regParamList, groupType, groupName, group, personality);

            XmlNode arrParamList = n.SelectSingleNode(ARR_PARAMETERS);
            ReadArrParametersList(arrParamList, groupType, groupName, group, personality);
        }

        /// <summary>
        /// Reads each child that has a SIZE attribute as an array; a child with a missing or
        /// non-integer SIZE is skipped. Values come from attributes VAL0 to VAL{SIZE-1} and are
        /// stored as strings under indices 1 to SIZE, skipping absent attributes. For example, SIZE
        /// 3 with only VAL0 and VAL2 gives keys 1 and 3. ParamNum is the personality's eNumNumber,
        /// or -1 when the personality doesn't know the name.
        /// </summary>
        private static void ReadArrParametersList(XmlNode nodeList, ParametersGroupType groupType, string targetName, GroupTypeAndParametersContainer group, MaestroPersonality personality)
        {
            if (nodeList != null)
            {
                XmlAttribute sizeParam;
                string nameOfParam;
                int size = 0;
                Dictionary<int, object> arrayValues;
                int parameterIndex;
                XmlNode valNode;
                int eNumNumber;

                // go over parameters
                foreach (XmlNode paramNode in nodeList.ChildNodes)
                {
                    sizeParam = paramNode.Attributes[SIZE];
                    if (sizeParam != null)
                    {
                        nameOfParam = paramNode.Name;

                        // check if the current param is array
                        size = 0;
                        if (int.TryParse(sizeParam.InnerText, out size))
                        {
                            arrayValues = new Dictionary<int, object>();

                            // insert array values to container
                            for (parameterIndex = 1; parameterIndex < size + 1; parameterIndex++)
                            {
                                // The stored index is one more than the attribute suffix, matching
                                // the 1-based ArrIndex of grid rows.
                                valNode = paramNode.Attributes[string.Format(VALINDEX, parameterIndex - 1)];
                                if (valNode != null)
                                {
                                    arrayValues.Add(parameterIndex, valNode.InnerText);
                                }
                            }

                            // get paramNum
                            eNumNumber = -1;
                            if (personality.ParametersDictionary.TryGetValue(nameOfParam, out var personalityParameter))
                            {
                                eNumNumber = (personalityParameter as MaestroParameter).eNumNumber;
                            }

                            // add to collection
                            group.Parameters[nameOfParam] = new UploadedParameterArray(arrayValues, size) { ParameterName = nameOfParam, ParamNum = eNumNumber };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each child that has a VAL attribute as a single value named after the element,
        /// with ParamNum taken from the personality or -1. Children without VAL are skipped, and a
        /// repeated name keeps the last value because the indexer overwrites.
        /// </summary>
        private static void ReadRegParametersList(XmlNode nodeList, ParametersGroupType groupType, string targetName, GroupTypeAndParametersContainer group, MaestroPersonality personality)
        {
            if (nodeList != null)
            {
                XmlAttribute valueOfParam;
                int eNumNumber;

                foreach (XmlNode node in nodeList.ChildNodes)
                {
                    valueOfParam = node.Attributes[VAL];
                    if (valueOfParam != null)
                    {
                        eNumNumber = -1;
                        if (personality.ParametersDictionary.TryGetValue(node.Name, out var personalityParameter))
                        {
                            eNumNumber = (personalityParameter as MaestroParameter).eNumNumber;
                        }

                        group.Parameters[node.Name] = new UploadedParameterSingle { ParameterName = node.Name, Value = valueOfParam.InnerText, ParamNum = eNumNumber };
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new, empty group of the given type, so each XML group gets its own parameter
        /// dictionary.
        /// </summary>
        private static GroupTypeAndParametersContainer GetGroup(ParametersGroupType parameterGroupType)
        {
            return new GroupTypeAndParametersContainer
            {
                ParametersGroupType = parameterGroupType,
                Parameters = new Dictionary<string, UploadedParameterBase>(),
            };
        }

        /// <summary>
        /// Returns the version attribute text unchanged, or null when it is absent; ParseFromRoot
        /// stores it as VersionToSave.
        /// </summary>
        private static string GetOriginalFileDescription(XmlNode root)
        {
            XmlAttribute version = root.Attributes[VERSION];
            if (version != null)
            {
                return version.InnerText;
            }

            return null;
        }

        public static string GetFileDescription(XmlNode root)
        {
            XmlAttribute version = root.Attributes[VERSION];
            if (version != null)
            {
                string fileVersion = version.InnerText;
                fileVersion = string.Join(".", fileVersion.Substring(0, 4).ToCharArray(0, 4)) + " " + fileVersion.Substring(4, fileVersion.Length - 4);
                return fileVersion;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds data from scratch for a Maestro; clearing first keeps repeated calls from
        /// stacking trees. allowDefault decides whether personality parameters missing from the
        /// upload still get rows filled with defaults.
        /// </summary>
        public static void UpdateParameters(ParametersExplorerModel toolModel, GMASParametersContainer uploadedParameters, MaestroPersonality personality, IList<IChildrenContainer> data, bool allowDefault = false, IParentContainer parent = null)
        {
            data.Clear();
            UpdateMaestroDataInModel(toolModel, DeviceType.Maestro, uploadedParameters, personality, allowDefault, data, parent);
        }

        /// <summary>
        /// The personality decides which rows exist and the upload supplies their values.
        /// Parameters are sorted into global, axis and vector lists, and one parameter can land in
        /// more than one list. A Global header is always added, but it gets group headers only if
        /// the upload has a group under Resource.Global. Then each uploaded axis group and each
        /// uploaded vector group gets its own node, in the upload dictionary's order, so with no
        /// uploaded axes there are no axis nodes.
        /// </summary>
        private static void UpdateMaestroDataInModel(ParametersExplorerModel toolModel, DeviceType deviceType, GMASParametersContainer uploadedParameters, MaestroPersonality personality, bool allowDefault, IList<IChildrenContainer> data, IParentContainer parent = null)
        {
            // order the Maestro parameters in groups
            List<MaestroParameter> globalParameters = new List<MaestroParameter>();
            List<MaestroParameter> axisParameters = new List<MaestroParameter>();
            List<MaestroParameter> vectorParameters = new List<MaestroParameter>();
            foreach (MaestroParameter item in personality.ParametersDictionary.Values)
            {
                if (item.IsGlobalParameter)
                {
                    globalParameters.Add(item);
                }

                if (item.IsAxisParameter)
                {
                    axisParameters.Add(item);
                }

                if (item.IsVectorParameter)
                {
                    vectorParameters.Add(item);
                }
            }

            HeaderDataUnit globalHeaderTemp = new ParametersExplorerHeader { Name = Resource.Global, Loaded = true, Parent = parent };
            globalHeaderTemp.Children = new List<object>();
            data.Add(globalHeaderTemp);

            if (uploadedParameters.Parameters.TryGetValue(Resource.Global, out var globalUploaded))
            {
                // Groups are ordered by number, and each gets a header named by the personality
                // even if InsertMaestroGroupToGrid then adds no rows to it.
                foreach (IGrouping<int, MaestroParameter> item in globalParameters.GroupBy(param => param.Group).OrderBy(g => g.Key))
                {
                    HeaderDataUnit headerGmasParameterRow = new ParametersExplorerHeader { Loaded = true, Name = personality.GetParameterGroup(item.Key) };
                    headerGmasParameterRow.Children = new List<object>();
                    globalHeaderTemp.Children.Add(headerGmasParameterRow);
                    (headerGmasParameterRow as IParentContainer).Parent = globalHeaderTemp as IParentContainer;
                    InsertMaestroGroupToGrid(toolModel, item, headerGmasParameterRow, globalUploaded, item.Key, ParametersGroupType.Global, allowDefault, Resource.Global);
                }
            }

            foreach (var item in uploadedParameters.Parameters.Where(par => par.Value.ParametersGroupType == ParametersGroupType.Axis))
            {
                CreateAxisNode(toolModel, personality, allowDefault, axisParameters, data, item, parent);
            }

            foreach (var item in uploadedParameters.Parameters.Where(par => par.Value.ParametersGroupType == ParametersGroupType.Vector))
            {
                CreateVectorNode(toolModel, personality, allowDefault, vectorParameters, data, item, parent);
            }
        }

        /// <summary>
        /// Adds one top-level node named after the uploaded vector, with a header per personality
        /// group number in ascending order. InsertMaestroGroupToGrid fills each header from this
        /// vector's uploaded values, and group headers are added even when they stay empty.
        /// </summary>
        public static void CreateVectorNode(ParametersExplorerModel toolModel, MaestroPersonality personality, bool allowDefault, IEnumerable<MaestroParameter> VectorParameters, IList<IChildrenContainer> tempChildrenList, KeyValuePair<string, GroupTypeAndParametersContainer> vectorParametersKeyValue, IParentContainer parent = null)
        {
            string key = vectorParametersKeyValue.Key;
            GroupTypeAndParametersContainer vectorParameters = vectorParametersKeyValue.Value;

            HeaderDataUnit vectorNameHeaderTemp = new ParametersExplorerHeader { Name = key, Loaded = true, Parent = parent };
            vectorNameHeaderTemp.Children = new List<object>();
            tempChildrenList.Add(vectorNameHeaderTemp);
            foreach (IGrouping<int, MaestroParameter> item in VectorParameters.GroupBy(param => param.Group).OrderBy(g => g.Key))
            {
                HeaderDataUnit headerGmasParameterRow = new ParametersExplorerHeader { Name = personality.GetParameterGroup(item.Key), Loaded = true };
                headerGmasParameterRow.Children = new List<object>();
                vectorNameHeaderTemp.Children.Add(headerGmasParameterRow);
                (headerGmasParameterRow as IParentContainer).Parent = vectorNameHeaderTemp as IParentContainer;
                InsertMaestroGroupToGrid(toolModel, item, headerGmasParameterRow, vectorParameters, item.Key, ParametersGroupType.Vector, allowDefault, key);
            }
        }

        /// <summary>
        /// Builds the same tree as CreateVectorNode for one uploaded axis, with rows marked as axis
        /// parameters and given the axis name as ParentName; returns the pair it was given.
        /// </summary>
        public static KeyValuePair<string, GroupTypeAndParametersContainer> CreateAxisNode(ParametersExplorerModel toolModel, MaestroPersonality personality, bool allowDefault, IEnumerable<MaestroParameter> AxisParameters, IList<IChildrenContainer> tempChildrenList, KeyValuePair<string, GroupTypeAndParametersContainer> axisParametersKeyValue, IParentContainer parent = null)
        {
            string key = axisParametersKeyValue.Key;
            GroupTypeAndParametersContainer axisParameters = axisParametersKeyValue.Value;

            HeaderDataUnit axisNameHeaderTemp = new ParametersExplorerHeader { Name = key, Loaded = true, Parent = parent };
            axisNameHeaderTemp.Children = new List<object>();
            tempChildrenList.Add(axisNameHeaderTemp);

            foreach (IGrouping<int, MaestroParameter> item in AxisParameters.GroupBy(param => param.Group).OrderBy(g => g.Key))
            {
                HeaderDataUnit headerGmasParameterRow = new ParametersExplorerHeader { Name = personality.GetParameterGroup(item.Key), Loaded = true };
                headerGmasParameterRow.Children = new List<object>();
                axisNameHeaderTemp.Children.Add(headerGmasParameterRow);
                (headerGmasParameterRow as IParentContainer).Parent = axisNameHeaderTemp as IParentContainer;
                InsertMaestroGroupToGrid(toolModel, item, headerGmasParameterRow, axisParameters, item.Key, ParametersGroupType.Axis, allowDefault, key);
            }

            return axisParametersKeyValue;
        }

        /// <summary>
        /// Adds rows for one personality group in eNumNumber order. A parameter with ArraySize
        /// above 1 becomes a sub-header with element rows [1] to [ArraySize - 1]; any other
        /// parameter becomes one row. A row takes the uploaded value when the upload has the
        /// parameter in the same shape, takes a default marked IsDefault when allowDefault is set,
        /// and is omitted otherwise. An uploaded value that the row type's TypeConverter rejects is
        /// logged, and the row is still added with its value unset.
        /// </summary>
        private static void InsertMaestroGroupToGrid(ParametersExplorerModel toolModel, IEnumerable<MaestroParameter> parameters, HeaderDataUnit parametersHeaderUnit,
            GroupTypeAndParametersContainer groupTypeAndParametersContainer, int groupNumber, ParametersGroupType maestroParameterType, bool allowDefault, string parentName)
        {
            var log = Common.Logging.LogManager.GetLogger(typeof(CommonFunctions));
            foreach (MaestroParameter item in parameters.OrderBy(p => p.eNumNumber))
            {
                if (item.ArraySize > 1)
                {
                    // arraySize
                    if (groupTypeAndParametersContainer.Parameters.TryGetValue(item.ParameterName, out UploadedParameterBase uploadedparam) && uploadedparam.IsArray)
                    {
                        // if has uploaded data
                        UploadedParameterArray arrayUploadedParam = uploadedparam as UploadedParameterArray;
                        HeaderDataUnit headerGmasParameterRow = new ParametersExplorerHeader { Name = uploadedparam.ParameterName, Loaded = true };
                        headerGmasParameterRow.Children = new List<object>();
                        parametersHeaderUnit.Children.Add(headerGmasParameterRow);
                        (headerGmasParameterRow as IParentContainer).Parent = parametersHeaderUnit as IParentContainer;
                        // Example: ArraySize 5 gives rows [1] to [4]. An index missing from the
                        // upload gets a default row only with allowDefault; otherwise the array
                        // shows a gap at that index.
                        for (int i = 1; i < item.ArraySize; i++)
                        {
                            GmasRow gmr = new GmasRow(item.ValueType == "0", item.Min)
                            {
                                Name = item.ParameterName + "[" + i + "]",
                                Description = item.Description,
                                ParameterNumber = item.eNumNumber,
                                GmasParameterType = maestroParameterType,
                                ArrIndex = i,
                                IsReadOnly = item.IsReadOnlyParameter,
                                Min = item.Min,
                                Max = item.Max,
                                DefaultValue = item.Default,
                                ParameterName = item.ParameterName,
                                ParentName = parentName,
                                DisplayType = item.ValueType == "0" ? item.Display : DisplayType.Dec,
                            };

                            // The converter for the row's ParameterType checks the stored string
                            // before it is assigned, so a value such as "abc" on a numeric row is
                            // logged and not shown.
                            TypeConverter converter = TypeDescriptor.GetConverter(gmr.ParameterType);
                            if (arrayUploadedParam.Values.TryGetValue(i, out object parameterObj))
                            {
                                if (converter.IsValid(parameterObj))
                                {
                                    gmr.Value = parameterObj;
                                }
                                else
                                {
                                    log.Error($"Parameter {gmr.Name} value is invalid format ");
                                }

                                headerGmasParameterRow.Children.Add(gmr);
                                (gmr as IParentContainer).Parent = headerGmasParameterRow as IParentContainer;
                            }
                            else if (allowDefault)
                            {
                                // Defaults here are only validated, not converted, unlike the
                                // branch without uploaded data, which converts them for int rows.
                                if (converter.IsValid(item.Default))
                                {
                                    gmr.Value = item.Default;
                                }
                                else
                                {
                                    log.Error($"Parameter {gmr.Name} value is invalid format ");
                                }

                                headerGmasParameterRow.Children.Add(gmr);
                                (gmr as IParentContainer).Parent = headerGmasParameterRow as IParentContainer;
                                gmr.IsDefault = true;
                            }
                        }
                    }
                    else if (allowDefault)
                    {
                        HeaderDataUnit headerGmasParameterRow = new ParametersExplorerHeader { Name = item.ParameterName, Loaded = true };
                        headerGmasParameterRow.Children = new List<object>();
                        parametersHeaderUnit.Children.Add(headerGmasParameterRow);
                        (headerGmasParameterRow as IParentContainer).Parent = parametersHeaderUnit as IParentContainer;
                        // Without uploaded data the default rows are numbered 1 to ArraySize - 1,
                        // like the uploaded branch that starts at 1; both produce ArraySize - 1
                        // rows.
                        for (int i = 1; i < item.ArraySize; i++)
                        {
                            GmasRow gmr = new GmasRow(item.ValueType == "0", item.Min)
                            {
                                Name = item.ParameterName + "[" + i + "]",
                                Description = item.Description,
                                ParameterNumber = item.eNumNumber,
                                GmasParameterType = maestroParameterType,
                                ArrIndex = i,
                                IsReadOnly = item.IsReadOnlyParameter,
                                Min = item.Min,
                                Max = item.Max,
                                DefaultValue = item.Default,
                                ParentName = parentName,
                                ParameterName = item.ParameterName,
                                DisplayType = item.ValueType == "0" ? item.Display : DisplayType.Dec,
                            };
                            // For int rows the default goes through Convert.ToInt32, which throws
                            // if the default can't be converted.
                            object defaultValue = item.Default;
                            if (gmr.ParameterType == typeof(int))
                            {
                                defaultValue = Convert.ToInt32(defaultValue);
                            }

                            gmr.Value = defaultValue;

                            headerGmasParameterRow.Children.Add(gmr);
                            (gmr as IParentContainer).Parent = headerGmasParameterRow as IParentContainer;
                            gmr.IsDefault = true;
                        }
                    }
                }
                else
                {
                    // A parameter uploaded as an array when the personality expects one value
                    // falls through to the default branch, as if it had not been uploaded.
                    if (groupTypeAndParametersContainer.Parameters.TryGetValue(item.ParameterName, out UploadedParameterBase uploadedParam) && !uploadedParam.IsArray)
                    {
                        // if has uploaded data
                        UploadedParameterSingle simpleUploadedParam = uploadedParam as UploadedParameterSingle;
                        GmasRow gmr = new GmasRow(item.ValueType == "0", item.Min)
                        {
                            Name = item.ParameterName,
                            Description = item.Description,
                            ParameterNumber = item.eNumNumber,
                            GmasParameterType = maestroParameterType,
                            ArrIndex = -1,
                            IsReadOnly = item.IsReadOnlyParameter,
                            Min = item.Min,
                            Max = item.Max,
                            DefaultValue = item.Default,
                            ParentName = parentName,
                            ParameterName = item.ParameterName,
                            DisplayType = item.ValueType == "0" ? item.Display : DisplayType.Dec,
                        };
                        TypeConverter converter = TypeDescriptor.GetConverter(gmr.ParameterType);
                        if (converter.IsValid(simpleUploadedParam.Value))
                        {
                            gmr.Value = simpleUploadedParam.Value;
                        }
                        else
                        {
                            log.Error($"Parameter {gmr.Name} value is invalid format ");
                        }
                        // A row with an invalid value is still added, so the parameter stays
                        // visible with no value.
                        parametersHeaderUnit.Children.Add(gmr);
                        (gmr as IParentContainer).Parent = parametersHeaderUnit as IParentContainer;
                    }
                    else if (allowDefault)
                    {
                        GmasRow gmr = new GmasRow(item.ValueType == "0", item.Min)
                        {
                            Name = item.ParameterName,
                            Description = item.Description,
                            ParameterNumber = item.eNumNumber,
                            GmasParameterType = maestroParameterType,
                            ArrIndex = -1,
                            IsReadOnly = item.IsReadOnlyParameter,
                            Min = item.Min,
                            Max = item.Max,
                            DefaultValue = item.Default,
                            ParentName = parentName,
                            ParameterName = item.ParameterName,
                            DisplayType = item.ValueType == "0" ? item.Display : DisplayType.Dec,
                        };
                        object defaultValue = item.Default;
                        if (gmr.ParameterType == typeof(int))
                        {
                            defaultValue = Convert.ToInt32(defaultValue);
                        }

                        gmr.Value = defaultValue;
                        parametersHeaderUnit.Children.Add(gmr);
                        (gmr as IParentContainer).Parent = parametersHeaderUnit as IParentContainer;
                        gmr.IsDefault = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row the same way InsertMaestroGroupToGrid does, but without ParentName or
        /// ParameterName. The value is set only when the row type's converter accepts it; otherwise
        /// the rejection is logged.
        /// </summary>
        private static GmasRow GetRow(ParametersGroupType maestroParameterType, MaestroParameter parameter, object value, string name, int index)
        {
            GmasRow parameterRow = new GmasRow(parameter.ValueType == "0", parameter.Min)
            {
                Name = name,
                Description = parameter.Description,
                ParameterNumber = parameter.eNumNumber,
                GmasParameterType = maestroParameterType,
                ArrIndex = index,
                IsReadOnly = parameter.IsReadOnlyParameter,
                Min = parameter.Min,
                Max = parameter.Max,
                DefaultValue = parameter.Default,
                DisplayType = parameter.ValueType == "0" ? parameter.Display : DisplayType.Dec,
            };

            TypeConverter converter = TypeDescriptor.GetConverter(parameterRow.ParameterType);
            var log = Common.Logging.LogManager.GetLogger(typeof(CommonFunctions));
            if (converter.IsValid(value))
            {
                parameterRow.Value = value;
            }
            else
            {
                log.Error($"Parameter {parameterRow.Name} value is invalid format ");
            }
            return parameterRow;
        }

        /// <summary>
        /// Maps a personality ValueType code to a CLR type: "0" gives long, while "1" and any other
        /// code give double.
        /// </summary>
        private static Type GetType(string valueType)
        {
            switch (valueType)
            {
                case "0": // int
                    return typeof(long);
                case "1": // float
                    return typeof(double);
                default:
                    return typeof(double);
            }
        }

        #endregion

        #region Check Versions

        // supported in 1.1.1.x versions and higher
        public static bool CheckNumVersion(string version)
        {
            string[] splitted = version.Split(new char[] { '.', ' ' });
            int[] nums = new int[4];
            for (int i = 0; i < 4; i++)
            {
                nums[i] = Convert.ToInt32(splitted[i]);
            }

            // Earlier parts decide first: a first part above 1 passes without the later parts
            // being looked at.
            if (nums[0] < 1)
            {
                return false;
            }
            else if (nums[0] == 1)
            {
                if (nums[1] < 1)
                {
                    return false;
                }
                else if (nums[1] == 1)
                {
                    if (nums[2] < 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        #endregion
    }
}
