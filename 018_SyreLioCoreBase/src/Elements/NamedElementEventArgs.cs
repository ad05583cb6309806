using System;

namespace SyreLio.Core.Base.Elements
{
    /// <summary>
    ///     Provides information for a named element name change events.
    /// </summary>
    public class NamedElementEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of <see cref="NamedElementEventArgs" />.
        /// </summary>
        /// <param name="oldName">The element's old name.</param>
        /// <param name="newName">The element's new name.</param>
        public NamedElementEventArgs(string oldName, string newName)
        {
            // Both names are stored as given; null is not rejected.
            OldName = oldName;
            NewName = newName;
        }

        /// <summary>
        ///     Gets the element's old name.
        /// </summary>
        public string OldName { get; private set; }

        /// <summary>
        ///     Gets the element's new name.
        /// </summary>
        public string NewName { get; private set; }
    }

    /// <summary>
    ///     Provides information for a cancellable named element name change events.
    /// </summary>
    /// <remarks>
    ///     In case of BeforeNameChange events setting the event's Cancel property to true will cause the element's name to remain unchanged.
    /// </remarks>
    public class NamedElementCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        ///     Initializes a new instance of <see cref="NamedElementCancelEventArgs" />.
        /// </summary>
        /// <param name="oldName">The element's old name.</param>
        /// <param name="newName">The element's new name.</param>
        public NamedElementCancelEventArgs(string oldName, string newName)
        {
            // The base constructor leaves Cancel false, so the change goes ahead unless a handler
            // sets it to true.
            OldName = oldName;
            NewName = newName;
        }

        /// <summary>
        ///     Initializes a new instance of <see cref="NamedElementCancelEventArgs" />.
        /// </summary>
        /// <param name="oldName">The element's old name.</param>
        /// <param name="newName">The element's new name.</param>
        /// <param name="cancel">Initial value of the Cancel property.</param>
        public NamedElementCancelEventArgs(string oldName, string newName, bool cancel)
            : base(cancel)
        {
            // Same as the two-argument form, except that Cancel starts at the value given, which
            // base(cancel) sets before the names are stored.
            OldName = oldName;
            NewName = newName;
        }

        /// <summary>
        ///     Gets the element's old name.
        /// </summary>
        public string OldName { get; private set; }

        /// <summary>
        ///     Gets the element's new name.
        /// </summary>
        public string NewName { get; private set; }
    }
}
