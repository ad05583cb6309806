using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication;
using SyreLio.Communication.GMAS;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using SyreLio.Core.Utils;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public partial class ScriptCommandSender 
    {
        #region public

        /// <summary>
        /// Sets Digital Outputs
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        /// <param name="isCAN">If true CAN  else MCI group</param>
        public void SetDigitalOutputs(Collection<IPropItem> propertyList, string targetName, bool isCAN)
        {
            // Bits 0-3 of the mask come from the boolean properties "Data0".."Data3"; a property
            // that is set yields 1 << n. Example: Data0 and Data2 set gives 0b0101 = 5.
            var outputMask = 0;
            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);
            for (int bitNumber = 0; bitNumber < 4; bitNumber++)
            {
                // A missing "DataN" property makes FirstOrDefault return null and the GetValue
                // call throws; a value that is not a bool throws InvalidCastException.
                if ((bool)propertyList.FirstOrDefault(x => x.Name == string.Format("Data{0}", bitNumber)).GetValue())
                {
                    outputMask |= (1 << bitNumber);
                }
            }

            // For the MCI group the four bits are moved up to bits 16-19, so mask 5 is sent as
            // 0x00050000. For CAN they stay in bits 0-3.
            if (!isCAN)
            {
                outputMask = outputMask << 16;
            }

            // Only the computed mask is written here. Output bits that this method does not set
            // are sent as 0.
            singleAxis.SetDigOutputs32Bit(0, (uint) outputMask);
            


            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }

        /// <summary>
        /// Sets extended operational mode
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SetOperationalModeEx(Collection<IPropItem> propertyList, string targetName)
        {
            // The three casts unbox the property values directly, so each stored value must be
            // exactly OPM402, MC_EXECUTION_MODE and double. A boxed int or float throws
            // InvalidCastException.
            OPM402 opMode = (OPM402) propertyList.FirstOrDefault(x => x.Name == "MotionMode").GetValue();
            var execMode = (MC_EXECUTION_MODE) propertyList.FirstOrDefault(x => x.Name == "ExecutionMode").GetValue();
            double initModeValue =
                (double) propertyList.FirstOrDefault(x => x.Name == "InitModeValue").GetValue();

            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            singleAxis.SetOpMode(opMode, execMode, initModeValue);
            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));

        }

        /// <summary>
        /// Sets position override
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SetOverride(Collection<IPropItem> propertyList, string targetName)
        {
            float velFactor = 0.0f;
            float AccFactor = 0.0f;
            // The value read from "VelFactor" is passed as the jerk factor. The velocity factor,
            // the acceleration factor and the sensor mask are always sent as 0.
            float jerkFactor = (float)propertyList.FirstOrDefault(x => x.Name == "VelFactor").GetValue();
            ushort sensorMask = 0;
            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);
            singleAxis.SetOverride(velFactor, AccFactor, jerkFactor, sensorMask);
            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }


        /// <summary>
        /// Loads the CAM table that is stored in a tdf file to Maestro
        /// </summary>
        /// <param name="propertyList"></param>
        public void LoadTableFromFile(Collection<IPropItem> propertyList)
        {
            ushort axisNumber = 0;

            // With no "AxisName" property this line throws. When the value is not a
            // ScriptTargetModel, axisNumber stays 0.
            var axisNameObj = propertyList.FirstOrDefault(x => x.Name == "AxisName").GetValue();

            var axis = axisNameObj as ScriptTargetModel;
            if (axis != null)
            {
                axisNumber = GetGroupOrSingleAxisInstance(axis).AxisReference;
            }

            string pathToTableFile = (string) propertyList.FirstOrDefault(x => x.Name == "PathToTableFile").GetValue();
            if (string.IsNullOrWhiteSpace(pathToTableFile))
            {
                // The path is checked before the table load, so an empty or whitespace-only path
                // never reaches the controller.
                throw new Exception(SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL);
            }

            // The file load is given a zeroed 16-element point buffer.
            float[] tablePoints = new float[16];

            NC_TRANSITION_MODE_ENUM mode = NC_TRANSITION_MODE_ENUM.MC_TM_NONE_MODE;
            MC_BUFFERED_MODE_ENUM bufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            MC_COORD_SYSTEM_ENUM coordSystem = (MC_COORD_SYSTEM_ENUM) ((propertyList.FirstOrDefault(x => x.Name == "CoordSystem"))).GetValue();
            NC_MOTION_TABLE_TYPE_ENUM tableType = (NC_MOTION_TABLE_TYPE_ENUM) ((propertyList.FirstOrDefault(x => x.Name == "TableType"))).GetValue();
            ScriptVariable variable = (ScriptVariable) propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

            // The handle variable is checked before anything is sent. This avoids loading a table
            // whose handle would have nowhere to be stored.
            if (variable==null)
            {
                throw new Exception(SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);
            }


            // The returned handle is kept in the script variable. UnloadTable and CAMIn later read
            // it back from that variable.
            uint handle = MMCConnection.LoadTableFromFile(_maestroComm.ConnectionHandle, tablePoints, mode, bufferMode, tableType, coordSystem, axisNumber, pathToTableFile);

            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
            if (variable != null)
            {
                variable.VariableValue = handle;
            }
       
        }


        /// <summary>
        /// Loads the CAM table that is stored in a tdf file to Maestro
        /// </summary>
        /// <param name="propertyList"></param>
        public void ECAMTableSelect(Collection<IPropItem> propertyList)
        {
            string pathToTableFile = propertyList.GetPropertyValue<string>("PathToTableFile");
            if (string.IsNullOrWhiteSpace(pathToTableFile))
            {
                throw new Exception(SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL);
            }

            // The path is checked first, then the handle variable. A bad script stops before the
            // MMCCamTable is created.
            ScriptVariable variable = (ScriptVariable)propertyList.GetPropertyValue<ScriptVariable>("Variable");

            ThrowOnNull(variable, SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);

            // A controlling group of -1 is passed to SelectTable with the fixed start point 0 and
            // the load-from-file mode.
            int controllingGroup = -1;
            double yAxisGap = propertyList.GetPropertyValue<double>("Gap");
            double xAxisoffset = propertyList.GetPropertyValue<double>("MasterStartPosition");

            bool atXPos = propertyList.GetPropertyValue<bool>("MasterPositionAbsolute");
            bool atYPos = propertyList.GetPropertyValue<bool>("SlavePositionAbsolute"); ;

            MC_COORD_SYSTEM_ENUM coordSystem = MC_COORD_SYSTEM_ENUM.MC_ACS_COORD; //always Act for this command

            CAM_TABLE_MODE_ENUM eCAMMode = CAM_TABLE_MODE_ENUM.camTableLoadFromFile;

            const int START_TABLE_POINT = 0;

             uint tableID;

            MMCCamTable camTable = new MMCCamTable(_maestroComm.ConnectionHandle);

            // tableID comes back through the out parameter and is stored in the variable. CAMIn
            // reads it from there and uses it as the cam table.
            camTable.SelectTable(controllingGroup, pathToTableFile, yAxisGap, xAxisoffset, coordSystem, eCAMMode, START_TABLE_POINT,  atXPos, atYPos, out tableID);

            variable.VariableValue = tableID;
        }


        /// <summary>
        /// Couples the slave axis given by "AxisName" to a master through the cam table whose ID is
        /// held in "Variable".
        /// </summary>
        public void CAMIn(Collection<IPropItem> propertyList)
        {

            ScriptVariable variable = (ScriptVariable)propertyList.GetPropertyValue<ScriptVariable>("Variable");
            ThrowOnNull(variable, SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);

            double masterOffset = propertyList.GetPropertyValue<double>("MasterOffset");
            double slaveOffset = propertyList.GetPropertyValue<double>("SlaveOffset");
            double masterScaling = propertyList.GetPropertyValue<double>("MasterScaling");
            double slaveScaling = propertyList.GetPropertyValue<double>("SlaveScaling");
            double startDistance = propertyList.GetPropertyValue<double>("MasterStartDistance");
            double syncPosition = propertyList.GetPropertyValue<double>("MasterSyncPosition");

            ECAM_VALUE_SRC_ENUM eMasterValueSource = propertyList.GetPropertyValue<ECAM_VALUE_SRC_ENUM>("MasterValueSource");
            CURVE_TYPE_ENUM eCurveType = propertyList.GetPropertyValue<CURVE_TYPE_ENUM>("CurveType");
            ECAM_PERIODIC_ENUM ePeriodicMode = propertyList.GetPropertyValue<ECAM_PERIODIC_ENUM>("PeriodicMode");

            bool bAutoOffset = propertyList.GetPropertyValue<bool>("AutoOffset");
            bool bExecute = propertyList.GetPropertyValue<bool>("Execute");

            MMCNode admMaster= null;
            // When "MasterReference" is not set, admMaster stays null and null is passed to CamIn
            // as the master.
            ScriptTargetModel axis = propertyList.GetPropertyValue<ScriptTargetModel>("MasterReference");
            if (axis != null)
            {
                admMaster = _maestroComm.GetSingleAxisInstance(axis.Name);
            }

           MMCNode admSlave = null;
            ScriptTargetModel targetModel = propertyList.GetPropertyValue<ScriptTargetModel>("AxisName");
           // Unlike the master, the slave is not null-checked. A missing "AxisName" value throws
           // NullReferenceException here.
           admSlave = _maestroComm.GetSingleAxisInstance(targetModel.Name);
           MC_BUFFERED_MODE_ENUM bufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            uint executionOptions = 0;

            // The variable value is cast to uint, so it is expected to hold the table ID written
            // by ECAMTableSelect or LoadTableFromFile.
            uint cameTable = (uint)variable.VariableValue;
            ((MMCAxis)admSlave).CamIn(admMaster,masterOffset, slaveOffset,masterScaling,slaveScaling, startDistance, syncPosition, eMasterValueSource, bufferMode, executionOptions,eCurveType, ePeriodicMode, cameTable, bAutoOffset, bExecute);
        }


        /// <summary>
        /// Takes the slave axis out of cam motion.
        /// </summary>
        public void CAMOut(Collection<IPropItem> propertyList)
        {
 
            bool bExecute = propertyList.GetPropertyValue<bool>("Execute");


            MMCNode admSlave = null;
            ScriptTargetModel targetModel = propertyList.GetPropertyValue<ScriptTargetModel>("AxisName");
            // When "AxisName" is null, admSlave stays null and the CamOut call below throws
            // NullReferenceException.
            if (targetModel != null)
            {
                admSlave = _maestroComm.GetSingleAxisInstance(targetModel.Name);
            }
          

            ((MMCAxis)admSlave).CamOut(bExecute);

        }

        /// <summary>
        /// Unloads the selected CAM table
        /// </summary>
        /// <param name="propertyList"></param>
        public void UnloadTable(Collection<IPropItem> propertyList)
        {
            bool bUnloadAll = (bool) propertyList.FirstOrDefault(x => x.Name == "UnloadAll").GetValue();
            uint handle;
            // With "UnloadAll" set, the handle uint.MaxValue is sent instead of the handle of a
            // single table.
            if (bUnloadAll)
            {
                handle = uint.MaxValue;
            }
            else
            {
                ScriptVariable variable = (ScriptVariable) propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();
                // With no handle variable, handle 0 is sent.
                handle = 0;

                if (variable != null)
                {
                    handle = variable.VariableValue;
                }
            }

            MMCConnection.UnloadTable(_maestroComm.ConnectionHandle, handle);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
        }

        /// <summary>
        /// Resets the mapper function block list
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        public void ClearFBList(Collection<IPropItem> propertyList)
        {
            // Without an axis target, the list for axis reference 0 is reset.
            ushort axisNumber = 0;

            var axisNameObj = propertyList.FirstOrDefault(x => x.Name == "AxisName").GetValue();

            var axis = axisNameObj as ScriptTargetModel;
            if (axis != null)
            {
                axisNumber = GetGroupOrSingleAxisInstance(axis).AxisReference;
            }
            
            MMCConnection.ResetFBList(_maestroComm.ConnectionHandle, axisNumber);
        }

        /// <summary>
        /// Sends command via SDO
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void  SendSdoCmd(Collection<IPropItem> propertyList, string targetName)
        {
           // The value must be a boxed int. Only the first dataLength bytes of its 4-byte form are
           // meant to be sent.
           int data = (int)propertyList.FirstOrDefault(x => x.Name == "Data").GetValue();
            uint dataLength = Convert.ToUInt32(propertyList.FirstOrDefault(x => x.Name == "DataLength").GetValue());
            ushort index = (ushort)propertyList.FirstOrDefault(x => x.Name == "Index").GetValue();
            byte subIndex = (byte) propertyList.FirstOrDefault(x => x.Name == "SubIndex").GetValue();
            byte command = Convert.ToByte(propertyList.FirstOrDefault(x => x.Name == "Service").GetValue());

            int outValue;
            
            // Service 2 is an upload (read) from the object dictionary. Every other service value
            // is sent as a download (write). Both directions use a timeout of 1000.
            if (command == 2)
            {
                // The uploaded value in outValue is discarded and no log line is written on this
                // path.
                _maestroComm.GetSingleAxisInstance(targetName).UploadSDO(index, subIndex, dataLength, out outValue, 1000);
                return;
            }
            // BitConverter follows the machine's byte order. On little-endian hosts 0x01020304
            // becomes 04 03 02 01.
            byte[] dataArray = BitConverter.GetBytes(data);

            _maestroComm.GetSingleAxisInstance(targetName).DownloadSDO(index, subIndex, dataArray, dataLength, 1000);
        }

        /// <summary>
        /// Sends command to node via SDO service object
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SendCmdViaSDO(Collection<IPropItem> propertyList, string targetName)
        {
            string cmd = (string) propertyList.FirstOrDefault(x => x.Name == "Command").GetValue();
            int timeout = (int) propertyList.FirstOrDefault(x => x.Name == "Timeout").GetValue();
            int type = (int) propertyList.FirstOrDefault(x => x.Name == "CommandType").GetValue();


            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            // Only types 1 (int), 2 (float) and 3 (void) send anything. Any other type skips the
            // send but still logs the last command.
            switch (type)
            {
                case 1:
                    singleAxis.SendIntCmdViaSDO(cmd, timeout);
                    break;
                case 2:
                    singleAxis.SendFloatCmdViaSDO(cmd, timeout);
                    break;
                case 3:
                singleAxis.SendVoidCmdViaSDO(cmd, timeout);
                    break;
            }

            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }

        public void LoadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            MMCErrorCorr errCorr = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            NC_ERROR_TABLE_NUMBER etTable = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();
            double maxCorrection = (double)propertyList.FirstOrDefault(x => x.Name == "MaxCorrectionDelta").GetValue();
            // A null "PathToETFile" value becomes an empty string instead of throwing. The
            // property is looked up twice.
            string etFile = propertyList.FirstOrDefault(x => x.Name == "PathToETFile").GetValue() != null ? propertyList.FirstOrDefault(x => x.Name == "PathToETFile").GetValue().ToString() : "";

            // The table is built from the maximum correction delta, the table number and the file
            // path, and then loaded in a single call.
            ErrorCorrTable table = ErrorCorrTable.CreateErrorCorrTable(maxCorrection, etTable, etFile);

            errCorr.LoadErrorCorrTable(table);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
        }

        public void UnloadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            // A new MMCErrorCorr object is created for each call on the shared connection handle,
            // as in the load method.
            MMCErrorCorr errCorr = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            NC_ERROR_TABLE_NUMBER etTable = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();

            errCorr.UnloadErrorCorrTable(etTable);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));

        }

        #endregion

    }
}
