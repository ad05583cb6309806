using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;

namespace SyreLio.Target.Model.TargetDevices
{


    /// <summary>
    /// Encapsulates data about a potential change in the status of a target model
    /// </summary>
    public class TargetModelStatusChangesData
    {
        /// <summary>
        /// Types of targetModel changes
        /// </summary>
        public enum ChangeType
        {
            /// <summary>
            /// Currently the only value, so Change is always ProgramStatus; subscribers that switch
            /// on it need a new case when values are added.
            /// </summary>
            ProgramStatus
        }

        /// <summary>
        /// The sender of the event
        /// </summary>
        public TargetModel Target { get; set; }
        /// <summary>
        /// The data of the event
        /// </summary>
        public ChangeType Change { get; set; }
    }


    /// <summary>
    /// Prism aggregator event; publishers pass the target and the kind of change.
    /// </summary>
    public class TargetModelStatusChangesEvent : CompositePresentationEvent<TargetModelStatusChangesData>
    { }
}
