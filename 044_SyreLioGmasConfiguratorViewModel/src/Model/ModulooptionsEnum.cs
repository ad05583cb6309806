namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// The value of the MODULO_AXIS parameter: no modulo (position limits apply), modulo on the
    /// controller only, or modulo on the controller and the drive.
    /// </summary>
    public enum ModulooptionsEnum
    {
        NoModulo = 0,
        ModuloGMASOnly = 1,
        ModuloGMASAndDrive = 2
    }
}
