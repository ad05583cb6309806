/*
 * Turns drive and controller readings into the user-facing error messages stored on target models.
 * A single lazily created instance serves every caller. For single-axis drives it sends "SR", "PS"
 * and "MF" commands and maps the fault register to resource texts. For the multi-axis controller
 * it walks bulk-read records per axis and then per group, decodes communication-error bits, and
 * can fall back to personality error tables. Results go into each target's CurrentStatus and
 * LastErrorMessage. Separate factory methods build DeviceErrorMessage objects from personality
 * error codes or from library exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Programs;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Target.Model.ErrorHandling
{
    /// <summary>
    /// Processor class that analyzes the device error code
    /// </summary>
    public class DeviceErrorProcessor
    {
        #region Members
        /// <summary>
        /// Shared by all callers; every message is tagged with the class type as its logger name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceErrorProcessor));
        /// <summary>
        /// Created on first access inside the lock in GetInstance and never replaced afterwards.
        /// </summary>
        private static DeviceErrorProcessor _instance;
        /// <summary>
        /// Guards the lazy creation of _instance so two threads racing on first access still get
        /// one shared object.
        /// </summary>
        private static object syncRoot = new Object();
        #endregion

        #region Constructors

        /// <summary>
        /// Private so the only way to get an object is through Instance or GetInstance.
        /// </summary>
        private DeviceErrorProcessor()
        {
            
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a singleton instance of <see cref="DeviceErrorProcessor"/>
        /// </summary>
        public static DeviceErrorProcessor Instance
        {
            // Delegates to GetInstance, so the property and the method always hand back the same
            // object.
            get { return GetInstance(); } 
        }
        #endregion        

        #region Private/Internal Members

        /// <summary>
        /// Gets a singleton instance of <see cref="DeviceErrorProcessor"/>
        /// </summary>
        public static DeviceErrorProcessor GetInstance()
        {
            // The lock is taken on every call, not only the first, so the null check and the
            // assignment can never interleave between threads.
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new DeviceErrorProcessor();
                return _instance;
            }
        }
        #endregion

        #region Public Member

        /// <summary>
        /// Analyze drive error code from drive error register.
        /// </summary>
        /// <param name="target">Target That should be analyzed</param>
        public bool AnalyzeDriveErrorCode(SingleAxisTargetModel target)
        {
            // A disconnected target is refused before any command is sent, so nothing on the
            // target is touched and the caller just sees false.
            if (!target.Connected)
            {
                log.Warn("Cannot analyze drive error code, target is disconnected ");
                return false;
            }

            // The target type picks the analysis path, and the two paths use different MF tables.
            // Any type outside these four pairs is rejected with a warning.
            if (target.TargetType == TargetType.DriveNG || target.TargetType == TargetType.DriveNGGMASHost)
            {
                //Gold Error analysis:
                if (!driveGoldErrorAnalyzeLogic(target))
                {
                    // False here covers several cases: no fault bit, unparsable replies, and an MF
                    // value with no known code. The caller cannot tell them apart.
                    log.Debug("After driveGoldErrorAnalyzeLogic(" + target.Name + "), no error found");
                    return false;
                }
            }
            else if (target.TargetType == TargetType.DriveSimpleIQ || target.TargetType == TargetType.DriveSimpleIQGMASHost)
            {
                if (!driveSimpleIQErrorAnalyzeLogic(target))
                {
                    log.Debug("After driveSimpleIQErrorAnalyzeLogic(" + target.Name + "), no error found");
                    return false;
                }
            }
            else
            {
                log.Warn("AnalyzeDriveErrorCode failed, not a suitable target");
                return false;
            }
            // True means a fault was found and written into target.LastErrorMessage.
            return true;
        }

        /// <summary>
        /// Analyze SimpliIQ drive error code from drive MF register.
        /// </summary>
        /// <param name="target">Target That should be analyzed</param>
        private bool driveSimpleIQErrorAnalyzeLogic(SingleAxisTargetModel target)
        {
            // These start empty and are filled only by the MF table lookup. An empty codeID at the
            // end is the signal that nothing was recognised.
            string error = string.Empty;
            string details = string.Empty;
            string resolution = string.Empty;
            string codeID = string.Empty;
            string driveResult = null;
            //* Check drive error register!
            target.SendCommand("SR", out driveResult, 4000);
            // Reused for two replies: first the status register, then the program status.
            int dOut;
            // A missing or non-numeric reply stops the analysis before any status field is
            // changed.
            if (!int.TryParse(driveResult, out dOut))
            {
                return false;
            }
            BitHelper32 statusBits = new BitHelper32(dOut);

            // Cleared before the fault bit is examined, so a drive whose fault has gone is
            // reported as healthy on this pass.
            target.CurrentStatus.ErrorStatus = false;

            target.CurrentStatus.StatusRegister = dOut;
            // From here on, a failed parse returns false. ErrorStatus has already been cleared and
            // StatusRegister already updated by then.
            target.SendCommand("PS", out driveResult, 4000);
            if (!int.TryParse(driveResult, out dOut))
            {
                return false;
            }
            // Only values defined in ProgramStatus are stored. An unknown number leaves the
            // previous ProgramStatus in place instead of casting to a meaningless enum value.
            if (Enum.IsDefined(typeof(ProgramStatus), dOut))
            {
                target.CurrentStatus.ProgramStatus = (ProgramStatus) dOut;
            }

            // Bit 6 of the status register gates the fault read: the MF register is fetched only
            // when this bit is set. For example, SR = 64 sets it, while SR = 63 does not.
            if (statusBits.IsBitSet(6))
            {
                target.CurrentStatus.ErrorStatus = true;
                target.SendCommand("MF", out driveResult, 4000);

                uint res;
                // The MF register is parsed as unsigned so values with the top bit set still fit.
                if (!uint.TryParse(driveResult, out res))
                {
                    return false;
                }

                SimpliqMFErrorAnalyze(ref error, ref details, ref resolution,
                    ref codeID, res);
            }

            // No code means either the fault bit was clear or the MF value matched no table entry.
            // In both cases LastErrorMessage keeps its old content.
            if (string.IsNullOrEmpty(codeID))
            {
                return false;
            }
            
            // The whole message is overwritten at once so the code, text, details and resolution
            // always describe the same fault.
            target.LastErrorMessage.IsError = true;
            target.LastErrorMessage.CodeID = codeID;
            target.LastErrorMessage.ErrorMessage = error;
            target.LastErrorMessage.Details = details;
            target.LastErrorMessage.Resolution = resolution;

            return true;
        }

        /// <summary>
        /// Matches the whole MF value against a fixed table and fills the ref strings with resource
        /// texts and a code name. Only exact values match, so a value combining two listed bits
        /// falls to default. For example, 0x41 is neither 0x01 nor 0x40, so the outputs stay as
        /// passed in and the caller sees an empty codeID. A few cases leave details untouched,
        /// which means it keeps the caller's value.
        /// </summary>
        private static void SimpliqMFErrorAnalyze(ref string error, ref string details, ref string resolution, ref string codeID, uint res)
        {
            switch (res)
            {
                case 0x00000001:
                    error = Properties.DriveMotion.SimplIQ_MF_1E;
                    details = Properties.DriveMotion.SimplIQ_MF_1D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_1";
                    break;
                case 0x00000008:
                    error = Properties.DriveMotion.SimplIQ_MF_8E;
                    details = Properties.DriveMotion.SimplIQ_MF_8D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_8";
                    break;
                case 0x00000010:
                    error = Properties.DriveMotion.SimplIQ_MF_16E;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_16";
                    break;
                case 0x00000040:
                    error = Properties.DriveMotion.SimplIQ_MF_64E;
                    details = Properties.DriveMotion.SimplIQ_MF_64D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_64";
                    break;
                case 0x00000080:
                    error = Properties.DriveMotion.SimplIQ_MF_128E;
                    details = Properties.DriveMotion.SimplIQ_MF_128D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_128";
                    break;
                case 0x00000100:
                    error = Properties.DriveMotion.SimplIQ_MF_256E;
                    details = Properties.DriveMotion.SimplIQ_MF_256D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_256";
                    break;
                case 0x00000200:
                    error = Properties.DriveMotion.SimplIQ_MF_512E;
                    details = Properties.DriveMotion.SimplIQ_MF_512D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_512";
                    break;
                case 0x00000400:
                    error = Properties.DriveMotion.SimplIQ_MF_1024E;
                    details = Properties.DriveMotion.SimplIQ_MF_1024D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_1024";
                    break;
                case 0x00000800:
                    error = Properties.DriveMotion.SimplIQ_MF_2048E;
                    details = Properties.DriveMotion.SimplIQ_MF_2048D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_2048";
                    break;
                case 0x00001000:
                    error = Properties.DriveMotion.SimplIQ_MF_4096E;
                    resolution = Properties.DriveMotion.SimplIQ_MF_40960D;
                    codeID = "SimplIQ_MF_4096";
                    break;
                case 0x00002000:
                    error = Properties.DriveMotion.SimplIQ_MF_8192E;
                    details = Properties.DriveMotion.SimplIQ_MF_8192D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_8192";
                    break;
                case 0x00004000:
                    error = Properties.DriveMotion.SimplIQ_MF_16384E;
                    details = Properties.DriveMotion.SimplIQ_MF_16384D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_16384";
                    break;
                // This case and the next are two-bit combinations listed explicitly. 0xA000 is
                // 0x8000 plus 0x2000, and 0xC000 is 0x8000 plus 0x4000.
                case 0x0000A000:
                    error = Properties.DriveMotion.SimplIQ_MF_40960E;
                    details = Properties.DriveMotion.SimplIQ_MF_40960D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_40960";
                    break;
                case 0x0000C000:
                    error = Properties.DriveMotion.SimplIQ_MF_49152E;
                    details = Properties.DriveMotion.SimplIQ_MF_49152D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_49152";
                    break;
                case 0x00010000:
                    error = Properties.DriveMotion.SimplIQ_MF_65536E;
                    details = Properties.DriveMotion.SimplIQ_MF_65536D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_65536";
                    break;
                case 0x00020000:
                    error = Properties.DriveMotion.SimplIQ_MF_131072E;
                    details = Properties.DriveMotion.SimplIQ_MF_131072D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_131072";
                    break;
                case 0x00040000:
                    error = Properties.DriveMotion.SimplIQ_MF_262144E;
                    details = Properties.DriveMotion.SimplIQ_MF_262144D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_262144";
                    break;
                case 0x00080000:
                    error = Properties.DriveMotion.SimplIQ_MF_524288E;
                    details = Properties.DriveMotion.SimplIQ_MF_524288D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_524288";
                    break;
                case 0x00200000:
                    error = Properties.DriveMotion.SimplIQ_MF_2097152E;
                    details = Properties.DriveMotion.SimplIQ_MF_2097152D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_2097152";
                    break;
                case 0x00400000:
                    error = Properties.DriveMotion.SimplIQ_MF_4194304E;
                    details = Properties.DriveMotion.SimplIQ_MF_4194304D;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_4194304";
                    break;
                case 0x20000000:
                    error = Properties.DriveMotion.SimplIQ_MF_536870912E;
                    resolution = Properties.DriveMotion.None;
                    codeID = "SimplIQ_MF_536870912";
                    break;
                // Unlisted values change nothing. The caller relies on codeID staying empty to
                // report no match.
                default:
                    break;
            }
        }

        /// <summary>
        /// Check if drive status register bits indicate errors, if an error is found check the GOLD error register and process the error information. 
        /// </summary>
        /// <param name="target">Target That should be analyzed</param>
        private bool driveGoldErrorAnalyzeLogic(SingleAxisTargetModel target)
        {
            // These are filled by the target's own error processor. The processor also returns
            // whether a reset button is needed and a register value for the reset command.
            bool resetButtonRequired = false;
            string error = string.Empty;
            string details = string.Empty;
            string resolution = string.Empty;
            string codeID = string.Empty;
            // Stays 0 unless DriveMFErrorAnalyze sets it, so a reset command built from it would
            // write 0.
            uint tWErrorRegister = 0;

            string driveResult = null;
            //* Check drive error register!
            target.SendCommand("SR", out driveResult, 4000);
            
            uint mfReg;
            int dOut;
            if (!int.TryParse(driveResult, out dOut))
            {
                return false;
            }
            BitHelper32 statusBits = new BitHelper32(dOut);

            // As in the SimplIQ path, the fault flag is cleared first so it only stays set when
            // this poll finds bit 6 again.
            target.CurrentStatus.ErrorStatus = false;

            target.CurrentStatus.StatusRegister = dOut;
            target.SendCommand("PS", out driveResult, 4000);
            if (!int.TryParse(driveResult, out dOut))
            {
                return false;
            }
            if (Enum.IsDefined(typeof(ProgramStatus), dOut))
            {
                target.CurrentStatus.ProgramStatus = (ProgramStatus) dOut;
            }

            // Same bit-6 gate as the SimplIQ path, but the MF value goes to the target-specific
            // analyser rather than the fixed table in this class.
            if (statusBits.IsBitSet(6))
            {
                target.CurrentStatus.ErrorStatus = true;
                target.SendCommand("MF", out driveResult, 4000);
                if (!uint.TryParse(driveResult, out mfReg))
                {
                    return false;
                }

                // A false result from the per-target analyser aborts without writing
                // LastErrorMessage, even though ErrorStatus is already true.
                if (!target.ErrorProcessor.DriveMFErrorAnalyze(ref error, ref details, ref resolution,
                    ref codeID, ref tWErrorRegister, target, mfReg, out resetButtonRequired))
                {
                    return false;
                }
            }

            // The analyser can succeed and still leave codeID empty. That case is treated as no
            // error, and the message is not touched.
            if (string.IsNullOrEmpty(codeID))
            {
                return false;
            }
            
            target.LastErrorMessage.IsError = true;
            target.LastErrorMessage.CodeID = codeID;
            target.LastErrorMessage.ErrorMessage = error;
            target.LastErrorMessage.Details = details;
            target.LastErrorMessage.Resolution = resolution;
            target.LastErrorMessage.ResetButtonRequired = resetButtonRequired;
            // The reset command writes the analyser's register value back. For example,
            // tWErrorRegister = 5 gives the text "TW[20]=5".
            target.LastErrorMessage.ResetErrorCommand = new ResetErrorCommand(target, string.Format("TW[20]={0}", tWErrorRegister));
            return true;
        }

        /// <summary>
        /// Walks one bulk-read record per axis, in the same order as the chosen axis list, and
        /// analyses each network axis. It stops on the first null record or failed axis analysis,
        /// so later axes keep their previous status.
        /// </summary>
        public bool AnalyzeMaestroAxisErrorCode(MaestroTargetModel target, List<NC_BULKREAD_CUSTOM_MOTION_PRESET> bulkRead)
        {
            if (!CheckAnalyzeMaestroAxisValigdation(target))
            {
                return false;
            }
            List<TargetModel> axesList;
            // In two-buffer mode with a configured bulk read, records follow the BulkReadConfig
            // order. Otherwise they follow target.Axes, and the index alignment depends on that
            // choice.
            if (target.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers && target.IsBulkReadConfigured)
            {
                axesList = target.BulkReadConfig.ToList();
            }
            else
            {
                axesList = target.Axes;
            }
            // Bounded by both counts, so surplus records or surplus axes are ignored rather than
            // causing an index error.
            for (int i = 0; i < axesList.Count && i < bulkRead.Count; i++)
            {
                if (bulkRead[i] == null)
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed, bulkRead.Preset_5[" + i + "] is null");
                    return false;
                }
                // Axes that are not network axes give null and are skipped, but their index is
                // still used up, so record i stays paired with axis i.
                GMASNetworkTargetModel maestruAxisTarget = axesList[i] as GMASNetworkTargetModel;
                if (maestruAxisTarget != null)
                {
                    // In two-buffer mode the status comes from the value already stored on the
                    // axis. In the other mode it comes from this record. The two-buffer check here
                    // does not depend on IsBulkReadConfigured.
                    var axisStatus = (target.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers)
                        ? maestruAxisTarget.AxisStatus
                        : bulkRead[i].ulAxisStatus;

                    // Only the comm-error byte, last emergency code and axis status are taken from
                    // the record. The controller's version string is passed for personality
                    // lookups.
                    if (!MaestroAxisErrorAnalyzeLogic(bulkRead[i].ucCommError.ucVar ,bulkRead[i].usLastEmcyErrorCode.usVar ,
                        axisStatus ,maestruAxisTarget ,target.Version, target))
                    {
                        log.Warn("MaestroAxisErrorAnalyzeLogic failed");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first network axis whose AxisRef has a value equal to axisRef. Null comes
        /// back for a null list, no match, or when every match lacks an AxisRef.
        /// </summary>
        private TargetModel GetTargetModelFormAxisRef(List<TargetModel> axes, ushort axisRef)
        {
            if (axes == null)
            {
                return null;
            }
            foreach (TargetModel target in axes)
            {
                GMASNetworkTargetModel maestroNetworkTarget = target as GMASNetworkTargetModel;
                if (maestroNetworkTarget != null)
                {
                    if (maestroNetworkTarget.AxisRef.HasValue && maestroNetworkTarget.AxisRef.Value == axisRef)
                    {
                        return maestroNetworkTarget;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Analyze axis error code for maestro axises
        /// </summary>
        public bool AnalyzeMaestroAxisErrorCode(MaestroTargetModel target, MMCBulkRead bulkRead)
        {
            // Validation runs once here and again inside the loop, so a controller that
            // disconnects part way through stops further axes from being analysed.
            if (!CheckAnalyzeMaestroAxisValigdation(target))
            {
                return false;
            }
            // The loop is bounded only by the axis count. Preset_5 must therefore hold at least
            // one entry per axis, with entry i belonging to target.Axes[i].
            for (int i = 0; i < target.Axes.Count; i++)
            {
                if (!CheckAnalyzeMaestroAxisValigdation(target))
                {
                    return false;
                }
                if (bulkRead.Preset_5[i] == null)
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed, bulkRead.Preset_5[" + i + "] is null");
                    return false;
                }

                // A non-network axis becomes null and is skipped, but still uses up its index.
                GMASNetworkTargetModel maestruAxisTarget = target.Axes[i] as GMASNetworkTargetModel;
                if (maestruAxisTarget != null && !MaestroAxisErrorAnalyzeLogic(bulkRead.Preset_5[i].ucCommError.ucVar, bulkRead.Preset_5[i].usLastEmcyErrorCode.usVar,
                    bulkRead.Preset_5[i].ulAxisStatus, maestruAxisTarget, target.Version, target))
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed");
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Shared precondition for both axis overloads: the target must be a controller of the
        /// expected kind and currently connected. Each failure is logged with its own reason.
        /// </summary>
        private bool CheckAnalyzeMaestroAxisValigdation(MaestroTargetModel target)
        {
            if (!target.IsMaestro())
            {
                log.Warn("AnalyzeMaestroAxisErrorCode failed, not a suitable target");
                return false;
            }
            if (!target.Connected)
            {
                log.Warn("AnalyzeMaestroAxisErrorCode failed, targt disconnected");
                return false; 
            }
            return true;
        }

        /// <summary>
        /// Analyze axis error code
        /// </summary>
        public bool MaestroAxisErrorAnalyzeLogic(ushort ucCommError, ushort usLastEmcyErrorCode,
                                                uint ulAxisStatus, GMASNetworkTargetModel axisTarget, string maestroVersion, TargetModel parent)
        {
            // Rebuilds the raw comm-error word into the bit layout the byte overload tests. Source
            // bit 0x01 becomes bit 0, 0x40 becomes bit 1, 0x02 becomes bit 2, 0x04 becomes bit 4,
            // 0x80 becomes bit 5, 0x08 becomes bit 6 and 0x20 becomes bit 7, while 0x10 is
            // dropped. For example, 0x0006 maps to 4 + 16 = 20.
            byte commErr = 0;
            commErr += (byte)((ucCommError & 0x1) == 0 ? 0 : 1);
            commErr += (byte)((ucCommError & 0x40) != 0 ? 2 : 0);
            commErr += (byte)((ucCommError & 0x2) != 0 ? 4 : 0);
            commErr += (byte)((ucCommError & 0x4) != 0 ? 16 : 0);
            commErr += (byte)((ucCommError & 0x80) != 0 ? 32 : 0);
            commErr += (byte)((ucCommError & 0x8) != 0 ? 64 : 0);
            commErr += (byte)((ucCommError & 0x20) != 0 ? 128 : 0);

            // commErr is a byte, so this call binds to the byte overload rather than recursing
            // into this one.
            return this.MaestroAxisErrorAnalyzeLogic(commErr, usLastEmcyErrorCode,
                ulAxisStatus, axisTarget, maestroVersion, parent);
           
        }

        /// <summary>
        /// Analyze axis error code
        /// </summary>
        public bool MaestroAxisErrorAnalyzeLogic(byte ucCommError, ushort usLastEmcyErrorCode,
                                                uint ulAxisStatus, GMASNetworkTargetModel axisTarget, string gmasVersion, TargetModel parent)
        {
            // These defaults are what gets stored when a branch sets only text. For example, a
            // heartbeat error keeps codeId empty and twErrorRegister 0, which gives the reset text
            // "TW[20]=0".
            bool resetButtonRequired = false;
            string error = string.Empty;
            string details = string.Empty;
            string resolution = string.Empty;
            string codeId = string.Empty;

            bool error_status = false;
            uint twErrorRegister = 0;

            // Set to false only when an earlier message for the same MF code is reused. That case
            // leaves LastErrorMessage entirely as it was.
            bool resetLastErrorMessage = true;

            //Check For COMM Errors:
            BitHelper32 commErrorReg = new BitHelper32((int)ucCommError);

            // The checks run in priority order: heartbeat (bit 2), emergency (bit 4), status-word
            // fault (bit 0), then communication (bit 6). Only the first bit found sets the
            // message. For example, commErr 20 has bits 2 and 4 set and reports a heartbeat error.
            if (commErrorReg.IsBitSet(2))
            {
                error_status = true;
                error = Properties.GmasErrors.HeartbeatError;
                details = Properties.GmasErrors.HeartbeatDetails;
                resolution = Properties.GmasErrors.None;
            }
            else if (commErrorReg.IsBitSet(4))
            {
                // Stays false when the drive cannot be asked, when MF is unreadable or zero, or
                // when the drive analyser fails. Any of these sends control to the personality
                // emergency table below.
                bool isAnalyzeDriveErrorSucceeded = false;
                //check if this is a drive, and the error came from it, we might be able to get more data from the drive directly
                if (axisTarget.TargetType == TargetType.DriveNGGMASNetwork && axisTarget.LastErrorMessage.mmcErrors != MMCErrors.EAS_NC_COMM_WITH_GEM_NOT_CONFIGURED_ERROR)
                {
                    string mfResultString;
                    MMCErrors mmcError = MMCErrors.EAS_NC_SUCCESS;
                    // Short 1000 ms timeout. The library error is checked separately from the
                    // reply so the not-configured state can be remembered on the axis.
                    axisTarget.SendCommand("MF", out mfResultString, 1000, out mmcError);
                    if (mmcError == MMCErrors.EAS_NC_COMM_WITH_GEM_NOT_CONFIGURED_ERROR)
                    {
                        axisTarget.LastErrorMessage.mmcErrors = MMCErrors.EAS_NC_COMM_WITH_GEM_NOT_CONFIGURED_ERROR;
                    }
                    uint mf;
                    // An empty or non-numeric reply, such as one after a failed command, skips the
                    // drive analysis rather than throwing.
                    if (uint.TryParse(mfResultString, out mf))
                    {
                        if (mf != 0)
                        {
                            // For example, mf = 64 matches a stored code "SimplIQ_MF_64" but not
                            // "SimplIQ_MF_640", because digits may not touch the number on either
                            // side.
                            error_status = true;
                            // If the last message already holds an MF code containing this value
                            // as a whole number and has non-empty text, it is reused. The analysis
                            // is not run again, and the stored message stays as it is.
                            if (!(axisTarget.LastErrorMessage.CodeID != null && 
                                axisTarget.LastErrorMessage.CodeID.IndexOf("MF") != -1 
                                && System.Text.RegularExpressions.Regex.IsMatch(axisTarget.LastErrorMessage.CodeID, "(?<![0-9])" + mf + "(?![0-9])") &&
                                axisTarget.LastErrorMessage.ErrorMessage != "" && axisTarget.LastErrorMessage.Details
                                != "" && axisTarget.LastErrorMessage.CodeID != ""))
                            {
                                isAnalyzeDriveErrorSucceeded = axisTarget.ErrorProcessor.DriveMFErrorAnalyze(ref error, ref details, ref resolution,
                               ref codeId, ref twErrorRegister, axisTarget, mf, out resetButtonRequired);
                            }
                            else
                            {
                                resetLastErrorMessage = false;
                                isAnalyzeDriveErrorSucceeded = true;
                            }

                        }
                    }
                }

                // Fallback: describe the fault from the controller's emergency table using the
                // last emergency code from the bulk read.
                if (!isAnalyzeDriveErrorSucceeded)
                {

                    // Looked up by exact version with no default fallback, unlike
                    // GetMaestroPersonality. A missing personality returns false before the axis
                    // status fields below are updated.
                    PersonalityBase maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, gmasVersion);

                    if (maestroPersonality == null)
                    {
                        log.Warn("AnalyzeMaestroAxisErrorCode failed, maestroPersonality is null");
                        return false;
                    }

                    // Set only once a personality exists. A failed lookup therefore leaves the
                    // axis status exactly as it was before this call.
                    error_status = true;
                    ushort errorNum = usLastEmcyErrorCode;
                    ErrorItem errorItem;
                    try
                    {
                        // If the personality is not a MaestroPersonality, the cast gives null and
                        // the member access throws. The catch below then turns that into a false
                        // result.
                        if ((maestroPersonality as MaestroPersonality).EmergencyErrorList.ContainsKey(errorNum))
                        {
                            errorItem = (maestroPersonality as MaestroPersonality).EmergencyErrorList[errorNum];
                        }
                        else
                        {
                            log.Warn("maestroPersonality error code= " + errorNum + " is not in array");
                            // Unknown codes still produce a message, built from a not-found text
                            // with the number, and use ErrorNumber -1.
                            errorItem = new ErrorItem(-1, string.Format(Properties.Resources.ErrorCodeForErrorNotFound, Properties.GmasErrors.ErrorNotFound, errorNum), Properties.DriveMotion.None);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Warn("failed trying to get maestroPersonality with the error code= " + errorNum, ex);
                        return false;
                    }

                    error = Properties.GmasErrors.AxisEmergencyError;
                    // The code is shown in uppercase hex without a prefix. For example, errorNum
                    // 255 becomes "FF".
                    details = errorItem.ErrorText + Properties.Resources.ErrorCode + errorNum.ToString("X");
                    resolution = errorItem.ErrorResolution;
                }
            }
            else if (commErrorReg.IsBitSet(0))
            {
                error_status = true;
                error = Properties.GmasErrors.StatusWordFaultError;
                details = Properties.GmasErrors.StatusWordFaultDetails;
                resolution = Properties.GmasErrors.StatusWordFaultResolution;
            }
            else if (commErrorReg.IsBitSet(6))
            {
                error_status = true;
                error = Properties.GmasErrors.CommunicationError;
                details = Properties.GmasErrors.CommunicationDetails;
                resolution = Properties.GmasErrors.CommunicationResolution;
            }

            // Written on every successful pass, so a cleared comm error resets the flag.
            // AxisStatus is stored here whatever the error outcome.
            axisTarget.CurrentStatus.ErrorStatus = error_status;
            axisTarget.AxisStatus = ulAxisStatus;
            // PLC status is consulted only when no comm error was found, so comm errors always
            // take priority over the PLC error bit.
            if (!error_status)
            {
                //Handling messages from PLC
                if ((axisTarget.CurrentStatus.PLCStatus & 0x400u) != 0)
                {
                    error_status = true;
                    axisTarget.CurrentStatus.ErrorStatus = true;
                    error = Properties.GmasErrors.AxisPLCErrorStatus;
                    details = Properties.GmasErrors.AxisPLCErrorDetails;
                    resolution = Properties.GmasErrors.AxisPLCErrorResolution;
                }
            }
            log.Trace(axisTarget.Name + " status: ErrorStatus= " + error_status + " PlcStatus: " +
                        axisTarget.CurrentStatus.PLCStatus);

            // When no error is found, LastErrorMessage is left as it was. It is never cleared
            // here, so an old message can outlive the fault.
            if (error_status)
            {
                if (resetLastErrorMessage)
                {
                    axisTarget.LastErrorMessage.IsError = true;
                    axisTarget.LastErrorMessage.ErrorMessage = error;
                    axisTarget.LastErrorMessage.Details = details;
                    axisTarget.LastErrorMessage.Resolution = resolution;
                    axisTarget.LastErrorMessage.CodeID = codeId;
                    axisTarget.LastErrorMessage.ResetButtonRequired = resetButtonRequired;
                    axisTarget.LastErrorMessage.ResetErrorCommand = new ResetErrorCommand(axisTarget, string.Format("TW[20]={0}", twErrorRegister));
                    log.Trace(axisTarget.Name + " Error: ErrorMessage= " + error + " Details= " + details + " Resolution= " +
                          resolution);
                }
            }
            // Reaching this point always returns true. False comes only from the personality
            // failures in the emergency branch.
            return true;
        }

        /// <summary>
        /// Analyze groups error code for maestro 
        /// </summary>
        public bool AnalyzeMaestroGroupsErrorCode(MaestroTargetModel target, List<NC_BULKREAD_CUSTOM_MOTION_PRESET> bulkRead)
        {
            // Group records in the list follow the axis records. The same connection and type
            // checks as for axes must pass first.
            if (!CheckAnalyzeMaestroGroupsValidation(target))
            {
                return false;
            }
            // Only axes of the ds402 device type are counted as taking a record before the groups.
            // For example, with three axes of which two are ds402 and two groups, the groups read
            // records 2 and 3.
            int idx = 0;
            foreach (TargetModel axis in target.Axes)
            {
                if (axis.DeviceType == DeviceTypeEnum.ds402)
                {
                    idx++;
                }
            }
            for (int i = 0; i < target.Groups.Count; i++)
            {
                // Explicit bounds check, so a short list gives a logged false instead of an index
                // exception.
                if ((idx+i) >= bulkRead.Count)
                {
                    log.Warn("cannot find idx in bulkRead list"); 
                    return false;
                }

                if (bulkRead[idx + i] == null)
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed, bulkRead.Preset_5[" + i + "] is null");
                    return false;
                }
                // Groups are paired with records by position, so target.Groups must be in the same
                // order as the group records.
                GMASGroupTargetModel maestroGroup = target.Groups[i];

                if (!MaestroGroupsStatusAnalyzeLogic(bulkRead[idx + i].uiStatusRegister, maestroGroup))
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Analyze groups error code
        /// </summary>
        public bool AnalyzeMaestroGroupsErrorCode(MaestroTargetModel target, MMCBulkRead bulkRead)
        {

            if (!CheckAnalyzeMaestroGroupsValidation(target))
            {
                return false;
            }
            // Here every axis is assumed to take one Preset_5 entry, so group i reads entry
            // Axes.Count + i. There is no bounds check before indexing, so the array must be long
            // enough.
            int idx = target.Axes.Count;
            for (int i = 0; i < target.Groups.Count; i++)
            {
                if (bulkRead.Preset_5[idx + i] == null)
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed, bulkRead.Preset_5[" + i + "] is null");
                    return false;
                }
                GMASGroupTargetModel maestroGroup = target.Groups[i];

                if (!MaestroGroupsStatusAnalyzeLogic(bulkRead.Preset_5[idx + i].uiStatusRegister, maestroGroup))
                {
                    log.Warn("MaestroAxisErrorAnalyzeLogic failed");
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Same checks as the axis validation. Its log text also names the axis method.
        /// </summary>
        private bool CheckAnalyzeMaestroGroupsValidation(MaestroTargetModel target)
        {
            if (!target.IsMaestro())
            {
                log.Warn("AnalyzeMaestroAxisErrorCode failed, not a suitable target");
                return false;
            }
            if (!target.Connected)
            {
                log.Warn("AnalyzeMaestroAxisErrorCode failed, targt disconnected");
                return false;
            }
            return true;
        }


        /// <summary>
        /// The group's error decision comes from the group state already held on the model. The
        /// status register passed in only appears in the trace log.
        /// </summary>
        private bool MaestroGroupsStatusAnalyzeLogic(uint uiStatusRegister, GMASGroupTargetModel maestroGroup)
        {
            // When any error-stop mask bit is set, the PLC error texts are stored. Nothing here
            // clears IsError once the bits go away.
            if ((maestroGroup.CurrentStatus.GroupState & GroupStatus.NC_GROUP_ERROR_STOP_MASK) != 0)
            {
                maestroGroup.LastErrorMessage.IsError = true;
                maestroGroup.LastErrorMessage.ErrorMessage = Properties.GmasErrors.GroupPLCErrorStatus;
                maestroGroup.LastErrorMessage.Details = Properties.GmasErrors.GroupPLCErrorDetails;
                maestroGroup.LastErrorMessage.Resolution = Properties.GmasErrors.GroupPLCErrorResolution;
                log.Trace(maestroGroup.Name + " Error: ErrorMessage= " + maestroGroup.LastErrorMessage.ErrorMessage + " Details= " + maestroGroup.LastErrorMessage.Details + " Resolution= " + maestroGroup.LastErrorMessage.Resolution);
            }
            log.Trace(maestroGroup.Name + " GroupState= " + maestroGroup.CurrentStatus.GroupState + " GroupStatusRegister= " + uiStatusRegister);
            // Always true, so a group check never stops the loop in the callers.
            return true;
        }


        /// <summary>
        /// Analyze maestro status
        /// </summary>
        public bool AnalyzeMaestroStatus(MaestroTargetModel maestroTarget)
        {
            // Passed by ref to the library call, so after the call it may hold the library's error
            // details.
            GMAS_ERROR communicationError = new GMAS_ERROR();
            IGMASCommunication maestroCommunication = maestroTarget.Communication as IGMASCommunication;
            // Needs both the controller communication interface and a live connection handle,
            // since 0 means no connection. Otherwise the method returns false without touching
            // status.
            if (maestroCommunication == null || maestroCommunication.ConnectionHandle == 0)
            {
                return false;
            }
            var recordingStatus = (DraleLix.GMAS.MMCLibDotNET.Recording.RecordingStatus)null;
            var commandResult = maestroCommunication.GetRecordingStatus(ref recordingStatus, ref communicationError);
            // A failed query is only logged, and only when an error ID other than 0 came back. The
            // method still returns true either way.
            if (commandResult != COMMAND_RESULT.COMMAND_OK && (communicationError != null && communicationError.errorID != 0))
            {
                log.Warn(string.Format("AnalyzeMaestroErrorCode failed, maestroCommunication.GetRecordingStatus failed with error {0}", communicationError.errorID.ToString(CultureInfo.InvariantCulture)));
            }
            // recordingStatus stays null if the call did not fill it. In that case
            // RecordingIsRunning keeps its previous value.
            if (recordingStatus != null)
            {
                maestroTarget.CurrentStatus.RecordingIsRunning = recordingStatus.RecordingPhase;

                log.Trace(maestroTarget.Name + " Status: RecordingIsRunning= " + recordingStatus.RecordingPhase);
            }

            return true;
        }

        /// <summary>
        /// Tries the exact version first, then the personality registered as "Default". Null is
        /// returned only when both are missing.
        /// </summary>
        private PersonalityBase GetMaestroPersonality(string maestroVersion)
        {
            PersonalityBase maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, maestroVersion);

            // load default personality if Maestro version unknown
            if (maestroPersonality == null)
            {
                log.Warn("Cannot find maestro Personality file. Maestro version = " + maestroVersion + ".\n loading default Personality");
                maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, "Default");
            }

            if (maestroPersonality == null)
            {
                log.Warn("AnalyzeMaestroAxisErrorCode failed, cannot find maestroPersonality file or default file");
                return null;
            }
            return maestroPersonality;
        }

        /// <summary>
        /// Create DeviceErrorMessage from maestroPersonality using
        /// </summary>
        public bool CreateErrorFromMaestroPersonality(int errorCode, string maestroVersion, out DeviceErrorMessage deviceErrorMessage)
        {
            // Initialised first so the out value is defined on every path.
            deviceErrorMessage = null;
            ErrorItem errorItem;

            PersonalityBase maestroPersonality = GetMaestroPersonality(maestroVersion);
            // Without any personality a generic message is built around the number, so this method
            // never fails for lack of data.
            if (maestroPersonality == null)
            {
                errorItem = new ErrorItem(errorCode, String.Format(Properties.Resources.MaestroPersonalityErrorMessage, errorCode), Properties.Resources.MaestroPersonalityErrorResolution);
            }
            else
            {
                // A code missing from ErrorsList, or a personality of a different type, throws
                // here. The generic message is then used instead of failing.
                try
                {
                    errorItem = (maestroPersonality as MaestroPersonality).ErrorsList[errorCode];
                }
                catch (Exception ex)
                {
                    log.Warn("failed trying to get gmasPersonality with the error code= " + errorCode, ex);
                    errorItem = new ErrorItem(errorCode, String.Format(Properties.Resources.MaestroPersonalityErrorMessage, errorCode), Properties.Resources.MaestroPersonalityErrorResolution);
                }
            }

            DeviceErrorMessage message = new DeviceErrorMessage();
            message.CodeID = errorCode.ToString();
            // The sign of the code decides severity: zero or negative is an error and positive is
            // a warning. For example, -5 and 0 are errors, while 12 is a warning.
            message.IsError = errorCode <= 0;
            if (message.IsError)
            {
                message.ErrorMessage= string.Format("{0} {1}", Properties.GmasErrors.ErrorFromPersonality, errorCode);
            }
            else
            {
                message.ErrorMessage = string.Format("{0} {1}", Properties.GmasErrors.WarningFromPersonality, errorCode);
            }
            var details = errorItem.ErrorText;
            // Every occurrence of the marker text is removed and leading spaces are then trimmed.
            // The severity is already given by ErrorMessage.
            if (details.Contains("Maestro warning:"))
            {
                details = details.Replace("Maestro warning:", "");
                details = details.TrimStart();
            }
            message.Details = details;

            message.Resolution = string.Format(Properties.GmasErrors.ErrorFromPersonalityResolution, errorItem.ErrorResolution);
            message.DeviceFamilyType = DeviceFamilyType.GMAS;
            deviceErrorMessage = message;
            // Always true. CreateMaestroError relies on this, so its library-error branch runs
            // only when MMCError is 0.
            return true;
        }

        /// <summary>
        /// Create fatal DeviceErrorMessage from maestroPersonality using error code
        /// </summary>
        public bool CreateFatalErrorFromMaestroPersonality(int errorCode, string maestroVersion, out DeviceErrorMessage deviceErrorMessage)
        {
            // Unlike the non-fatal method, this one gives up with false and a null message when no
            // personality, not even the default, can be found.
            deviceErrorMessage = null;

            PersonalityBase maestroPersonality = GetMaestroPersonality(maestroVersion);

            if (maestroPersonality == null)
            {
                return false;
            }

            ErrorItem errorItem = null;
            bool errorNotFound = false;
            try
            {
                // Any exception from the lookup, such as a missing code or a null cast, is caught
                // and marks the code as unknown instead of propagating.
                errorItem = (maestroPersonality as MaestroPersonality).ErrorsList[errorCode];
            }
            catch (Exception ex)
            {
                log.Warn("failed trying to get maestroPersonality with the error code= " + errorCode, ex);
                errorNotFound = true;
            }

            DeviceErrorMessage message = new DeviceErrorMessage();
            message.CodeID = errorCode.ToString();
            // Always flagged as an error whatever the sign of the code, since this path reports
            // fatal conditions.
            message.IsError = true;
            message.DeviceFamilyType = DeviceFamilyType.GMAS;
            message.ErrorMessage = Properties.GmasErrors.FatalErrorFromPersonality;
            if (!errorNotFound)
            {
                // Line breaks are removed so the personality text fits inside the single-line
                // details template.
                string details = errorItem.ErrorText.Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
                message.Details = string.Format(Properties.GmasErrors.FatalDetailsFromPersonality, string.Format(Properties.Resources.MaestroErrorCodeWithDetails, errorItem.ErrorNumber, details));
                message.Resolution = string.Format(Properties.GmasErrors.ErrorFromPersonalityResolution, errorItem.ErrorResolution);
            }
            else
            {
                // Unknown codes still get a fatal message, using the bare number and the general
                // library resolution text.
                message.Details = string.Format(Properties.GmasErrors.FatalDetailsFromPersonality,
                    string.Format(Properties.Resources.MaestroErrorCode, errorCode));
                message.Resolution = Properties.GmasErrors.GmasGeneralLibraryErrorResolution;
            }
            deviceErrorMessage = message;
            return true;
        }

        /// <summary>
        /// Create DeviceErrorMessage from maestroPersonality using gemini library error
        /// </summary>
        public bool CreateMaestroError(MMCException exception, string maestroVersion, out DeviceErrorMessage deviceErrorMessage)
        {
            // Tracks whether any message was produced. False is returned only when both error
            // fields of the exception are 0.
            bool foundMMCError = false;
            deviceErrorMessage = null;
            // A controller error code takes precedence and is described through the personality
            // tables.
            if (exception.MMCError != 0)
            {
                foundMMCError = this.CreateErrorFromMaestroPersonality((int)exception.MMCError, maestroVersion, out deviceErrorMessage);
            }
            // Reached only when MMCError is 0, because the personality path above always reports
            // success.
            if (!foundMMCError && exception.LibraryError != 0)
            {
                deviceErrorMessage = new DeviceErrorMessage();
                deviceErrorMessage.CodeID = ((int)exception.LibraryError).ToString(CultureInfo.InvariantCulture);
                deviceErrorMessage.IsError = true;
                deviceErrorMessage.ErrorMessage = Properties.GmasErrors.GmasLibraryError;
                deviceErrorMessage.DeviceFamilyType = DeviceFamilyType.GMAS;

                // Texts are looked up in the resources by the library error's enum name plus
                // "_Details" or "_Resolution". Missing keys fall back to generic texts below.
                string details = Properties.GmasErrors.ResourceManager.GetString(string.Format("{0}_Details", exception.LibraryError.ToString()));
                string resolution = Properties.GmasErrors.ResourceManager.GetString(string.Format("{0}_Resolution", exception.LibraryError.ToString()));
                if (string.IsNullOrWhiteSpace(details))
                {
                    // The generic details include the numeric code plus the exception's What text,
                    // or the enum name when What is blank.
                    details = string.Format(Properties.GmasErrors.GmasGeneralLibraryErrorDetails, (int)exception.LibraryError, string.IsNullOrWhiteSpace(exception.What) ? exception.LibraryError.ToString() : exception.What);
                }
                if (string.IsNullOrWhiteSpace(resolution))
                {
                    resolution = Properties.GmasErrors.GmasGeneralLibraryErrorResolution;
                }
                // Whichever details text was chosen, specific or generic, is wrapped in the common
                // library-error template.
                deviceErrorMessage.Details = string.Format(Properties.GmasErrors.GmasLibraryErrorDetails, details);
                deviceErrorMessage.Resolution = resolution;
                foundMMCError = true;
            }
            return foundMMCError;
        }

        #endregion
    }
}
