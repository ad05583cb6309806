/*
 * Swaps two tool positions in the current toolset and then in its current perspective, so both
 * lists keep the same order. SwapedIndexes carries the two positions. Both indexes must lie within
 * the perspective's tool count, and at least one of the two slots must hold a tool; otherwise
 * nothing changes. The perspective's tools-changed notification is raised only after its list has
 * been swapped.
 */
namespace SyreLio.Perspectives.Action
{
    using SyreLio.Controller.Action;
    using SyreLio.Main.Model;
    using SyreLio.Tools.Model;
    using SyreLio.Core.Base.Collections;

    public class MoveToolsetsAction : IActionBaseExt<SwapedIndexes>
    {
        #region Public Methods and Operators

        public void Execute()
        {
        }

        public void Execute(SwapedIndexes indexesItem)
        {
            int Count = MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.Tools.Count;
            // Only the perspective list's count bounds both indexes; for example, with a count of
            // 4, indexes 0 to 3 pass, so (1, 4) is skipped.
            if (indexesItem.Index1 > -1 && indexesItem.Index1 < Count && indexesItem.Index2 > -1 &&
                indexesItem.Index2 < Count)
            {
                // A swap of two empty slots is skipped, while one empty slot is still moved.
                if (MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.Tools[indexesItem.Index1] !=
                    null || MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.Tools[indexesItem.Index2] != null)
                {
                    this.UpdateSwapInToolset(indexesItem);

                    UpdateSwapInPerspective(indexesItem);
                }
            }
        }

        private void UpdateSwapInToolset(SwapedIndexes indexesItem)
        {
            MainModel.Instance.CurrentActivity.CurrentToolset.Tools.SwapItems(indexesItem.Index1, indexesItem.Index2);
        }

        private static void UpdateSwapInPerspective(SwapedIndexes indexesItem)
        {
            MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.Tools.SwapItems(indexesItem.Index1, indexesItem.Index2);
            // Raised after the swap so that listeners read the new order.
            MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.OnToolsChanged(System.EventArgs.Empty);
        }
        #endregion
    }

    public class SwapedIndexes
    {
        public int Index1 { get; set; }

        public int Index2 { get; set; }

        public SwapedIndexes(int index1, int index2)
        {
            this.Index1 = index1;
            this.Index2 = index2;
        }
    }
}
