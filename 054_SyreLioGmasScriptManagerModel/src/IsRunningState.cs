/*
 * Running flag whose zero value, and thus its default, is IsRunning.
 */
namespace SyreLio.GmasScriptManager.Model
{
    public enum IsRunningState
    {
        IsRunning = 0,
        NotRunning = 1
    }
}
