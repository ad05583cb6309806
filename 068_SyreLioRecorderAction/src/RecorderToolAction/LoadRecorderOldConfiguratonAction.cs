/*
 * Reads a legacy recorder configuration XML file and fills a caller-supplied RecordingSetup from
 * it: sampling gap, recording duration, trigger settings and the signals shown on each display.
 * Execute loads the file, reads attributes under Recorder/Drive, resolves the trigger and each
 * SignalSet entry against the signals the RecorderToolModel already offers, and stores copies of
 * matched signals in SignalData under zero-based display indexes. For GMAS-kind targets, names
 * have the form "axis.signal" and are looked up per axis in GmasAxes. Other targets match plain
 * names in SignalSetupDictionary. Signals that cannot be matched are logged one by one and then
 * reported together in a single error message.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Recording;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// The parameterless Execute throws, so callers must use the tuple overload.
    /// </summary>
    public class LoadRecorderOldConfiguratonAction : IActionBaseExt<Tuple<RecorderToolModel, string, RecordingSetup>>
    {
        /// <summary>
        /// Shared logger for trigger and signal lookups that fail and for the fallback to the
        /// default personality.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadRecorderOldConfiguratonAction));

        // resource reader version from old xml file
        private string version;

        /// <summary>
        /// Creates a recordeSetup from old loadfile
        /// </summary>
        /// <param name="param">contains the the recorder tool model,setup name and file path of loaded configuration</param>
        public void Execute(Tuple<RecorderToolModel, string, RecordingSetup> param)
        {
            // Item1 supplies the selected target and the signal catalogues, Item2 the file path,
            // and Item3 the setup that is filled in place; nothing is returned.
            RecorderToolModel recorderModel = param.Item1;
            string loadSetupPath = param.Item2;
            RecordingSetup recordingSetup = param.Item3;
            // Fields are assigned as parsing goes, so if a later parse throws, the fields already
            // set stay set on the caller's setup.
            recordingSetup.TargetType = recorderModel.SelectedTarget.TargetType;

            SignalSetup setup = null;
            XDocument xDoc;
            // DTDs are ignored and the resolver is null, so no external resources are fetched
            // while reading; whitespace-only text nodes are dropped.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true };
            // The reader and its file are disposed as soon as the whole document is in memory.
            using (XmlReader reader = XmlReader.Create(loadSetupPath, readerSettings))
            {
                xDoc = XDocument.Load(reader);
            }
            // Element returns null for a missing node, so a file without Recorder or Drive fails
            // with a NullReferenceException on the next access; nothing here catches it.
            XElement driveElement = xDoc.Element("Recorder").Element("Drive");
            XElement signalSetElement = xDoc.Element("Recorder").Element("Drive").Element("SignalSet");
            // get the resource reader version
            version = driveElement.Attribute("Version").Value;

            // parse gap
            recordingSetup.RecorderGapIndex = Int32.Parse(driveElement.Element("Resolution").Attribute("Value").Value);

            // parse duration
            recordingSetup.loadingFileRecordingDurationIndex = Int32.Parse(driveElement.Element("RecordTime").Attribute("Value").Value);

            // parse trigger delay
            recordingSetup.TriggerSetup.Delay = Int32.Parse(driveElement.Element("DelayText").Attribute("Value").Value.Replace("%", ""));

            // parse trigger high
            recordingSetup.TriggerSetup.High = Double.Parse(driveElement.Element("LevelHigh").Attribute("Value").Value, CultureInfo.InvariantCulture);

            // parse trigger low
            recordingSetup.TriggerSetup.Low = Double.Parse(driveElement.Element("LevelLow").Attribute("Value").Value, CultureInfo.InvariantCulture);

            // parse trigger mode
            recordingSetup.TriggerSetup.TrigMode = ParseTriggerMode(driveElement.Element("ModeIndex").Attribute("Value").Value);

            // parse trigger
            var axisTarget = recorderModel.SelectedTarget;
            // For GMAS targets this is "axis.signal" unless it contains "No Trigger", "Begin
            // Motion" or "Digital inputs"; for other targets it is a plain signal name or one of
            // the special names checked below.
            string triggerName = driveElement.Element("SourceText").Attribute("Value").Value;
            // The same target-kind test appears again in the signal loop; both must agree for the
            // trigger and the signals to be resolved the same way.
            if (recorderModel.SelectedTarget.IsMaestro() || recorderModel.SelectedTarget.TargetType == TargetType.GMASMicroDrive || recorderModel.SelectedTarget.TargetType == TargetType.GMASSlimDrive
                || recorderModel.SelectedTarget.TargetType == TargetType.GMASDrive)
            {
                // Enum.Parse needs a member name or number of TriggerSlopeGmas and throws on
                // anything else; it runs before the trigger type is checked, so the attribute is
                // required even for "No Trigger".
                recordingSetup.TriggerSetup.SlopeTypeGmas = (TriggerSlopeGmas)Enum.Parse(typeof(TriggerSlopeGmas), driveElement.Element("SlopeType").Attribute("Value").Value);
                // Contains is a case-sensitive substring test, so the name only has to include the
                // phrase.
                if (triggerName.Contains("No Trigger"))
                {
                    recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.NoTrigger;
                }
                else
                {
                    string axisName;
                    string signalName;
                    // "Ax1.Velocity" gives axis "Ax1" and signal "Velocity"; a name with no dot or
                    // with two dots throws.
                    ParseGMASSignalName(triggerName, out signalName, out axisName);
                    // First throws when no axis has this name, so an unknown trigger axis aborts
                    // the load, while the signal loop below skips unknown axes.
                    axisTarget = recorderModel.GmasAxes.First(t => t.Key.Name == axisName).Key;
                    if (triggerName.Contains("Begin Motion"))
                    {
                        recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.BeginMotion;
                        // Begin Motion needs no signal, only the axis it applies to.
                        recordingSetup.TriggerSetup.TriggerSignal = null;
                        recordingSetup.TriggerSetup.Target = axisTarget;
                    }
                    else if (triggerName.Contains("Digital inputs"))
                    {
                        // Only the type is set here; TriggerSignal and Target keep the values the
                        // setup already had, and setup stays null.
                        recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.DigitalInput;
                    }
                    else
                    {
                        // SingleOrDefault throws if the axis has two signals with this name.
                        var SignalSetups = recorderModel.GmasAxes.First(t => t.Key == axisTarget).Value.SignalSetups;
                        setup = SignalSetups.SingleOrDefault(s => s.Name == signalName);
                        // Compatibility with resource reader version 2.0.
                        // Some signals with speed unit's names are missing from the Axes SignalSetups collection.
                        // Therefore we'll search in all signals and compare the base names
                        if (setup == null)
                        {
                            // "Velocity CNT" becomes "Velocity", which is then compared with
                            // MetaData.BaseName instead of Name.
                            if (signalName.EndsWith(" CNT"))
                            {
                                signalName = signalName.Substring(0, signalName.IndexOf(" CNT"));
                            }
                            else if (signalName.EndsWith(" UU"))
                            {
                                signalName = signalName.Substring(0, signalName.IndexOf(" UU"));
                            }
                            // axisTarget was taken from GmasAxes, so this lookup finds the same
                            // axis entry again.
                            var signalsInDriver = recorderModel.GmasAxes.SingleOrDefault(s => s.Key == axisTarget).Value.SignalSetups;
                            setup = signalsInDriver.Where(sig => sig.MetaData != null && sig.MetaData.BaseName == signalName).FirstOrDefault();
                        }
                        // setup may still be null here; the type is set to Signal anyway, and the
                        // null is logged after the branches.
                        recordingSetup.TriggerSetup.TriggerSignal = setup;
                        recordingSetup.TriggerSetup.Target = axisTarget;
                        recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.Signal;
                    }
                }
            }
            else
            {
                // FirstOrDefault on the dictionary yields a default pair when nothing matches, and
                // its Value is null, which routes to the special-name checks.
                setup = recorderModel.SignalSetupDictionary.FirstOrDefault(x => x.Value.Name == triggerName).Value;
                if (setup == null)
                {
                    // The special names are only checked when the trigger name matches no catalog
                    // signal.
                    if (triggerName.Contains("Begin Motion"))
                    {
                        recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.BeginMotion;
                        recordingSetup.TriggerSetup.TriggerSignal = null;
                        recordingSetup.TriggerSetup.Target = axisTarget;
                    }
                    else if (triggerName.Contains("Digital Input"))
                    {
                        recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.DigitalInput;
                        int digIndex;
                        // "Digital Input3" leaves "3" and gives index 3; whitespace around the
                        // number is accepted, and a non-numeric remainder leaves 0 because the
                        // TryParse result is ignored.
                        int.TryParse(triggerName.Substring("Digital Input".Length), out digIndex);

                        // A synthetic metadata object is built from the constant offset plus the
                        // parsed index, since digital inputs have no entry in the catalog.
                        DraleLix.GMAS.MMCLibDotNET.Personality.SignalMetaDataEx mmcMetaData =
                            new DraleLix.GMAS.MMCLibDotNET.Personality.SignalMetaDataEx(1001 + digIndex, 0, 0, triggerName);
                        setup = new SignalSetup
                        {
                            MetaData = mmcMetaData,
                            Name = triggerName,
                            Target = axisTarget
                        };
                        // This setup is created here and is not in the catalog, so it has no
                        // PIData or TargetName.
                        recordingSetup.TriggerSetup.TriggerSignal = setup;
                    }
                }
                else
                {
                    // The slope is parsed only when a catalog signal matched; on the other paths
                    // SlopeType keeps its previous value.
                    recordingSetup.TriggerSetup.SlopeType = (TriggerSlope)Enum.Parse(typeof(TriggerSlope), driveElement.Element("SlopeType").Attribute("Value").Value);
                    recordingSetup.TriggerSetup.Type = DraleLix.Common.EASComponents.Recording.TriggerSetupType.Signal;
                    recordingSetup.TriggerSetup.TriggerSignal = setup;
                }
            }

            // setup is null on every path that assigns no signal, including No Trigger, Begin
            // Motion and the GMAS digital input, so those paths log this too.
            if (setup == null)
            {
                log.Error("Cannot find trigger " + recordingSetup.TriggerSetup.Name + " in the signals Personality list");
            }


            // parse signals
            // parse each node's signals
            var notLoadedSignals = new System.Collections.Generic.List<string>();
            // Each child of SignalSet is one signal entry with a Name, a one-based Display and an
            // optional Color attribute.
            foreach (XElement childSignal in signalSetElement.Elements())
            {
                string axisName;
                string signalName;
                // find corresponding signal
                if (recorderModel.SelectedTarget.IsMaestro() || recorderModel.SelectedTarget.TargetType == TargetType.GMASMicroDrive || recorderModel.SelectedTarget.TargetType == TargetType.GMASSlimDrive
                    || recorderModel.SelectedTarget.TargetType == TargetType.GMASDrive)
                {
                    ParseGMASSignalName(childSignal.Attribute("Name").Value, out signalName, out axisName);
                    // SingleOrDefault throws if two axes share the name. A missing axis leaves
                    // setup null, so the signal is reported as not loaded.
                    setup = null;
                    // When no axis matches, the default pair's Key is null, which skips the lookup
                    // below.
                    var signalTarget = recorderModel.GmasAxes.SingleOrDefault(s => s.Key.Name == axisName).Key;
                    if (signalTarget != null)
                    {
                        var SignalSetups = recorderModel.GmasAxes.SingleOrDefault(s => s.Key == signalTarget).Value.SignalSetups;
                        // FirstOrDefault takes the first of any duplicate names here, whereas the
                        // trigger lookup throws on duplicates.
                        setup = SignalSetups.Where(sig => sig.Name == signalName).FirstOrDefault();
                        // Compatibility with resource reader version 2.0.
                        // Some signals with speed unit's names are missing from the Axes SignalSetups collection.
                        // Therefore we'll search in all signals and compare the base names
                        if (setup == null)
                        {
                            // Same suffix fallback as for the trigger: "Torque UU" is compared as
                            // base name "Torque".
                            if (signalName.EndsWith(" CNT"))
                            {
                                signalName = signalName.Substring(0, signalName.IndexOf(" CNT"));
                            }
                            else if (signalName.EndsWith(" UU"))
                            {
                                signalName = signalName.Substring(0, signalName.IndexOf(" UU"));
                            }
                            System.Collections.Generic.List<SignalSetup> signalsInDriver = recorderModel.GmasAxes.SingleOrDefault(s => s.Key == signalTarget).Value.SignalSetups;
                            setup = signalsInDriver.Where(sig => sig.MetaData != null && sig.MetaData.BaseName == signalName).FirstOrDefault();
                        }
                    }
                }
                else
                {
                    // Plain names are matched exactly, case and spacing included.
                    signalName = childSignal.Attribute("Name").Value;
                    // Solve compatibility for motion error
                    if (signalName == "Speed Error [cnt/sec]")
                    {
                        // "Speed Error [cnt/sec]" splits at '[' into "Speed Error " and is trimmed
                        // to "Speed Error"; only this exact string is rewritten.
                        signalName = signalName.Split(new char[] { '[' })[0].Trim();
                    }

                    // A default pair with a null Value means no match, which leads to the
                    // not-loaded branch.
                    setup = recorderModel.SignalSetupDictionary.FirstOrDefault(x => x.Value.Name == signalName).Value;
                }

                // only add existing signals (all loaded signals that don't exist in the personality will generate an exception!
                if (setup != null)
                {
                    // A new SignalSetup is made so that the line colour set below goes on the copy
                    // and not on the catalog entry.
                    SignalSetup newSignalSetup = new SignalSetup
                    {
                        Name = setup.Name,
                        MetaData = setup.MetaData,
                        PIData = setup.PIData,
                        Target = setup.Target,
                        TargetName = setup.TargetName
                    };

                    // Display is one-based in the file: "1" gives key 0 and "3" gives key 2; a
                    // missing Display attribute throws.
                    int displayId = Int32.Parse(childSignal.Attribute("Display").Value) - 1;
                    // parse color
                    Color color = Color.Black;
                    // Without a Color attribute the line stays black.
                    if (childSignal.Attribute("Color") != null)
                    {
                        string colorString = childSignal.Attribute("Color").Value;
                        uint colorInt;
                        // The text is tried as hex first, and its top byte becomes the alpha
                        // channel of the colour; text that is not hex is treated as a colour name.
                        if (UInt32.TryParse(colorString, NumberStyles.HexNumber, null, out colorInt))
                        {
                            // hex number (i.e. dec 16580575 == r 253, g 26, b 31)
                            color = Color.FromArgb((int)colorInt);
                        }
                        else
                        {
                            // predefined or named color (i.e. red)
                            color = Color.FromName(colorString);
                        }
                    }
                    newSignalSetup.LineColor = color;
                    // add signal to the displays
                    SerializableList<SignalSetup> displaySignals;
                    // A display list is created the first time a display index appears, and
                    // signals are appended in file order.
                    if (!recordingSetup.SignalData.TryGetValue(displayId, out displaySignals))
                    {
                        displaySignals = new SerializableList<SignalSetup>();
                        recordingSetup.SignalData.Add(displayId, displaySignals);
                    }
                    displaySignals.Add(newSignalSetup);
                }
                else
                {
                    // The raw file name is logged and kept, not the name after suffix stripping or
                    // bracket trimming.
                    log.Error("Cannot find signal " + childSignal.Attribute("Name").Value + " in the signals Personality list");
                    notLoadedSignals.Add(childSignal.Attribute("Name").Value);
                }
            }

            // All unmatched names go into one message, one per line, and the resource key depends
            // on whether the model is GMAS.
            if (notLoadedSignals.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var signalName in notLoadedSignals)
                {
                    sb.AppendLine(signalName);
                }
                string notMatchError = recorderModel.IsGmas ? "recorderSignalsGMASNotMatch" : "recorderSignalsNotMatch";
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERROR, false, notMatchError, sb.ToString());
            }
        }

        /// <summary>
        /// Turns "R,G,B" or a colour name into an HTML colour string: "255,0,128" gives "#FF0080".
        /// A list that does not have exactly three parts, a number that does not parse or a value
        /// above 255 all give the HTML form of Blue.
        /// </summary>
        private string ParseColorFromString(string colorString)
        {
            Color color;
            try
            {
                // try to parse a list of 3 numbers, separated with ","
                if (colorString.Contains(","))
                {
                    string[] colorStringArray = colorString.Split(new char[] { ',' });
                    if (colorStringArray.Length != 3)
                    {
                        color = Color.Blue;
                    }
                    else
                    {
                        int red = Int32.Parse(colorStringArray[0]);
                        int blue = Int32.Parse(colorStringArray[1]);
                        int green = Int32.Parse(colorStringArray[2]);
                        color = Color.FromArgb(red, blue, green);
                    }
                }
                // try to parse a color name
                else
                {
                    color = Color.FromName(colorString);
                }
            }
            catch (Exception)
            {
                //set blue as default
                color = Color.Blue;
            }
            return System.Drawing.ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// Maps the stored mode index: "0" gives Normal, "1" and "2" give Single, and any other
        /// text gives Normal.
        /// </summary>
        private TriggerMode ParseTriggerMode(string triggerMode)
        {
            switch (triggerMode)
            {
                case "0":
                    return TriggerMode.Normal;

                case "2":
                    return TriggerMode.Single;

                case "1":
                    return TriggerMode.Single;
            }
            return TriggerMode.Normal;
        }

        /// <summary>
        /// Finds signal metadata by name in the personality for the target's device type and the
        /// file's version. Motion targets search the Maestro recorder signals, Recorder targets
        /// always give null, and other types are cast to the drive personality. Any exception,
        /// including a failed cast, returns null, and a name that is not found also gives null
        /// through the default pair.
        /// </summary>
        private DraleLix.Common.EASComponents.Personality.SignalMetaData GetSignalMetaDataFromSignalName(TargetModel target, string signalName)
        {
            try
            {
                DraleLix.Common.EASComponents.Personality.DeviceType type = target.GetTargetDeviceType();
                // Get the resource reader version of the selected personality
                var personality = PersonalitiesRepository.Instance.GetPersonality(type, version);
                if (personality == null)
                {
                    // When that version is not available, the default personality for the device
                    // type is used instead.
                    log.Warn("Personality version= " + version + "not found, loading default Personality");
                    personality = PersonalitiesRepository.Instance.GetDefaultPersonality(type);
                }

                DraleLix.Common.EASComponents.Personality.SignalMetaData signal = null;
                switch (type)
                {
                    case DraleLix.Common.EASComponents.Personality.DeviceType.Motion:
                        var signals = ((MaestroPersonality)personality).MaestroRecorderSignals.SignalMetaDataDictionary;

                        var keyValuePair = signals.Where(sig => sig.Value.Name == signalName).FirstOrDefault();
                        signal = keyValuePair.Value;
                        break;
                    case DraleLix.Common.EASComponents.Personality.DeviceType.Recorder:
                        break;
                    default:
                        // drive
                        var driveSignals = ((DraleLix.Drive.EASComponents.Personality.DrivePersonalityModel)personality).SignalsMetaData;
                        signal = driveSignals.Where(sig => sig.Value.Name == signalName).FirstOrDefault().Value;
                        break;
                }
                return signal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Splits at the first dot, so "Ax1.Pos" looks up "Pos", and then searches by that name;
        /// text without a dot throws with the resource message.
        /// </summary>
        private DraleLix.Common.EASComponents.Personality.SignalMetaData GetGMASSignalMetaDataFromSignalName(TargetModel target, string axisWithSignalName)
        {
            int index = axisWithSignalName.IndexOf('.');
            if (index == -1)
            {
                throw new Exception(String.Format(Properties.Resources.AxisNotInRightFormat, axisWithSignalName));
            }
            var axisName = axisWithSignalName.Substring(0, index);
            string signalName = axisWithSignalName.Substring(index + 1);
            return GetSignalMetaDataFromSignalName(target, signalName);
        }

        /// <summary>
        /// Fills a new collection with the drive targets under the named target, returns the first
        /// one whose name matches exactly, and throws with both names when none does.
        /// </summary>
        private TargetModel GetAxisTarget(TargetModel target, string targetName)
        {
            TargetModelsCollection targets = new TargetModelsCollection();
            SyreLio.Main.Model.MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(target.Name, ref targets);
            foreach (var axis in targets)
            {
                if (axis.Name == targetName)
                {
                    return axis;
                }
            }
            throw new Exception(String.Format(Properties.Resources.AxisNameNotFound, targetName, target.Name));
        }

        /// <summary>
        /// Exactly one dot is required: "Ax1.Pos" works, while "Pos" and "Ax1.Pos.X" throw. Empty
        /// parts are allowed, so ".Pos" gives an empty axis name.
        /// </summary>
        private void ParseGMASSignalName(string str, out string signalName, out string axisName)
        {
            if (str.Contains("."))
            {
                string[] strlist = str.Split(new char[] { '.' });
                if (strlist.Length == 2)
                {
                    axisName = strlist[0];
                    signalName = strlist[1];
                    return;
                }
                else
                {
                    throw new Exception(String.Format(Properties.Resources.WrongSignalName, str));
                }
            }
            else
            {
                throw new Exception(String.Format(Properties.Resources.WrongSignalName, str));
            }
        }

        /// <summary>
        /// The tuple overload is the only usable entry point, because the file path and the target
        /// setup are required.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
