namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System.Drawing;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// DecoratedPanel class is a user control with a Windows panel created inside.  
	/// This control has a customized look and feel.
	/// </summary>
	public class DecoratedPanel : SkinnablePanel
	{
		#region Constructor.

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedPanel"/> class.
		/// </summary>
		public DecoratedPanel()
		{
			// CreatePane is not virtual here. The created panel ends up inside InnerPanel.
			this.Pane = this.CreatePane();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedPanel"/> class.
		/// </summary>
		/// <param name="tag">The tag.</param>
		public DecoratedPanel(object tag)
		{
			this.Tag = tag;
			this.Pane = this.CreatePane();
		}
		#endregion

		#region Methods.

		/// <summary>
		/// Gets the inner control.
		/// </summary>
		/// <returns>The inner panel.</returns>
		public Panel InnerControl()
		{
			// Returns the outer InnerPanel, not the pane created by CreatePane, which sits inside
			// it.
			return InnerPanel;
		}

		/// <summary>
		/// Creates the pane.
		/// </summary>
		/// <returns>A panel with custom properties.</returns>
		public Panel CreatePane()
		{
			Panel panel = new Panel()
			{
				BackColor = Color.FromArgb(234, 238, 232),
				BorderStyle = BorderStyle.None
			};

			// A plain panel with the shared background color and no border.
			return panel;
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DecoratedPanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.MinimumSize = new Size(10, 10);
			this.Name = "DecoratedPanel";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
