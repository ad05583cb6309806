namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extension methods for the sine sweep tuner
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Clone a list
        /// </summary>
        /// <typeparam name="T">Type of list</typeparam>
        /// <param name="listToClone">List to clone</param>
        /// <returns>A clone of the list</returns>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            // Each item is cloned and cast back to T, so Clone must return a T or the cast throws;
            // a null element or null list throws as well.
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        /// <summary>
        /// The plot type as the engine's plot index (its number).
        /// </summary>
        public static int Convert(this VelocityPositionPlotType plotType)
        {
            return (int)plotType;
        }
    }
}
