/*
 * Two raw bytes, matching EtherCATClient.ECAT_REG_DL_STATUS_SIZE in length.
 */
using SyreLio.EtherCAT;
namespace SyreLio.EtherCATConfig.Model
 {
    public struct ECAT_REG_DL_STATUS_IDL
     {
         public unsafe fixed byte RawData[2];

        
     }
 }
