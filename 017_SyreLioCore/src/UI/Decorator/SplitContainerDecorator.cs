namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The split container decorator.
    /// </summary>
    public class SplitContainerDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplitContainerDecorator"/> class.
        /// </summary>
        public SplitContainerDecorator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitContainerDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public SplitContainerDecorator(Control c)
            : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitContainerDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public SplitContainerDecorator(Control[] controls)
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
            // Non-SplitContainer controls are ignored, since this runs for every control in the
            // tree.
            SplitContainer spContainer = c as SplitContainer;
            if (spContainer == null)
                return;

            // Chained assignment gives the container and both panels the same value, so the panels
            // do not keep their own colours.
            spContainer.BackColor = spContainer.Panel1.BackColor = spContainer.Panel2.BackColor = (Color)this["SplitContainer.BackColor"];
            spContainer.ForeColor = spContainer.Panel1.ForeColor = spContainer.Panel2.ForeColor = (Color)this["SplitContainer.ForeColor"];
            spContainer.Font = spContainer.Panel1.Font = spContainer.Panel2.Font = (Font)this["SplitContainer.Font.Regular"];
            // The splitter width is stored boxed as an int, so a replacement value set through the
            // indexer must also be an int or this unbox throws.
            spContainer.SplitterWidth = (int)this["SplitContainer.SplitterWidth"];
        }
    }
}
