using SyreLio.Tuner.Model;

namespace SyreLio.ApplicationTools.ViewModel
{
    /// <summary>
    /// Functions of the controller's outputs GO[14] to GO[16] as the emulation page writes them; an
    /// output's functional behavior is its GO value plus 10 (see LoadOutputModels).
    /// </summary>
    public enum ControllerOutputFunctions
    {
        Free = OutputFunctionalBehavior.GeneralPurpose,
        EncoderEmulation = OutputFunctionalBehavior.DaisyChain1 - 10,
        HallEmulation = OutputFunctionalBehavior.DaisyChain2 - 10,
        OutputGeneration = OutputFunctionalBehavior.Emulation - 10
    }
}
