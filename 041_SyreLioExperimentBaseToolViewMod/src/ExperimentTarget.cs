/*
 * Pairs an ExperimentBaseModel with a view-side companion, created fresh in the constructor, that
 * holds the settings file path and a flag marking unsaved changes for that experiment.
 */
using SyreLio.Core.Base;
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
    public class ExperimentTarget
    {
        public ExperimentTarget(ExperimentBaseModel model)
        {
            Model = model;
            VM = new ExperimentTargetVM();
        }

        public ExperimentTargetVM VM { get; set; }

        public ExperimentBaseModel Model { get; set; }
    }

    public class ExperimentTargetVM
    {
        public FilePathModel SettingsFilePathModel { get; set; }

        public bool HasChanges { get; set; }

        public ExperimentTargetVM()
        {
        }
    }
}
