namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// A path simulation table: each row runs a motion command on an axis or group of the
    /// controller, and the settings hold the cycle time, resolution and limits of the run.
    /// </summary>
    public class PathSimulTableEditingModel : TableEditingBaseModel
    {
        public PathSimulTableEditingModel()
            : this(TableTypeEnum.PathSimulation)
        {
        }

        public PathSimulTableEditingModel(TableTypeEnum tableType)
            : base(tableType)
        {
            Settings = new PathSimulGeneralSettingsModel();
        }
    }
}
