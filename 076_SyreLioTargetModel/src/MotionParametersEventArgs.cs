/*
 * Event data that carries one motion model from before a change and one from after it; both are
 * set once in the constructor and are read-only to handlers.
 */
using System;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Target.Model
{
   public class MotionParametersEventArgs : EventArgs
   {
      private MotionModel _oldMotionModel;

      private MotionModel _MotionModel;

      public MotionModel OldMotionModel { get; private set; }

      public MotionModel NewMotionModel { get; private set; }

      /// <summary>
      /// Stores both arguments exactly as given, with no checks, so either property may be null.
      /// </summary>
      public MotionParametersEventArgs( MotionModel oldMotionModel, MotionModel newMotionModel )
      {
         OldMotionModel = oldMotionModel;
         NewMotionModel = newMotionModel;
      }
   }
}
