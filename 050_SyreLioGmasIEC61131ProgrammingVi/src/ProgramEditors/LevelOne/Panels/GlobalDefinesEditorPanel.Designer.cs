namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
	partial class GlobalDefinesEditorPanel
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "GlobalDefinesEditorPanel";
			this.Size = new System.Drawing.Size(640, 480);
			this.Load += new System.EventHandler(this.OnLoad);
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
