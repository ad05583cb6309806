namespace SyreLio.Core.UI.Decorator
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The control decorator.
    /// </summary>
    public class CompositDecorator : IDecorator
    {
        /// <summary>
        /// The decorators.
        /// </summary>
        private readonly Dictionary<Type, IDecorator> decorators;

        /// <summary>
        /// The controls.
        /// </summary>
        private System.Windows.Forms.Control[] controls;

        /// <summary>
        /// Gets or sets the controls.
        /// </summary>
        public System.Windows.Forms.Control[] Controls
        {
            // The same array is shared with every child decorator, not copied.
            get
            {
                return this.controls;
            }

            set
            {
                // The new array is pushed to every child decorator so they all work on the same
                // controls.
                this.controls = value;

                foreach (var d in this.decorators)
                {
                    d.Value.Controls = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public CompositDecorator(System.Windows.Forms.Control c)
            : this(new[] { c })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public CompositDecorator(System.Windows.Forms.Control[] controls)
            : this()
        {
            this.Controls = controls;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositDecorator"/> class.
        /// </summary>
        public CompositDecorator()
        {
            // Decorators are keyed by control type, one decorator per type.
            this.decorators = new Dictionary<Type, IDecorator>();
        }

        /// <summary>
        /// Appends a decorator.
        /// </summary>
        /// <param name="type">
        /// The type of control.
        /// </param>
        /// <param name="decorator">
        /// The decorator.
        /// </param>
        public void AppendDecorator(Type type, IDecorator decorator)
        {
            // The child is given the current array at append time; later Controls assignments also
            // update it through the setter.
            decorator.Controls = this.Controls;
            // Dictionary.Add throws if a decorator for this type is already registered.
            this.decorators.Add(type, decorator);
        }

        /// <summary>
        /// Gets the decorator for a control type.
        /// </summary>
        /// <param name="type">
        /// The type of control.
        /// </param>
        /// <returns>
        /// The decorator.
        /// </returns>
        public IDecorator GetDecorator(Type type)
        {
            // Returns null for an unregistered type; lookup is by exact type, not base type.
            return !this.decorators.ContainsKey(type) ? null : this.decorators[type];
        }

        /// <summary>
        /// Remove a decorator for the specified control type.
        /// </summary>
        /// <param name="type">
        /// The type.
        /// </param>
        public void RemoveDecorator(Type type)
        {
            // Removing an unregistered type is a no-op.
            if (!this.decorators.ContainsKey(type))
            {
                return;
            }

            this.decorators.Remove(type);
        }

        /// <summary>
        /// Remove all decorators.
        /// </summary>
        public void RemoveAllDecorators()
        {
            // Removed decorators keep any event subscriptions they already made on controls.
            this.decorators.Clear();
        }

        /// <summary>
        /// Decorate the controls.
        /// </summary>
        public void Decorate()
        {
            // Each child subscribes its own handlers to the same controls, so one control can
            // carry handlers from every child decorator.
            foreach (KeyValuePair<Type, IDecorator> decorator in this.decorators)
            {
                decorator.Value.Decorate();
            }
        }
    }
}
