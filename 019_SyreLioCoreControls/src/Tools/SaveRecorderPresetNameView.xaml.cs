/*
 * Window for entering a recorder preset name, bound to a SaveRecorderPresetNameViewModel passed
 * in.
 */
using System.Windows;

namespace SyreLio.Core.Controls.Tools
{
  /// <summary>
  /// Interaction logic for SaveRecorderPresetNameView.xaml
  /// </summary>
  public partial class SaveRecorderPresetNameView : Window
  {
    public SaveRecorderPresetNameView()
    {
      InitializeComponent();
    }

    public SaveRecorderPresetNameView(SaveRecorderPresetNameViewModel viewModel)
    {
      InitializeComponent();
      // Set after InitializeComponent, so the loaded XAML bindings resolve against the supplied
      // view model.
      DataContext = viewModel;
    }
	}
}
