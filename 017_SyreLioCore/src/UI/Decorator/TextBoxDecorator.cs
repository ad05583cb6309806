namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The text box decorator.
    /// </summary>
    public class TextBoxDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxDecorator"/> class.
        /// </summary>
        public TextBoxDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public TextBoxDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public TextBoxDecorator(Control[] c)
            : base(c)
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
            // Non-TextBox controls are ignored, since this runs for every control in the tree.
            TextBox textBox = c as TextBox;
            if (textBox == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            textBox.ForeColor = (Color)this["TextBox.ForeColor"];
            textBox.BackColor = (Color)this["TextBox.BackColor"];
            textBox.Font = (Font)this["TextBox.Font.Regular"];
        }
    }
}
