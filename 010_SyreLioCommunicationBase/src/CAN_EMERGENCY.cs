/*
 * Classifies a CAN emergency frame by comparing the byte at index 3 of its data with one fixed
 * code per method. The frame is given once to the constructor and only read afterward, so the
 * predicates can be called in any order, and since their codes differ, at most one returns true.
 */
namespace SyreLio.Communication.Base
{
    public class CAN_EMERGENCY  
    {

        /// <summary>
        /// Each predicate reads only can_data[3], so the data must hold at least four elements.
        /// </summary>
        can_object_data _data;
        public CAN_EMERGENCY(can_object_data data)
        {
            _data = data;
        }
        

        public bool IsPVT_Full()
        {
            if (_data.can_data[3] == 0x34)
            {
                return true;
            }
            return false;
        }

        public bool IsPVT_Low()
        {
            if (_data.can_data[3] == 0x56)
            {
                return true;
            }
            return false;
        }

        public bool IsBadHeadPointer()
        {
            if (_data.can_data[3] == 0x5B)
            {
                return true;
            }
            return false;
        }

        public bool IsBadModeInitData()
        {
            if (_data.can_data[3] == 0x07)
            {
                return true;
            }
            return false;
        }

        public bool IsNotPDO_Config()
        {
            if (_data.can_data[3] == 0x5C)
            {
                return true;
            }
            return false;
        }

         public bool IsMotionTerminate()
        {
            if (_data.can_data[3] == 0x08)
            {
                return true;
            }
            return false;
        }














         /// <summary>
         /// A frame matching none of the codes makes every predicate return false.
         /// </summary>
         public bool IsMessageLost()
         {
             if (_data.can_data[3] == 0x09)
             {
                 return true;
             }
             return false;
         }
    }
}
