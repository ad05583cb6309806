/*
 * View model for the Tuner ribbon tab that shows or hides its panels according to the tool model's
 * current page. Assigning ToolModel moves the CurrentPageChangeEvent subscription to the new
 * model, gives that model to every panel in RibbonPanels, and then applies page visibility. Each
 * later page change applies it again. Panels with no MyPageIDs are made visible once by Init and
 * are never changed by page switches.
 */
using System;
using System.Collections.Generic;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// View Model for an Tuner ribbon
    /// </summary>
    public class TunerRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Fields

        /// <summary>
        /// Held as TunerToolModel so that CurrentPage and CurrentPageChangeEvent are reachable
        /// without casting.
        /// </summary>
        private TunerToolModel _toolModel;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets Ribbon-pages of this ribbon
        /// </summary>
        public Dictionary<string, TunerPanelBase> RibbonPanels
        {
            get { return _ribbonPanels; }
            set
            {
                _ribbonPanels = value;
                OnPropertyChanged("RibbonPanels");
            }
        }

        #endregion Properties

        #region Methods

        #region Public

        /// <summary>
        /// Standard constructor
        /// </summary>
        public TunerRibbonViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the Ribbon tools model
        /// </summary>
        public IToolModel ToolModel 
        {
            get 
            {
                return _toolModel;
            }
            set 
            {
                // Unsubscribing uses the old model, so it must run before _toolModel is
                // overwritten.
                UnsubscribeToolModelEvents();

                // A value that is not a TunerToolModel becomes null. The model then stays
                // unsubscribed, panels keep their previous model, and ToolModel reads null.
                _toolModel = value as TunerToolModel;
                if (_toolModel != null)
                {
                    SubscribeToolModelEvents();
                    // RibbonPanels must be set before a TunerToolModel is assigned, because it is
                    // enumerated here without a null check.
                    foreach (TunerPanelBase panel in RibbonPanels.Values)
                    {
                        panel.ToolModel = _toolModel;
                    }

                    SetCurrentPage();
                }

                OnPropertyChanged("ToolModel");
            }
        }
        
        private void SubscribeToolModelEvents()
        {
            if (_toolModel != null)
            {
               (_toolModel).CurrentPageChangeEvent += toolModel_CurrentPageChanged;
            }
        }

        private void UnsubscribeToolModelEvents()
        {
            if (_toolModel != null)
            {
                (_toolModel).CurrentPageChangeEvent -= toolModel_CurrentPageChanged;
            }
        }
        void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            SetCurrentPage();
        }


        /// <summary>
        /// One-time init
        /// </summary>
        public override void Init()
        {
            if (RibbonPanels!=null)
            {
                foreach (TunerPanelBase panel in RibbonPanels.Values)
                {
                    // A null MyPageIDs marks a panel shown on every page; SetCurrentPage skips
                    // such panels, so this is their only visibility change.
                    if (panel.MyPageIDs == null)
                    {
                        panel.IsVisibility = true;
                    }
                }
            }
        }

        #endregion Public

        #region Private

        private void SetCurrentPage()
        {
            // When CurrentPage is null, no panel's visibility changes.
            if (_toolModel.CurrentPage != null)
            {
                foreach (TunerPanelBase panel in RibbonPanels.Values)
                {
                    // Hiding runs before showing. Example: a panel listing IDs {"A","B"} stays
                    // shown when the current page is named "B" and is hidden when it is named "C".
                    if (panel != null && panel.MyPageIDs != null 
                        && !panel.MyPageIDs.Contains(_toolModel.CurrentPage.Name))
                    {
                        panel.IsVisibility = false;
                    }
                }

                foreach (TunerPanelBase panel in RibbonPanels.Values)
                {
                    if (panel.MyPageIDs != null 
                        && panel.MyPageIDs.Contains(_toolModel.CurrentPage.Name))
                    {
                        panel.IsVisibility = true;
                    }
                }
            }
        }

        #endregion Private

        #endregion Methods

        #region IToolRibbonTab Members
        /// <summary>
        /// Key for Help system
        /// </summary>
        public override string HelpKey
        {
            get
            {
                // Fixed key that the help system uses for this tab.
                return "EASII_Infrastructure_Ribbon_ExpertTunerTab";
            }
        }

        #endregion

        #region Fields

        Dictionary<string, TunerPanelBase> _ribbonPanels;
        #endregion
    }
}
