/*
 * Three action kinds; None is 0 and therefore the default value.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public enum ModelActionType
    {
        None,
        AddUserInitCmdToSlavesByProdactCode,
        AddUserInitCmdToSlavesByProdactCodeAndRevisionNumber
    }
}
