namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The property grid decorator.
    /// </summary>
    public class PropertyGridDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridDecorator"/> class.
        /// </summary>
        public PropertyGridDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public PropertyGridDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public PropertyGridDecorator(Control[] controls)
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
            // Non-PropertyGrid controls are ignored, since this runs for every control in the
            // tree.
            PropertyGrid pgrid = c as PropertyGrid;
            if (pgrid == null)
                return;

            // The grid's view, help and line colours are set individually rather than through
            // ForeColor and BackColor; a removed key makes the casts throw.
            pgrid.ViewForeColor = (Color)this["PropertyGrid.ViewForeColor"];
            pgrid.ViewBackColor = (Color)this["PropertyGrid.ViewBackColor"];
            pgrid.HelpForeColor = (Color)this["PropertyGrid.HelpForeColor"];
            pgrid.HelpBackColor = (Color)this["PropertyGrid.HelpBackColor"];
            pgrid.LineColor = (Color)this["PropertyGrid.LineColor"];
            pgrid.Font = (Font)this["PropertyGrid.Font.Regular"];
        }
    }
}
