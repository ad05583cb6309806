using SyreLio.Communication.Base;
using SyreLio.Core.Base;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
using System.Collections.ObjectModel;

namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// Contract for one controller connection, covering file transfer, recording, parameter access
    /// and script-driven motion. Implementations must also satisfy ICommunication, ICAN and
    /// IDisposable, so callers dispose the connection through this interface.
    /// </summary>
    public interface IGMASCommunication : ICommunication, IDisposable, ICAN
    {
        /// <summary>
        /// Error code recorded while the connection is being established. It is settable so the
        /// connecting code can store the result for later inspection.
        /// </summary>
        int EstablishingConnectionError { get; set; }
        bool FailProccess { get; set; }
        /// <summary>
        /// Handle of the open controller connection. Methods below that take an explicit hndl
        /// argument are passed a handle separately from this property.
        /// </summary>
        int ConnectionHandle { get; set; }

        /// <summary>
        /// The GMAS refer to nodes by its node IDs .
        /// T we need to define "virtual id" of each nodes: VirtualID -  it is the list id of the node (start from 0)
        /// AxesIDs represent the virtaul node id .
        /// ONLY communication use AxesIDs and we need to define the right node id for each node based on its position on the communication...
        /// The Scripting should use only Name to refer to the right nodes
        /// </summary>
        ushort[] AxesIDs { get; }


        /// <summary>
        /// Check if Target IS BigEndians or not
        /// </summary>
        /// <returns></returns>
        bool IsBigEndians();

        /// <summary>
        /// Downaload Resource file - this is control function (whilw motion can continue)
        /// </summary>
        /// <param name="resFile"></param>
        /// <param name="onStart"></param>
        /// <param name="onProgress"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        bool DownloadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);


        /// <summary>
        /// Downaload Resource and  additional configuration files - this is control function (whilw motion can continue)
        /// </summary>
        /// <param name="resFile"></param>
        /// <param name="onStart"></param>
        /// <param name="onProgress"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        bool DownloadResourcesAndConfigFiles(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Fast Download Resource file
        /// This is not control function (when called while motion , motion will be stop)
        /// </summary>
        /// <param name="resFile"></param>
        /// <param name="resourcesType"></param>
        /// <returns></returns>
        bool DownloadResources(string resFile, ResourcesType resourcesType);

        /// <summary>
        /// Transfers a resource file using the same start, progress and finish callback pattern as
        /// the callback-based downloads. Success is reported through the bool result and the finish
        /// callback.
        /// </summary>
        bool UploadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Transfers a personality file and reports progress through the supplied callbacks.
        /// </summary>
        bool UploadPersonality(string personalityFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Transfers an EtherCAT configuration file and reports progress through the supplied
        /// callbacks.
        /// </summary>
        bool UploadEthercatConfig(string EcatConfigFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        bool UploadParameter(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Transfers a user file and reports progress through the supplied callbacks.
        /// </summary>
        bool UploadUserFile(string UserFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Snapshot variant of UploadParameter; it takes the same file argument and callback set.
        /// </summary>
        bool UploadParameterSnapshot(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// Firmware download that reports progress through callbacks.
        /// IGMASOperationCallbackParams.IsFirmwareDownload lets a callback tell this apart from a
        /// configuration download.
        /// </summary>
        bool DownloadFirmware (string firmwareFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        bool DownloadUserFile (string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);

        /// <summary>
        /// FoE download to the node list in nodes. nodeNumber is passed separately from the array,
        /// so the two should agree. onFOEStatus supplies extra status beyond the common callbacks.
        /// </summary>
        bool DownloadFOE(string file, byte nodeNumber, ushort[] nodes, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish, GetFOEStatus onFOEStatus);

            /// <summary>
            /// Raised by implementations when a result is accepted. Subscribers receive plain
            /// EventArgs, so any result data must be read from the instance.
            /// </summary>
            event EventHandler AcceptResultEvent;

            /// <summary>
            /// Recording methods fill gErr by ref. Check it together with the returned
            /// COMMAND_RESULT before trusting any out or ref data.
            /// </summary>
            COMMAND_RESULT StartRecording(MaestroRecordingSetup setup, MaestroPersonality personality, ref GMAS_ERROR gErr);

            COMMAND_RESULT GetRecordingStatus(out uint status, out uint sr_status, ref GMAS_ERROR gErr);

            COMMAND_RESULT GetRecordingStatus(ref RecordingStatus recordingStatus, ref GMAS_ERROR gErr);

            COMMAND_RESULT UploadRecorderDataHeader(ref UploadRecorderHeaderParam header, ref GMAS_ERROR gErr);

            /// <summary>
            /// A null bufferIndex is allowed, because the parameter is nullable. buff is passed by
            /// ref so the implementation may replace the array rather than only fill it.
            /// </summary>
            COMMAND_RESULT UploadRecordingData(int? bufferIndex, ref int[] buff, ref GMAS_ERROR gErr);

            COMMAND_RESULT UploadRecordingDataEx(int? bufferIndex, ref DraleLix.Common.EASComponents.Recording.RecordingData recordingData, ref GMAS_ERROR gErr);

            COMMAND_RESULT StopRecording(ref GMAS_ERROR gErr);

            /// <summary>
            /// Extracts signal signalNum from the raw recorded int buffer into vx. vx is passed by
            /// ref so it may be reallocated to fit the signal.
            /// </summary>
            void FormDataArrayN(int signalNum, int[] input, ref double[] vx);

            COMMAND_RESULT GetVersion(out string version, ref GMAS_ERROR gErr);

            COMMAND_RESULT GetVersionEx(out string version, ref GMAS_ERROR gErr);

            /// <summary>
            /// Maps a CAN node id to the controller's axis reference, which is the reference that
            /// GetMMCNodeInterface expects.
            /// </summary>
            COMMAND_RESULT GetAxisRefByCanID(ushort can_id, out ushort ref_id, ref GMAS_ERROR gErr);

            /// <summary>
            /// Raw CAN exchange. length gives the number of bytes of data to send, and the reply is
            /// returned in recData.
            /// </summary>
            COMMAND_RESULT SendAndReceiveCANRawData(ushort axis, ushort COB, byte length, byte[] data, out CAN_RAW_REC recData, ref GMAS_ERROR gErr);

            COMMAND_RESULT ReadDownloadVersionStatus(out uint downloadStatus, out short errorID, out ushort devStatus, ref GMAS_ERROR gErr);

            /// <summary>
            /// Parameter reads and writes come in pairs, one overload taking the enum and one
            /// taking a raw uint number for parameters the enum does not list. Bool parameters are
            /// read as uint and written as int.
            /// </summary>
            COMMAND_RESULT ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr);

            COMMAND_RESULT ReadGlobalParameter(MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr);

            /// <summary>
            /// Axes are addressed by name, not by id. Pass isGroup true when axisName names a group
            /// rather than a single axis.
            /// </summary>
            COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, uint param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT ReadParameterFromAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT ReadParameterFromAxis(string axisName, uint param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT WriteBoolParameterToAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT WriteBoolParameterToAxis(string axisName, uint param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT WriteParameterToAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            COMMAND_RESULT WriteParameterToAxis(string axisName, uint param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

            /// <summary>
            /// Shared bulk reader instances. The Create methods return separate readers, so use
            /// those when independent configurations are needed.
            /// </summary>
            MMCBulkRead BulkReader { get; }

            MMCBulkRead BulkReaderEX { get; }

            MMCBulkRead CreateBulkReader();

            MMCBulkRead CreateBulkReaderEX();

            MMCHostComm GetHostCommunicationInterface();

            MMCNetwork GetMMCNetworkInterface();

            MMCNode GetMMCNodeInterface(string name, ushort axRef);

            /// <summary>
            /// Reset Contnout and Error
            /// </summary>
            /// <param name="hndl"></param>
            /// <param name="gErr"></param>
            /// <returns></returns>
            COMMAND_RESULT ResetControl(int hndl, ref GMAS_ERROR gErr);

            /// <summary>
            /// EtherCAT config mode and operation mode changes are separate commands.
            /// IsEthercatConfigMode and GetGMASOperationMode report the current state.
            /// </summary>
            COMMAND_RESULT EnableEthercatConfigMode(ref GMAS_ERROR gErr);

            COMMAND_RESULT DisableEthercatConfigMode(ref GMAS_ERROR gErr);

            COMMAND_RESULT IsEthercatConfigMode(out bool enabled, ref GMAS_ERROR gErr);

            COMMAND_RESULT ChangeToPreOPMode(ref GMAS_ERROR gErr);

            COMMAND_RESULT ChangeToOperationMode(ref GMAS_ERROR gErr);

            COMMAND_RESULT GetGMASOperationMode(out int opermode, ref GMAS_ERROR gErr);

            /// <summary>
            /// LoadParameters and SaveParameters act on the controller's stored parameter set and
            /// report failure through gErr.
            /// </summary>
            COMMAND_RESULT LoadParameters(ref GMAS_ERROR gErr);

            COMMAND_RESULT SaveParameters(ref GMAS_ERROR gErr);

            /// <summary>
            /// PowerOn servo.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void PowerOn(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// PowerOff servo.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void PowerOff(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Stop with the command's deceleration.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void Stop(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Halts the axis.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void Halt(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set operation mode.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetOpMode(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Write Notification.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetNotification(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Write DigitalOutput.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetDigitalOutputs(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Writes a PI variable. The values come from propertyList, and target chooses the
            /// node, like the other script commands.
            /// </summary>
            void WritePIVariable(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set operation mode ex.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetOperationalModeEx(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set override.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetOverride(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Load table from external file.
            /// </summary>
            /// <param name="propertyList"></param>
            void LoadTableFromFile(Collection<IPropItem> propertyList);

            /// <summary>
            /// Unload table.
            /// </summary>
            /// <param name="propertyList"></param>
            void UnloadTable(Collection<IPropItem> propertyList);

            /// <summary>
            /// Selects a table to build cam from.
            /// </summary>
            /// <param name="propertyList"></param>
            void ECAMTableSelect(Collection<IPropItem> propertyList);

            /// <summary>
            /// Builds a CAM profile, runs as long as master does not stop and does not finish the command's motion.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void CAMIn(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Slave axis breaks its cam profile and performs a smooth ramp to velocity 0
            /// before executing any command of control function queue compatible calls;
            /// may be used to get the axis into the idle state from which commands may be
            /// sent to the axis.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void CAMOut(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Clear function blocks list.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void ClearFBList(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Write SDO commands.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SendSdoCmd(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);


            /// <summary>
            /// Write command via SDO.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SendCmdViaSDO(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set parameter.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetParameter(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set Torque.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveTorque(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Write global parameter.
            /// </summary>
            /// <param name="propertyList"></param>
            void WriteGlobalParameter(Collection<IPropItem> propertyList);

            /// <summary>
            /// Unload error correction table.
            /// </summary>
            /// <param name="propertyList"></param>
            void UnloadErrorCorrTable(Collection<IPropItem> propertyList);

            /// <summary>
            /// Load error correction table.
            /// </summary>
            /// <param name="propertyList"></param>
            void LoadErrorCorrTable(Collection<IPropItem> propertyList);

            /// <summary>
            /// Disable error correction table.
            /// </summary>
            /// <param name="propertyList"></param>
            void DisableErrorCorrTable(Collection<IPropItem> propertyList);

            /// <summary>
            /// Enable error correction table.
            /// </summary>
            /// <param name="propertyList"></param>
            void EnableErrorCorrTable(Collection<IPropItem> propertyList);

            /// <summary>
            /// Electronic Gearing: Slave axis begins following of Master axis position,the electronic gear ratio calculated by master axis feedback position.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void LinkAxis(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Configure a virtual encoder.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void ConfigVirtualEncoder(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Cancel a virtual encoder.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void CancelVirtualEncoder(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Slave axis stops following the external set point, if the ‘GearOut’ is done with a finite distance,
            /// the slave axis starts a Move Relative function with this distance using the current speed of the axis.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void UnLinkAxis(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Suspends axis motion in queue for a given duration.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void DWell(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);



            /// <summary>
            /// Write group customized parameter.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void WriteGroupParameters(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);



            /// <summary>
            /// Stop with the command's deceleration.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void GroupStop(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Halts the axis.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void GroupHalt(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// PowerOn servo..
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void GroupEnable(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// PowerOff servo..
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void GroupDisable(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set kinematic transform.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetKinTransform(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set ex kinematic transform cartesian.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetKinTransformExCartesian(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set ex kinematic transform DeltaRobot.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetKinTransformExDeltaRobot(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set ex kinematic transform Scara.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetKinTransformScara(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set ex kinematic transform ThreeLink.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetKinTransformThreeLink(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set group override.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void GroupSetOverride(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Selects the reference path for the next linear, circular, or path move.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SelectPath(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Releases the reference path chosen by SelectPath.
            /// </summary>
            void PathUnselect(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Performs a position movement defined by the 'Distance' and the 'Velocity' values
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveRelative(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Repetitive version of move relative.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveRelativeRepetitive(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Performs a position movement defined with respect to the axis feedback position,
            ///  the 'Distance' and the 'Velocity' values.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveAbsolute(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Repetitive version of move absolute.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveAbsoluteRepetitive(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Moves forn the current position an additive distance.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveAdditive(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Moves to a position specified in a positions table.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveTable(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Velocity move; its parameters are taken from propertyList.
            /// </summary>
            void MoveVelocity(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Homing following DS402. The Ex variant takes the same arguments, and any differences
            /// come from the entries in propertyList.
            /// </summary>
            void HomeDS402(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            void HomeDS402Ex(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Moves to a point by specifying the target position and along the straight line
            /// from apoint to the target position, current speed will use the 'Velocity' value
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveLinearAbsolute(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Moves to a point by specifying the relative position, along the straight line from 
            /// apoint to the target position, current speed will use the 'Velocity' value
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveLinearRelative(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Moves to a point by specifying the target position along the arc from a to the
            /// target position, c. The movement is defined using the ‘PosA’, ‘PosB’, ‘CenterA’, ‘CenterB’, ‘DirectionCW’
            /// and the ‘Direction’ values.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void MoveCircularAbsolute(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Path move that uses the reference path chosen by SelectPath.
            /// </summary>
            void MovePath(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);


            /// <summary>
            /// Returns the current DS402 operation mode of the target.
            /// </summary>
            OPM402 GetOpMode(GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Read 32 bits status from the device.
            /// </summary>
            /// <param name="target"></param>
            /// <returns></returns>
            uint ReadStatus(GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Read Axis parameter..
            /// </summary>
            /// <param name="parameterNumber"></param>
            /// <param name="parameterArrIndex"></param>
            /// <param name="target"></param>
            /// <returns></returns>
            double GetParameter(uint parameterNumber, int parameterArrIndex, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Read Global parameter.
            /// </summary>
            /// <param name="parameterNumber"></param>
            /// <param name="parameterArrIndex"></param>
            /// <param name="isBoolParameter"></param>
            /// <returns></returns>
            double GetGlobalParameter(uint parameterNumber, int parameterArrIndex, bool isBoolParameter);

            /// <summary>
            /// Wait until specific conduction is don't.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void WaitUntilCondition(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Get single axis by the name.
            /// </summary>
            /// <param name="axisName"></param>
            /// <returns></returns>
            MMCSingleAxis GetSingleAxisInstance(string axisName);

            /// <summary>
            /// Return the creating instance of the group.
            /// </summary>
            /// <param name="axisName"></param>
            /// <returns></returns>
            MMCGroupAxis GetGroupAxisInstance(string axisName);

            /// <summary>
            /// Conveyor, rotary table and sync-out tracking commands. The script target is passed
            /// the same way as for the motion commands.
            /// </summary>
            void TrackConveyorBelt(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            void TrackRotaryTable(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            void TrackSyncOut(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Set cartesian transform.
            /// </summary>
            /// <param name="propertyList"></param>
            /// <param name="target"></param>
            void SetCartesianTransform(Collection<IPropItem> propertyList, GMASScriptManager.ScriptTargetModel target);

            /// <summary>
            /// Configures the parameters for bulk reads.
            /// </summary>
            /// <param name="hndl"></param>
            /// <param name="bufferNum"></param>
            /// <param name="PIToRead"></param>
            void ConfigPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, PI_BULKREAD_ENTRY[] PIToRead);

            /// <summary>
            /// Reads a data bulk transferred to the controller as a result of using ConfigPIBulkRead.
            /// </summary>
            /// <param name="hndl"></param>
            /// <param name="bufferNum"></param>
            /// <param name="outBuff"></param>
            void PerformPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, out byte[] outBuff);

            /// <summary>
            /// Save current drive's parameter to flash.
            /// </summary>
            void Save();

    }
}
