/*
 * Groups program models with compile, download and import calls that each return a success flag;
 * compile also returns its text output through an out parameter.
 */
using System.Collections.Generic;
using SyreLio.Target.Model;

namespace SyreLio.Common.Interfaces
{
    public interface IProgrammingSolutionInfo
    {
        List<IProgramModel> Projects { get; }

        bool Compile(object settings, out string output);
        bool Download(string project, TargetModel target);
        bool Import(string project, TargetModel target);
        Dictionary<TargetModel, string> GetAssociatedProjects();
    }
}
