/*
 * Gives access to a programming solution through one read-only property.
 */
namespace SyreLio.Common.Interfaces
{
    public interface IProgrammingSolutionProvider
    {
        IProgrammingSolutionInfo ProgrammingSolutionInfo { get; }
    }
}
