/*
 * Plays Windows system sounds through the user32 MessageBeep function, with one static method per
 * sound type. The constants are the standard uType values for the default, hand, question,
 * exclamation and asterisk sounds, each played as configured in Windows for that event. The
 * function's result is not read, so a failed beep goes unnoticed.
 */
using System;
using System.Runtime.InteropServices;


namespace SyreLio.Core.Base.Utils
{
    public class Beeper
    {
        protected const UInt32 MbOK = 0x00000000;
        protected const UInt32 MbIconhand = 0x00000010;
        protected const UInt32 MbIconquestion = 0x00000020;
        protected const UInt32 MbIconexclamation = 0x00000030;
        protected const UInt32 MbIconasterisk = 0x00000040;

        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        protected static extern void MessageBeep(UInt32 uType);
        public static void OkBeep()
        {
            MessageBeep(MbOK);
        }
        public static void HandBeep()
        {
            MessageBeep(MbIconhand);
        }
        public static void QuestionBeep()
        {
            MessageBeep(MbIconquestion);
        }
        public static void ExclamationBeep()
        {
            MessageBeep(MbIconexclamation);
        }
        public static void AsteriskBeep()
        {
            MessageBeep(MbIconasterisk);
        }
    }
}
