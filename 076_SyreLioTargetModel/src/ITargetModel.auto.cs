using SyreLio.Communication.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Selection;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.ComponentModel;

namespace SyreLio.Target.Model
{
	/// <summary>
	///   This interface allows the handling of basic target operations
	/// </summary>
	public interface ITargetModel : INamedElement, IConnectable, ICommutable, IErrorHandler,
									ICommunicationHandler, IDisposable, ISelectable, INotifyPropertyChanged
	{
		/// <summary>
		/// ParentGMASName applies to targets that hang under a Maestro; see the GetTarget overloads
		/// that take a GMAS name.
		/// </summary>
		TargetType TargetType
		{
			get;
			set;
		}

		string Version
		{
			get;
			set;
		}

		int ID
		{
			get;
			set;
		}

		string SerialNumber
		{
			get;
			set;
		}

		DeviceTypeEnum DeviceType
		{
			get;
			set;
		}

		bool Selected
		{
			get;
			set;
		}

		bool Active
		{
			get;
			set;
		}

		TargetParameters Parameters
		{
			get;
		}

		string ParentGMASName
		{
			get;
			set;
		}

		/// <summary>
		/// DictionaryPrefix and DictionaryName are read-only and are set by the implementing
		/// target.
		/// </summary>
		string DictionaryPrefix
		{
			get;
		}

		string DictionaryName
		{
			get;
		}

		/// <summary>
		///   Stops the target.
		/// </summary>
		void EmergencyStop();

		/// <summary>
		///   Occurs when a target is connected.
		/// </summary>
		event EventHandler TargetConnect;

		/// <summary>
		///   Occurs when a target is disconnected.
		/// </summary>
		event EventHandler TargetDisconnect;

		/// <summary>
		///   Occurs when the version of the target was changed
		/// </summary>
		event EventHandler VersionChanged;

		/// <summary>
		/// These five checks classify a target by family so callers can branch on it without
		/// comparing TargetType values directly.
		/// </summary>
		bool IsGoldOrPlatDrive();

		bool IsSimplIQDrive();

		bool IsDirectAccessDrive();

		bool IsNetworkDrive();

		bool IsGMAS();
	}
}
