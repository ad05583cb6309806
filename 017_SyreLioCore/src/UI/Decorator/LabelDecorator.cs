namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The label decorator.
    /// </summary>
    public class LabelDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LabelDecorator"/> class.
        /// </summary>
        public LabelDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public LabelDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public LabelDecorator(Control[] c)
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
            // Non-label controls are ignored, since this runs for every control in the tree.
            Label label = c as Label;
            if (label == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            label.ForeColor = (Color)this["Label.ForeColor"];
            label.BackColor = (Color)this["Label.BackColor"];
            label.Font = (Font)this["Label.Font.Regular"];
        }
    }
}
