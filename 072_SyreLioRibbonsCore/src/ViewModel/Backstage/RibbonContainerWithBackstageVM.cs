namespace SyreLio.Ribbons.Core.ViewModel.Backstage
{
    /// <summary>
    /// A ribbon container that also has a backstage.
    /// </summary>
    public abstract class RibbonContainerWithBackstageVM : RibbonContainerVM
    {
        public abstract BackStageViewModel BackstageViewModel { get; }
    }
}
