/*
 * Two directions, Up and Down.
 */
namespace SyreLio.Core.Base.Utils
{
	public enum Direction
	{
		Up,
		Down
	}
}
