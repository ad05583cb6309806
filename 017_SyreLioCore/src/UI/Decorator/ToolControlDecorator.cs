namespace SyreLio.Core.UI.Decorator
{
    using System.Windows.Forms;

    /// <summary>
    /// The tool control decorator.
    /// </summary>
    public class ToolControlDecorator : CompositDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolControlDecorator"/> class.
        /// </summary>
        public ToolControlDecorator()
        {
            // Each control type gets its own decorator, and Dictionary.Add rejects a second one
            // for the same type.
            this.AppendDecorator(typeof(Button), new ButtonDecorator());
            this.AppendDecorator(typeof(Label), new LabelDecorator());
            this.AppendDecorator(typeof(TextBox), new TextBoxDecorator());
            this.AppendDecorator(typeof(GroupBox), new GroupBoxDecorator());
            this.AppendDecorator(typeof(ProgressBar), new ProgressBarDecorator());
            this.AppendDecorator(typeof(PropertyGrid), new PropertyGridDecorator());
            // TabPage and TabControl each get a separate TabDecorator instance, which handles both
            // types, so both instances theme every tab page and tab control they reach.
            this.AppendDecorator(typeof(TabPage), new TabDecorator());
            this.AppendDecorator(typeof(TabControl), new TabDecorator());
            this.AppendDecorator(typeof(UserControl), new UserControlDecorator());
            this.AppendDecorator(typeof(SplitContainer), new SplitContainerDecorator());
            // No PictureBoxDecorator is registered, so picture boxes keep their own back colour
            // under this composite.
            this.AppendDecorator(typeof(Form), new FormDecorator());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolControlDecorator"/> class.
        /// </summary>
        /// <param name="controls">
        /// The controls.
        /// </param>
        public ToolControlDecorator(Control[] controls)
            : this()
        {
            // The setter hands this array to every decorator registered above, so the
            // registrations must come first, as the chained constructor ensures.
            this.Controls = controls;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolControlDecorator"/> class.
        /// </summary>
        /// <param name="c">
        /// The control.
        /// </param>
        public ToolControlDecorator(Control c)
            : this(new[] { c })
        {
        }
    }
}
