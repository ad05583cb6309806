/*
 * Reasons a page update is raised; the last two members have no explicit value and take 6 and 7 by
 * position.
 */
using SyreLio.Tuner.Model.CurrentPageModel;

namespace SyreLio.Tuner.Model
{
    public enum UpdateSource
    {
        Unknown = 0,
        SelectedTargetChanged = 1,
        RevertCalled = 2,
        TargetConnection = 3,
        CurrentPageChanged = 4,
        VisibilityChanged = 5,
        VelocityPhaseCompensationPage,
        Override
    }
}
