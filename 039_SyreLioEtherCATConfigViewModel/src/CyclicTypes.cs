/*
 * Names three cyclic modes: RDLRW is 0, LRW is 1 and FprdFpwr is 2.
 */
namespace SyreLio.EtherCATConfig.ViewModel
{
    public enum CyclicTypes
    {


        #region easyEvents properties

        RDLRW = 0,

        LRW,


        FprdFpwr
        #endregion
    }
}
