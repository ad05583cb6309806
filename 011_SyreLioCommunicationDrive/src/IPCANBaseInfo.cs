/*
 * Holds a CAN identifier, renders it as bracketed text or an XML element, orders instances by that
 * identifier and keeps a settable parent communication reference.
 */
using System;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Communication.Drive
{
	public class IPCANBaseInfo : IIPCANBaseInfo, IComparable
	{
		/// <summary>
		/// Backs the read-only CAN_ID property; both string builders read it directly.
		/// </summary>
		public ushort _canid;

		public ushort CAN_ID {get{ return _canid;}}

		public string InfoToString()
		{
			string ret = string.Empty;
			ret += "[CAN ID " +  StringHelper.ToString(_canid) + " ]";

			return ret;
		}

		#region IXML
		public string ToXMLString()
		{
			string ret = string.Empty;
			ret += "<CAN_ID>" +  StringHelper.ToString(_canid) + "</CAN_ID>";

			return ret;

		}
		#endregion

		#region IComparable Members



		/// <summary>
		/// Orders by CAN_ID, returning 0 only for equal CAN_ID; returns negative codes
		/// when obj is null or not an IIPCANBaseInfo.
		/// </summary>
		public int CompareTo(object obj)
		{
			IIPCANBaseInfo other = null;
			try
			{	
				// The as operator yields null instead of throwing on a type mismatch, so a null or
				// foreign obj reaches the -2 return.
				other = obj as IIPCANBaseInfo;
			}
			catch (InvalidCastException)
			{
				return -1;
			}
			if (other == null)
			{
				return -2;
			}
			// Example: CAN_ID 3 against 7 gives a negative ushort comparison.
			if (this.CAN_ID != other.CAN_ID) 
				return this.CAN_ID.CompareTo(other.CAN_ID);

			return 0;
		}

		#endregion

		private IGMASCommunication _pCom;
		#region IParentRelation Members

		public IGMASCommunication ParentCommunication
		{
			get
			{
				return _pCom;
			}
			set
			{
				_pCom = value;
			}
		}

		#endregion
	}
}
