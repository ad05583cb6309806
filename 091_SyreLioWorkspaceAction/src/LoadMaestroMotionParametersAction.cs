/*
 * Restores saved motion parameters from an XML document onto the axis and group targets of a
 * Maestro target model. Execute looks at the document's root to pick one of three layouts: a
 * GmasMotionParametersAndState root, an AxesState root, or else a layout built from Drive
 * elements. Each reader first builds the candidate axis and group lists the same way, then looks
 * up each saved entry. When the entry's target is a GMASChildTargetModel, its MotionParameters are
 * overwritten field by field. Errors are reported through the error dispatching service, not
 * rethrown, and fields written before a failure keep their new values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action.Properties;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Holds no per-call state; each Execute call writes straight into the MotionParameters objects
    /// reached through the target models it finds, so changes show wherever those models are used.
    /// </summary>
    public class LoadMaestroMotionParametersAction : IActionBaseExt<Tuple<MaestroTargetModel, XDocument>>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadMaestroMotionParametersAction));
        /// <summary>
        /// Item1 is the target to update and Item2 the parsed document. A null tuple or item throws
        /// inside the try, so the caller sees an error message rather than an exception.
        /// </summary>
        public void Execute(Tuple<MaestroTargetModel, XDocument> parameters)
        {
            try
            {
                MaestroTargetModel maestro_target = parameters.Item1;
                XDocument doc = parameters.Item2;
                // XDocument.Element only looks at the root element, so this layout is recognised
                // only when GmasMotionParametersAndState is the document root; any other root
                // falls through to the old-file reader below.
                System.Xml.Linq.XElement gmas_state = doc.Element("GmasMotionParametersAndState");
                if (gmas_state != null)
                {
                    // If the root has no MotionParameters child, elem stays null and the loop
                    // below throws; the outer catch then reports it and no target is changed.
                    System.Xml.Linq.XElement elem = gmas_state.Element("MotionParameters");
                    TargetModel drive = null;
                    // A null Axes list on the model is replaced by the axes the workspace lists
                    // under the Maestro's name; an empty but non-null list is kept as is.
                    List<TargetModel> axes = maestro_target.Axes;
                    if (maestro_target.Axes == null)
                        axes = this.getAxesFromWs(maestro_target);
                    List<TargetModel> groups = null;
                    // Groups come from the live model only when the target is both connected and
                    // in operational mode; in every other case the workspace's stored groups are
                    // searched instead.
                    if (!maestro_target.Connected || !maestro_target.IsOperationalMode)
                        groups = this.getGroupsFromWs(maestro_target);
                    else
                        groups = maestro_target.Groups.ToList<TargetModel>();
                    // Each child of MotionParameters is one saved axis or group. The foreach casts
                    // every child node to XElement, so the list must hold only elements.
                    foreach (XElement node in elem.Nodes())
                    {
                        drive = null;
                        // The ID is matched against TargetModel.ID below; text that is not an
                        // integer throws FormatException and stops all later entries.
                        int networkId = Convert.ToInt32(node.Element("networkID").Value);
                        bool isGroup = Convert.ToBoolean(node.Element("IsGroup").Value);
                        int index;
                        if (isGroup)
                        {
                            // Linear search, first match wins: if two groups share an ID, only the
                            // earlier one in the list is updated.
                            for (index = 0; index < groups.Count; ++index)
                            {
                                if (groups[index].ID == networkId)
                                {
                                    drive = groups[index];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Same search over the axes; the IsGroup flag read from the file
                            // decides which list is searched, so an axis ID saved with IsGroup
                            // true will not be found among the axes.
                            for (index = 0; index < axes.Count; ++index)
                            {
                                if (axes[index].ID == networkId)
                                {
                                    drive = axes[index];
                                    break;
                                }
                            }
                        }
                        // Entries whose ID matches nothing in the chosen list are skipped
                        // silently, which lets a file saved for a larger network load onto a
                        // smaller one.
                        if (drive != null)
                        {
                            // Targets that are not GMASChildTargetModel have no MotionParameters
                            // to fill and are skipped.
                            GMASChildTargetModel childTargetModel = drive as GMASChildTargetModel;
                            if (childTargetModel != null)
                            {
                                GmasChildMotionModel motionParameters = childTargetModel.MotionParameters;
                                OPM402 motionMode;
                                // TryParse leaves the current mode untouched when the text names
                                // no member. It also accepts plain numbers, so "3" becomes the
                                // value 3 whether or not a member has it.
                                if (Enum.TryParse<OPM402>(node.Element("MotionMode").Value, out motionMode))
                                    motionParameters.MotionMode = motionMode;
                                // Position fields exist only on the axis model, so they are read
                                // only for axes, through a cast that needs the axis's
                                // MotionParameters to be a GmasAxisMotionModel.
                                if (!isGroup)
                                {
                                    ((GmasAxisMotionModel)motionParameters).AbsolutePosition1 = Convert.ToDouble(node.Element("AbsolutePosition1").Value, CultureInfo.InvariantCulture);
                                    ((GmasAxisMotionModel)motionParameters).AbsolutePosition2 = Convert.ToDouble(node.Element("AbsolutePosition2").Value, CultureInfo.InvariantCulture);
                                    ((GmasAxisMotionModel)motionParameters).AbsoluteIsRepetitive = Convert.ToBoolean(node.Element("AbsoluteIsRepetitive").Value);
                                    ((GmasAxisMotionModel)motionParameters).RelativePosition = Convert.ToDouble(node.Element("RelativePosition").Value, CultureInfo.InvariantCulture);
                                    ((GmasAxisMotionModel)motionParameters).RelativeIsRepetitive = Convert.ToBoolean(node.Element("RelativeIsRepetitive").Value);
                                }
                                motionParameters.JoggingRunHeld = Convert.ToBoolean(node.Element("JoggingRunHeld").Value);
                                // Decimal values are read with the invariant culture, as the
                                // file is written.
                                motionParameters.Speed = float.Parse(node.Element("Speed").Value, CultureInfo.InvariantCulture);
                                // uint.Parse turns negative text into an OverflowException;
                                // integer fields are parsed with the current culture, unlike the
                                // decimals around them.
                                motionParameters.DwellTime = uint.Parse(node.Element("DwellTime").Value);
                                motionParameters.Acceleration = float.Parse(node.Element("Acceleration").Value, CultureInfo.InvariantCulture);
                                motionParameters.Deceleration = float.Parse(node.Element("Deceleration").Value, CultureInfo.InvariantCulture);
                                motionParameters.StopDeceleration = float.Parse(node.Element("StopDeceleration").Value, CultureInfo.InvariantCulture);
                                motionParameters.Jerk = float.Parse(node.Element("Jerk").Value, CultureInfo.InvariantCulture);
                                MC_DIRECTION_ENUM direction;
                                if (Enum.TryParse<MC_DIRECTION_ENUM>(node.Element("Direction").Value, out direction))
                                    motionParameters.Direction = direction;
                                MC_FILTER_BUFFERED_MODE_ENUM bufferedMode;
                                if (Enum.TryParse<MC_FILTER_BUFFERED_MODE_ENUM>(node.Element("BufferedMode").Value, out bufferedMode))
                                    motionParameters.BufferedMode = bufferedMode;
                                // ProfilerMode is the one field here checked for presence, so
                                // files without it still load and keep the profiler mode already
                                // set.
                                System.Xml.Linq.XElement profilerModeElement = node.Element("ProfilerMode");
                                PROFILER_TYPE profilerMode;
                                if (profilerModeElement != null && Enum.TryParse<PROFILER_TYPE>(profilerModeElement.Value, out profilerMode))
                                    motionParameters.ProfilerMode = profilerMode;
                                motionParameters.HomePosition = Convert.ToDouble(node.Element("HomePosition").Value, CultureInfo.InvariantCulture);
                                motionParameters.SetPosition = Convert.ToInt32(node.Element("SetPosition").Value);
                                MC_HOME_DIRECTION_ENUM homingDirection;
                                if (Enum.TryParse<MC_HOME_DIRECTION_ENUM>(node.Element("HomingDirection").Value, out homingDirection))
                                    motionParameters.HomingDirection = homingDirection;
                                MMC_HOME_MODE_ENUM homingMode;
                                if (Enum.TryParse<MMC_HOME_MODE_ENUM>(node.Element("HomingMode").Value, out homingMode))
                                    motionParameters.HomingMode = homingMode;
                                MC_SWITCH_MODE_ENUM switchMode;
                                if (Enum.TryParse<MC_SWITCH_MODE_ENUM>(node.Element("SwitchMode").Value, out switchMode))
                                    motionParameters.SwitchMode = switchMode;
                                // HomeAcceleration acts as the marker for the three home-motion
                                // fields: when it is present, HomeBufferedMode and HomeVelocity
                                // must be present too, or the missing one throws.
                                if (node.Element("HomeAcceleration") != null)
                                {
                                    motionParameters.HomeAcceleration = float.Parse(node.Element("HomeAcceleration").Value, CultureInfo.InvariantCulture);
                                    MC_FILTER_BUFFERED_MODE_ENUM homeBufferedMode;
                                    if (Enum.TryParse<MC_FILTER_BUFFERED_MODE_ENUM>(node.Element("HomeBufferedMode").Value, out homeBufferedMode))
                                        motionParameters.HomeBufferedMode = homeBufferedMode;
                                    motionParameters.HomeVelocity = float.Parse(node.Element("HomeVelocity").Value, CultureInfo.InvariantCulture);
                                }
                                // A missing element from here on throws NullReferenceException on
                                // Value; fields already assigned for this entry and all earlier
                                // entries stay changed.
                                motionParameters.DistanceLimit = Convert.ToInt32(node.Element("DistanceLimit").Value);
                                motionParameters.TorqueLimit = float.Parse(node.Element("TorqueLimit").Value, CultureInfo.InvariantCulture);
                                motionParameters.TimeLimit = Convert.ToInt32(node.Element("TimeLimit").Value);
                                motionParameters.DetectionTimeLimit = Convert.ToInt32(node.Element("DetectionTimeLimit").Value);
                                motionParameters.DetectionVelocityLimit = Convert.ToDouble(node.Element("DetectionVelocityLimit").Value, CultureInfo.InvariantCulture);
                                motionParameters.VelocityHigh = uint.Parse(node.Element("VelocityHigh").Value);
                                motionParameters.VelocityLow = uint.Parse(node.Element("VelocityLow").Value);
                                HomingMethodEnum homingMethod;
                                if (Enum.TryParse<HomingMethodEnum>(node.Element("HomingMethod").Value, out homingMethod))
                                    motionParameters.HomingMethod = homingMethod;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        this.GetMaestroStateFromOldFile(doc, maestro_target);
                    }
                    catch (Exception ex)
                    {
                        this.RaisErrorMessage(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.RaisErrorMessage(ex);
            }
        }
        /// <summary>
        /// Shows the exception's message under the MultiMotion title with the GetMaestroState
        /// resource text; the error is only displayed, so Execute returns normally afterwards.
        /// </summary>
        private void RaisErrorMessage(Exception ex)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.NormalProductRestricted, true, "MultiMotion", Resources.GetMaestroState, ex.Message);
        }
        /// <summary>
        /// Fills a fresh collection through the workspace query keyed by the Maestro's Name and
        /// returns it as a new list; used when the model holds no axes of its own.
        /// </summary>
        public List<TargetModel> getAxesFromWs(MaestroTargetModel maestro)
        {
            TargetModelsCollection coll = new TargetModelsCollection();
            SyreLio.Main.Model.MainModel.Instance.Workspace.Targets.GetMaestroNetworkNGTargets(maestro.Name, ref coll);
            return coll.ToList<TargetModel>();
        }
        /// <summary>
        /// Same pattern as getAxesFromWs, but asks the workspace for the Maestro's group targets.
        /// </summary>
        public List<TargetModel> getGroupsFromWs(MaestroTargetModel maestro)
        {
            TargetModelsCollection coll = new TargetModelsCollection();
            SyreLio.Main.Model.MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(maestro.Name, ref coll);
            return coll.ToList<TargetModel>();
        }
        /// <summary>
        /// Reads the AxesState layout, which stores the same fields as the newest layout but
        /// identifies each entry by name instead of network ID.
        /// </summary>
        private void GetMaestroStateFromOldFile(XDocument doc, MaestroTargetModel maestro_target)
        {
            XElement gmas_state = doc.Element("AxesState");
            // With no AxesState root either, the document's first node is handed to the
            // older-format reader; if that node is not an element the cast gives null, the call
            // throws, and the catch around it in Execute reports it.
            if (gmas_state != null)
            {
                XElement elem = gmas_state.Element("AxesList");
                TargetModel drive = null;
                List<TargetModel> axes = maestro_target.Axes;
                if (maestro_target.Axes == null)
                    axes = this.getAxesFromWs(maestro_target);
                List<TargetModel> groups = null;
                if (!maestro_target.Connected || !maestro_target.IsOperationalMode)
                    groups = this.getGroupsFromWs(maestro_target);
                else
                    groups = maestro_target.Groups.ToList<TargetModel>();
                // Each child of AxesList must be an element for the same cast reason as in
                // Execute.
                foreach (XElement node in elem.Nodes())
                {
                    drive = null;
                    // Names are compared with ==, an ordinal, case-sensitive match, so "Axis1"
                    // does not match "axis1".
                    string axisName = node.Element("AxisName").Value;
                    bool isGroup = Convert.ToBoolean(node.Element("IsGroup").Value);
                    int index;
                    if (isGroup)
                    {
                        for (index = 0; index < groups.Count; ++index)
                        {
                            if (groups[index].Name == axisName)
                            {
                                drive = groups[index];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (index = 0; index < axes.Count; ++index)
                        {
                            if (axes[index].Name == axisName)
                            {
                                drive = axes[index];
                                break;
                            }
                        }
                    }
                    if (drive != null)
                    {
                        GMASChildTargetModel childTargetModel = drive as GMASChildTargetModel;
                        if (childTargetModel != null)
                        {
                            GmasChildMotionModel motionParameters = childTargetModel.MotionParameters;
                            OPM402 motionMode;
                            if (Enum.TryParse<OPM402>(node.Element("MotionMode").Value, out motionMode))
                                motionParameters.MotionMode = motionMode;
                            if (!isGroup)
                            {
                                ((GmasAxisMotionModel)motionParameters).AbsolutePosition1 = Convert.ToDouble(node.Element("AbsolutePosition1").Value, CultureInfo.InvariantCulture);
                                ((GmasAxisMotionModel)motionParameters).AbsolutePosition2 = Convert.ToDouble(node.Element("AbsolutePosition2").Value, CultureInfo.InvariantCulture);
                                ((GmasAxisMotionModel)motionParameters).AbsoluteIsRepetitive = Convert.ToBoolean(node.Element("AbsoluteIsRepetitive").Value);
                                ((GmasAxisMotionModel)motionParameters).RelativePosition = Convert.ToDouble(node.Element("RelativePosition").Value, CultureInfo.InvariantCulture);
                                ((GmasAxisMotionModel)motionParameters).RelativeIsRepetitive = Convert.ToBoolean(node.Element("RelativeIsRepetitive").Value);
                            }
                            // This layout stores no ProfilerMode and no HomeAcceleration,
                            // HomeBufferedMode or HomeVelocity, so those fields keep whatever
                            // values the targets already held.
                            motionParameters.JoggingRunHeld = Convert.ToBoolean(node.Element("JoggingRunHeld").Value);
                            motionParameters.Speed = float.Parse(node.Element("Speed").Value, CultureInfo.InvariantCulture);
                            motionParameters.DwellTime = uint.Parse(node.Element("DwellTime").Value);
                            motionParameters.Acceleration = float.Parse(node.Element("Acceleration").Value, CultureInfo.InvariantCulture);
                            motionParameters.Deceleration = float.Parse(node.Element("Deceleration").Value, CultureInfo.InvariantCulture);
                            motionParameters.StopDeceleration = float.Parse(node.Element("StopDeceleration").Value, CultureInfo.InvariantCulture);
                            motionParameters.Jerk = float.Parse(node.Element("Jerk").Value, CultureInfo.InvariantCulture);
                            MC_DIRECTION_ENUM direction;
                            if (Enum.TryParse<MC_DIRECTION_ENUM>(node.Element("Direction").Value, out direction))
                                motionParameters.Direction = direction;
                            MC_FILTER_BUFFERED_MODE_ENUM bufferedMode;
                            if (Enum.TryParse<MC_FILTER_BUFFERED_MODE_ENUM>(node.Element("BufferedMode").Value, out bufferedMode))
                                motionParameters.BufferedMode = bufferedMode;
                            motionParameters.HomePosition = Convert.ToDouble(node.Element("HomePosition").Value, CultureInfo.InvariantCulture);
                            motionParameters.SetPosition = Convert.ToInt32(node.Element("SetPosition").Value);
                            MC_HOME_DIRECTION_ENUM homingDirection;
                            if (Enum.TryParse<MC_HOME_DIRECTION_ENUM>(node.Element("HomingDirection").Value, out homingDirection))
                                motionParameters.HomingDirection = homingDirection;
                            MMC_HOME_MODE_ENUM homingMode;
                            if (Enum.TryParse<MMC_HOME_MODE_ENUM>(node.Element("HomingMode").Value, out homingMode))
                                motionParameters.HomingMode = homingMode;
                            MC_SWITCH_MODE_ENUM switchMode;
                            if (Enum.TryParse<MC_SWITCH_MODE_ENUM>(node.Element("SwitchMode").Value, out switchMode))
                                motionParameters.SwitchMode = switchMode;
                            motionParameters.DistanceLimit = Convert.ToInt32(node.Element("DistanceLimit").Value);
                            motionParameters.TorqueLimit = float.Parse(node.Element("TorqueLimit").Value, CultureInfo.InvariantCulture);
                            motionParameters.TimeLimit = Convert.ToInt32(node.Element("TimeLimit").Value);
                            motionParameters.DetectionTimeLimit = Convert.ToInt32(node.Element("DetectionTimeLimit").Value);
                            motionParameters.DetectionVelocityLimit = Convert.ToDouble(node.Element("DetectionVelocityLimit").Value, CultureInfo.InvariantCulture);
                            motionParameters.VelocityHigh = uint.Parse(node.Element("VelocityHigh").Value);
                            motionParameters.VelocityLow = uint.Parse(node.Element("VelocityLow").Value);
                            HomingMethodEnum homingMethod;
                            if (Enum.TryParse<HomingMethodEnum>(node.Element("HomingMethod").Value, out homingMethod))
                                motionParameters.HomingMethod = homingMethod;
                        }
                    }
                }
            }
            else
                this.GetMaestroStateFromOlderFile(doc.FirstNode as XElement, maestro_target);
        }
        /// <summary>
        /// Reads the Drive-based layout; each Drive element is turned into a name plus the text of
        /// its first ProfileInterpolated profile, and only integral numbers are accepted.
        /// </summary>
        private void GetMaestroStateFromOlderFile(XElement elem, MaestroTargetModel maestro_target)
        {
            // The query is lazy: each Drive is projected only when the foreach below asks for it,
            // so a missing element or attribute throws partway through, after earlier drives were
            // applied.
            var drives = elem.Descendants("Drive").Select(driveElement => new
            {
                axisName = driveElement.Attribute("Name").Value.Remove(0, driveElement.Attribute("Name").Value.IndexOf('.') + 1),
                commandParameters = driveElement.Descendants("ProfileInterpolated").Select(profile => new
                {
                    Position1 = profile.Descendants("Position1").FirstOrDefault<XElement>().Value,
                    Position2 = profile.Descendants("Position2").FirstOrDefault<XElement>().Value,
                    RelativePosition = profile.Descendants("RelativePosition").FirstOrDefault<XElement>().Value,
                    HomePosition = profile.Descendants("HomePosition").FirstOrDefault<XElement>().Value,
                    HomeSetPosition = profile.Descendants("HomeSetPosition").FirstOrDefault<XElement>().Value,
                    Accel = profile.Descendants("Accel").FirstOrDefault<XElement>().Value,
                    Decel = profile.Descendants("Decel").FirstOrDefault<XElement>().Value,
                    Jerk = profile.Descendants("Jerk").FirstOrDefault<XElement>().Value,
                    Speed = profile.Descendants("Speed").FirstOrDefault<XElement>().Value,
                    EndVelocity = profile.Descendants("EndVelocity").FirstOrDefault<XElement>().Value,
                    TorqueLimit = profile.Descendants("TorqueLimit").FirstOrDefault<XElement>().Value,
                    TimeLimit = profile.Descendants("TimeLimit").FirstOrDefault<XElement>().Value,
                    DistanceLimit = profile.Descendants("DistanceLimit").FirstOrDefault<XElement>().Value,
                    StopDecel = profile.Descendants("StopDecel").FirstOrDefault<XElement>().Value,
                    BufMode = profile.Attribute("BufMode").Value,
                    Direction = profile.Attribute("Direction").Value,
                    HomeDirection = profile.Attribute("HomeDirection").Value,
                    SwitchMode = profile.Attribute("SwitchMode").Value,
                    HomingMode = profile.Attribute("HomingMode").Value,
                    HomingMethod = profile.Attribute("HomingMethod").Value
                }).FirstOrDefault()
            });
            // Axis and group lists are chosen by the same rules as in the newer readers.
            TargetModel drive = null;
            List<TargetModel> axes = maestro_target.Axes;
            if (maestro_target.Axes == null)
                axes = this.getAxesFromWs(maestro_target);
            List<TargetModel> groups = null;
            if (!maestro_target.Connected || !maestro_target.IsOperationalMode)
                groups = this.getGroupsFromWs(maestro_target);
            else
                groups = maestro_target.Groups.ToList<TargetModel>();
            foreach (var driveParameters in drives)
            {
                drive = null;
                string axisname = driveParameters.axisName;
                bool isGroup = false;
                int axisIndex;
                // The file carries no group flag, so axes are searched first and groups only when
                // no axis has the name; a name used by both always resolves to the axis.
                for (axisIndex = 0; axisIndex < axes.Count; ++axisIndex)
                {
                    if (axes[axisIndex].Name == axisname)
                    {
                        drive = axes[axisIndex];
                        break;
                    }
                }
                if (drive == null)
                {
                    for (int groupIndex = 0; groupIndex < groups.Count; ++groupIndex)
                    {
                        if (groups[groupIndex].Name == axisname)
                        {
                            drive = groups[groupIndex];
                            isGroup = true;
                            break;
                        }
                    }
                }
                if (drive != null)
                {
                    GMASChildTargetModel childTargetModel = drive as GMASChildTargetModel;
                    if (childTargetModel != null)
                    {
                        // Only this reader writes IsGroup; the newer layouts read the flag to pick
                        // a list but never store it on the model.
                        childTargetModel.MotionParameters.IsGroup = isGroup;
                        if (!isGroup)
                        {
                            ((GmasAxisMotionModel)childTargetModel.MotionParameters).AbsolutePosition1 = (double)int.Parse(driveParameters.commandParameters.Position1);
                            ((GmasAxisMotionModel)childTargetModel.MotionParameters).AbsolutePosition2 = (double)int.Parse(driveParameters.commandParameters.Position2);
                            ((GmasAxisMotionModel)childTargetModel.MotionParameters).RelativePosition = (double)int.Parse(driveParameters.commandParameters.RelativePosition);
                        }
                        // This layout carries no MotionMode, JoggingRunHeld or DwellTime, so those
                        // keep their current values.
                        childTargetModel.MotionParameters.Speed = (float)int.Parse(driveParameters.commandParameters.Speed);
                        childTargetModel.MotionParameters.Acceleration = (float)int.Parse(driveParameters.commandParameters.Accel);
                        childTargetModel.MotionParameters.Deceleration = (float)int.Parse(driveParameters.commandParameters.Decel);
                        childTargetModel.MotionParameters.StopDeceleration = (float)int.Parse(driveParameters.commandParameters.StopDecel);
                        childTargetModel.MotionParameters.Jerk = (float)int.Parse(driveParameters.commandParameters.Jerk);
                        // Unlike the TryParse calls in the newer readers, Enum.Parse throws
                        // ArgumentException on an unknown name, ending the load at this drive.
                        childTargetModel.MotionParameters.Direction = (MC_DIRECTION_ENUM)Enum.Parse(typeof(MC_DIRECTION_ENUM), driveParameters.commandParameters.Direction);
                        // The stored value uses a different enum and is reduced to two cases:
                        // MC_BUFFERED_MODE maps to MC_BUFFERED_MODE, and every other member, for
                        // example an aborting or blending mode, becomes MC_ABORTING_MODE.
                        childTargetModel.MotionParameters.BufferedMode = (MC_BUFFERED_MODE_ENUM)Enum.Parse(typeof(MC_BUFFERED_MODE_ENUM), driveParameters.commandParameters.BufMode) != MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_FILTER_BUFFERED_MODE_ENUM.MC_ABORTING_MODE : MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
                        childTargetModel.MotionParameters.HomePosition = (double)int.Parse(driveParameters.commandParameters.HomePosition);
                        // The file's HomeSetPosition feeds the model's SetPosition.
                        childTargetModel.MotionParameters.SetPosition = int.Parse(driveParameters.commandParameters.HomeSetPosition);
                        childTargetModel.MotionParameters.HomingDirection = (MC_HOME_DIRECTION_ENUM)Enum.Parse(typeof(MC_HOME_DIRECTION_ENUM), driveParameters.commandParameters.HomeDirection);
                        childTargetModel.MotionParameters.SwitchMode = (MC_SWITCH_MODE_ENUM)Enum.Parse(typeof(MC_SWITCH_MODE_ENUM), driveParameters.commandParameters.SwitchMode);
                        childTargetModel.MotionParameters.DistanceLimit = int.Parse(driveParameters.commandParameters.DistanceLimit);
                        childTargetModel.MotionParameters.TorqueLimit = (float)int.Parse(driveParameters.commandParameters.TorqueLimit);
                        childTargetModel.MotionParameters.TimeLimit = int.Parse(driveParameters.commandParameters.TimeLimit);
                        childTargetModel.MotionParameters.HomingMethod = (HomingMethodEnum)Enum.Parse(typeof(HomingMethodEnum), driveParameters.commandParameters.HomingMethod);
                        childTargetModel.MotionParameters.HomingMode = (MMC_HOME_MODE_ENUM)Enum.Parse(typeof(MMC_HOME_MODE_ENUM), driveParameters.commandParameters.HomingMode);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing; all loading happens in the overload that takes the target and document.
        /// </summary>
        public void Execute()
        {
        }
    }
}
