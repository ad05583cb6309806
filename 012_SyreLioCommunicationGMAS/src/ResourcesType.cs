/*
 * Resource kind passed to the fast DownloadResources; 1 is unassigned.
 */
namespace SyreLio.Communication.GMAS
{
    public enum ResourcesType
    {
        NOT_DEFINED = 0,
        GMAS = 2,
        GMASCAN = 3
    }
}
