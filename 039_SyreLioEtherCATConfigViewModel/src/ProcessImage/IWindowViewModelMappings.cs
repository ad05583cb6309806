using System;

namespace SyreLio.EtherCATConfig.ViewModel.ProcessImage
{
    /// <summary>
    /// Maps view model types to window types.
    /// </summary>
    public interface IWindowViewModelMappings
    {
        /// <summary>
        /// Gets the window type from view model type.
        /// </summary>
        /// <param name="viewModelType">Type of the view model.</param>
        /// <returns>Type.</returns>
        Type GetWindowTypeFromViewModelType(Type viewModelType);
    }
}
