/*
 * Contract for a bulk read of drive commands on a single-axis target: it supplies the commands,
 * accepts results keyed by string, and receives syntax errors keyed by string.
 */
using System.Collections.Generic;
using static SyreLio.Workspace.Action.ErrorHandling.DriveBulkReadingTasks;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Action.ErrorHandling
{
    public interface IDriveBulkReadModel
    {
        void UpdateBulkReadResult(SingleAxisTargetModel targetModel, Dictionary<string, object> result);
        List<DriveCommand> GetListOfBulkReadCommands(SingleAxisTargetModel targetModel);
        void NotifyCommandWithSyntaxError(SingleAxisTargetModel targetModel, Dictionary<string, string> commandsErrs);
    }
}
