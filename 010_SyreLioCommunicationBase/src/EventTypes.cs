using System;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// signature for communication event handler
    /// </summary>
    public delegate void CommunicationEventHandler<T>(object sender, T args) where T : EventArgs;
	
    /// <summary>
    /// Types of possible communication events to report
    /// </summary>
    public enum CommunicationEventType
    {
        /// <summary>
        /// Numbering runs from 0 in declaration order, so new members go at the end to keep the
        /// stored values.
        /// </summary>
        Connect = 0,
        Disconnect,
        Failure,
		DownloadStarted,
		DownloadFinish,
		UploadFinish,
		UploadStarted,
        Disconnecting,
        TargetInitializationCompleted,
        TargetAttachedEvent,
        CurrentStatusLetterReceived,
        CurrentStatusEmergencyLetterReceived,
        Operational,
        RefreshValue,
        PersonalityChanged,
        ProjectLoaded,
        ProjectClosed,
        TransferFinished,
        Executing,
        MonitoringUpdated,
        BeforeConfigurationStart,
        ConfigurationEnd,
        ConfigurationCancel,
        ConfigurationError
	}

    /// <summary>
    /// Signature for event handler of communication fail event 
    /// </summary>
    public delegate RECONNECT_RESULT CommunicationFailEventHandler<T>(object sender, T args) where T : EventArgs;


}
