/*
 * Names three parts of the logic that can be picked for a refresh.
 */
namespace SyreLio.UploadsAndDownloads.Model
{
	public enum LogicPartToRefresh
	{
        GlobalProperties,
        TargetStatus,
        Visibility
	}
}
