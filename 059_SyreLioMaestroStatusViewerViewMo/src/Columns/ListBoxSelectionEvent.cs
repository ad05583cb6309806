using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Published with the list box whose selection changed, so the column editor can refresh the
    /// accessibility of its commands.
    /// </summary>
    public class ListBoxSelectionEvent : CompositePresentationEvent<ListBox>
    {
    }
}
