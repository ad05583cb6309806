/*
 * Copies the latest bulk-read values from a Maestro controller into its axis and group models
 * while holding a lock on the target model. Execute picks the buffers and the scaling factors for
 * the target's bulk-read mode, then hands them to the two-buffer path or the one-buffer path. Each
 * path calls a RefreshAxis overload per axis, which multiplies raw values by entries of the float
 * factor array at an offset derived from the axis index. The one-buffer path also copies status
 * registers into the group models from buffer entries that follow the axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Strings;
using Common.Logging;

namespace SyreLio.Tools.Action.GMAS
{
   public class RefreshAction : IActionBaseExt<MaestroTargetModel>
   {
      private static readonly ILog log = LogManager.GetLogger(typeof(RefreshAction));

      public void Execute( MaestroTargetModel param )
      {
         // When unloading the workspace, the device already removed from communication
         if (param.AxisRefs == null || param.Axes == null || param.Communication == null)
         {
            return;
         }

         int bulkArrSize;
         // This flag is passed by ref to Monitor.Enter and becomes true only once the lock is
         // actually taken, so the finally block releases only a lock this call holds.
         bool deadlockProtect = false;
         MaestroTargetModel rsaMaestroTargetModel = null;
         try
         {
            // The target model itself is the lock object, so concurrent refreshes of the same
            // target run one at a time; the variable keeps the reference used for Exit.
            System.Threading.Monitor.Enter(rsaMaestroTargetModel = param, ref deadlockProtect);

            List<NC_BULKREAD_CUSTOM_MOTION_PRESET> bulkReadCustomPreset = null;
            MMCBulkRead bulkReaderPreset5 = null;

            float[] floatFactor = null;
            // Each mode chooses where the per-axis data comes from and which reader's FloatFactor
            // scales it: the extended reader for two buffers, and the regular reader otherwise.
            switch (param.GMASBulkReadWorkingMode)
            {
               case GmasBulkReadModes.TwoBuffers:
                  bulkReadCustomPreset = param.BulkReadResults;
                  bulkArrSize = param.BulkReadResults.Count;
                  floatFactor = (param.Communication as IGMASCommunication).BulkReaderEX.FloatFactor;
                  break;
               case GmasBulkReadModes.DynamicPreset:
                  bulkReadCustomPreset = param.BulkReadResults;
                  bulkArrSize = param.BulkReadResults.Count;
                  floatFactor = (param.Communication as IGMASCommunication).BulkReader.FloatFactor;
                  break;
               case GmasBulkReadModes.Preset5:
                  bulkReaderPreset5 = (param.Communication as IGMASCommunication).BulkReader;
                  bulkArrSize = bulkReaderPreset5.Preset_5.Length;
                  floatFactor = (param.Communication as IGMASCommunication).BulkReader.FloatFactor;
                  break;
               default:
                  // An unknown mode is logged and the refresh is abandoned; the finally block
                  // still releases the lock.
                  log.Fatal( "GMAS GMASBulkReadWorkingMode STATE IS " + param.GMASBulkReadWorkingMode );
                  return;
            }

            if (param.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers) // RefreshAxes of two buffers
            {
               this.RefreshAxesTwoBuffers( param, bulkReadCustomPreset, floatFactor );
            }
            else // RefreshAxes of one buffer
            {
               RefreshAxesOneBuffer( param, bulkArrSize, bulkReadCustomPreset, bulkReaderPreset5, floatFactor );
            }
         }
         finally
         {
            if (deadlockProtect)
            {
               System.Threading.Monitor.Exit( rsaMaestroTargetModel );
            }
         }
      }

      /// <summary>
      /// The function performs the refresh of motion model over two bulk read buffers
      /// </summary>
      private void RefreshAxesTwoBuffers(MaestroTargetModel param, List<NC_BULKREAD_CUSTOM_MOTION_PRESET> bulkReadResults, float[] floatFactor )
      {
         // Nothing is refreshed until the bulk read configuration exists, because the loop below
         // indexes the config and the results by the same position.
         if (!param.IsBulkReadConfigured)
         {
            return;
         }

         MaestroPersonality maestroPersonality = PersonalitiesRepository.Instance.GetPersonality( DeviceType.Maestro, param.Version ) as MaestroPersonality;
         // Actual velocity is scaled by the float factor only when a Maestro personality for this
         // firmware version is found and lists the velocity factor feature; otherwise the raw
         // value is kept.
         bool ignoreVelocityMult = ( maestroPersonality == null || false == maestroPersonality.ContainesFeature( NotationConventions.MaestroFeatureVersion_VELOCITY_FACTOR_SUPPORT ) );

         for (int bulkReadIdx = 0; bulkReadIdx < param.BulkReadConfig.Count; bulkReadIdx++)
         {
            NC_BULKREAD_CUSTOM_MOTION_PRESET_EX bulkReadPreset = bulkReadResults[ bulkReadIdx ] as NC_BULKREAD_CUSTOM_MOTION_PRESET_EX;

            // Entries with no result or no configured parameters are skipped but keep their index,
            // so later axes still line up with their config slot.
            if (bulkReadPreset == null || bulkReadPreset.BulkReadParamsCount == 0)
            {
               continue;
            }

            GMASNetworkTargetModel axis = param.BulkReadConfig[bulkReadIdx] as GMASNetworkTargetModel;
            if (axis == null)
            {
               continue;
            }

            // Each buffer slot has a fixed width in the factor array: with a data size of 10, the
            // entry at index 2 starts at factor 20.
            int offset = bulkReadIdx * bulkReadPreset.BulkReadDataSize;
            this.RefreshAxis( axis, floatFactor, bulkReadPreset, offset, ignoreVelocityMult );
         }
      }

      /// <summary>
      /// Refreshes the parameters of the single axis
      /// </summary>
      private void RefreshAxis(GMASNetworkTargetModel axis, float[] floatFactor, NC_BULKREAD_CUSTOM_MOTION_PRESET_EX bulkReadResult, int offset, bool ignoreVelocityMult)
      {
         // pass over all params
         foreach (var item in bulkReadResult.BulkReadParams)
         {
            // A parameter without a low name is not copied, but its size is still added to the
            // offset below, so later parameters keep their factor positions.
            if (item.ParamLow.HasValue)
            {
               switch (item.ParamLow.Value)
               {
                  case NC_PARAM_NAMES_ENUM.NC_PARAM_DES_POSITION:
                     axis.DesiredPosition = bulkReadResult.dPos * floatFactor[offset];
                     break;

                  // Raw actual position and raw actual velocity are copied unscaled, while most
                  // other numeric values are multiplied by the factor at the current offset.
                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACT_POSITION_RAW:
                     axis.ActualPosition = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aPos;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACT_POSITION:
                     axis.ActualPosition = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aPos * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_DES_VELOCITY:
                     axis.DesiredVelocity = bulkReadResult.dVel * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACT_VELOCITY_RAW:
                     axis.ActualVelocity = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aVel;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACT_VELOCITY:
                     axis.ActualVelocity = ignoreVelocityMult ? (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aVel :
                                                                (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aVel * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACC_DEC:
                     axis.AcDc = bulkReadResult.dAcDc * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_TARGET_TORQUE:
                     axis.TargetTorque = bulkReadResult.tTorque * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ACT_TORQUE:
                     axis.ActualTorque = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).aTorque * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_TARGET_POSITION:
                     axis.TargetPosition = bulkReadResult.tPos * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_TARGET_VELOCITY:
                     axis.TargetVelocity = bulkReadResult.tVel * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_INPUTS_SENSE:
                     axis.DigitalInputs = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).uiInputs;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_OUTPUTS:
                     axis.DigitalOutputs = bulkReadResult.uiOutputs;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_ANALOG_INPUTS:
                     axis.AnalogInputs = bulkReadResult.faInputs * floatFactor[offset];
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_CONTROL_REGISTER:
                     // The cast keeps only the low 16 bits of the control and status words.
                     axis.ControlWord = (ushort)bulkReadResult.uControlWord;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_STATUS_REGISTER:
                     axis.StatusWord = (ushort)bulkReadResult.uStatusWord;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_EXTENDED_STATUS_REGISTER:
                     axis.StatusRegister = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).uiStatusRegister;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_AXIS_STATUS:
                     axis.AxisStatus = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).ulAxisStatus;
                     break;

                  case NC_PARAM_NAMES_ENUM.NC_PARAM_COMMAND_EXECUTION_STATE:
                     axis.MotionMode = (bulkReadResult as NC_BULKREAD_CUSTOM_MOTION_PRESET).eOpMode;
                     break;
               }
            }
            // Offsets advance by each parameter's size in list order, so the factors must be laid
            // out in the same order as BulkReadParams: after a parameter of size 2 starting at 20,
            // the next one reads factor 22.
            offset += item.ParamSize;
         }
      }

      /// <summary>
      /// The function performs the refresh of motion model over single bulk read buffers
      /// </summary>
      private void RefreshAxesOneBuffer(MaestroTargetModel param,int bulkArrSize, List<NC_BULKREAD_CUSTOM_MOTION_PRESET> bulkReadCustomPreset, MMCBulkRead bulkReaderPreset5, float[] floatFactor)
      {
         int groupCount;
         int i;
         // The loop stops at the shorter of the axis references and the buffer, so i ends as the
         // number of buffer entries consumed by axes.
         for (i = 0; i < param.AxisRefs.Length && i < bulkArrSize; ++i)
         {
            // Non-network entries and axes without a library axis object are skipped, yet their
            // buffer slot is still consumed.
            if (param.Axes[i] is GMASNetworkTargetModel)
            {
               var axis = param.Axes[i] as GMASNetworkTargetModel;
               if (axis.Axis == null)
               {
                  continue;
               }

               switch (param.GMASBulkReadWorkingMode)
               {
                  case GmasBulkReadModes.DynamicPreset:
                     // The custom preset is scaled with a stride equal to the data size without
                     // user units, using consecutive factors for position, velocity and torque.
                     this.RefreshAxis(param.Axes[i] as GMASNetworkTargetModel, floatFactor, bulkReadCustomPreset[i], i, NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits, 1);
                     break;

                  case GmasBulkReadModes.Preset5:
                     this.RefreshAxis(param.Axes[i] as GMASNetworkTargetModel, floatFactor, bulkReaderPreset5.Preset_5[i], i);
                     break;
                     
               }
            }
         }

         // Group status entries follow the axis entries in the same buffer, so group g reads entry
         // g + i: if the axis loop stopped at 4, group 0 reads entry 4.
         for (groupCount = 0; groupCount < param.GroupsRefs.Length; groupCount++) // Iterate over all user groups
         {
            GMASGroupTargetModel group = param.Groups[groupCount];

            switch (param.GMASBulkReadWorkingMode)
            {
               case GmasBulkReadModes.DynamicPreset:
                  // Feed the group with refreshed data
                  group.CurrentStatus.StatusRegister = bulkReadCustomPreset[groupCount + i].uiStatusRegister;
                  break;
               case GmasBulkReadModes.Preset5:
                  group.CurrentStatus.StatusRegister = bulkReaderPreset5.Preset_5[groupCount + i].uiStatusRegister;
                  break;
            }
         }
      }
      
      /// <summary>
      /// Reads the position, velocity and torque factors at paramIdx × dataSize, plus interval,
      /// plus twice interval; with a dataSize of 8, an interval of 1 and a paramIdx of 2, the
      /// factors are 16, 17 and 18. The remaining fields are copied unscaled.
      /// </summary>
      private void RefreshAxis(GMASNetworkTargetModel axis, float[] floatFactor, NC_BULKREAD_CUSTOM_MOTION_PRESET bulkReader, int paramIdx, int dataSize, int interval = 1)
      {
            // Feed the axis with refreshed data
            axis.ActualPosition = bulkReader.aPos * floatFactor[paramIdx * dataSize];
            axis.ActualVelocity = bulkReader.aVel * floatFactor[paramIdx * dataSize + interval];
            axis.ActualTorque = bulkReader.aTorque * floatFactor[paramIdx * dataSize + interval * 2];
            axis.MotionMode = bulkReader.eOpMode;
            axis.DigitalInputs = bulkReader.uiInputs;
            axis.AxisStatus = bulkReader.ulAxisStatus;
            axis.StatusRegister = bulkReader.uiStatusRegister;
      }
      
      /// <summary>
      /// Uses the fixed Preset 5 layout: position at the base factor, velocity at base + 3 and
      /// torque at base + 4, where base is paramIdx × the preset's data size.
      /// </summary>
      private void RefreshAxis(GMASNetworkTargetModel axis, float[] floatFactor, NC_BULKREAD_PRESET_5 bulkReader, int paramIdx)
      {
            // Feed the axis with refreshed data
            axis.ActualPosition = Convert.ToInt32(bulkReader.aPos * floatFactor[paramIdx * NC_BULKREAD_PRESET_5.DataSize]);
            // Position above and velocity below are rounded to whole numbers by Convert.ToInt32,
            // which rounds halves to even and throws OverflowException beyond the Int32 range;
            // torque stays fractional.
            axis.ActualTorque = bulkReader.aTorque * floatFactor[paramIdx * NC_BULKREAD_PRESET_5.DataSize + 4];
            axis.ActualVelocity = Convert.ToInt32(bulkReader.aVel * floatFactor[paramIdx * NC_BULKREAD_PRESET_5.DataSize + 3] );
            axis.MotionMode = bulkReader.eOpMode;
            axis.DigitalInputs = bulkReader.uiInputs;
            axis.AxisStatus = bulkReader.ulAxisStatus;
            axis.StatusRegister = bulkReader.uiStatusRegister;
      }

      /// <summary>
      /// Refreshing needs a target model, so the parameterless overload throws.
      /// </summary>
      public void Execute()
      {
         throw new NotSupportedException();
      }
   }
}
