namespace SyreLio.Target.Model
{
    using System;

    /// <summary>
    /// Defines the event args
    /// </summary>
    public class TargetMotionParametersPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the MotionParametersTarget
        /// </summary>
        public TargetModel MotionParametersTarget { get; private set; }

        /// <summary>
        /// Gets the PropertyName
        /// </summary>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetMotionParametersPropertyChangedEventArgs"/> class.
        /// </summary>
        /// <param name="motionParametersTarget">The target which his motion parameters changed</param>
        /// <param name="propertyName">The changed motion parameters this event contains</param>
        public TargetMotionParametersPropertyChangedEventArgs(TargetModel motionParametersTarget, string propertyName)
        {
            // Both values are fixed at construction; the private setters keep handlers from
            // changing what other subscribers see.
            this.MotionParametersTarget = motionParametersTarget;
            // Names the single changed motion parameter, so one event is raised per changed
            // property.
            this.PropertyName = propertyName;
        }
    }
}
