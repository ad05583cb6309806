// Stand-in for the ProEssentials enums (Gigasoft.ProEssentials.Enums): the values Chart3DControl sets.
namespace Gigasoft.ProEssentials.Enums
{
    public enum ThreeDGraphPlottingMethod { Four }
    public enum LegendLocation { Left }
    public enum RenderEngine { Hybrid }
    public enum QuickStyle { None }
    public enum AxisNumericFormat { FixedPoint }
    public enum FontSize { Medium }
    public enum ShadingStyle { Flat }
    public enum TextShadows { Shadows }
    public enum ManualScaleControl { MinMax }
}
