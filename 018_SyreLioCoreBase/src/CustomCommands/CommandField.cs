/*
 * Names the parts of a custom command, with Undefined as the default value.
 */
namespace SyreLio.Core.Base.CustomCommands
{
	public enum CommandField
	{
		Undefined,
		Body,
		Name,
		Comment
	}
}
