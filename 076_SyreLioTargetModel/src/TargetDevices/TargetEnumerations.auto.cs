/*
 * Device kinds with implicit values, from GMASTCPCAN_NG as 0 to Etherlink as 11.
 */
namespace SyreLio.Target.Model.TargetDevices
{
	public enum DeviceTypeEnum
	{
		GMASTCPCAN_NG,
		GMASTCPCAN,
		IPSingleGw,
		ds401,
		ds402,
		ds406,
		ds301,
		Offline,
		Unknown,
		Servostar,
		Raven,
		Etherlink
	}
}
