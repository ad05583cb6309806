/*
 * Script execution states; Stop is zero and thus the default.
 */
namespace SyreLio.GmasScriptManager.Model 
{
    public enum GmasScriptRunningState
    {
        Stop = 0,
        Run = 1,
        Pause = 2,
        Step = 3,
        Error = 4
    }
}
