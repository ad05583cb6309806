namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The group box decorator.
    /// </summary>
    public class GroupBoxDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupBoxDecorator"/> class.
        /// </summary>
        public GroupBoxDecorator() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public GroupBoxDecorator(Control c) : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public GroupBoxDecorator(Control[] c) : base(c)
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
            // Non-GroupBox controls are ignored, since this runs for every control in the tree.
            GroupBox groupBox = c as GroupBox;
            if (groupBox == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            groupBox.ForeColor = (Color)this["GroupBox.ForeColor"];
            groupBox.BackColor = (Color)this["GroupBox.BackColor"];
            groupBox.Font = (Font)this["GroupBox.Font.Regular"];
        }
    }
}
