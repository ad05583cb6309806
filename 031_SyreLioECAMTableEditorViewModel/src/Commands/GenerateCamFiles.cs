/*
 * Converts a source table file into per-table cam files without touching the editor's open model.
 * The IEcamData parameter supplies the source path, the target, the output folder and the silent
 * flag. A serializer chosen for that path and target loads the file into a fresh ECAMMainModel.
 * Each table of the resulting current sheet is then written with ECAM_TableSerialiser under the
 * name BuildCamFileName builds.
 */
using System.IO;
using SyreLio.Common.Interfaces;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model.Serialization;
using System.Collections.ObjectModel;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class GenerateCamFiles:CommandImpl
    {
        #region ICommand Implementation

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Any other parameter type makes the command do nothing.
            IEcamData data = parameter as IEcamData;
            
            if(data != null)
            {
                string ecam_type;
                string OutputFolder = data.OutputFolder;
                var Target =  data.Target;

                var serializer = SerializationUtils.GetSerializer(data.FilePath, Target, out ecam_type);
                if (serializer != null)
                {
                    ECAMMainModel model = new ECAMMainModel(Target, OutputFolder);
                    // An empty table collection is registered under the target before Load runs,
                    // so the load fills a model already keyed by this target.
                    model.DevicesTables.Add(Target, new ObservableCollection<ECAMMultiTablesModel>());
                    // In silent mode load errors are thrown instead of shown in the UI, so a
                    // caller with no UI gets an exception instead of a dialog.
                    serializer.ErrorMethodology = data.SilentMode ? ECAMSerializerErrorMethod.ThrowException : ECAMSerializerErrorMethod.ShowUiErrors;

                    bool isLoaded = serializer.Load(data.FilePath, model, Target);
                    
                    // Nothing is written, and no message is raised here, when loading fails or
                    // leaves no current sheet.
                    if (isLoaded)
                    {
                        ECAMMultiTablesModel CurrentSheetModel = model.CurrentSheetModel;
                        if (CurrentSheetModel != null)
                        {
                            foreach (var currentTable in CurrentSheetModel.Tables)
                            {
                                string FileName = SerializationUtils.BuildCamFileName(model, currentTable);
                                // Each table gets its own path, for example OutputFolder joined
                                // with whatever name BuildCamFileName returns for that table.
                                string FullOutputPath = Path.Combine(OutputFolder, FileName);
                                ECAM_TableSerialiser SaveSystemSerializer = new ECAM_TableSerialiser();
                                SaveSystemSerializer.Save(FullOutputPath, currentTable);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
