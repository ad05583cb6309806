/*
 * Status values a process can report: started, closing, done, not run and idle.
 */
namespace SyreLio.Core.Base.Enums
{
    public enum ProcessStatusEnum
    {
        Started,
        Closing,
        Done,
        NotRun,
        Idle,
    }
}
