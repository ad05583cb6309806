namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    public class ProgrammingToolStripItem : System.Windows.Forms.ToolStripItem
    {
        private System.ComponentModel.IContainer components;

        public ProgrammingToolStripItem(System.Action execute, System.Func<bool> canExecute)
        {
            Execute = execute;
            CanExecute = canExecute;
        }

        protected System.Action Execute { get; set; }

        protected System.Func<bool> CanExecute { get; set; }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            if (Execute != null)
            {
                Execute.Invoke();
            }
        }

        public void RefreshEnabled()
        {
            if (CanExecute != null)
            {
                Enabled = CanExecute.Invoke();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
