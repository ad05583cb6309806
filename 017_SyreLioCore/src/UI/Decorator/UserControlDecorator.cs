namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The user control decorator.
    /// </summary>
    public class UserControlDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlDecorator"/> class.
        /// </summary>
        public UserControlDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public UserControlDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public UserControlDecorator(Control[] c)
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
            // Non-UserControl controls are ignored, since this runs for every control in the tree.
            UserControl control = c as UserControl;
            if (control == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            control.ForeColor = (Color)this["UserControl.ForeColor"];
            control.BackColor = (Color)this["UserControl.BackColor"];
            control.Font = (Font)this["UserControl.Font.Regular"];
        }
    }
}
