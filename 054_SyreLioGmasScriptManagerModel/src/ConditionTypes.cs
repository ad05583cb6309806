namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Kinds of condition that the "ConditionType" list of the condition commands offers, by the
    /// value its items hold: 1 a controller state, 2 an operation mode and 3 a parameter
    /// comparison (the handlers compare those by number).
    /// </summary>
    public enum ConditionTypes
    {
        /// <summary>
        /// A parameter of the kinematic transformation compared on its region (the axis or group it
        /// is read from depends on the parameter).
        /// </summary>
        KinematicTransformationRegion = 4
    }
}
