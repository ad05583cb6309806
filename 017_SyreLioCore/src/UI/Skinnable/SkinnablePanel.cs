namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using SyreLio.Core.Base.Strings;

	#endregion

	/// <summary>
	/// A user control that can be used to wrap other controls in 
	/// a toolbar look and feel.
	/// </summary>
	public class SkinnablePanel : UserControl
	{
		/// <summary>
		/// Created in OnLoad, so the border drawing relies on Load having run first.
		/// </summary>
		private Pen borderPen;
		private Control pane;
		private System.ComponentModel.IContainer components;
		private Panel innerPanel;

		/// <summary>
		/// Initializes a new instance of the <see cref="SkinnablePanel"/> class.
		/// </summary>
		public SkinnablePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Releases this instance.
		/// </summary>
		public virtual void Release()
		{
		}

		/// <summary>
		/// Handles load event.
		/// </summary>
		/// <param name="sender">The <see cref="System.Object"/> instance containing the event data.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnLoad(object sender, EventArgs e)
		{
			// Replaces the designer background color once the control loads.
			this.BackColor = NotationConventions.ControlColor;
			this.borderPen = new Pen(NotationConventions.BackPanelColor, 1f);
		}

		/// <summary>
		/// Handles resize event.
		/// </summary>
		/// <param name="sender">The <see cref="System.Object"/> instance containing the event data.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected void OnResize(object sender, System.EventArgs e) { this.Refresh(); }

		/// <summary>
		/// Handles the paint event.
		/// </summary>
		/// <param name="sender">The <see cref="System.Object"/> instance containing the event data.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			// Width-1 and Height-1 because a 1-pixel pen covers one pixel past the right and
			// bottom edges. On a 100x50 panel, the frame runs from 0,0 to 99,49.
			e.Graphics.DrawRectangle(borderPen, 0, 0, this.Width - 1, this.Height - 1);
		}

		/// <summary>
		/// Gets the inner panel.
		/// </summary>
		public Panel InnerPanel { get { return this.innerPanel; } }

		/// <summary>
		/// Gets or sets the Pane.
		/// </summary>
		/// <value>The Pane.</value>
		public Control Pane
		{
			get
			{
				return pane;
			}
			set
			{
				// The new pane is docked to fill the inner panel.
				if (value != null)
				{
					value.Dock = DockStyle.Fill;
					InnerPanel.Controls.Remove(pane);
					InnerPanel.Controls.Add(value);
				}
				else
				{
					// Assigning null removes the current pane.
					InnerPanel.Controls.Remove(pane);
				}
				pane = value;
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.UserControl"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Release runs before the designer components are disposed, giving subclasses a
				// cleanup hook.
				Release();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Padding 5 leaves a 5-pixel band around the inner panel, where the border is drawn.
		/// </summary>
		private void InitializeComponent()
		{
			this.innerPanel = new Panel();
			this.SuspendLayout();
			// 
			// innerPanel
			// 
			this.innerPanel.BackColor = Color.FromArgb(234, 238, 232);
			this.innerPanel.Dock = DockStyle.Fill;
			this.innerPanel.Location = new Point(5, 5);
			this.innerPanel.Margin = new Padding(0);
			this.innerPanel.Name = "innerPanel";
			this.innerPanel.Size = new Size(140, 140);
			this.innerPanel.TabIndex = 0;
			// 
			// SkinnablePanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(234, 238, 232);
			this.Controls.Add(this.innerPanel);
			this.DoubleBuffered = true;
			this.Margin = new Padding(0);
			this.MinimumSize = new Size(10, 10);
			this.Name = "SkinnablePanel";
			this.Padding = new Padding(5);
			this.Load += new System.EventHandler(this.OnLoad);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}
	}
}
