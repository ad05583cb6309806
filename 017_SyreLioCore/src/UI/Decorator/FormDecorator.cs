namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The form decorator.
    /// </summary>
    public class FormDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormDecorator"/> class.
        /// </summary>
        public FormDecorator() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public FormDecorator(Control c) : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public FormDecorator(Control[] c) : base(c)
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
            // Non-form controls are ignored, since this runs for every control in the tree.
            Form form = c as Form;
            if (form == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            form.ForeColor = (Color)this["Form.ForeColor"];
            form.BackColor = (Color)this["Form.BackColor"];
            form.Font = (Font)this["Form.Font.Regular"];
        }
    }
}
