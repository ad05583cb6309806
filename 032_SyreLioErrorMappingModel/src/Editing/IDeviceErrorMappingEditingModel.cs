namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// The device side of error mapping (a drive or a GMAS controller), as held by
    /// ErrorMappingModel.DeviceEditingModel.
    /// </summary>
    public interface IDeviceErrorMappingEditingModel
    {
        /// <summary>
        /// Whether the tables held for the device have changed since they were last applied.
        /// </summary>
        bool IsChangedTarget { get; set; }
    }
}
