/*
 * Writes a recording setup into an XML document and reads one back into a model. SaveRecorderSetUp
 * builds a RecordingSetup root element: scalar settings go in attributes, and child sections hold
 * the trigger, the signals per chart, the analyses per chart, the X-axis signal per chart and the
 * chart titles. SerializeSignalSetup writes every signal element. OpenRecorderSetUp reverses this
 * into a caller-supplied RecordingSetup. It picks the metadata type from TargetType and passes
 * that flag through ExtractAnalysisSetupModels, ExtractAnalysisSetupModel and ExtractSignalSetup.
 * The readers accept both the layout written here and an older one (key/int, value/list,
 * attributes), and they repair some old signal names; both public methods return false instead of
 * throwing.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using SyreLio.Core.Base.Strings;

#endregion

namespace SyreLio.Recorder.Action
{
    /// <summary>
    /// Instances keep no fields of their own, so one instance can serve any number of save and open
    /// calls; only the static logger is shared.
    /// </summary>
    public class RecorderSaveUtils
    {
        /// <summary>
        /// The exact name that some older files carry for the signal with index 105;
        /// ExtractSignalSetup matches both values and cuts the name at '[' and trims it, so this
        /// name becomes "Speed Error".
        /// </summary>
        public const string SPEED_ERROR_OLD_NAME = "Speed Error [cnt/sec]";

        /// <summary>
        /// Per-type logger, written to by SendMessageAndLog.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(RecorderSaveUtils));


        /// <summary>
        /// Appends a RecordingSetup root to doc and replaces its declaration. doc must not already
        /// have a root element, because XDocument allows only one, and a second root makes Add
        /// throw. Any exception, including one from a null member of recordingSetup, is caught and
        /// returns false, and elements added before the failure stay in doc.
        /// </summary>
        public bool SaveRecorderSetUp(RecordingSetup recordingSetup, XDocument doc)
        {
            try
            {
                doc.Declaration = new XDeclaration("1.0",
                  "utf-8",
                    "yes");
                
                
                    // These two sections are kept in locals so they can be filled after the root
                    // is in the tree; the other sections are found again by name through
                    // doc.Element.
                    var triggerSetup = new XElement("TriggerSetup");
                    var chartsNames = new XElement("ChartsNames");

                    // LINQ to XML writes bools and numbers in XML form (bool as lowercase
                    // true/false) and enums by name, which the reader accepts through
                    // Boolean.TryParse, StringHelper and Enum.TryParse. A null FirmwareVersion is
                    // replaced by an empty string because XAttribute rejects a null value.
                    doc.Add(new XElement("RecordingSetup",
                            new XAttribute("docVersion", "1.0"),
                            new XAttribute("TargetType", recordingSetup.TargetType),
                            new XAttribute("FirmwareVersion", string.IsNullOrEmpty(recordingSetup.FirmwareVersion)? string.Empty:recordingSetup.FirmwareVersion),
                            new XAttribute("RecorderGapIndex", recordingSetup.RecorderGapIndex),
                            new XAttribute("RecordingLength", recordingSetup.RecordingLength),
                            new XAttribute("RecordingDisplayTime", recordingSetup.RecordingDisplayTime),
                            new XAttribute("RecordingBufferSize", recordingSetup.RecordingBufferSize),
                            new XAttribute("IsSingleAutoRecording", recordingSetup.IsSingleAutoRecording),
                            triggerSetup,
                            new XElement("SignalData"),
                            new XElement("AnalysisSetupModels"),
                            new XElement("XAxisSignals"),
                            chartsNames));

                    //save the trigger setup
                    if (recordingSetup.TriggerSetup.TargetName != null)
                    {
                        // Skipped when null, because XAttribute cannot hold null; on reading, the
                        // trigger's TargetName is then left as it was.
                        triggerSetup.Add(new XAttribute("TargetName", recordingSetup.TriggerSetup.TargetName));
                    }
                    // OpenRecorderSetUp reads all seven of these attributes without null checks,
                    // so each must be written for the file to open.
                    triggerSetup.Add(new XAttribute("Type", recordingSetup.TriggerSetup.Type),
                                     new XAttribute("SlopeType", recordingSetup.TriggerSetup.SlopeType),
                                     new XAttribute("SlopeTypeGmas", recordingSetup.TriggerSetup.SlopeTypeGmas),
                                     new XAttribute("Low", recordingSetup.TriggerSetup.Low),
                                     new XAttribute("High", recordingSetup.TriggerSetup.High),
                                     new XAttribute("Delay", recordingSetup.TriggerSetup.Delay),
                                     new XAttribute("TrigMode", recordingSetup.TriggerSetup.TrigMode));

                    // A null trigger signal makes SerializeSignalSetup return null, which Add
                    // ignores; TriggerSignal is then absent and reads back as null.
                    triggerSetup.Add(SerializeSignalSetup(recordingSetup.TriggerSetup.TriggerSignal, "TriggerSignal"));
                    //save the signals
                    foreach (KeyValuePair<int, SerializableList<SignalSetup>> dictionary in recordingSetup.SignalData)
                    {
                        // For example, chart key 2 with two signals becomes SignalsOnChart holding
                        // ChartIndex 2 and a Signals element with two SignalSetup children.
                        var signals = new XElement("Signals");

                        // Signals is attached before it is filled; the same element instance is in
                        // the tree, so the children added below still appear in doc.
                        doc.Element("RecordingSetup").Element("SignalData").Add(new XElement("SignalsOnChart",
                                        new XElement("ChartIndex", dictionary.Key),
                                        signals));
                        foreach (SignalSetup signalSetup in dictionary.Value)
                        {
                            // Null entries in the list yield null, which Add drops, so such a list
                            // reads back shorter.
                            signals.Add(SerializeSignalSetup(signalSetup, "SignalSetup"));
                        }
                    }                    

                    //save the analysis
                    foreach (var dictionary in recordingSetup.AnalysisSetupModels)
                    {
                        // Analyses for one chart are wrapped the same way as signals: an
                        // AnalysesOnChart element with ChartIndex and an Analyses child.
                        var analysises = new XElement("Analyses");

                        doc.Element("RecordingSetup").Element("AnalysisSetupModels").Add(
                            new XElement("AnalysesOnChart",
                                        new XElement("ChartIndex", dictionary.Key), analysises));

                        foreach (var analysisSetupModel in dictionary.Value)
                        {
                            // Every field is written as a child element; the reader also accepts
                            // Name and the two include flags as attributes for older files.
                            var analysis = new XElement("AnalysisSetupModel",
                                new XElement("Name", analysisSetupModel.Name),
                                new XElement("IncludeAxisXIntoCollectionOne", analysisSetupModel.IncludeAxisXIntoCollectionOne),
                                new XElement("IncludeAxisXIntoCollectionTwo", analysisSetupModel.IncludeAxisXIntoCollectionTwo),
                                new XElement("HtmlColor", analysisSetupModel.HtmlColor),
                                new XElement("Type", analysisSetupModel.Type),
                                new XElement("Factor", analysisSetupModel.Factor),
                                new XElement("Offset", analysisSetupModel.Offset),
                                new XElement("StartIndex", analysisSetupModel.StartIndex),
                                new XElement("EndIndex", analysisSetupModel.EndIndex));

                            foreach (var signalSetupOne in analysisSetupModel.CollectionOne)
                            {
                                // Each signal becomes its own CollectionOne sibling inside
                                // AnalysisSetupModel, with no wrapper; the reader gathers these by
                                // element-name prefix, in document order.
                                analysis.Add(SerializeSignalSetup(signalSetupOne, "CollectionOne"));
                            }

                            foreach (var signalSetupTwo in analysisSetupModel.CollectionTwo)
                            {
                                analysis.Add(SerializeSignalSetup(signalSetupTwo, "CollectionTwo"));
                            }

                            analysises.Add(analysis);
                        }
                    }

                    // Save X-Axix signals
                    if (recordingSetup.XAxisSignals != null)
                    {
                        // The XAxisSignals section is always created, even when empty, so reading
                        // it always yields a new, possibly empty, dictionary.
                        XElement xAxisSignal = doc.Element("RecordingSetup").Element("XAxisSignals");
                        foreach (var xAxisSignalOnChart in recordingSetup.XAxisSignals)
                        {
                            // Each chart's single X-axis signal is paired with its ChartIndex in
                            // one SignalOnChart element.
                            xAxisSignal.Add(new XElement("SignalOnChart",
                                    new XElement("ChartIndex", xAxisSignalOnChart.Key),
                                    SerializeSignalSetup(xAxisSignalOnChart.Value, "SignalSetup")));
                        }
                    }

                    //Save Chart Titles
                    if (recordingSetup.ChartsNames != null)
                    {
                        foreach (var chartName in recordingSetup.ChartsNames)
                        {
                            // Titles are stored as Index and Name attributes; a null name throws
                            // in XAttribute, and the whole save then returns false.
                            chartsNames.Add(new XElement("Chart",
                                 new XAttribute("Index", chartName.Key),
                                 new XAttribute("Name", chartName.Value)));
                        }
                    }

                
                // Reached only after every section has been written.
                return true;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves the signal setup item
        /// </summary>
        private static XElement SerializeSignalSetup(SignalSetupBase item, string elementName)
        {
            // Returning null lets callers pass the result straight to Add, which ignores null
            // content.
            if (item == null)
            {
                return null;
            }

            // Name and HtmlColor are written for every SignalSetupBase; the rest only for
            // SignalSetup.
            var result = new XElement(elementName,
                   new XElement("Name", item.Name),
                   new XElement("HtmlColor", item.HtmlColor));
            // Any other SignalSetupBase subtype is written with just these two fields, while
            // reading always produces SignalSetup.
            if (item is SignalSetup)
            {
                var ssItem = (item as SignalSetup);
                // A null value here gives an empty element; on reading, an empty TargetName comes
                // back as an empty string, and an empty AxisOrSocketIndex comes back as null.
                result.Add(new XElement("DeveloperID", ssItem.DeveloperID));
                result.Add(new XElement("TargetName", ssItem.TargetName));
                result.Add(new XElement("AxisOrSocketIndex", ssItem.AxisOrSocketIndex));

                if (ssItem.MetaData != null)
                {
                    // SignalType and SignalSize are stored under VectorType and VectorSize, and
                    // the two related flags as "1" or "0", which the reader compares with "1".
                    XElement signalMetaData = new XElement("MetaData",
                        new XElement("SignalIndex", ssItem.MetaData.SignalIndex),
                        new XElement("VectorType", ssItem.MetaData.SignalType),
                        new XElement("VectorSize", ssItem.MetaData.SignalSize),
                        new XElement("Name", ssItem.MetaData.Name),
                        new XElement("NameGroup", ssItem.MetaData.NameGroup),
                        new XElement("NameUser", ssItem.MetaData.NameUser),
                        new XElement("NameUnit", ssItem.MetaData.NameUnit),
                        new XElement("BaseName", ssItem.MetaData.BaseName),
                        new XElement("Cat", ssItem.MetaData.Cat),
                        new XElement("AxisRelated", ssItem.MetaData.AxisRelated ? "1" : "0"),
                        new XElement("SocketRelated", ssItem.MetaData.SocketRelated ? "1" : "0"));
                    // Extended fields are appended only when the metadata is a SignalMetaDataEx,
                    // and they are written through ToString; the reader reads them only when the
                    // target is Maestro.
                    var metaDataEx = ssItem.MetaData as SignalMetaDataEx;
                    if (metaDataEx != null)
                    {
                        signalMetaData.Add(new XElement("InAxes", metaDataEx.InAxes.ToString()),
                                            new XElement("InGroup", metaDataEx.InGroup.ToString()),
                                            new XElement("InIO", metaDataEx.InIO.ToString()),
                                            new XElement("IndexAxisOrGroup", metaDataEx.IndexAxisOrGroup),
                                            new XElement("Protocols", metaDataEx.Protocols));
                    }

                    result.Add(signalMetaData);
                }

                if (ssItem.PIData != null)
                {
                    // All ten fields are written; the reader requires every one of them except
                    // Value.
                    result.Add(new XElement("PIData",
                        new XElement("Alias", ssItem.PIData.Alias),
                        new XElement("BitOfsset", ssItem.PIData.BitOfsset),
                        new XElement("BitSize", ssItem.PIData.BitSize),
                        new XElement("DataType", ssItem.PIData.DataType),
                        new XElement("Index", ssItem.PIData.Index),
                        new XElement("InOutType", ssItem.PIData.InOutType),
                        new XElement("Name", ssItem.PIData.Name),
                        new XElement("SubIndex", ssItem.PIData.SubIndex),
                        new XElement("Value", ssItem.PIData.Value),
                        new XElement("VarOffset", ssItem.PIData.VarOffset)));
                }

            }

            return result;
        }

        /// <summary>
        /// Adds one analysis list per chart to recordingSetup.AnalysisSetupModels, which must
        /// already exist. The AnalysisSetupModels section must be present, and each child node is
        /// cast to XElement by the foreach, so a comment or text node there throws;
        /// OpenRecorderSetUp turns that into false.
        /// </summary>
        private void ExtractAnalysisSetupModels(RecordingSetup recordingSetup, XElement rootElement, bool isMaestro)
        {
            foreach (XElement dic in rootElement.Element("AnalysisSetupModels").Nodes())
            {
                int key;

                if (dic.Element("ChartIndex") != null)
                {
                    // A ChartIndex that is not an integer leaves key at 0, because TryParse sets
                    // it to 0 on failure.
                    int.TryParse(dic.Element("ChartIndex").Value, out key);
                }
                else // Old xml format
                {
                    // The older layout stores the chart key as key/int, and Convert.ToInt32 throws
                    // if that text is not a number.
                    key = Convert.ToInt32(dic.Element("key").Element("int").Value);
                }

                SerializableList<AnalysisSetupModel> analysesSetup = new SerializableList<AnalysisSetupModel>();

                if (dic.Element("Analyses") != null)
                {
                    foreach (XElement analysisSetup in dic.Element("Analyses").Nodes())
                    {

                        analysesSetup.Add(ExtractAnalysisSetupModel(analysisSetup, isMaestro));
                    }
                }
                else // Old Format
                {
                    // In the older layout each child of value/list wraps one AnalysisSetupModel
                    // element.
                    foreach (XElement list in dic.Element("value").Element("list").Nodes())
                    {

                        analysesSetup.Add(ExtractAnalysisSetupModel(list.Element("AnalysisSetupModel"), isMaestro));
                    }
                }
                // A new list is created per entry, so charts never share a list instance.
                recordingSetup.AnalysisSetupModels.Add(key, analysesSetup);
            }
        }

        /// <summary>
        /// HtmlColor, StartIndex, EndIndex, Type and Factor must be child elements; Name and the
        /// two include flags fall back to attributes of the same name. Convert.ToInt32 and
        /// Convert.ToBoolean throw on text that is not a number or true/false.
        /// </summary>
        private AnalysisSetupModel ExtractAnalysisSetupModel(XElement analysisSetup, bool isMaestro)
        {
            AnalysisSetupModel analsisSetupModel = new AnalysisSetupModel
            {
                HtmlColor = analysisSetup.Element("HtmlColor").Value,
                StartIndex = Convert.ToInt32(analysisSetup.Element("StartIndex").Value),
                EndIndex = Convert.ToInt32(analysisSetup.Element("EndIndex").Value),
                Name = (analysisSetup.Element("Name") == null) ? analysisSetup.Attribute("Name").Value : analysisSetup.Element("Name").Value
            };

            if (analysisSetup.Element("IncludeAxisXIntoCollectionOne") == null)
            {
                analsisSetupModel.IncludeAxisXIntoCollectionOne = Convert.ToBoolean(analysisSetup.Attribute("IncludeAxisXIntoCollectionOne").Value);
            }
            else
            {
                analsisSetupModel.IncludeAxisXIntoCollectionOne = Convert.ToBoolean(analysisSetup.Element("IncludeAxisXIntoCollectionOne").Value);
            }

            if (analysisSetup.Element("IncludeAxisXIntoCollectionTwo") == null)
            {
                analsisSetupModel.IncludeAxisXIntoCollectionTwo = Convert.ToBoolean(analysisSetup.Attribute("IncludeAxisXIntoCollectionTwo").Value);
            }
            else
            {
                analsisSetupModel.IncludeAxisXIntoCollectionTwo = Convert.ToBoolean(analysisSetup.Element("IncludeAxisXIntoCollectionTwo").Value);
            }

            AnalysisType aT;
            // An unknown type name leaves Type at the model's default.
            if (Enum.TryParse(analysisSetup.Element("Type").Value, out aT))
            {
                analsisSetupModel.Type = aT;
            }

            double d;
            // Factor is changed only when the text parses as a double; otherwise the model's
            // default stays.
            if (StringHelper.TryParseDouble(analysisSetup.Element("Factor").Value, out d))
            {
                analsisSetupModel.Factor = d;
            }
            // For compatibility with old reports -
            if ((analysisSetup.Element("Offset") != null) && StringHelper.TryParseDouble(analysisSetup.Element("Offset").Value, out d))
            {
                analsisSetupModel.Offset = d;
            }

            // The prefix match counts every element whose name begins with CollectionOne, and the
            // order of the file is kept.
            foreach (var sso in analysisSetup.Elements().Where(x => x.Name.ToString().StartsWith("CollectionOne")))
            {
                analsisSetupModel.CollectionOne.Add(ExtractSignalSetup(sso, isMaestro));
            }

            foreach (var sso in analysisSetup.Elements().Where(x => x.Name.ToString().StartsWith("CollectionTwo")))
            {
                analsisSetupModel.CollectionTwo.Add(ExtractSignalSetup(sso, isMaestro));
            }

            return analsisSetupModel;
        }

        private SignalSetup ExtractSignalSetup(XElement signalSetup, bool isMaestro)
        {
            // Lets callers pass Element(...) results directly; for example, a missing
            // TriggerSignal yields a null trigger signal.
            if (signalSetup == null)
            {
                return null;
            }

            // HtmlColor is required. Name is read from an element or an attribute. TargetName
            // comes from an element, then an attribute, else null. DeveloperID is 0 when absent
            // and throws on non-numeric text.
            var retVal = new SignalSetup
            {
                HtmlColor = signalSetup.Element("HtmlColor").Value,
                Name = (signalSetup.Element("Name") == null) ? signalSetup.Attribute("Name").Value : signalSetup.Element("Name").Value,
                TargetName = (signalSetup.Element("TargetName") == null) ?
                    ((signalSetup.Attribute("TargetName") == null) ? null : signalSetup.Attribute("TargetName").Value)
                                                                          : signalSetup.Element("TargetName").Value,
                DeveloperID = (signalSetup.Element("DeveloperID") == null) ? 0 : Convert.ToInt32(signalSetup.Element("DeveloperID").Value)
            };

            // Get signal's group\axis\socket if expected
            XElement axisOrSocketIndex = signalSetup.Element("AxisOrSocketIndex");
            // A missing or empty element (the writer emits an empty one for null) gives null;
            // otherwise the text must be a non-negative integer, or Convert.ToUInt32 throws.
            if (axisOrSocketIndex != null && !(string.IsNullOrEmpty(axisOrSocketIndex.Value)))
            {
                retVal.AxisOrSocketIndex = Convert.ToUInt32(axisOrSocketIndex.Value);
            }
            else
            {
                retVal.AxisOrSocketIndex = null;
            }

            // Get metadata
            var signalMetadata = signalSetup.Element("MetaData");

            if (signalMetadata != null)
            {
                SignalMetaData metaData;

                // The Maestro flag comes from the target type in OpenRecorderSetUp and selects the
                // extended metadata class, which carries the extra fields read below.
                if (isMaestro)
                {
                    var SignalMetaDataExNet = new SignalMetaDataEx();
                    int value;

                    if (signalMetadata.Element("InAxes") != null)
                    {
                        // Convert.ToBoolean accepts only true/false text, in any case, and throws
                        // on anything else.
                        SignalMetaDataExNet.InAxes = Convert.ToBoolean(signalMetadata.Element("InAxes").Value);
                    }

                    if (signalMetadata.Element("InGroup") != null)
                    {
                        SignalMetaDataExNet.InGroup = Convert.ToBoolean(signalMetadata.Element("InGroup").Value);
                    }

                    if (signalMetadata.Element("InIO") != null)
                    {
                        bool bInIO;
                        // InIO accepts either a boolean word or an integer, where any non-zero
                        // value means true: "True" gives true, "1" gives true, "0" gives false.
                        // Other text leaves the default.
                        if (Boolean.TryParse(signalMetadata.Element("InIO").Value, out bInIO))
                        {
                            SignalMetaDataExNet.InIO = bInIO;
                        }
                        else if (int.TryParse(signalMetadata.Element("InIO").Value, out value))
                        {
                            SignalMetaDataExNet.InIO = Convert.ToBoolean(value);
                        }
                    }

                    // In this branch Cat must be present, since its Value is read without a null
                    // check; in the non-Maestro branch Cat is optional.
                    if (int.TryParse(signalMetadata.Element("Cat").Value, out value))
                    {
                        SignalMetaDataExNet.Cat = value;
                    }

                    if (signalMetadata.Element("IndexAxisOrGroup") != null)
                    {
                        if (int.TryParse(signalMetadata.Element("IndexAxisOrGroup").Value, out value))
                        {
                            SignalMetaDataExNet.IndexAxisOrGroup = value;
                        }
                    }

                    if (signalMetadata.Element("Protocols") != null)
                    {
                        if (int.TryParse(signalMetadata.Element("Protocols").Value, out value))
                        {
                            // Protocols is parsed as an int and then stored as a uint.
                            SignalMetaDataExNet.Protocols = (uint)value;
                        }
                    }
                    metaData = SignalMetaDataExNet;
                }
                else
                {
                    // The plain metadata class takes Cat only when the element exists and parses.
                    metaData = new SignalMetaData();
                    int cat;
                    if (signalMetadata.Element("Cat") != null && int.TryParse(signalMetadata.Element("Cat").Value, out cat))
                    {
                        metaData.Cat = cat;
                    }
                }

                // Name, NameGroup and NameUser are required; BaseName and NameUnit are optional.
                metaData.Name = signalMetadata.Element("Name").Value;
                metaData.NameGroup = signalMetadata.Element("NameGroup").Value;
                metaData.NameUser = signalMetadata.Element("NameUser").Value;
                if (signalMetadata.Element("BaseName") != null)
                {
                    metaData.BaseName = signalMetadata.Element("BaseName").Value;
                }
                if (signalMetadata.Element("NameUnit") != null)
                {
                    metaData.NameUnit = signalMetadata.Element("NameUnit").Value;
                }

                // Worked case for a file with no BaseName: Name "Position CNT" with NameUnit "cnt"
                // gives BaseName "Position", and Name becomes "Position cnt", copied to the signal
                // as well. With an empty NameUnit, BaseName simply equals Name and the names stay
                // as they are.
                if (string.IsNullOrEmpty(metaData.BaseName))
                {
                    //This is for backward compatibility. The BaseName was missing in matadata
                    metaData.BaseName = metaData.Name;
                    if (!String.IsNullOrEmpty(metaData.NameUnit))
                    {
                        // IndexOf finds the first occurrence of the suffix text, so a name that
                        // contains " CNT" earlier is cut at that earlier point.
                        if (metaData.Name.EndsWith(" CNT"))
                        {
                            metaData.BaseName = metaData.Name.Substring(0, metaData.Name.IndexOf(" CNT"));
                        }
                        else if (metaData.Name.EndsWith(" UU"))
                        {
                            metaData.BaseName = metaData.Name.Substring(0, metaData.Name.IndexOf(" UU"));
                        }

                        metaData.Name = metaData.BaseName + " " + metaData.NameUnit;
                        retVal.Name = metaData.Name;
                    }
                }
                int i;
                // SignalIndex must be present. The name repair below runs only after a successful
                // parse, because it depends on the parsed index.
                if (int.TryParse(signalMetadata.Element("SignalIndex").Value, out i))
                {
                    metaData.SignalIndex = i;
                    // For backward compatibility, fix a bug in the name
                    if (metaData.SignalIndex == 105 && metaData.Name == SPEED_ERROR_OLD_NAME)
                    {
                        // For "Speed Error [cnt/sec]", Split gives "Speed Error " and Trim gives
                        // "Speed Error"; the signal's own Name is kept in step.
                        metaData.Name = metaData.Name.Split('[')[0].Trim();
                        retVal.Name = metaData.Name;
                    }
                }
                // VectorType and VectorSize map back to SignalType and SignalSize, matching the
                // element names that SerializeSignalSetup uses.
                if (int.TryParse(signalMetadata.Element("VectorType").Value, out i))
                {
                    metaData.SignalType = i;
                }
                if (int.TryParse(signalMetadata.Element("VectorSize").Value, out i))
                {
                    metaData.SignalSize = i;
                }

                if (signalMetadata.Element("AxisRelated") != null)
                {
                    // Only the exact text "1" means true; any other text means false, and an
                    // absent element keeps the default.
                    metaData.AxisRelated = signalMetadata.Element("AxisRelated").Value.Equals("1");
                }
                if (signalMetadata.Element("SocketRelated") != null)
                {
                    metaData.SocketRelated = signalMetadata.Element("SocketRelated").Value.Equals("1");
                }

                // Assigned only when a MetaData element exists; otherwise the new SignalSetup
                // keeps its own default metadata.
                retVal.MetaData = metaData;
            }
            //Get PIData
            XElement piData = signalSetup.Element("PIData");

            if (piData != null)
            {
                // Every PIData field except Value is required. Index and SubIndex must be integers
                // and VarOffset a non-negative integer, or Convert throws.
                var variableGallerexPiEx = new VariableGallerexPIEx
                {
                    Alias = (piData.Element("Alias").Value),
                    BitOfsset = (piData.Element("BitOfsset").Value),
                    BitSize = (piData.Element("BitSize").Value),
                    DataType = piData.Element("DataType").Value,
                    Index = Convert.ToInt32(piData.Element("Index").Value),
                    Name = (piData.Element("Name").Value),
                    SubIndex = Convert.ToInt32(piData.Element("SubIndex").Value),
                    VarOffset = Convert.ToUInt32(piData.Element("VarOffset").Value)
                };

                if (piData.Element("Value") != null)
                {
                    variableGallerexPiEx.Value = piData.Element("Value").Value;
                }

                InOutputTypeEnum inOutType;
                // An unknown InOutType name leaves the default.
                if (Enum.TryParse(piData.Element("InOutType").Value, out inOutType))
                {
                    variableGallerexPiEx.InOutType = inOutType;
                }

                retVal.PIData = variableGallerexPiEx;
            }
            return retVal;
        }

        /// <summary>
        /// Fills an existing recordingSetup and returns true on success. TriggerSetup, SignalData
        /// and AnalysisSetupModels must already be non-null, because they are written into or added
        /// to, while XAxisSignals and ChartsNames are replaced with new collections when their
        /// sections exist. Any exception returns false and leaves recordingSetup partly filled.
        /// </summary>
        public bool OpenRecorderSetUp(RecordingSetup recordingSetup, XDocument doc)
        {
            try
            {
                var recordingSetupElement = doc.Element("RecordingSetup");


                // MERCURY is used only when the attribute is absent. If the attribute is present
                // but not a known name, Enum.TryParse resets targetType to the enum's zero value,
                // so the flag below uses that value while recordingSetup.TargetType stays
                // unchanged.
                TargetType targetType = TargetType.MERCURY;
                if (recordingSetupElement.Attribute("TargetType") != null)
                {
                    if (Enum.TryParse(recordingSetupElement.Attribute("TargetType").Value, out targetType))
                        recordingSetup.TargetType = targetType;
                }
                // This single flag decides for every signal below whether its metadata is built as
                // SignalMetaDataEx.
                bool isMaestro = TargetModel.IsMaestro(targetType);

                if (recordingSetupElement.Attribute("FirmwareVersion") != null)
                    recordingSetup.FirmwareVersion = recordingSetupElement.Attribute("FirmwareVersion").Value;

                int opVal;
                // RecorderGapIndex and RecordingLength are read without null checks, so both
                // attributes must exist; text that is not a number keeps the earlier value.
                if (Int32.TryParse(recordingSetupElement.Attribute("RecorderGapIndex").Value, out opVal))
                    recordingSetup.RecorderGapIndex = opVal;

                if (Int32.TryParse(recordingSetupElement.Attribute("RecordingLength").Value, out opVal))
                    recordingSetup.RecordingLength = opVal;

                double dispalyTime;

                if (recordingSetupElement.Attribute("RecordingDisplayTime") != null && StringHelper.TryParseDouble(recordingSetupElement.Attribute("RecordingDisplayTime").Value, out dispalyTime))
                {
                    // The flag is true only while this one assignment runs, and it is cleared
                    // right after, so other writes to RecordingDisplayTime see it false.
                    recordingSetup.SetDisplayTimeFromUtils = true;
                    recordingSetup.RecordingDisplayTime = dispalyTime;
                    recordingSetup.SetDisplayTimeFromUtils = false;
                }

                double bufferSize;
                if (recordingSetupElement.Attribute("RecordingBufferSize") != null && StringHelper.TryParseDouble(recordingSetupElement.Attribute("RecordingBufferSize").Value, out bufferSize))
                    recordingSetup.RecordingBufferSize = bufferSize;

                bool isSingleAutoRecording;
                if (recordingSetupElement.Attribute("IsSingleAutoRecording") != null && Boolean.TryParse(recordingSetupElement.Attribute("IsSingleAutoRecording").Value, out isSingleAutoRecording))
                    recordingSetup.IsSingleAutoRecording = isSingleAutoRecording;

                // Extract the Trigger 
                if (recordingSetupElement.Element("TriggerSetup") != null)            
                {                
                    XElement triggerSetup = recordingSetupElement.Element("TriggerSetup");

                    if (triggerSetup.Attribute("TargetName") != null)
                        recordingSetup.TriggerSetup.TargetName = triggerSetup.Attribute("TargetName").Value;

                    DraleLix.Common.EASComponents.Recording.TriggerSetupType triggerType;
                    // Type, SlopeType, SlopeTypeGmas and TrigMode are required attributes; an
                    // unknown name keeps the trigger's existing value.
                    if (Enum.TryParse(triggerSetup.Attribute("Type").Value, out triggerType))
                        recordingSetup.TriggerSetup.Type = triggerType;

                    TriggerSlope triggerSlopeType;
                    if (Enum.TryParse(triggerSetup.Attribute("SlopeType").Value, out triggerSlopeType))
                        recordingSetup.TriggerSetup.SlopeType = triggerSlopeType;

                    TriggerSlopeGmas triggerSlopeTypeGmas;
                    if (Enum.TryParse(triggerSetup.Attribute("SlopeTypeGmas").Value, out triggerSlopeTypeGmas))
                        recordingSetup.TriggerSetup.SlopeTypeGmas = triggerSlopeTypeGmas;

                    recordingSetup.TriggerSetup.Low = StringHelper.ParseDouble(triggerSetup.Attribute("Low").Value);
                    recordingSetup.TriggerSetup.High = StringHelper.ParseDouble(triggerSetup.Attribute("High").Value);
                    // Delay must be integer text, or Convert.ToInt32 throws and the open fails.
                    recordingSetup.TriggerSetup.Delay = Convert.ToInt32(triggerSetup.Attribute("Delay").Value);

                    TriggerMode triggerMode;
                    if (Enum.TryParse(triggerSetup.Attribute("TrigMode").Value, out triggerMode))
                        recordingSetup.TriggerSetup.TrigMode = triggerMode;
                    
                    // A missing TriggerSignal element yields null through ExtractSignalSetup.
                    recordingSetup.TriggerSetup.TriggerSignal = this.ExtractSignalSetup(triggerSetup.Element("TriggerSignal"), isMaestro);
                }

                // Extract the Signal Data collection
                foreach (XElement signalDataDictionary in recordingSetupElement.Element("SignalData").Nodes())
                {

                    int key;
                    if (signalDataDictionary.Element("ChartIndex") != null)
                    {
                        // A ChartIndex that cannot be parsed gives key 0.
                        Int32.TryParse(signalDataDictionary.Element("ChartIndex").Value, out key);
                    }
                    else // Old xml format
                    {
                        key = Convert.ToInt32(signalDataDictionary.Element("key").Element("int").Value);
                    }

                    // A new list is created for each chart entry, even when that chart has no
                    // signals.
                    var signalSetups = new SerializableList<SignalSetup>();

                    if (signalDataDictionary.Element("Signals") != null)
                    {
                        foreach (XElement signalSetup in signalDataDictionary.Element("Signals").Nodes())
                        {
                            signalSetups.Add(this.ExtractSignalSetup(signalSetup, isMaestro));
                        }
                    }
                    else // Old Xml format
                    {
                        // In the older layout each list child wraps one SignalSetup element.
                        foreach (XElement list in signalDataDictionary.Element("value").Element("list").Nodes())
                        {
                            signalSetups.Add(
                                this.ExtractSignalSetup(list.Element("SignalSetup"), isMaestro));
                        }
                    }
                    recordingSetup.SignalData.Add(key, signalSetups);
                }

                // Sections are found by name, so their order in the file does not matter.
                ExtractAnalysisSetupModels(recordingSetup, recordingSetupElement, isMaestro);

                // Extract X-Asix signals if exist
                if (recordingSetupElement.Element("XAxisSignals") != null)
                {
                    // Replaces any existing dictionary: an empty section gives an empty
                    // dictionary, while a missing section leaves the old one in place.
                    recordingSetup.XAxisSignals = new SerializableDictionary<int, SignalSetupBase>();
                    foreach (XElement signalDataDictionary in recordingSetupElement.Element("XAxisSignals").Nodes())
                    {
                        int key;

                        if (signalDataDictionary.Element("ChartIndex") != null)
                        {
                            Int32.TryParse(signalDataDictionary.Element("ChartIndex").Value, out key);
                        }
                        else // Old xml format
                        {
                            key = Convert.ToInt32(signalDataDictionary.Element("key").Element("int").Value);
                        }

                        if (signalDataDictionary.Element("SignalSetup") != null)
                        {
                            // Both layouts store one signal per chart; only its parent element
                            // differs.
                            recordingSetup.XAxisSignals.Add(key, ExtractSignalSetup(signalDataDictionary.Element("SignalSetup"), isMaestro));
                        }
                        else // Old Xml format
                        {
                            recordingSetup.XAxisSignals.Add(key, ExtractSignalSetup(signalDataDictionary.Element("value").Element("SignalSetup"), isMaestro));
                        }
                    }
                }

                // Extract Chart Titles if exist
                if (recordingSetupElement.Element("ChartsNames") != null)
                {
                    // Replaces any existing titles whenever the section exists.
                    recordingSetup.ChartsNames = new Dictionary<int, string>();
                    foreach (XElement cn in recordingSetupElement.Element("ChartsNames").Nodes())
                    {
                        // Entries without an Index attribute are skipped. Index text that cannot
                        // be parsed maps to key 0, and the indexer keeps the last Name for a
                        // repeated key. Name itself is required.
                        if (cn.Attribute("Index") != null)
                        {
                            int key;
                            Int32.TryParse(cn.Attribute("Index").Value, out key);
                            recordingSetup.ChartsNames[key] = cn.Attribute("Name").Value;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Writes caption and text to the log joined with no separator, then shows only text
        /// through the error dispatcher under a fixed message key.
        /// </summary>
        private void SendMessageAndLog(string caption, string text)
        {
            Log.Error(caption + text);

            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MoutionControlErrorKey, true, "saveConfigurationGeneral" , new string[] { text});

        }
    }
}
