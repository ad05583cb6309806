using System;

namespace SyreLio.Core.Base.Elements
{
    /// <summary>
    /// Element with a name: NameChanging lets a handler cancel a rename, NameChanged tells of one
    /// that took place.
    /// </summary>
    public class NamedElement : INamedElement
    {
        private string _name;

        public event EventHandler<NamedElementCancelEventArgs> NameChanging;

        public event EventHandler<NamedElementEventArgs> NameChanged;

        public NamedElement()
        {
        }

        public NamedElement(string name)
        {
            // Set directly, so no event is raised for the first name.
            _name = name;
        }

        /// <summary>
        /// Setting the current name again raises nothing; a handler of NameChanging that sets
        /// Cancel keeps the old name.
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }

                var oldName = _name;
                var changing = new NamedElementCancelEventArgs(oldName, value);
                OnNameChanging(changing);
                if (changing.Cancel)
                {
                    return;
                }

                _name = value;
                OnNameChanged(new NamedElementEventArgs(oldName, value));
            }
        }

        /// <summary>
        /// Raises NameChanging; a handler that sets Cancel keeps the old name.
        /// </summary>
        protected virtual void OnNameChanging(NamedElementCancelEventArgs e)
        {
            var handler = NameChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNameChanged(NamedElementEventArgs e)
        {
            var handler = NameChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
