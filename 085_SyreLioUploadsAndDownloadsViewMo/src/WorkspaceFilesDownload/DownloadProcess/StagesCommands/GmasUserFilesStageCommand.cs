/*
 * Runs the GMAS user-files stage of a workspace download from a GMASUserFilesModel. Execute first
 * connects the disconnected GMAS targets that have files, then creates temporary folders for
 * error-mapping and ECAM-table user files under the system temp path. It queues one
 * DownloadGmasUserFilesCmd for each connected target with files, runs the queue in order through
 * RunCommandStepsSync, and then deletes both folders. The folder paths are kept in fields, so
 * DeleteTempPath removes the same folders that Execute created.
 */
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Enums;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ProcessStatusEnum = SyreLio.Core.Base.Enums.ProcessStatusEnum;
using SyreLio.UploadsAndDownloads.Model;
using System;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    public class GmasUserFilesStageCommand : StageCommandBase
    {
        /// <summary>
        /// Set by Execute before the commands run. It stays empty until then, and DeleteTempPath
        /// skips an empty path.
        /// </summary>
        private string errorMappingTempPath = string.Empty;
        private string ecamTempPath = string.Empty;

        public override void Execute(object parameter)
        {
            // A null parameter returns without finishing the stage or calling base.Execute.
            if (parameter == null)
            {
                return;
            }

            bool SelectionOccured = false;

           

            GMASUserFilesModel downloadUserFilesModel = parameter as GMASUserFilesModel;
            if (downloadUserFilesModel != null)
            {
                // A null GmasList makes this return false, so the stage ends here with nothing
                // downloaded.
                if (!GMASUserFilesConnectTargets(downloadUserFilesModel.GmasList))
                {
                    StageFinished();
                    return;
                }

                DownloadModel.Begin();

                List<CommandModel> commandSteps = new List<CommandModel>();
                // Both subfolders are created before the download commands run and removed once
                // the commands finish.
                string TempPath = Path.GetTempPath();
                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }
                errorMappingTempPath = Path.Combine(TempPath, Resource.ErrorMappingUserFilesTempFolderName);
                if (!Directory.Exists(errorMappingTempPath))
                {
                    Directory.CreateDirectory(errorMappingTempPath);
                }
                ecamTempPath = Path.Combine(TempPath, Resource.EcamTablesUserFilesTempFolderName);
                if (!Directory.Exists(ecamTempPath))
                {
                    Directory.CreateDirectory(ecamTempPath);
                }

                // On abort this finishes the stage and returns without the base call or deleting
                // the temp folders.
                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                {
                    StageFinished();
                    return;
                }

                // Targets still disconnected after the connection attempt are left out, and so are
                // targets with a null or empty FileList.
                foreach(GmasData currentData in downloadUserFilesModel.GmasList.Where(x => x.GmasTarget != null && x.GmasTarget.Connected))
                {
                    if (currentData.FileList != null && currentData.FileList.Count > 0)
                    {
                        SelectionOccured = true;

                        commandSteps.Add(new CommandModel()
                        {
                            Command = new DownloadGmasUserFilesCmd()
                            {
                                DownloadModel = DownloadModel
                            },
                            CommandParameter = currentData
                        });
                    }
                }

                this.RunCommandStepsSync(commandSteps);

                DeleteTempPath();
            }

            // Also reached when the parameter is not a GMASUserFilesModel, so that case logs the
            // no-targets message too.
            if (!SelectionOccured)
            {
                DownloadModel.SetImportant(Resource.StageDoneNoTargetsMessageLog);
            }

            StageFinished();
            base.Execute(parameter);
        }

        /// <summary>
        /// Returns false for a null list; otherwise returns the result of ConnectTargets for the
        /// disconnected targets that have files.
        /// </summary>
        private bool GMASUserFilesConnectTargets(ObservableCollection<GmasData> gmasList)
        {
            if (gmasList != null)
            {
                var targets = gmasList.Where(x=>x.GmasTarget!=null &&!x.GmasTarget.Connected && x.FileList!= null && x.FileList.Count>0).Select(y => y.GmasTarget);
                if (targets != null)
                {
                    return ConnectTargets(targets, Resource.WFDStage_GmasUserFiles);
                }
            }

            return false; 

        }

        /// <summary>
        /// Executes each step synchronously in list order, checking for abort before, between and
        /// after the steps. An exception from a step stops the remaining steps, calls End and
        /// returns false. Otherwise the result is true, or false on abort.
        /// </summary>
        public bool RunCommandStepsSync(List<CommandModel> commandSteps, bool waitUntilAllCommandsCompleted = true)
        {
            bool stepLoopRetValue = true;

            try
            {
                DownloadModel.EndlessLoopIncrement();
                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                    return false;

                foreach (CommandModel step in commandSteps)
                {
                    if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                        return false;

                    step.Command.Execute(step.CommandParameter);
                }

                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                    return false;

            }
            catch (Exception)
            {
                stepLoopRetValue = false;
                DownloadModel.End();
            }

            return stepLoopRetValue;

        }

 
        public override void StageCanceled()
        {
            
            base.StageCanceled();
        }

        /// <summary>
        /// Deletes both folders with all their contents. Paths that are empty or no longer exist
        /// are skipped.
        /// </summary>
        private void DeleteTempPath()
        {
            if (!string.IsNullOrEmpty(errorMappingTempPath) && Directory.Exists(errorMappingTempPath))
            {
                Directory.Delete(errorMappingTempPath, true);
            }
            if (!string.IsNullOrEmpty(ecamTempPath) && Directory.Exists(ecamTempPath))
            {
                Directory.Delete(ecamTempPath, true);
            }
        }
    }
}
