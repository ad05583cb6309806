namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    /// <summary>
    /// The control functions that take a socket, by the index of their parameter: CA[45] position,
    /// CA[46] velocity, CA[47] commutation.
    /// </summary>
    public enum CAPortsEnum
    {
        Position = 5,
        Velocity = 6,
        Commutation = 7
    }
}
