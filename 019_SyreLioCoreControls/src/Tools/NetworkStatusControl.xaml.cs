/*
 * User control whose ViewModel property is just its DataContext, typed as NetworkStatusViewModel,
 * so XAML bindings resolve against that view model.
 */
using System.Windows.Controls;

namespace SyreLio.Core.Controls.Tools
{
  /// <summary>
  /// Interaction logic for NetworkStatusControl.xaml
  /// </summary>
  public partial class NetworkStatusControl : UserControl
  {
    public NetworkStatusControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Chains to this() so InitializeComponent runs before the DataContext is assigned.
    /// </summary>
    public NetworkStatusControl(NetworkStatusViewModel vm)
      : this()
    {
      ViewModel = vm;
    }

    public NetworkStatusViewModel ViewModel
    {
      // Returns null when the DataContext holds anything other than a NetworkStatusViewModel.
      get { return DataContext as NetworkStatusViewModel; }
      set { DataContext = value; }
    }
	}
}
