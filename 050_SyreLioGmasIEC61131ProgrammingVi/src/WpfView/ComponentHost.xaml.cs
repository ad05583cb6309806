namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    using System;
    using System.Windows;
    using System.Windows.Forms.Integration;

    using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
    using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
    using SyreLio.GmasIEC61131Programming.ViewModel;

    /// <summary>
    /// A host class which inherits <see cref="WindowsFormsHost"/>.
    /// </summary>
    /// <typeparam name="TEditor">
    /// An <see cref="EditorControl"/>
    /// </typeparam>
    /// <typeparam name="TPanel">
    /// An <see cref="EditorPanel"/>
    /// </typeparam>
    public class ComponentHost<TEditor, TPanel> : WindowsFormsHost, IComponentHost
        where TEditor : EditorControl<TPanel>, new()
        where TPanel : EditorPanel, new()
    {
        /// <summary>
        /// Initializes a new instance of the ComponentHost class.
        /// </summary>
        public ComponentHost()
        {
            /* Do to the location the user control is in, there is a subject that the control
             * is created before the actual <WindowHost> is assigned to the GUI control. This will
             * yield HwndDispoled created exception (in this case for WPFDataGrid)
             * 
             * Create the <TEditor> without its Win32 part and initialize that part once
             * <Loaded> event is fired.
             */
            this.Editor = new TEditor();
            // Creation of the Win32 part is switched off before the editor is placed in a window;
            // it is built later in the Loaded handler.
            var panel = this.Editor.EditorPanel;
            panel.CreatWin32 = false;

            this.Loaded += this.ComponentHost_Loaded;
        }

        /// <summary>
        /// Unhooked at once because Loaded can fire again each time the host re-enters the visual
        /// tree, and the Win32 part must be built only once.
        /// </summary>
        private void ComponentHost_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.ComponentHost_Loaded;

            // now we have the Hwnd available for the WindowHost
            this.Editor.InitWin32();
        }

        public EditorPanel GetPanel()
        {
            return this.Editor.EditorPanel;
        }

        public object GetEditor()
        {
            return this.Editor;
        }

        /// <summary>
        /// Gets the <see cref="TEditor"/> child of the current host.
        /// </summary>
        public TEditor Editor
        {
            get
            {
                // Editor is stored as Child, so replacing Child from outside makes this return
                // null and breaks the members that use it.
                return this.Child as TEditor;
            }

            private set
            {
                this.Child = value;
            }
        }

        private void OnCopy(object sender, EventArgs e)
        {
            this.Copy();
        }

        /// <summary>
        /// Copies from the <see cref="EditorPanel.InnerEditor"/> property to the Clipboard.
        /// </summary>
        protected virtual void Copy()
        {
            // Copy and Cut pass to the panel's inner editor; overrides can change that target.
            this.Editor.EditorPanel.InnerEditor.Copy();
        }

        private void OnCut(object sender, EventArgs e)
        {
            this.Cut();
        }

        /// <summary>
        /// Copies from the <see cref="EditorPanel.InnerEditor"/> property and cuts it from current text.
        /// </summary>
        protected virtual void Cut()
        {
            this.Editor.EditorPanel.InnerEditor.Cut();
        }

        public EditorViewModel ViewModel
        {
            get
            {
                return this.Editor.EditorViewModel;
            }
        }
    }
}
