/*
 * Declares a delegate that reports success as a bool and fills a caller-supplied FOEStatus by ref.
 */
using DraleLix.GMAS;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS
{
    public class GMASDataDownloader
    {
        public delegate bool GetFOEStatus(ref FOEStatus foeStatus);
    }
}
