namespace SyreLio.Target.Model
{
    using System;

    using SyreLio.Communication.Base;

    /// <summary>
    /// Implements <see cref="TargetModel"/> event arguments.
    /// </summary>
    public class TargetModelEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the target instance.
        /// </summary>
        public TargetModel Target { get; private set; }

        /// <summary>
        /// Gets the communication event args.
        /// </summary>
        public CommunicationEventArgs CommunicationEventArgs { get; private set; }

        /// <summary>
        /// Gets the target's old name.
        /// </summary>
        public string OldName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetModelEventArgs"/> class.
        /// </summary>
        /// <param name="target">The target instnace.</param>
        public TargetModelEventArgs(TargetModel target)
        {
            // Only the target is set here, so CommunicationEventArgs and OldName stay null for
            // handlers of this event.
            this.Target = target;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetModelEventArgs"/> class.
        /// </summary>
        /// <param name="target">The target instnace.</param>
        /// <param name="args">Communication event arguments.</param>
        public TargetModelEventArgs(TargetModel target, CommunicationEventArgs args)
        {
            // Pairs the target with the communication event that raised it; OldName stays null.
            this.Target = target;
            this.CommunicationEventArgs = args;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetModelEventArgs"/> class.
        /// </summary>
        /// <param name="target">The target instnace.</param>
        /// <param name="oldName">Old name.</param>
        public TargetModelEventArgs(TargetModel target, string oldName)
        {
            // Used for renames: Target already carries the new name, and OldName keeps the
            // previous one so handlers can match old references.
            this.Target = target;
            this.OldName = oldName;
        }
    }
}
