/*
 * Supplies SetZoomIECCommand with direction 1 and ratio 2 for SetZoom.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  internal class SetDoubleZoomIECCommandImpl : SetZoomIECCommand
  {
    public override int Direction { get { return 1; } }

    public override int Ratio { get { return 2; } }
  }
}
