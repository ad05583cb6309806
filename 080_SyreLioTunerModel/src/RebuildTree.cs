/*
 * Delegate type for handlers called with a ParametersPageModel; it returns nothing.
 */
namespace SyreLio.Tuner.Model
{
    public delegate void RebuildTree(ParametersPageModel pageModel);
}
