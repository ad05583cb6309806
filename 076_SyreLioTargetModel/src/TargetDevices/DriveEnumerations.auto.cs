/*
 * Profiler shapes numbered 0 to 2, Polynomial first and spline last.
 */
namespace SyreLio.Target.Model.TargetDevices
{
	public enum PROFILER_TYPE
	{
		Polynomial = 0,
		Sinusoidal,
		PROFILER_SPLINE
	}
}
