/*
 * Holds a Win32 POINT layout and the scroll-bar selectors SB_HORZ to SB_BOTH, values 0 to 3.
 */
namespace SyreLio.GmasIEC61131Programming.Wrappers.WinAPI {
    public class Types {
        public struct POINT
        {
            public int x;
            public int y;
        }

        public enum ScrollBarDirection {
            SB_HORZ=0,
            SB_VERT=1,
            SB_CTL=2,
            SB_BOTH=3
        }
    }
}
