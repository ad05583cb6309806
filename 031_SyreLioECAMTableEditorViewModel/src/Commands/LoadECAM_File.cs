/*
 * Loads a table file into the editor's model for the selected target. Execute first checks whether
 * a sheet for the same path is already open. Depending on that sheet's dirty state, the file's
 * write time and the user's answer, it either keeps the sheet or reloads it. Reloading goes
 * through the serializer that matches the file and target, after which Maestro sheets replay their
 * common-points commands and the charts and tables are refreshed.
 */
using System;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Serialization;
using Common.Logging;
using SyreLio.ECAMTableEditor.ViewModel.Properties;
using System.IO;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class LoadECAM_File : CommandImpl
    {

        #region static fields

        private static readonly ILog log = LogManager.GetLogger(typeof(LoadECAM_File));

        #endregion

        #region ctor

        public LoadECAM_File()
            : base()
        {
            UserAction = false;
            LastOpen = null;
        }

        #endregion

        #region public properties

        public string FilePath { get; set; }
        /// <summary>
        /// Copied to the serializer before Load. OpenECAM_File sets it to true.
        /// </summary>
        public bool UserAction { get; set; }
        /// <summary>
        /// True only when a serializer was found and its Load returned true. It stays false
        /// whenever the already open sheet is kept.
        /// </summary>
        public bool Result { get; private set; }
        /// <summary>
        /// Current sheet after the latest load, which OpenECAM_File makes current again. It stays
        /// unchanged when no reload happens.
        /// </summary>
        public  ECAMMultiTablesModel LastOpen { get; private set; }

        #endregion
 
        #region ICommand implementation

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var toolmodel = parameter as ECAMTableEditorViewModel;
            string errorMsg = string.Empty;
            Result = false;

            if (toolmodel != null)
            {
                var oldSheetModelIsSave = SerializationUtils.GetEcamModelByPath(toolmodel.Model, FilePath, toolmodel.SelectedTarget);
                if (oldSheetModelIsSave != null)
                {
                    // The already open sheet becomes current even when it is not reloaded.
                    toolmodel.Model.CurrentSheetModel = oldSheetModelIsSave;
                    if (!oldSheetModelIsSave.IsDirty)
                    {
                        // A clean sheet whose file write time still equals its stored time needs
                        // no reload, so the method returns with Result false.
                        if ((File.GetLastWriteTime(FilePath).Equals(oldSheetModelIsSave.LastModifiedDateTime)))
                        {
                            return;
                        }
                        else if (MessagePanel.ShowWarningMessagePanel(Resources.ReloadFileWarningTitle, Resources.FileHadBeenModifiedOutsideEASWarningText, MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            // Declining the reload marks the sheet dirty. Later opens of this path
                            // then take the dirty branch and ask about discarding changes instead
                            // of comparing times.
                            oldSheetModelIsSave.IsDirty = true;
                            return;
                        }
                    }
                    else if (MessagePanel.ShowWarningMessagePanel(Resources.ReloadFileWarningTitle, Resources.ReloadingFileWillDiscardTheChangesWarningText, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                }

                // On failure errorMsg receives the text that is shown in the error panel below.
                IECAMSerializer serializer = SerializationUtils.GetSerializer(FilePath, toolmodel.SelectedTarget, out errorMsg);

                if (serializer != null)
                {
                    serializer.UserAction = UserAction;
                    Result = serializer.Load(FilePath, toolmodel.Model, toolmodel.SelectedTarget);

                    // Read right after Load, this sheet becomes LastOpen for the caller.
                    ECAMMultiTablesModel newSheetModel = toolmodel.Model.CurrentSheetModel;

                    if (toolmodel.Model != null && toolmodel.Model.CurrentSheetModel != null)
                    {
                        // Only Maestro targets replay the common master points and common table
                        // points commands for the loaded sheet.
                        if(toolmodel.SelectedTarget.IsMaestro()){
                            if (toolmodel.Model.CurrentSheetModel.CommonMasterPoints) 
                            {
                                toolmodel.ChangeCommonMasterPointsCommand.Execute(null);
                            }

                            if (toolmodel.Model.CurrentSheetModel.CommonTablePoints)
                            {
                                toolmodel.ChangeCommonTablePointsCommand.Execute(null);
                            }
                            
                            // A file not ending in .cam, compared case-insensitively, leaves the
                            // sheet clean after the steps above. A .cam file keeps whatever dirty
                            // state those steps set.
                            if (!FilePath.EndsWith(".cam", StringComparison.InvariantCultureIgnoreCase))
                            {
                                toolmodel.Model.CurrentSheetModel.IsDirty = false;
                            }
                        }

                        toolmodel.ChangeChartsData();
                        toolmodel.RefreshAllTablesData();
                    }
                    LastOpen = newSheetModel; 
                }
                else
                {
                    MessagePanel.ShowErrorMessagePanel(Resources.ErrorDialogTitle, errorMsg, MessageBoxButtons.OK);
                }
            }
        }

        #endregion
    }
}
