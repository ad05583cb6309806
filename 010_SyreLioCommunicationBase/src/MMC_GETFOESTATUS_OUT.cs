/*
 * Holds a status result: status and error codes, a started flag, progress, a slave count and an
 * array of per-slave error entries; ucNumOfSlaves is a separate field from the array's Length.
 */
using System;
using SyreLio.Communication.Base;

namespace SyreLio.Communication.Base
{
	#region Feature GMAS

	public struct MMC_GETFOESTATUS_OUT
	{
		public foe_slave_info[] pstSlavesErrorID;		// FOE_SLAVE_INFO[]       
		public Int16 sFOEStatus;								// INT        
		public byte ucFOEStarted;							// USINT       
		public byte ucNumOfSlaves;							// USINT        
		public byte ucProgress;								// USINT       
		public UInt16 usErrorID;								// UINT        
		public UInt16 usStatus;								// UINT        
	}

	#endregion

		
		
}
