/*
 * Supplies SetZoomIECCommand with direction 0 and ratio 100 for the editor's SetZoom.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  internal class Set100PercentZoomIECCommandImpl : SetZoomIECCommand
  {
    public override int Direction { get { return 0; } }

    public override int Ratio { get { return 100; } }
  }
}
