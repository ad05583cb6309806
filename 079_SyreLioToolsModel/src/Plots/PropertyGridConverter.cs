namespace SyreLio.Tools.Model.Plots
{
    /// <summary>
    /// Names the property grid uses for plot settings.
    /// </summary>
    public static class PropertyGridConverter
    {
        /// <summary>
        /// The kind of plant (motor and load) a plot describes.
        /// </summary>
        public enum EPlantType
        {
            Rotary,
            Linear
        }
    }
}
