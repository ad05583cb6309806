/*
 * Pairs a settable selected program with a settable target model.
 */
using SyreLio.Target.Model;

namespace SyreLio.Common.Interfaces
{
    public interface IUserProgramData
    {
        IProgramModel SelectedProgram { get; set; }
        TargetModel TargetUserPrograms { get; set; }
    }
}
