/*
 * Functions a drive output can be assigned, as explicit numeric codes; 6 to 10 have no member, so
 * values jump from TargetReched at 5 to OutputComparePortB at 11.
 */
namespace SyreLio.Tuner.Model
{
    public enum OutputFunctionalBehavior
    {
        GeneralPurpose = 0,
        AOK = 1,
        Brake = 2,
        MotorStatus = 3,
        MotorFault = 4,
        TargetReched = 5,
        OutputComparePortB = 11,
        OutputComparePortA = 12,
        DaisyChain1 = 13,
        DaisyChain2 = 14,
        Emulation = 15,
        Gantry = 16,
        STOIndication = 17,
        DaisyChain = 18,
        EntDAT2MultiTurn = 19,
        NikonABSMultiTurn = 20,
        TamagawaABSExtended = 21,
        TamagawaABSReceived = 22,
        TamagawaABSStatus = 23,
        TamagawaABSTurnCounter = 24,
        TamagawaABSEncoderStatus = 25,
        ErrorBitMask = 26
    }
}
