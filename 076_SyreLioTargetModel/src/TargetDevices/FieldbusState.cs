namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// The drive's fieldbus state as WI[30] reports it (SingleAxisTargetModel.FieldbusState). In
    /// the operational state the controller runs the drive, so its motion belongs to the
    /// controller's axis.
    /// </summary>
    public enum FieldbusState : byte
    {
        OP = 8
    }
}
