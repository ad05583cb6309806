/*
 * Exposes a node's MMCAxis handle and its ushort axis reference.
 */
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model
{
	public interface IGmasNodeModel
	{
		MMCAxis MmcAxis
		{
			get;
		}

		ushort AxisReference
		{
			get;
		}
	}
}
