/*
 * Contracts for copying one row onto another and for pages that expose a recorder tool model.
 */
using SyreLio.Recorder.Model;

namespace SyreLio.Tuner.ViewModel
{
	public interface IApplyAble
	{
		void Apply(object fromRow, object toRow);
	}

	public interface IPageWithRecorder
	{
		RecorderToolModel GetRecorderToolModel();
	}

}
