// Stand-in for the maker's DraleLix.Common.EASComponents library (Recording): the data of one
// chart axis header. No member of it is called.
namespace DraleLix.Common.EASComponents.Recording
{
    public class AxisData
    {
    }
}
