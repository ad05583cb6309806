using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// A list of texts.
    /// </summary>
    public class StringCollection : List<string>
    {
    }

    /// <summary>
    /// A list of texts that reports its changes.
    /// </summary>
    public class ObservableStringCollection : ObservableCollection<string>
    {
    }

    /// <summary>
    /// All texts on offer and the ones picked, as edited by InputSimpleListMSPanel.
    /// </summary>
    public class MultiSelectStringCollectionView
    {
        public MultiSelectStringCollectionView(StringCollection items, ObservableStringCollection selectedItems)
        {
            Items = items ?? new StringCollection();
            SelectedItems = selectedItems ?? new ObservableStringCollection();
        }

        public StringCollection Items { get; private set; }

        public ObservableStringCollection SelectedItems { get; private set; }
    }
}
