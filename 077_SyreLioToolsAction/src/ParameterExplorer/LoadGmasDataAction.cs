/*
 * Refreshes the GMAS parameter tree for the selected target on a BackgroundWorker. Execute empties
 * the grid model, starts the worker and raises OnGmasLoad when the explorer is visible. The worker
 * runs LoadGmasParametersFromFileAction and blocks on a ManualResetEvent for up to ten seconds.
 * After a successful upload it either rebuilds the whole tree or merges the existing nodes with
 * the target's parameter container. When the worker completes, the grid model is rebuilt from
 * SelectedModel.Data, and a status message is shown unless the worker threw.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.GmasParameterExplorer;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using System.Linq;
using SyreLio.Tools.Model;
using System.Collections.Generic;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class LoadGmasDataAction : IActionBaseExt<ParametersExplorerModel>
    {
        #region Fields        
        /// <summary>
        /// Shared by Execute and both worker handlers, so a second Execute before the worker
        /// finishes replaces it for the running worker too.
        /// </summary>
        private ParametersExplorerModel _model;
        #endregion

        #region Public Methods
        public void Execute(ParametersExplorerModel param)
        {

            _model = param;

            // Null data empties the grid while loading; worker_RunWorkerCompleted rebuilds it from
            // Data.
            param.SelectedModel.Model = new ParametersModel.TreeGridModel(null);
            BackgroundWorker worker = new BackgroundWorker();
            // what to do in the background thread
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // what to do when worker completes its task (notify the user)
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();

            GmasParametersModel maestroModel = _model.SelectedModel as GmasParametersModel;
            // Raised only when visible; worker_DoWork clears it through the dispatcher at its end.
            if (param.Visible)
                maestroModel.OnGmasLoad = true;
        }
        #endregion

        #region Private Methods

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {

            GmasParametersModel maestroModel = _model.SelectedModel as GmasParametersModel;
            // The personality's Version is compared with LastUploadVersion below to choose between
            // a full rebuild and a merge.
            MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, _model.SelectedTarget.Version) as MaestroPersonality;

            ManualResetEvent resetEvent = new ManualResetEvent(false);
            LoadGmasParametersFromFileAction actionFromMaestro = ActionsRepository.Instance.GetIAction(typeof(LoadGmasParametersFromFileAction)) as LoadGmasParametersFromFileAction;

            actionFromMaestro.ResetEvent = resetEvent;
            actionFromMaestro.Execute(_model);
            // Waits at most 10000 ms. If the finish callback has not run by then, IsSucceeded is
            // still false and the tree is left unchanged.
            resetEvent.WaitOne(10000);
            if (actionFromMaestro.IsSucceeded)
            {
                // A full rebuild happens when the tree is empty or the personality version differs
                // from the last upload; otherwise the existing nodes are merged.
                if ((maestroModel.Data.Count == 0) || (personality.Version != maestroModel.LastUploadVersion))
                {
                    var createParamsTreeAction = ActionsRepository.Instance.GetIAction(typeof(CreateGMASGridTreeAction)) as IActionBaseExt<ParametersExplorerModel>;
                    createParamsTreeAction.Execute(_model);

                }
                else
                {
                    MaestroTargetModel t = _model.SelectedTarget as MaestroTargetModel;
                    var children = maestroModel.Data;
                    // Adds a node for each container key that has no top-level node of that name.
                    // Only Axis and Vector groups get nodes here, each built from the personality
                    // parameters flagged for that kind.
                    foreach (var item in t.ParameterContainer.Parameters)
                    {
                        if (children.Any(node => node.Name == item.Key))
                            continue;
                        else
                        {
                            if (item.Value.ParametersGroupType == ParametersGroupType.Axis)
                            {
                                CommonFunctions.CreateAxisNode(_model, personality, false, personality.ParametersDictionary.Values.OfType<MaestroParameter>().Where(param => param.IsAxisParameter == true), children, item, null);
                            }
                            else if (item.Value.ParametersGroupType == ParametersGroupType.Vector)
                            {
                                CommonFunctions.CreateVectorNode(_model, personality, false, personality.ParametersDictionary.Values.OfType<MaestroParameter>().Where(param => param.IsVectorParameter == true), children, item, null);
                            }
                        }
                    }
                    // i advances only when a node is kept, because Remove shifts later nodes down.
                    // With [A,B,C] and B stale, removing B at i=1 moves C to index 1, which is
                    // checked next.
                    for (int i = 0; i < children.Count;)
                    {
                        if (!t.ParameterContainer.Parameters.ContainsKey(children[i].Name))
                        {
                            // Info nodes are kept; other stale nodes are removed.
                            if (!(children[i] as ParametersExplorerHeader).IsInfo)
                            {
                                children.Remove(children[i]);
                                continue;
                            }
                        }
                        i++;
                    }
                }
            }
            // Cleared whether or not the upload succeeded.
            maestroModel.NeedRefresh = false;
            // Posted to the UI dispatcher because this handler runs on the worker thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new System.Action(delegate () { maestroModel.OnGmasLoad = false; }));
        }

        /// <summary>
        /// Returns the Version of the GMAS personality that matches the target's version.
        /// </summary>
        private string GetPersonalityVersion(TargetModel target)
        {
            MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, target.Version) as MaestroPersonality;
            return personality.Version;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Rebuilt on both paths so the grid leaves its empty loading state.
            _model.SelectedModel.Model = new ParametersModel.TreeGridModel(_model.SelectedModel.Data);

            // When DoWork threw, its own OnGmasLoad reset may not have run, so the flag is cleared
            // here and the success status is skipped.
            if (e.Error != null)
            {
                GmasParametersModel maestroModel = _model.SelectedModel as GmasParametersModel;
                maestroModel.OnGmasLoad = false;
                return;
            }

            MainModel.Instance.StatusModel.Info(Properties.Resource.LoadedCompleted);
        }
        #endregion
        #region IActionBase

        public void Execute()
        {
        }
        #endregion
    }
}
