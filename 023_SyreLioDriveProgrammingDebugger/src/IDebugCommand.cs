/*
 * A command identified by ID gathers arguments through AddArgument, runs via InvokeCommand, and
 * exposes its outcome as Result.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Debugger
{
    public interface IDebugCommand : ICommutable
    {
        DebugCommandID ID { get; }
        void AddArgument(ICallArg arg);
        bool InvokeCommand();
        IReturnValue Result { get; }
        event MessageHandler NewMessage;
    }


}
