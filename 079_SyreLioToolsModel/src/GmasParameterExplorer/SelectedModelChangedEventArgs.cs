/*
 * Event argument types that carry the previous and new ParametersModel of a selection.
 * ParametersExplorerModel raises the changed form whenever SelectedModel is set, and either value
 * may be null.
 */
using System;


namespace SyreLio.Tools.Model.GmasParameterExplorer
{
  public class SelectedModelChangingEventArgs : EventArgs
  {
    public ParametersModel Old { get; set; }

    public ParametersModel New { get; set; }
  }

  public class SelectedModelChangedEventArgs : EventArgs
  {
    public SelectedModelChangedEventArgs(ParametersModel oldToolModel, ParametersModel newToolModel)
    {
      Old = oldToolModel;
      New = newToolModel;
    }

    public ParametersModel Old { get; set; }

    public ParametersModel New { get; set; }
  }
}
