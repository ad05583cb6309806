/*
 * Contract for a go-to-line view model holding a line, range text and the IEditor it works on.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IGoToLineViewModel
	{
		int Line { get; set; }
		string LineRange { get; set; }
		IEditor Editor { get; set; }
	}
}
