using System;
using System.Windows.Input;
using Microsoft.Win32;
using SyreLio.Core.Model;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Asks for a file, starting in the error mapping folder of the settings, and saves the
    /// mapping of the error mapping tool passed as the parameter there.
    /// </summary>
    public class FileMappingSaveAsCommand : ICommand
    {
        internal const string MappingFileFilter = "*.xml|*.xml";

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null)
                return;

            var dialog = new SaveFileDialog();
            dialog.Filter = MappingFileFilter;
            dialog.DefaultExt = ".xml";
            dialog.InitialDirectory = GetMappingFolder();
            if (!string.IsNullOrEmpty(toolModel.MappingFilePath))
            {
                dialog.FileName = System.IO.Path.GetFileName(toolModel.MappingFilePath);
            }
            if (dialog.ShowDialog() == true)
            {
                toolModel.SaveMapping(dialog.FileName);
            }
        }

        /// <summary>
        /// The error mapping folder of the current settings, or the nearest folder of it that
        /// exists.
        /// </summary>
        internal static string GetMappingFolder()
        {
            var context = EASApplicationContext.Instance;
            string path = context != null && context.CurrentSettingsModel != null
                ? context.CurrentSettingsModel.ErrorMappingToolSettings.LoadSavePath
                : null;
            return EASApplicationContext.GetExistingDirectoryName(path);
        }
    }
}
