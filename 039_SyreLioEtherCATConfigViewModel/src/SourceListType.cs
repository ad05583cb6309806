/*
 * Names six source lists, numbered 0 to 5 in declaration order.
 */
namespace SyreLio.EtherCATConfig.ViewModel
{
    public enum SourceListType
    {
        InitCmdsList,
        CoEInitStudioGen,
        CoEInitESI,
        CoEInitUser,
        CoEInitOther,
        EoEInitCmds,
    }
}
