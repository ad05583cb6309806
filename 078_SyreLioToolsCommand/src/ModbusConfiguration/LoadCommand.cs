/*
 * Loads the Modbus configuration of the selected Maestro target from the workspace folder into the
 * tool model's per-target map. It first tries a XAML file under the target folder, read with
 * LoadFromFileCommand's schema context. If that file is missing, it falls back to an older-format
 * settings file named after the target with "_Last.xml". Load failures are only logged, so a
 * selected target still gets a model, possibly the empty one created first. That model is bound to
 * the target, initialised and stored in GmasModels, replacing any earlier model, whose Target is
 * cleared.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Xaml;
using Common.Logging;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Command.ModbusConfiguration
{
    public class LoadCommand : ICommand
    {
        #region ICommand Members

        private static readonly ILog log = LogManager.GetLogger(typeof(LoadCommand));

        /// <summary>
        /// determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter Operator</param>
        /// <returns>Boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// event occurred after command executes.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">argument parameter</param>
        public void Execute(object parameter)
        {
            var vm = parameter as ModbusConfigurationToolModel;
            // Every file path here is built from the workspace path, so nothing is loaded when
            // that path is null or empty.
            if (vm != null && !String.IsNullOrEmpty(MainModel.Instance.Workspace.Path))
            {
                var selected = vm.SelectedTarget as MaestroTargetModel;
                if (selected != null)
                {
                    // The path is joined by plain concatenation, so any separators must come from
                    // TargetFolder and ModbusFileName. For example, a workspace path of
                    // C:\ws\p.proj yields the directory C:\ws.
                    var offlineModbusPath = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + ModbusConfigurationToolModel.TargetFolder + selected.Name + ModbusConfigurationToolModel.ModbusFileName;
                    // This empty model serves two purposes: it is the fallback result, and it acts
                    // as a reference marker for spotting a failed deserialization.
                    var loadedModbus = new ModbusConfigurationGmasModel(selected);
                    if (File.Exists(offlineModbusPath))
                    {
                        // The wait cursor is set only on this branch and is cleared at the end of
                        // the method.
                        Mouse.OverrideCursor = Cursors.Wait;
                        try
                        {
                            var modbusPartialForDeserialization = loadedModbus;
                            // FileShare.ReadWrite lets the file open even while another handle has
                            // it open for writing.
                            using (var xamlFileStream = File.Open(offlineModbusPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                using (var reader = new XamlXmlReader(xamlFileStream, new LoadFromFileCommand.ModbusMapSchemaContext()))
                                {
                                    // If the XAML root is not a ModbusConfigurationGmasModel, the
                                    // placeholder is kept, and the reference check below then
                                    // turns that case into an InvalidDataException.
                                    loadedModbus = XamlServices.Load(reader) as ModbusConfigurationGmasModel ?? modbusPartialForDeserialization;
                                    reader.Close();
                                }
                            }
                            if (loadedModbus == modbusPartialForDeserialization)
                            {
                                throw new InvalidDataException(offlineModbusPath);
                            }
                            loadedModbus.RefreshAfterLoadedFromXml = true;
                            // Only the placeholder is discarded here, so its Target link is
                            // cleared.
                            modbusPartialForDeserialization.Target = null;
                        }
                        catch
                        {
                            // Every failure, including the InvalidDataException above, is
                            // swallowed. If reading failed, loadedModbus still refers to the
                            // placeholder, and loading continues with that model.
                            log.Error("Failed to load data from Gmas " + selected.Name);
                        }

                    }
                    else
                    {
                        var sampleFile = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "\\settings\\" +
                                         vm.SelectedTarget.Name + "_Last.xml";
                        if (File.Exists(sampleFile))
                        {
                            try
                            {
                                // LoadFromOldFormat fills the existing loadedModbus in place
                                // rather than returning a new model.
                                LoadFromFileCommand.LoadFromOldFormat(sampleFile, loadedModbus);
                                loadedModbus.RefreshAfterLoadedFromXml = true;
                            }
                            catch
                            {
                                ILog logger = LogManager.GetLogger(typeof(LoadCommand));
                                logger.Error("Failed to load data from Gmas " + selected.Name);
                            }
                        }
                    }

                    // The target is assigned before InitData runs, whichever branch produced the
                    // model.
                    loadedModbus.Target = selected;
                    LoadFromFileCommand.InitData(loadedModbus);
                    var tempGmas = vm.SelectedTarget as MaestroTargetModel;
                    // The model this one replaces has its Target cleared, so it no longer points
                    // at the selected target.
                    if (vm.GmasModels.ContainsKey(tempGmas))
                    {
                            vm.GmasModels[tempGmas].Target = null;
                    }
                    // The indexer adds the model for a new target or replaces the model for an
                    // existing one.
                    vm.GmasModels[tempGmas] = loadedModbus;
                    Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion
    }
}
