namespace SyreLio.Communication.GMAS.GMASScriptManager
{
  using SyreLio.Core.PropertyGrid.PropertyGridModels;
  using DraleLix.GMAS.MMCLibDotNET;
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  public partial class ScriptCommandSender
  {
    #region Public Methods
    
    /// <summary>
    /// Reads the transform settings by exact item name and casts them. A missing name makes
    /// FirstOrDefault return null, so GetValue throws a NullReferenceException, and a value of the
    /// wrong type throws an InvalidCastException. The name strings must match the property grid
    /// exactly, including "RoteAgle".
    /// </summary>
    public void SetCartesianTransform(Collection<IPropItem> propertyList, string targetName)
    {
      var padding = (double[])propertyList.FirstOrDefault(x => x.Name == "padding").GetValue();
      var offset = (double[])propertyList.FirstOrDefault(x => x.Name == "Offset").GetValue();
      var roteAngle = (double[])propertyList.FirstOrDefault(x => x.Name == "RoteAgle").GetValue();
      var rotAngelUnits = (PCS_ROTATION_ANGLE_UNITS_ENUM)propertyList.FirstOrDefault(x => x.Name == "rotAngleUnits").GetValue();
      var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
      var ExecutionMode = (MC_EXECUTION_MODE)propertyList.FirstOrDefault(x => x.Name == "ExecutionMode").GetValue();
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);

      // The offset is passed before the rotation angle and the padding last, which is not the
      // order in which they are read.
      mmcGroupAxis.SetCartesianTransform(offset, roteAngle, padding, rotAngelUnits, bufferMode, ExecutionMode);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public void GroupSetOverride(Collection<IPropItem> propertyList, string targetName)
    {
      var velFactor = 0.0f;
      var accelFactor = 0.0f;
      // Only the "VelFactor" setting is read, and it is passed in the first argument slot of
      // GroupSetOverride; the velocity and acceleration arguments are always 0 and the execution
      // mode is always 0.
      var jerkFactor = (float)propertyList.FirstOrDefault(x => x.Name == "VelFactor").GetValue();
      var executionMode = (ushort)0;
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);

      mmcGroupAxis.GroupSetOverride(jerkFactor, velFactor, accelFactor, executionMode);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public void SelectPath(Collection<IPropItem> propertyList, string targetName)
    {
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      // The coordinate system is set on the group before the spline path is checked, so it stays
      // changed even when the method throws below.
      mmcGroupAxis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
      var pathToSplineFile = (string)propertyList.FirstOrDefault(x => x.Name == "PathToSplineFile").GetValue();
      if (string.IsNullOrWhiteSpace(pathToSplineFile))
      {
        throw new Exception(SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL);
      }

      // Memory handle 1 is used here and in PathUnselect, so both refer to the same slot.
      byte appMemHandle = 1;
      var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

      if (variable == null)
      {
        throw new Exception(SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);
      }

      var selectedPath = mmcGroupAxis.SelectPath(pathToSplineFile, appMemHandle);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      // The null check above has already thrown, so this branch always runs; the path id returned
      // by the controller is stored in the script variable so a later PathUnselect can read it.
      if (variable != null)
      {
        variable.VariableValue = selectedPath;
      }
    }

    public void PathUnselect(Collection<IPropItem> propertyList, string targetName)
    {
      byte appMemHandle = 1;
      var unselectAll = (bool)propertyList.FirstOrDefault(x => x.Name == "UnselectAll").GetValue();
      uint pathId;
      if (unselectAll)
      {
        // uint.MaxValue is the path id sent when every path is to be unselected.
        pathId = uint.MaxValue;
      }
      else
      {
        var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

        // With no variable the path id sent is 0.
        pathId = 0;
        if (variable != null)
        {
          pathId = variable.VariableValue;
        }
      }

      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      mmcGroupAxis.UnSelectPath(pathId, appMemHandle);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public OPM402 GetOpMode(string targetName, bool isGroup)
    {
      if (isGroup)
      {
        // A group always reports profile position mode; the controller is not queried and no log
        // line is written.
        return OPM402.PROFILE_POSITION_MODE;
      }

      var mmcGroupAxis = this._maestroComm.GetSingleAxisInstance(targetName);
      var res = mmcGroupAxis.GetOpMode();
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      return res;
    }

    public void WaitUntilCondition(Collection<IPropItem> propertyList, string targetName, bool isGroup)
    {
      var waitUntilValue = (double)propertyList.FirstOrDefault(x => x.Name == "WaitUntilValue").GetValue();
      // Only a visible "ParameterNumber" item is taken, so when several items share that name the
      // hidden ones are skipped. If none is visible, FirstOrDefault returns null and GetValue
      // throws a NullReferenceException, not the script exception below.
      var parameterValue = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber" && x.IsPropertyVisible).GetValue();

      int parameterNumber;
      if (parameterValue != null)
      {
        parameterNumber = Convert.ToInt32(((ScriptParameterModel)parameterValue).ParameterNumber);
      }
      else
      {
        throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
      }

      var parameterArrIndex = (int)propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
      var operation = propertyList.FirstOrDefault(x => x.Name == "Operation").GetValue().ToString();
      // An operator string that matches no case stays OT_NONE and is still sent to the controller;
      // the match is exact and case-sensitive, so "AND" is not accepted.
      var operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_NONE;
      switch (operation)
      {
        case "==":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS;
          break;
        case ">":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_GREATER_THEN;
          break;
        case ">=":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS_OR_GREATE_THEN;
          break;
        case "<":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_LESS_THEN;
          break;
        case "<=":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS_OR_LESS_THEN;
          break;
        case "and":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_AND;
          break;
      }

      // Reference axis 0 is sent when no target model is chosen; a group or single axis target
      // supplies its own AxisReference.
      ushort referenceAxis = 0;

      var refAxisValue = propertyList.FirstOrDefault(x => x.Name == "ReferenceAxisName").GetValue();
      if (refAxisValue is ScriptTargetModel targetModel)
      {
        if (targetModel.IsGroup)
        {
          referenceAxis = this._maestroComm.GetGroupAxisInstance(targetModel.Name).AxisReference;
        }
        else
        {
          referenceAxis = this._maestroComm.GetSingleAxisInstance(targetModel.Name).AxisReference;
        }
      }

      if (isGroup)
      {
        var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
        // Convert.ToByte(true) is 1, so the wait is always sent with its last flag set.
        mmcGroupAxis.WaitUntilConditionFB(waitUntilValue, parameterNumber, parameterArrIndex, operationType, referenceAxis, Convert.ToByte(true));
        this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      }
      else
      {
        var mmcGroupAxis = this._maestroComm.GetSingleAxisInstance(targetName);
        mmcGroupAxis.WaitUntilConditionFB(waitUntilValue, parameterNumber, parameterArrIndex, operationType, referenceAxis, Convert.ToByte(true));
        this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      }
    }

    public void TrackConveyorBelt(Collection<IPropItem> propertyList, string targetName)
    {
      ushort beltReference = 0;
      var conveyor = propertyList.FirstOrDefault(x => x.Name == "ConveyorBelt");
      // When no belt is chosen, belt reference 0 is sent.
      if (conveyor != null && conveyor.GetValue() != null)
      {
        // If the value is not a ScriptTargetModel, belt is null and belt.Name throws inside the
        // try; that is reported the same way as an unknown axis.
        var belt = conveyor.GetValue() as ScriptTargetModel;

        try
        {
          beltReference = this._maestroComm.GetSingleAxisInstance(belt.Name).AxisReference;
        }
        catch
        {
          throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
        }
      } 

      var conveyorBeltOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "conveyorBeltOrigin").GetValue();
      var pcsOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "PCSOrigin").GetValue();
      var initialObjectPosition = (double[])propertyList.FirstOrDefault(x => x.Name == "initialObjectPosition").GetValue();
      var masterInitialPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterInitialPosition").GetValue();
      var masterSyncPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterSyncPosition").GetValue();
      var masterScaling = (double)propertyList.FirstOrDefault(x => x.Name == "MasterScaling").GetValue();
      var rampTrajectoryParams = (double[])propertyList.FirstOrDefault(x => x.Name == "RampTrajectoryParams").GetValue();
      var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
      var rotAngleUnits = (PCS_ROTATION_ANGLE_UNITS_ENUM)propertyList.FirstOrDefault(x => x.Name == "rotAngleUnits").GetValue();
      var trajectoryMode = (TRAJECTORY_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "TrajectoryMode").GetValue();
      // AutoSyncPosition is stored as a bool and is sent as 0 or 1, while Execute must already be
      // stored as a byte or the unboxing cast throws.
      var autoSyncPositionValue = Convert.ToByte((bool)propertyList.FirstOrDefault(x => x.Name == "AutoSyncPosition").GetValue());
      var executeValue = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      mmcGroupAxis.TrackConveyorBelt(beltReference,
                                      conveyorBeltOrigin,
                                      pcsOrigin,
                                      initialObjectPosition,
                                      masterInitialPosition,
                                      masterSyncPosition,
                                      masterScaling,
                                      rampTrajectoryParams,
                                      bufferMode,
                                      rotAngleUnits,
                                      trajectoryMode,
                                      autoSyncPositionValue,
                                      executeValue);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    #endregion
  }
}
