/*
 * WinForms tab control that republishes page selection through a weak event and looks up pages by
 * caption or tooltip. The constructor subscribes to SelectedIndexChanged, and each change that
 * leaves a tab selected raises TabSelectionChanged with that page. Subclasses can detach and
 * reattach that handler with the protected Reg and Unreg pair. Lookups return the first matching
 * page or null.
 */
using System;
using System.Linq;
using System.Windows.Forms;


namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    public class TabControlWithPanelSimple : TabControl
    {
        /// <summary>
        /// Public field initialised with the control, so it is non-null unless reassigned;
        /// OnSelectedIndexChanged still checks it for null before raising.
        /// </summary>
        public Helper.Tools.SmartWeakEvent<TabContolWithNavigateEventHandler<TabControlPagesEventArgs>> TabSelectionChanged = new Helper.Tools.SmartWeakEvent<TabContolWithNavigateEventHandler<TabControlPagesEventArgs>>();


        public TabControlWithPanelSimple(bool allowClose)
        {
            InitializePredefinedParameters();
            InitializeTabPrimitiveHost(allowClose);
        }


        public TabControlWithPanelSimple()
            : this(false)
        {
        }


        private void InitializePredefinedParameters()
        {
            Margin = new Padding(0);
            SelectedIndexChangedReg();
        }


        private void InitializeTabPrimitiveHost(bool allowClose)
        {
        }


        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // No event is raised when the change leaves no tab selected.
            if ((SelectedTab == null) || (TabSelectionChanged == null))
            {
                return;
            }

            // Fire reactivating view event
            TabSelectionChanged.Raise(this,
                            new TabControlPagesEventArgs(SelectedTab));
        }


        protected void SelectedIndexChangedReg()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }


        /// <summary>
        /// Each Reg adds another subscription, so two Reg calls raise the event twice per change;
        /// one Unreg removes only one of them.
        /// </summary>
        protected void SelectedIndexChangedUnreg()
        {
            SelectedIndexChanged -= OnSelectedIndexChanged;
        }


        /// <summary>
        /// Check if panel with given name exists
        /// </summary>
        /// <param name="tabName">Panel name</param>
        /// <returns>True if panel exists</returns>
        public bool ContainsPageWithSameName(string tabName)
        {
            return FindTabPageByName(tabName) != null;
        }


        public TabPage FindTabPageByToolTip(string toolTip)
        {
            // Compares ToolTipText exactly; pages with identical tooltips resolve to the first in
            // tab order.
            return TabPages.Cast<TabPage>().FirstOrDefault(page => page.ToolTipText == toolTip);
        }


        /// <summary>
        /// Find page in tab control by name
        /// </summary>
        /// <param name="tabName">Name of page to find</param>
        /// <returns>Found page or null</returns>
        public TabPage FindTabPageByName(string tabName)
        {
            // Matches the visible Text caption, not the Name property, by exact string equality;
            // duplicate captions resolve to the first page.
            return TabPages.Cast<TabPage>().FirstOrDefault(page => page.Text == tabName);
        }


        public void SelectTabByName(string tabPageName)
        {
            SelectedTab = FindTabPageByName(tabPageName);
        }
    }
}
