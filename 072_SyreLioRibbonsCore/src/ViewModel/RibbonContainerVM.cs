using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Holds the ribbon tabs a ribbon shows. The tabs of a tool are the ribbon types the
    /// definitions' "RibbonTypesByToolID" lists for its ID (see RibbonExRepository).
    /// </summary>
    public class RibbonContainerVM
    {
        private ObservableCollection<RibbonViewModelBase> _visibleRibbons = new ObservableCollection<RibbonViewModelBase>();
        private bool _isCollapsed;

        /// <summary>
        /// The tabs shown, in their order.
        /// </summary>
        public virtual ObservableCollection<RibbonViewModelBase> VisibleRibbons
        {
            get { return _visibleRibbons; }
            set { _visibleRibbons = value; }
        }

        /// <summary>
        /// The ribbon shows only its tab headers.
        /// </summary>
        public virtual bool IsCollapsed
        {
            get { return _isCollapsed; }
            set { _isCollapsed = value; }
        }

        /// <summary>
        /// Shows the ribbons of the tool's own ID.
        /// </summary>
        public void ShowRibbonsByToolID(IToolModel toolModel)
        {
            ShowRibbonsByToolID(toolModel, toolModel.ID);
        }

        /// <summary>
        /// Shows the ribbons registered for the tool ID, each set to the tool model.
        /// </summary>
        public void ShowRibbonsByToolID(IToolModel toolModel, string toolId)
        {
            IList<RibbonViewModelBase> ribbons = RibbonExRepository.Instance.GetRibbonsByToolID(toolId);
            foreach (RibbonViewModelBase ribbon in ribbons)
            {
                AddVisibleRibbon(ribbon, toolModel);
            }
        }

        /// <summary>
        /// Adds the ribbon unless it is shown already, and hands it the tool model.
        /// </summary>
        protected virtual void AddVisibleRibbon(RibbonViewModelBase ribbon, IToolModel toolModel)
        {
            if (!VisibleRibbons.Contains(ribbon))
            {
                VisibleRibbons.Add(ribbon);
            }

            IToolRibbonTab toolRibbon = ribbon as IToolRibbonTab;
            if (toolRibbon != null)
            {
                toolRibbon.ToolModel = toolModel;
            }

            ribbon.IsVisible = true;
        }

        /// <summary>
        /// Selects the first visible tab.
        /// </summary>
        protected virtual void SetSelectedRibbon()
        {
            RibbonViewModelBase ribbon = VisibleRibbons.FirstOrDefault();
            if (ribbon != null)
            {
                ribbon.IsVisible = true;
                ribbon.IsSelected = true;
            }
        }
    }
}
