using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model.Serialization;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    using global::Common.Logging;
    using Model;
    using Target.Model;

    /// <summary>command to save unsaved ecam file </summary>
    public class SaveEcamUnsavedFilesCommand: CommandImpl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SaveEcamUnsavedFilesCommand));
        #region ICommand methods

        /// <summary>
        /// Determines whether this instance can execute save ecam command which is always true.
        /// </summary>
        /// <param name="parameter">Not relevant in this implementation.</param>
        /// <returns>true if command can execute, else false.</returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes save ECAM File command.
        /// </summary>
        /// <param name="parameter">The ECAM sheet view model as parameter.</param>
        public override void Execute(object parameter)
        {
            // Does nothing unless the parameter is the editor view model with a model and a table
            // dictionary.
            var viewModel = parameter as ECAMTableEditorViewModel;
            if (viewModel != null)
            {
                if (viewModel.Model == null || viewModel.Model.DevicesTables == null)
                {
                 return;   
                }

				// save all dirty (unsaved)  files
	            foreach (var device in viewModel.Model.DevicesTables)
	            {
		            var target = device.Key;
		            if (target!=null)
		            {
			            // This reads the same list the loop holds as device.Value, looked up again
			            // by its key.
			            var fileTables = viewModel.Model.DevicesTables[target];
			            foreach (ECAMMultiTablesModel ecamMultiTablesModel in fileTables)
			            {
				            if (ecamMultiTablesModel.IsDirty)
				            {
					            //update path to unsaved  file to directory path,because for  hashing  of SheetModel entity Path  should be unique in model!!!
					            if (string.IsNullOrEmpty(ecamMultiTablesModel.FilePath))
					            {
						            // The extension depends on the target type, so the serializer
						            // chosen below matches the device's format.
						            var machExtension = target.IsMaestro() ? ".gcx" : ".dcx";
						            var path = !string.IsNullOrEmpty(viewModel.SettingsModel.LoadSavePath)
											? viewModel.SettingsModel.LoadSavePath : string.Empty;
						            // With no saved load path the file name alone is used, so the
						            // path is relative to the process working directory.
						            ecamMultiTablesModel.FilePath = System.IO.Path.Combine(path, ecamMultiTablesModel.Name + machExtension);
					            }

								// A null serializer skips the save silently and leaves the table
								// dirty.
								var io = SerializationUtils.GetSerializer(ecamMultiTablesModel.FilePath, target, out var extension);
					            io?.Save(ecamMultiTablesModel.FilePath, ecamMultiTablesModel);
				            }
			            }
					}
		            else
		            {
			            // Reached only when the key is null, so device.Key.Name here throws a
			            // NullReferenceException.
			            log.Error(
				            $"Cannot get Target for \'{device.Key.Name}\'");
		            }
	            }
			}
        }


        #endregion
    }
}
