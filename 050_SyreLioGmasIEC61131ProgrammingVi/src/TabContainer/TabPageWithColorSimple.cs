/*
 * Tab page that colours itself by whether it is the selected tab of its parent TabControl. It
 * starts in the unselected colours, captures its parent TabControl when the control is created,
 * and recolours on each VisibleChanged. The ControlRemoved handler clears that reference and
 * unsubscribes both handlers, after which the page keeps its last colours.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    public class TabPageWithColorSimple
                    : TabPage
    {
        #region Colors

        /// <summary>
        /// These colours are static and writable, so changing one affects every page at its next
        /// recolour.
        /// </summary>
        protected static Color UnselectedForeTabColor =
            ColorTranslator.FromHtml("#252525");

        protected static Color UnselectedBackTabColor = Color.Transparent;

        protected static Color SelectedForeTabColor =
            ColorTranslator.FromHtml("#2166a4");

        protected static Color SelectedBackTabColor = Color.White;

        #endregion

        #region Construction

        public TabPageWithColorSimple(String label)
            : base(label)
        {
            Initialize();
        }

        public TabPageWithColorSimple()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Set default colors
            ForeColor = UnselectedForeTabColor;
            BackColor = UnselectedBackTabColor;

            ControlRemoved += OnClosingOccur;
            VisibleChanged += OnVisibleOccur;
        }

        #endregion


        /// <summary>
        /// Get or set tab control 
        /// </summary>
        public TabControl TabControl { get; set; }


        protected override void OnCreateControl()
        {
            // Parent is read here rather than in the constructor because the page has no parent
            // until it is added to a tab control.
            TabControl = Parent as TabControl;
            base.OnCreateControl();
        }


        private void OnClosingOccur(object sender, EventArgs e)
        {
            TabControl = null;
            ControlRemoved -= OnClosingOccur;
            VisibleChanged -= OnVisibleOccur;
        }


        private void OnVisibleOccur(object sender, EventArgs e)
        {
            // Without a captured TabControl nothing changes, so a page that was never created or
            // has been detached keeps its current colours.
            if (TabControl != null)
            {
                if (TabControl.SelectedTab == this)
                {
                    ForeColor = SelectedForeTabColor;
                    BackColor = SelectedBackTabColor;
                }
                else
                {
                    ForeColor = UnselectedForeTabColor;
                    BackColor = UnselectedBackTabColor;
                }
            }
        }
    }
}
