/*
 * Provides extension methods that answer questions about a controller target and its axes.
 * Workspace lookups go through the MainModel singleton's target collection. Live reads and writes
 * go through the MMC connection found from the target's connection handle. The bulk-read helpers
 * build a parameter list of at most 32 IDs, falling back to a shared default list of 8. They size
 * that list against a 350-slot array shared by all configured axes. The IEC runtime helpers read
 * or write a target parameter and keep the personality's cached copy of that value in step.
 */
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Main.Model
{
    /// <summary>
    /// Extension helpers for controller targets. Every method that takes a target returns a neutral
    /// value (null, 0, false, the default count or runtime type Unknown) when the target is null or
    /// not a MaestroTargetModel, so callers need not check first.
    /// </summary>
    public static class MaestroTargetHelper
    {
        /// <summary>
        /// Number of IDs filled in the default motion list; also the count reported whenever
        /// user-defined parameters are not in use.
        /// </summary>
        public const int BulkParmasToReadOnlyMotionDefNum = 8;
        /// <summary>
        /// Capacity of every bulk-read parameter array; counting stops as soon as this many IDs
        /// have been taken.
        /// </summary>
        public const int BulkParmasToReadOnlyMotionMaxNum = 32;
        /// <summary>
        /// Lazily built default list; GetBulkReadArrayParamOnlyMotion hands out this same array
        /// instance on every call.
        /// </summary>
        private static uint[] bulkParmasToReadOnlyMotion;

        /// <summary>
        /// Fills a fresh collection with the workspace targets on this controller's network, found
        /// by the controller's Name, and returns them as a new list; a null controller gives null.
        /// </summary>
        public static List<TargetModel> GetNetworkTargetsFromWorkspace(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return null;
            }
            var network = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkTargets(maestro.Name, ref network);
            return network.ToList();
        }
        /// <summary>
        /// True only for network targets whose device type is ds402; any other target type, or
        /// null, gives false.
        /// </summary>
        public static bool IsAxisDs402(this TargetModel target)
        {
            var axis = target as GMASNetworkTargetModel;
            return axis != null && axis.DeviceType == DeviceTypeEnum.ds402;
        }
        /// <summary>
        /// Same test as IsAxisDs402, but virtual drives are also excluded.
        /// </summary>
        public static bool IsNotVirtualAxisDs402(this TargetModel target)
        {
            var axis = target as GMASNetworkTargetModel;
            return axis != null && axis.DeviceType == DeviceTypeEnum.ds402 && !axis.IsVirtualDrive;
        }
        /// <summary>
        /// Works like GetNetworkTargetsFromWorkspace but asks the workspace for the controller's
        /// axes only.
        /// </summary>
        public static List<TargetModel> GetAxesFromWorkspace(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return null;
            }
            var axes = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkAxes(maestro.Name, ref axes);
            return axes.ToList();
        }
        /// <summary>
        /// A connection handle of 0 counts as no connection, so null is returned instead of asking
        /// MMCConnection for handle 0.
        /// </summary>
        public static MMCConnection GetMMCConnection(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return null;
            }
            var axes = maestro.Communication as IGMASCommunication;
            if (axes == null || axes.ConnectionHandle == 0)
            {
                return null;
            }
            return MMCConnection.GetConnection(axes.ConnectionHandle);
        }
        /// <summary>
        /// Gives 10 unless the controller is CAN-based; for CAN the minimum comes from the CAN baud
        /// rate and the number of counted axes. Axes are taken from the controller itself, or from
        /// the workspace when the controller's Axes is null.
        /// </summary>
        public static uint GetMaestroMinCycleTime(this MaestroTargetModel maestro)
        {
            const uint DEFAULT_CYCLE_TIME = 10;
            if (maestro == null || !maestro.IsCanMaestro())
            {
                return DEFAULT_CYCLE_TIME;
            }
            var axes = maestro.Axes ?? GetAxesFromWorkspace(maestro);
            if (axes == null)
            {
                return DEFAULT_CYCLE_TIME;
            }
            // Only axes with parameters and Nnc equal to Nc are counted. For example, 5 axes
            // where 2 have another Nnc value give axesNum = 3.
            var axesNum = (uint)axes.Count(axis => axis.Parameters != null && axis.Parameters.Nnc == NNC.Nc);
            return CommunicationInfo.GetMinCycleTimeForMaestro(maestro.Parameters.BaudRateCAN, axesNum);
        }
        /// <summary>
        /// Raises a warning through the error dispatcher when the cycle time lies outside the
        /// minimum..100000 range. The message argument shows that range, so a minimum of 3 gives
        /// "3...100000". Nothing is shown when no dispatcher exists.
        /// </summary>
        public static void CheckMaestroCycleTime(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return;
            }
            var minCycleTime = GetMaestroMinCycleTime(maestro);
            if (maestro.Parameters.CycleTime < minCycleTime || maestro.Parameters.CycleTime > 100000)
            {
                var dispatcher = ErrorDispatchingService.Instance;
                if (dispatcher == null)
                {
                    return;
                }

                dispatcher.ShowErrorMessage(
                    MessageCategoryEnum.Warning,
                    false,
                    "InvalidCycleTime",
                    String.Format("{0}...{1}", minCycleTime, 100000u));
            }
        }

        /// <summary>
        /// Reading is allowed only when all of these hold: the controller is connected and not
        /// still connecting, and polling is enabled. Its MMC connection must also exist with no
        /// firmware or resource-file download in progress.
        /// </summary>
        public static bool CanPerformReading(this MaestroTargetModel maestro)
        {
            if (maestro == null || !maestro.Connected || maestro.IsEstablishingConnection || maestro.DisablePollingThreads)
            {
                return false;
            }

            var mmc = maestro.GetMMCConnection();
            if (mmc == null || mmc.FWInProcess || mmc.DlResFileInProcess)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the shared default on the first call: a 32-slot zeroed array whose first 8 slots
        /// hold fixed motion parameter IDs, while the other slots stay 0.
        /// </summary>
        public static uint[] GetBulkReadArrayParamOnlyMotion()
        {
            if (bulkParmasToReadOnlyMotion == null)
            {
                bulkParmasToReadOnlyMotion = InitBulkParmasOnlyMotion();

                bulkParmasToReadOnlyMotion[0] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PPMlActualPosition);              // 247
                bulkParmasToReadOnlyMotion[1] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PPMlActualVelocity);              // 248
                bulkParmasToReadOnlyMotion[2] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PPMnRegStatusForReporting);     // 257            
                bulkParmasToReadOnlyMotion[3] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PPMnErrorInfo);                 // 258
                bulkParmasToReadOnlyMotion[4] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.DQIrFeedback);                  // 33
                bulkParmasToReadOnlyMotion[5] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.DSVnSpeedFeedback);             // 51
                bulkParmasToReadOnlyMotion[6] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PMDnVelocityDemandValue);       // 65
                bulkParmasToReadOnlyMotion[7] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.PMDnPositionDemandValue);       // 64
            }

            return bulkParmasToReadOnlyMotion;
        }

        /// <summary>
        /// In UserDefined mode with accessible parameters, returns a new 32-slot array filled from
        /// the controller's BulkReadParams, with the used count in bulkParamsNum. Otherwise it
        /// returns the shared default with a count of 8.
        /// </summary>
        public static uint[] GetBulkReadParamsArray(this MaestroTargetModel maestro, out uint bulkParamsNum)
        {
            uint[] bulkParmas = null;
            bulkParamsNum = 0;

            if (maestro != null && maestro.IsBulkReadParamsAccessible && maestro.GMASBulkReadWorkingMode == GmasBulkReadModes.UserDefined)
            {
                // The array always has 32 slots; only the first bulkParamsNum of them are
                // meaningful.
                bulkParmas = InitBulkParmasOnlyMotion();

                foreach (var param in maestro.BulkReadParams)
                {
                    // A parameter's high ID is taken only after its low ID. An entry without a low
                    // ID is skipped entirely, even if it has a high ID. For example, (5,6),
                    // (none,7), (8,none) give 5, 6, 8 and a count of 3.
                    if (param.ParamLow.HasValue)
                    {
                        bulkParmas[bulkParamsNum] = Convert.ToUInt32(param.ParamLow.Value); bulkParamsNum++;

                        // Checked after each add so the index never passes the last slot, even
                        // when a low ID lands in slot 31 and its high ID would need a 33rd.
                        if (bulkParamsNum == BulkParmasToReadOnlyMotionMaxNum)
                        {
                            break;
                        }

                        if (param.ParamHigh.HasValue)
                        {
                            bulkParmas[bulkParamsNum] = Convert.ToUInt32(param.ParamHigh.Value); bulkParamsNum++;

                            if (bulkParamsNum == BulkParmasToReadOnlyMotionMaxNum)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Assign to default value
            if (bulkParamsNum == 0)
            {
                // Covers several cases: a null controller, inaccessible parameters, a mode other
                // than UserDefined, and a user list with no low IDs. Each of them returns the
                // shared default instance.
                bulkParmas = GetBulkReadArrayParamOnlyMotion(); bulkParamsNum = BulkParmasToReadOnlyMotionDefNum;
            }

            return bulkParmas;
        }

        /// <summary>
        /// Returns a new 32-slot array with every slot 0.
        /// </summary>
        private static uint[] InitBulkParmasOnlyMotion()
        {
            var bulkParmas = new uint[BulkParmasToReadOnlyMotionMaxNum];

            for (int i = 0; i < BulkParmasToReadOnlyMotionMaxNum; i++)
            {
                bulkParmas[i] = 0;
            }

            return bulkParmas;
        }

        /// <summary>
        /// Counts IDs with the same rules and the same cap of 32 as GetBulkReadParamsArray, without
        /// building an array. Unlike that method, a user-defined list with no low IDs gives 0 here,
        /// not 8.
        /// </summary>
        public static int GetBulkReadParamsNum(this MaestroTargetModel maestro)
        {
            if (maestro == null || !maestro.IsBulkReadParamsAccessible || maestro.GMASBulkReadWorkingMode != GmasBulkReadModes.UserDefined)
            {
                return BulkParmasToReadOnlyMotionDefNum;
            }

            int bulkParamsNum = 0;

            foreach (var param in maestro.BulkReadParams)
            {
                if (param.ParamLow.HasValue)
                {
                    bulkParamsNum++;
                    
                    if (bulkParamsNum == BulkParmasToReadOnlyMotionMaxNum)
                    {
                        break;
                    }

                    if (param.ParamHigh.HasValue)
                    {
                        bulkParamsNum++;

                        if (bulkParamsNum == BulkParmasToReadOnlyMotionMaxNum)
                        {
                            break;
                        }
                    }
                }
            }
            return bulkParamsNum;
        }

        public static int GetAxisRefsNumFromBulkReadConfig(this MaestroTargetModel maestro)
        {
            // Number of axis references in the current bulk-read configuration; 0 when none is
            // set.
            return maestro != null && maestro.BulkReadConfig != null ? maestro.BulkReadConfig.Count : 0;
        }

        /// <summary>
        /// Slots used in the 350-slot bulk-read array, where each configured axis takes one slot
        /// per parameter. For example, 8 parameters on 10 axes use 80.
        /// </summary>
        public static int GetUsedBulkReadArraySize(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return 0;
            }

            var paramsNum = GetBulkReadParamsNum(maestro);
            var axesNum = GetAxisRefsNumFromBulkReadConfig(maestro);

            return paramsNum * axesNum;
        }

        public static int GetFreeBulkReadArraySize(this MaestroTargetModel maestro)
        {
            // For example, 80 used slots leave 270. The result goes negative once use passes 350:
            // 32 parameters on 12 axes give 350 - 384 = -34.
            return maestro == null ? 0 : 350 - GetUsedBulkReadArraySize(maestro);
        }

        public static int GetFreeAxesNumForBulkRead(this MaestroTargetModel maestro)
        {
            if (maestro == null)
            {
                return 0;
            }

            var paramsNum = GetBulkReadParamsNum(maestro);
            // A count of 0 (user-defined mode with no low IDs) is replaced by 8 so the division
            // below never divides by zero.
            if (paramsNum == 0)
            {
                paramsNum = BulkParmasToReadOnlyMotionDefNum;
            }

            var freeArraySize = GetFreeBulkReadArraySize(maestro);

            // Integer division truncates toward zero, so 270 free slots at 8 parameters allow 33
            // more axes, and -34 at 32 parameters gives -1.
            return freeArraySize / paramsNum;
        }
        

        /// <summary>
        /// Result order follows the controller's collections, not axisRefs: ds402 axes come first,
        /// then every group, then every other axis. Each target is kept only when its axis
        /// reference is listed in axisRefs. Returns null when either argument is null.
        /// </summary>
        public static List<TargetModel> CreateBulkReadConfig(this MaestroTargetModel maestro, UInt16[] axisRefs)
        {
            if (maestro != null && axisRefs != null)
            {
                var list = new List<TargetModel>();

                // adding ALL TargetDevices.DeviceTypeEnum.ds402 from Maestro axis to list
                if (maestro.Axes != null)
                {
                    foreach (var target in maestro.Axes.Where(target => target.DeviceType == DeviceTypeEnum.ds402))
                    {
                        AddTargetToList(list, axisRefs, target);
                    }
                }

                // adding ALL TargetDevices.DeviceTypeEnum.GroupDS402 from Maestro group to list
                if (maestro.Groups != null)
                {
                    foreach (var target in maestro.Groups)
                    {
                        AddTargetToList(list, axisRefs, target);
                    }
                }

                // adding ALL other TargetDevices from Maestro axis to list
                if (maestro.Axes != null)
                {
                    foreach (var target in maestro.Axes.Where(target => !(target.DeviceType == DeviceTypeEnum.ds402)))
                    {
                        AddTargetToList(list, axisRefs, target);
                    }
                }

                return list;
            }

            return null;
        }

        private static void AddTargetToList(List<TargetModel> list, IEnumerable<UInt16> axisRefs, TargetModel target)
        {
            // Targets that are not IGmasNodeModel have no axis reference and are never added.
            var axis = target as IGmasNodeModel;
            if (axis != null && axisRefs.Any(axisRef => axisRef == axis.AxisReference && !list.Contains(axis.AxisReference)))
            {
                list.Add(target);
            }
        }

        public static UInt16[] GetAxisRefsFromBulkReadConfig(this MaestroTargetModel maestro)
        {
            // Returns null when no configuration is set; the references themselves are extracted
            // by BulkReadClientHelper.
            return maestro != null && maestro.BulkReadConfig != null ? BulkReadClientHelper.GetAxisRefs(maestro.BulkReadConfig) : null;
        }

        /// <summary>
        /// A missing configuration always needs configuring, and null arguments give false.
        /// Otherwise differences are checked only while the controller's own
        /// IsBulkReadNeedBeConfigured flag is set. Any of these then gives true: a different axis
        /// count, a requested axis absent from the configuration, or, in UserDefined mode, an empty
        /// or differing parameter list.
        /// </summary>
        public static bool IsBulkReadNeedBeConfigured(this MaestroTargetModel maestro, HashSet<UInt16> axesToRead, List<BulkReadParam> paramsToRead)
        {
            if (maestro != null && axesToRead != null && paramsToRead != null)
            {
                if (maestro.BulkReadConfig == null)
                {
                    return true;
                }

                if (maestro.IsBulkReadNeedBeConfigured)
                {
                    if (maestro.BulkReadConfig.Count != axesToRead.Count)
                    {
                        return true;
                    }

                    if (axesToRead.Any(axisRef => !maestro.BulkReadConfig.Contains(axisRef)))
                    {
                        return true;
                    }

                    if (maestro.GMASBulkReadWorkingMode == GmasBulkReadModes.UserDefined)
                    {
                        if (maestro.BulkReadParams == null || maestro.BulkReadParams.Count == 0 || !maestro.BulkReadParams.IsEqual(paramsToRead))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        public static MaestroPersonality GetMaestroPersonality(this TargetModel target)
        {
            var maestro = target as MaestroTargetModel;
            if (maestro == null)
            {
                return null;
            }

            // A controller whose Version is "Unknown" gets the "Default" personality, while any
            // other version is looked up by its own string. Non-controller targets give null, and
            // so does a personality that is not a MaestroPersonality.
            MaestroPersonality maestroPersonality = maestro.Version.Equals("Unknown")
                ? PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, "Default") as MaestroPersonality
                : PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro,maestro.Version) as MaestroPersonality;

            return maestroPersonality;
        }

        public static bool IsIec61131Embedded(this TargetModel target)
        {
            // Both feature checks give false when no personality is found.
            var maestroPersonality = target.GetMaestroPersonality();
            return maestroPersonality != null && maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_IEC_EMBEDDED);
        }

        public static bool IsEnhancedIECRuntimeSupported(this TargetModel target)
        {
            var maestroPersonality = target.GetMaestroPersonality();
            return maestroPersonality != null && maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_ENHANCED_IEC_RT);
        }

        /// <summary>
        /// Reads through the static MMCConnection using the controller's handle. Any exception is
        /// caught and reported as false with value 0, the same result as a disconnected or
        /// non-controller target.
        /// </summary>
        public static bool ReadMaestroBoolParameter(this TargetModel target, uint param, out uint value)
        {
            var maestro = target as MaestroTargetModel;
            if (maestro == null || !maestro.Connected)
            {
                value = 0;
                return false;
            }

            try
            {
                value = MMCConnection.ReadGlobalBoolParameter(maestro.ConnectionHandle, param, 0, 1);
                return true;
            }
            catch
            {
                value = 0;
                return false;
            }
        }

        public static bool WriteMaestroBoolParameter(this TargetModel target, uint param, uint value)
        {
            var maestro = target as MaestroTargetModel;
            if (maestro == null || !maestro.Connected)
            {
                return false;
            }

            try
            {
                // The write call takes value before param, the reverse of the argument order in
                // ReadMaestroBoolParameter; any exception gives false.
                MMCConnection.WriteGlobalBoolParameter(maestro.ConnectionHandle, value, param, 0, 1);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// With fromTarget true, a successful read takes priority and is also stored as the
        /// personality parameter's first value, so later calls with fromTarget false see it. For
        /// example, reading 1 gives Enhanced, while reading 0 or 2 gives Straton.
        /// </summary>
        private static Target.Model.TargetDevices.IECRuntimeType GetIECRuntimeType(TargetModel target, string parameterName, uint parameterID, bool fromTarget = true)
        {
            MaestroParameter parameter = null;
            var maestroPersonality = target.GetMaestroPersonality();
            // The cached parameter is optional; when the personality lacks the named entry, the
            // method can still read the target.
            if (maestroPersonality != null && maestroPersonality.ParametersDictionary.ContainsKey(parameterName))
            {
                parameter = maestroPersonality.ParametersDictionary[parameterName] as MaestroParameter;
            }

            uint runtimeType;
            if (fromTarget && target.ReadMaestroBoolParameter(parameterID, out runtimeType))
            {
                if (parameter != null)
                {
                    // Invariant culture keeps the stored text parsable by the UInt32.TryParse
                    // fallback below.
                    parameter.Values[0] = runtimeType.ToString(CultureInfo.InvariantCulture);
                }

                // Value 1 means Enhanced (Codesys). Any other value read maps to Straton (Coderunner).
                return runtimeType == 1 ? Target.Model.TargetDevices.IECRuntimeType.Enhanced : Target.Model.TargetDevices.IECRuntimeType.Straton;
            }

            // When the target is not read or the read fails, the cached personality value is used.
            // Only when it is missing or unparsable is Unknown returned.
            if (parameter != null && UInt32.TryParse(parameter.Values[0], out runtimeType))
            {
                return runtimeType == 1 ? Target.Model.TargetDevices.IECRuntimeType.Enhanced : Target.Model.TargetDevices.IECRuntimeType.Straton;
            }

            return Target.Model.TargetDevices.IECRuntimeType.Unknown;
        }

        public static SyreLio.Target.Model.TargetDevices.IECRuntimeType GetCurrentlyRunningIECRuntimeType(this TargetModel target, bool fromTarget = true)
        {
            // Reads parameter 154 on the target, cached under IEC_RT_TYPE_ACT.
            return GetIECRuntimeType(target, "IEC_RT_TYPE_ACT", 154, fromTarget);
        }

        public static SyreLio.Target.Model.TargetDevices.IECRuntimeType GetRequiredRunningIECRuntimeType(this TargetModel target, bool fromTarget = true)
        {
            // Reads parameter 153, cached under IEC_RT_TYPE_REQ; this is the same ID that
            // SetRequiredRunningIECRuntimeType writes.
            return GetIECRuntimeType(target, "IEC_RT_TYPE_REQ", 153, fromTarget);
        }

        public static bool SetRequiredRunningIECRuntimeType(this TargetModel target, SyreLio.Target.Model.TargetDevices.IECRuntimeType runtimeType)
        {
            const uint paramID =  153; // Translate to GALLEREX_ID_IEC_RT_TYPE_REQ

            // Every runtime type other than Enhanced, including Unknown, is written as 0.
            uint value = runtimeType == SyreLio.Target.Model.TargetDevices.IECRuntimeType.Enhanced ? 1u : 0u;

            // The cached value is updated only after the write succeeds, so a failed write leaves
            // the parameters view unchanged.
            if (!target.WriteMaestroBoolParameter(paramID, value))
            {
                return false;
            }

            // After writing from app to target, write also to MaestroParameter IEC_RT_TYPE_REQ (the one used in parameters view)
            var maestroPersonality = target.GetMaestroPersonality();
            if (maestroPersonality != null && maestroPersonality.ParametersDictionary.ContainsKey("IEC_RT_TYPE_REQ"))
            {
                var parameter = maestroPersonality.ParametersDictionary["IEC_RT_TYPE_REQ"] as MaestroParameter;
                if (parameter != null)
                {
                    parameter.Values[0] = value.ToString(CultureInfo.InvariantCulture);
                }
            }

            return true;
        }

        /// <summary>
        /// Only PMAS controllers qualify. Unlike GetMaestroPersonality, the personality is looked
        /// up with the version as given, with no "Default" substitution for "Unknown".
        /// </summary>
        public static bool IsCPLDSupported(this TargetModel target)
        {
            //basing on Firmware version
            var maestro = target as MaestroTargetModel;
            if (maestro == null || !maestro.IsPMAS())
                return false;

            var maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, maestro.Version) as MaestroPersonality;
            return (maestroPersonality != null &&
                    maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_CPLD_SUPPORTED));
        }
    }
}
