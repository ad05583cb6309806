namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The button decorator.
    /// </summary>
    public class ButtonDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonDecorator"/> class.
        /// </summary>
        public ButtonDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public ButtonDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public ButtonDecorator(Control[] controls)
            : base(controls)
        {
        }

        /// <summary>
        /// Decorates the control.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        protected override void DecorateTheControl(Control c)
        {
            // Non-button controls are ignored, since this runs for every control in the tree.
            Button button = c as Button;
            if (button == null)
                return;

            // The values come from the shared static resource table; a removed key makes the unbox
            // cast throw.
            button.ForeColor = (Color)this["Button.ForeColor"];
            button.BackColor = (Color)this["Button.BackColor"];
            button.Font = (Font)this["Button.Font.Regular"];
        }
    }
}
