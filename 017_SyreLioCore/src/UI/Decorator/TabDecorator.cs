namespace SyreLio.Core.UI.Decorator
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The tab decorator.
    /// </summary>
    public class TabDecorator : AbstractDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabDecorator"/> class.
        /// </summary>
        public TabDecorator() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public TabDecorator(Control c) : base(c)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The controls.
        /// </param>
        public TabDecorator(Control[] c) : base(c)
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
            // TabPage is tested first; the two types are separate, so each control takes at most
            // one branch.
            var tabPage = c as TabPage;
            if (tabPage != null)
            {
                // The values come from the shared static resource table; a removed key makes the
                // casts throw.
                tabPage.ForeColor = (Color)this["TabPage.ForeColor"];
                tabPage.BackColor = (Color)this["TabPage.BackColor"];
                tabPage.Font = (Font)this["TabPage.Font.Regular"];
            }
            else
            {
                var tabControl = c as TabControl;
                if (tabControl != null)
                {
                    tabControl.ForeColor = (Color)this["TabControl.ForeColor"];
                    tabControl.BackColor = (Color)this["TabControl.BackColor"];
                    // The tab control uses the bold font, while tab pages use the regular one.
                    tabControl.Font = (Font)this["TabControl.Font.Bold"];
                }
            }
        }
    }
}
