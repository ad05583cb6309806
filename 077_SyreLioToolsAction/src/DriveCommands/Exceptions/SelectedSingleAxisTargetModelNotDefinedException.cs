/*
 * Signals that no selected single-axis target model is set; its message comes from a fixed
 * resource string, and the second constructor also records the exception that led to it.
 */
using SyreLio.Tools.Action.Properties;
using System;
using System.Runtime.Serialization;

namespace SyreLio.Tools.Action.DriveCommands.Exceptions
{
    [Serializable]
    public class SelectedSingleAxisTargetModelNotDefinedException : Exception
    {
        #region Constructors

        public SelectedSingleAxisTargetModelNotDefinedException()
            : base(Resource.ERR_SELECTED_SINGLE_AXIS_TARGET_MODEL_NOT_DEFINED)
        { }

        public SelectedSingleAxisTargetModelNotDefinedException(Exception inner)
            : base(Resource.ERR_SELECTED_SINGLE_AXIS_TARGET_MODEL_NOT_DEFINED, inner)
        { }

        /// <summary>
        /// Lets the runtime rebuild the exception when it is deserialized.
        /// </summary>
        protected SelectedSingleAxisTargetModelNotDefinedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
    
}
