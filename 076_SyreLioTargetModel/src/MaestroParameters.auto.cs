/*
 * Filter buffering modes numbered 1 to 3; zero matches no member.
 */
namespace SyreLio.Target.Model
{
	public enum MC_FILTER_BUFFERED_MODE_ENUM
	{
		MC_ABORTING_MODE = 1,
		MC_BUFFERED_MODE,
		MC_BLENDING_LOW_MODE
	}
}
