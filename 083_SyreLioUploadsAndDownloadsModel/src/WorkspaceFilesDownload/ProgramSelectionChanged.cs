/*
 * Prism event-aggregator event that carries a TargetModel as its payload.
 */
using SyreLio.Target.Model;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class ProgramSelectionChanged : CompositePresentationEvent<TargetModel>
    {
    }
}
