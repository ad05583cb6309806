// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit): the way an up-down control is stepped.
namespace Xceed.Wpf.Toolkit.Core
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }
}
