/*
 * Keeps an element's name and its tag collection, and raises BeforeNameChange and AfterNameChange
 * around each real change of Name. The setter raises the before event with the proposed name,
 * stores the new value, and then raises the after event with the former name. Handlers get no way
 * to stop the assignment.
 */
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.Core.Base.Elements
{
    /// <inheritdoc cref="IElement"/>
    public class BaseElement : IElement
    {
        /// <inheritdoc/>
        public event ElementNameChangeEventHandler BeforeNameChange;

        /// <inheritdoc/>
        public event ElementNameChangeEventHandler AfterNameChange;
        
        /// <inheritdoc/>
        protected readonly ITags _tags = new Tags();

        /// <inheritdoc/>
        protected string _name;

        public BaseElement() : base()
        {
        }

        public BaseElement(string name)
        {
            _name = name;
        }

        /// <inheritdoc/>
        public virtual string Name
        {
            get { return _name; }
            set
            {
                // Uses string value equality, so assigning the same text, or null when the name is
                // already null, raises neither event.
                if (value == _name)
                {
                    return;
                }

                OnBeforeNameChange(value);

                // The old name is saved before it is overwritten, so AfterNameChange handlers
                // receive it while Name already returns the new value.
                var oldName = _name;
                _name = value;

                OnAfterNameChange(oldName);
            }
        }

        /// <summary>
        /// Raises the BeforeNameChange event.
        /// </summary>
        /// <param name="suggestedName">Suggested new name of the element.</param>
        protected void OnBeforeNameChange(string suggestedName)
        {
            // With no subscribers the event delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (BeforeNameChange != null)
            {
                BeforeNameChange(this, suggestedName);
            }
        }

        /// <summary>
        /// Raises the AfterNameChange event.
        /// </summary>
        /// <param name="oldName">Former name of the element.</param>
        protected void OnAfterNameChange(string oldName)
        {
            if (AfterNameChange != null)
            {
                AfterNameChange(this, oldName);
            }
        }

        /// <inheritdoc/>
        public ITags Tags
        {
            // Always returns the one collection created with the element, because the field is
            // readonly.
            get { return _tags; }
        }
    }
}
