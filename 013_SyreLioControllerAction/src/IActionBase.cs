/*
 * Defines actions run with no argument, with an argument of type T, or with an argument and a stop
 * call.
 */
namespace SyreLio.Controller.Action
{
    public interface IActionBase
    {
        void Execute();
    }

    public interface IActionBaseExt<T> : IActionBase
    {
        void Execute(T param);
    }

    public interface IStoppableActionBaseExt<T> : IActionBaseExt<T>, IActionBase
    {
        void StopExecution();
    }
}
