using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// A view of one tuner page, bound to the page model it displays.
    /// </summary>
    public interface ITunerPageView : IPageView
    {
    }
}
