using System.Windows.Interactivity;

namespace SyreLio.Recorder.View.Chart
{
    /// <summary>
    /// Run when an axis range of the target graph changes. A range set from outside the graph
    /// makes the graph's own zoom steps stale, so they are dropped; a change made while a zoom is
    /// applied (ExtensionNIGraph.IsDuringZoomProperty, bound on this action) keeps them.
    /// </summary>
    public class ResetGraphHistoryAction : TargetedTriggerAction<ExtensionNIGraph>
    {
        protected override void Invoke(object parameter)
        {
            if ((bool)GetValue(ExtensionNIGraph.IsDuringZoomProperty) || Target == null)
            {
                return;
            }

            Target.ResetZoomHistory();
        }
    }
}
