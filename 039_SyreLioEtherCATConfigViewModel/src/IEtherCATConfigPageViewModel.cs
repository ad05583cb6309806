using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// Interface for module view models that can present in EtherCAT Configuration.
    /// </summary>
    public interface IEtherCATConfigPageViewModel
    {
        string Header { get; }

        /// <summary>
        /// Identifies which configuration page this view model fills; Header supplies its displayed
        /// title.
        /// </summary>
        EtherCATConfigPageModelID ID { get; }
    }
}
