using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.View;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// A page view that hosts an embedded recorder view; the tool view builds the recorder and
    /// places it here.
    /// </summary>
    public interface IPageViewWithRecorder : IPageView
    {
        RecorderViewExt RecorderContent { get; set; }
    }
}
