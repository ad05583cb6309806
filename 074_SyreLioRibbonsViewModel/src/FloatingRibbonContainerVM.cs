/*
 * Builds the ribbon set shown in a floating tool window. It starts from the ribbons the base class
 * picks for a tool ID, and falls back to the tools ribbon when none are picked. Every ribbon added
 * is swapped for its floating instance from the repository and marked as floating and visible. A
 * dynamic tool panel is then borrowed for the tool, with a default floating ID as fallback, and
 * attached to the first tools ribbon. That ribbon must already be visible, which is why panel
 * setup follows the ribbon setup in the constructor.
 */
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Tools.Model;
using System.Linq;

namespace SyreLio.Ribbons.ViewModel
{
    public class FloatingRibbonContainerVM : RibbonContainerVM
    {
        private const string DEFAULT_FLOATING_TOOL_ID = "DefaultFloating";

        public FloatingRibbonContainerVM(IToolModel toolModel, string toolId) : base()
        {
            // This may leave VisibleRibbons empty, and the next check handles that.
            ShowRibbonsByToolID(toolModel, toolId);

            if (VisibleRibbons == null || VisibleRibbons.Count == 0)
            {
                RibbonViewModelBase ribbonVM01 = RibbonExRepository.Instance.GetFloatingRibbon(typeof(ToolsRibbonViewModel));
                AddVisibleRibbon(ribbonVM01, toolModel);
            }

            // Runs after the fallback so that a tools ribbon is normally present to receive the
            // panel.
            SetDynamicsTools(toolModel);
            SetSelectedRibbon();
        }

        /// <summary>
        /// The passed ribbon is used only for its type. The repository's floating instance of that
        /// type is what gets added, and nothing is added if the repository returns null.
        /// </summary>
        protected override void AddVisibleRibbon(RibbonViewModelBase ribbon, IToolModel toolModel)
        {
            RibbonViewModelBase ribbonVM01 = RibbonExRepository.Instance.GetFloatingRibbon(ribbon.GetType());
            if (ribbonVM01 != null)
            {
                RibbonViewModelBase tempRibbon = ribbonVM01;                
                VisibleRibbons.Add(tempRibbon);
                // Only tool ribbon tabs receive the tool model.
                if (ribbonVM01 is IToolRibbonTab)
                {
                    (ribbonVM01 as IToolRibbonTab).ToolModel = toolModel;
                }

                ribbonVM01.IsFloatingRibbon = true;
                ribbonVM01.IsVisible = true;
            }
        }

        /// <summary>
        /// First tries a panel keyed by the tool's own ID, then one keyed by the default floating
        /// ID. If both lookups return null, no panel is set.
        /// </summary>
        private void SetDynamicsTools(IToolModel toolModel)
        {
            DynamicToolVM dynamicPanel = RibbonsDynamicsToolVMFactory.Instance.BorrowPanel(toolModel.ID, typeof(ToolsRibbonViewModel));
            if (dynamicPanel != null)
            {
                SetDynamicsToolPanel(toolModel, dynamicPanel);
            }
            else
            {
                dynamicPanel = RibbonsDynamicsToolVMFactory.Instance.BorrowPanel(DEFAULT_FLOATING_TOOL_ID, typeof(ToolsRibbonViewModel));
                if (dynamicPanel != null)
                {
                    SetDynamicsToolPanel(toolModel, dynamicPanel);
                }
            }
        }

        /// <summary>
        /// Nothing is configured unless a ToolsRibbonViewModel is visible. Only the first one found
        /// gets the panel.
        /// </summary>
        private void SetDynamicsToolPanel(IToolModel toolModel, DynamicToolVM dynamicPanel)
        {
            if (VisibleRibbons != null)
            {
                ToolsRibbonViewModel ribbon = VisibleRibbons.OfType<ToolsRibbonViewModel>().FirstOrDefault();
                if (ribbon != null)
                {
                    dynamicPanel.ToolModel = toolModel;
                    dynamicPanel.ToolName = toolModel.Name;
                    dynamicPanel.IsInFloating = true;
                    dynamicPanel.ShowTargetPanel = true;
                    ribbon.SetDynamicsPanel(dynamicPanel);
                }
            }
        }
    }
}
