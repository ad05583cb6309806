namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The progress bar decorator.
    /// </summary>
    public class ProgressBarDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarDecorator"/> class.
        /// </summary>
        public ProgressBarDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public ProgressBarDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public ProgressBarDecorator(Control[] c)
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
            // Non-ProgressBar controls are ignored, since this runs for every control in the tree.
            ProgressBar progressBar = c as ProgressBar;
            if (progressBar == null)
                return;

            // The values come from the shared static resource table; a removed key makes the casts
            // throw.
            progressBar.ForeColor = (Color)this["ProgressBar.ForeColor"];
            progressBar.BackColor = (Color)this["ProgressBar.BackColor"];
            progressBar.Font = (Font)this["ProgressBar.Font.Regular"];
        }
    }
}
