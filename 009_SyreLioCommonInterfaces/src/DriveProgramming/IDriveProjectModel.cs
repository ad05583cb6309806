/*
 * Exposes a read-only path to the active program of a drive project.
 */
namespace SyreLio.Common.Interfaces.DriveProgramming
{
    public interface IDriveProjectModel
    {
        string ActiveProgramPath { get; }
    }
}
