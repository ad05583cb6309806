/*
 * Display units for position and velocity. Both start at NoConversion (0) but differ in length, so
 * Counts is 7 for position and 9 for velocity, and converting between the two enums needs the
 * name, not the number.
 */
namespace SyreLio.Target.Model.UserUnits
{
	public enum PositionDisplayUnits
	{
		NoConversion,
		Micrometers,
		Millimeters,
		Inches,
		Degrees,
		Radians,
		Other,
		Counts,
		Asterisk,
		M,
		EncoderIncrements
	}

	public enum VelocityDisplayUnits
	{
		NoConversion,
		MicrometersPerSec,
		MillimetersPerSec,
		InchesPerSec,
		DegreesPerSec,
		RadiansPerSec,
		RoundsPerMinute,
		RoundsPerSec,
		Other,
		Counts,
		Asterisk,
		M_sec,
		EncoderIncrements
	}
}
