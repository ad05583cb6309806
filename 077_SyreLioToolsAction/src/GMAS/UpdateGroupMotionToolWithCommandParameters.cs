/*
 * Pushes the motion settings of the group target selected in the status tool into that group's
 * library object, so that later group commands use them. Most values come from the group's motion
 * parameters, while the superimposed and execute flags come from the group commands tool model.
 */
using System;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.GMAS
{
   public class UpdateGroupMotionToolWithCommandParameters : IActionBaseExt<GmasAxisMotionToolModel>
   {
      /// <summary>
      /// This field is overwritten on every call with the latest tool model.
      /// </summary>
      private GmasAxisMotionToolModel _toolModel;

      public void Execute( GmasAxisMotionToolModel param )
      {
         _toolModel = param;
         GMASGroupTargetModel target = _toolModel.StatusToolModel.SelectedTarget as GMASGroupTargetModel;
         // A selection that is not a group, or a group without a library object, leaves everything
         // unchanged.
         if (target == null || target.MmcGroup == null)
         {
            return;
         }
         target.MmcGroup.Acceleration = target.MotionParameters.Acceleration;
         target.MmcGroup.Velocity = target.MotionParameters.Speed;
         target.MmcGroup.Deceleration = target.MotionParameters.Deceleration;
         target.MmcGroup.StopDeceleration = target.MotionParameters.StopDeceleration;
         target.MmcGroup.Jerk = target.MotionParameters.Jerk;
         target.MmcGroup.CoordSystem = (target.MotionParameters as GmasGroupMotionModel).CoordSystem;
         // Only MC_BLENDING_LOW_MODE maps to blending-low; every other filter value becomes
         // buffered.
         target.MmcGroup.GroupBufferedMode = target.MotionParameters.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE ? MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE : MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
         target.MmcGroup.TransitionMode = (target.MotionParameters as GmasGroupMotionModel).TransitionMode;

         target.MmcGroup.Superimposed = _toolModel.GroupCommandsToolModel.Superimposed;
         target.MmcGroup.Execute = _toolModel.GroupCommandsToolModel.Execute;
      }

      /// <summary>
      /// The parameterless overload throws, so callers must supply the tool model.
      /// </summary>
      public void Execute()
      {
         throw new NotSupportedException();
      }
   }
}
