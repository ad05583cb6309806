/*
 * Sends Maestro Status Viewer errors and warnings to the shared error dispatching service under
 * one category, and holds code IDs for configuration file save and load.
 */
using SyreLio.ErrorProcessing;

namespace SyreLio.MaestroStatusViewer.ViewModel.Settings
{
    /// <summary>
    /// Error and warning messages of the Maestro Status Viewer.
    /// </summary>
    public static class MaestroStatusViewerErrors
    {
        public static void ShowErrorMessage(string codeID, params string[] detailes)
        {
            // If no dispatching service instance exists, the message is dropped; true marks it an
            // error, while the warning method passes false.
            ErrorDispatchingService.Instance?.ShowErrorMessage(MessageCategoryEnum.MaestroStatusViewerError, true, codeID, detailes);
        }

        public static void ShowWarningMessage(string codeID, params string[] detailes)
        {
            ErrorDispatchingService.Instance?.ShowErrorMessage(MessageCategoryEnum.MaestroStatusViewerError, false, codeID, detailes);
        }
        
        public static string IdSaveConfigurationFile = "SaveConfigurationFile";
        public static string IdLoadConfigurationFile = "LoadConfigurationFile";
    }
}
