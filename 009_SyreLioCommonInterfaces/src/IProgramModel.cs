/*
 * Describes a program by name and project path, and gives an image string for a given target.
 */
using SyreLio.Target.Model;

namespace SyreLio.Common.Interfaces
{
    public interface IProgramModel
    {
        string ProgramName { get; }
        string ProjectPath { get; }

        string GetImageForTarget(TargetModel target);
    }
}
