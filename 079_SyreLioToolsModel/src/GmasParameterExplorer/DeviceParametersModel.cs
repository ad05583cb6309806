/*
 * Base for parameter models bound to a live target device, tracking its connection state. It
 * listens to the application-wide communication event and reacts only to Connect and Disconnect
 * notices for its own Target, compared by reference. Derived classes supply the Target storage.
 * The constructor assigns Target through that override, then seeds IsConnected from the target's
 * current state, then subscribes.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using System;
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public abstract class DeviceParametersModel : ParametersModel
	{
		private bool isConnected;
		public abstract TargetModel Target
		{
			get;
			set;
		}
		public bool IsConnected
		{
			get
			{
				return this.isConnected;
			}
			set
			{
				this.isConnected = value;
				this.OnPropertyChanged("IsConnected");
			}
		}
		public bool NeedRefresh
		{
			get;
			set;
		}
		public string LastUploadVersion
		{
			get;
			set;
		}
		public DeviceParametersModel(TargetModel target)
		{
			this.Target = target;
			this.IsConnected = target.Connected;
			Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(new Action<CommunicationEventData>(this.Target_CommunicationEvent));
		}
		public void RemoveCommunicationEvent()
		{
		}
		private void Target_CommunicationEvent(CommunicationEventData data)
		{
			// Notices for another target, or with no target, are ignored. Event types other than
			// Connect and Disconnect leave IsConnected unchanged.
			if (data.TargetModel != null && data.TargetModel == this.Target)
			{
				if (data.CommunicationEventType == CommunicationEventType.Connect)
				{
					this.IsConnected = true;
					return;
				}
				if (data.CommunicationEventType == CommunicationEventType.Disconnect)
				{
					this.IsConnected = false;
				}
			}
		}
	}
}
