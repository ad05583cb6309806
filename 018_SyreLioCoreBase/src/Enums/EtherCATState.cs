/*
 * EtherCAT state codes as bit values 1, 2, 4 and 8, with BOOTSTRAP set to the INIT and
 * PRE_OPERATIONAL bits together.
 */
namespace SyreLio.Core.Base.Enums
{
    public enum EtherCATState
    {
        NONE = 0,
	    INIT = 0x01,
        PRE_OPERATIONAL = 0x02,
	    SAFE_OPERATIONAL = 0x04,
	    OPERATIONAL = 0x08,
	    
        // Mixed states:
	    BOOTSTRAP = 0x03
    }
}
