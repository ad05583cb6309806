using System.Drawing;
using System.Windows.Forms;

namespace SyreLio.Core.UI.Decorator
{
    /// <summary>
    /// The picture box decorator.
    /// </summary>
    public class PictureBoxDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PictureBoxDecorator"/> class.
        /// </summary>
        public PictureBoxDecorator() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public PictureBoxDecorator(Control c) : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureBoxDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public PictureBoxDecorator(Control[] c) : base(c)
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
            // Non-PictureBox controls are ignored, since this runs for every control in the tree.
            PictureBox pitureBox = c as PictureBox;
            if (pitureBox == null)
                return;

            // Only the back colour is themed; the value comes from the shared static resource
            // table, and a removed key makes the cast throw.
            pitureBox.BackColor = (Color)this["PictureBox.BackColor"];
        }
    }
}
