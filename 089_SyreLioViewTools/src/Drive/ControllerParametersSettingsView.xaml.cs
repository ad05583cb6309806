/*
 * Code-behind for the controller parameters view that reads and writes the tool model through the
 * ControllerParametersSettingsViewModel in its DataContext.
 */
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive {
  /// <summary>
  /// Interaction logic for ControllerParametersSettingsView.xaml
  /// </summary>
  public partial class ControllerParametersSettingsView : IToolView, IHelpService {
	#region Constructor

	public ControllerParametersSettingsView()
	{
	  InitializeComponent();
	}
	#endregion
	public IToolModel ToolModel
	{
	  get { return DataContext != null ? (DataContext as ControllerParametersSettingsViewModel).ToolModel : null; }
	  set {
		// Writes only when a view model exists and the value differs, so a repeated assignment
		// changes nothing.
		if ((DataContext != null) && ((DataContext as ControllerParametersSettingsViewModel).ToolModel !=value))
			(DataContext as ControllerParametersSettingsViewModel).ToolModel = value; 
	  }
	}

    public string HelpKey
    {
        // Read from ToolModel, which is null without a DataContext.
        get { return ToolModel.HelpKey; }
    }
  }
}
