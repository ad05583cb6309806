/*
 * Defines the payloads and Prism event classes for communication-type changes and target renames,
 * and typed bulk-read parameter subclasses. Each BulkReadParam subclass forwards its name,
 * parameter enum(s) and a fixed CLR type to the base constructor; only the double variant passes a
 * second parameter.
 */
using SyreLio.Communication.Base;
using SyreLio.Core;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Target.Model
{
    // For Regular Events 

    public class CommunicationEventData
    {
        /// <summary>
        /// Stores the target and the communication event type; both stay settable after
        /// construction.
        /// </summary>
        public CommunicationEventData(TargetModel targetModel, Communication.Base.CommunicationEventType type)
        {
            CommunicationEventType = type;
            TargetModel = targetModel;
        }
        public CommunicationEventType CommunicationEventType { get; set; }
        public TargetModel TargetModel { get; set; }
    }
    
    public class CommunicationEvent : CompositePresentationEvent<CommunicationEventData>
    {
    }

    public class TargetNameChangingEventData
    {
        /// <summary>
        /// Carries the proposed name alongside the target, so subscribers see the old name on
        /// TargetModel and the new one here.
        /// </summary>
        public TargetNameChangingEventData(TargetModel targetModel, string newName)
        {
            NewName = newName;
            TargetModel = targetModel;
        }
        public string NewName { get; set; }
        public TargetModel TargetModel { get; set; }
    }

    public class TargetNameChangingEvent : CompositePresentationEvent<TargetNameChangingEventData>
    {
    }
    #region BulkRead Recheable Events
    public class IntBulkReadParam : BulkReadParam
    {
        /// <summary>
        /// Passes null as the second parameter, so the read uses only the low parameter and types
        /// the value as int.
        /// </summary>
        public IntBulkReadParam( string name, DraleLix.GMAS.MMCLibDotNET.NC_PARAM_NAMES_ENUM low) : base(name,low,null,typeof(int)) { }
    }

    public class UintBulkReadParam : BulkReadParam
    {
        public UintBulkReadParam( string name, DraleLix.GMAS.MMCLibDotNET.NC_PARAM_NAMES_ENUM low) : base( name, low, null, typeof(uint)) { }
    }

    public class FloatBulkReadParam : BulkReadParam
    {
        public FloatBulkReadParam(string name, DraleLix.GMAS.MMCLibDotNET.NC_PARAM_NAMES_ENUM low) : base(name, low, null, typeof(float)) { }
    }

    public class DoubleBulkReadParam : BulkReadParam
    {
        /// <summary>
        /// Low and hidh are both forwarded, so a double read spans two parameters, unlike the int,
        /// uint and float variants.
        /// </summary>
        public DoubleBulkReadParam(string name, DraleLix.GMAS.MMCLibDotNET.NC_PARAM_NAMES_ENUM low, DraleLix.GMAS.MMCLibDotNET.NC_PARAM_NAMES_ENUM hidh) : base(name,low,hidh,typeof(double)) { }
    }
    #endregion
}
