namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Exposes the configurator tool model to its consumers.
    /// </summary>
    public interface IGmasConfiguratorToolModelAggregator
    {
        GmasConfiguratorToolModel GmasConfiguratorToolModel { get; }
    }
}
