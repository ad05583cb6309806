/*
 * Writes every changed Move-and-Settle experiment back to its settings file, using the tool view
 * model's ExperimentModelForTargets map, which holds one entry per target. An entry is saved when
 * its view model has a path model and pending changes and its file name ends in ".msx". It is then
 * passed to MoveAndSettleSaveUtils.SaveMapFile together with its target key. All other entries are
 * skipped. Save results are not checked, so change flags stay as they were and failures show only
 * in the utility's log.
 */
using System;
using System.IO;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Core.UI;
using SyreLio.Controller.Action;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.Model;
using SyreLio.Target.Model;

namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    ///###########################################################################################
    /// <summary>
    /// 保存未保存的文件
    /// </summary>
    public class SaveMoveAndSettleUnsavedFilesCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // The command is always enabled; Execute itself ignores unusable parameters.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // For any other parameter type the cast yields null and the command does nothing.
            MoveAndSettleToolViewModel toolVM = parameter as MoveAndSettleToolViewModel;
            if (toolVM != null)
            {
                if (toolVM.ExperimentModelForTargets == null)
                {
                    return;
                }
                // One utility instance is reused for every file in the map.
                MoveAndSettleSaveUtils utils = new MoveAndSettleSaveUtils();
                foreach (var key in toolVM.ExperimentModelForTargets)
                {
                    // Entries without a path model are skipped rather than sent to save-as, unlike
                    // the single-file save command.
                    if (key.Value.VM.SettingsFilePathModel != null && key.Value.VM.HasChanges)
                    {
                        // The extension is lower-cased so that ".MSX" matches the case below.
                        var extension = Path.GetExtension(key.Value.VM.SettingsFilePathModel.FileName).ToLower();
                        switch(extension)
                        {
                                case ".msx":                                        
                                    // The map key is the target, which supplies the version
                                    // written into the file; the returned success flag is ignored.
                                    utils.SaveMapFile(key.Value.Model, key.Value.VM.SettingsFilePathModel.FullPath, key.Key);
                                    break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
