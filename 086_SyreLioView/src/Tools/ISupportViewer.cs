namespace SyreLio.View.Tools
{
    /// <summary>
    /// A tool view that can also be shown inside a viewer: it is told when it is in one and can be
    /// cleared there.
    /// </summary>
    public interface ISupportViewer
    {
        void ClearViewer();

        bool IsInViewer { set; }
    }
}
