/*
 * Loads the recorder setup stored for the currently selected target and installs it in the tool
 * model, or installs a fresh setup when no file exists. Execute builds the per-target XML path,
 * parses the file through RecorderSaveUtils and passes the result to LoadRecordingSetupCore. That
 * method checks the target type, rebinds every signal, analysis entry and trigger to live target
 * objects, moves the PropertyChanged handlers from the old setup to the new one and swaps it into
 * RecordingSetups. AdjustSetup then runs the resolution, buffer-length and duration actions from
 * ActionsRepository. Any exception on this path is reported through ErrorDispatchingService rather
 * than rethrown.
 */
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Recorder.Action.Exceptions;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class LoadRecordingSetupForCurrentTarget : IActionBaseExt<RecorderToolModel>
    {
        #region IActionBaseExt<RecorderToolModel> Members

        /// <summary>
        /// Does nothing without a selected target. The wrong-target-type exception from
        /// LoadRecordingSetupCore, XML parse errors and IO errors are all caught below and shown as
        /// a single error message, and in that case AdjustSetup is skipped.
        /// </summary>
        public void Execute(RecorderToolModel toolModel)
        {
            #region Validity checks

            if (toolModel.SelectedTarget == null)
                return;

            #endregion Validity checks

            var path = GetRecorderSetupPath(toolModel);

            try
            {
                if (File.Exists(path))
                {
                    LoadRecordingSetup(toolModel, path);
                }
                else
                {
                    // No saved file: build a default setup for the target. Handlers must be copied
                    // from the setup currently stored for the target before that setup is
                    // unsubscribed, because SubscribeRecorderSetupEvents reads its handler list
                    // from that same dictionary entry; reversing the two calls would leave the new
                    // setup with no listeners.
                    RecordingSetup newSetup = new RecordingSetup(toolModel.SelectedTarget);
                    SubscribeRecorderSetupEvents(toolModel, newSetup);

                    //UnSubscribe the events and null
                    UnSubscribeRecorderSetupEvents(toolModel, toolModel.RecordingSetups[toolModel.SelectedTarget]);
                    toolModel.RecordingSetups[toolModel.SelectedTarget] = newSetup;
                    toolModel.InvokeRecordingSetupUpdatedEvent();
                }

                // Runs after either branch, so the stored setup for the target has already been
                // replaced when the adjusting actions read it.
                AdjustSetup(toolModel);
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "LoadRecordingSetup", ex.Message);
            }
        }

        /// <summary>
        /// Detaches every handler currently attached to the setup's PropertyChanged and to its
        /// TriggerSetup's PropertyChanged, so the replaced setup no longer raises changes into the
        /// listeners that the new setup now carries.
        /// </summary>
        private void UnSubscribeRecorderSetupEvents(RecorderToolModel toolModel, RecordingSetup recordingSetup)
        {
            foreach (var item in recordingSetup.GetPropertyChangedInvokationList())
            {
                recordingSetup.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)(item);
            }

            foreach (var item in recordingSetup.TriggerSetup.GetPropertyChangedInvokationList())
            {
                recordingSetup.TriggerSetup.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)(item);
            }
        }

        /// <summary>
        /// Copies the handlers from the setup already stored for the selected target, not from the
        /// toolModel itself, onto the given setup and its TriggerSetup. It therefore has to run
        /// while the old setup is still in RecordingSetups and before it is unsubscribed.
        /// </summary>
        private void SubscribeRecorderSetupEvents(RecorderToolModel toolModel, RecordingSetup recordingSetup)
        {
            foreach (var item in toolModel.RecordingSetups[toolModel.SelectedTarget].GetPropertyChangedInvokationList())
            {
                recordingSetup.PropertyChanged += (System.ComponentModel.PropertyChangedEventHandler)(item);
            }

            foreach (var item in toolModel.RecordingSetups[toolModel.SelectedTarget].TriggerSetup.GetPropertyChangedInvokationList())
            {
                recordingSetup.TriggerSetup.PropertyChanged += (System.ComponentModel.PropertyChangedEventHandler)(item);
            }
        }

        /// <summary>
        /// Builds the per-target file path beside the workspace file. For example, a workspace path
        /// of C:\ws\proj.xml and a target named Axis1 give
        /// C:\ws\Targets\Axis1\Recorder\RecorderSetup.xml. The method is virtual, so a derived
        /// action can point to a different location.
        /// </summary>
        protected virtual string GetRecorderSetupPath(RecorderToolModel toolModel)
        {
            var targetName = toolModel.SelectedTarget.Name;

            var setupPath = Path.Combine(Path.GetDirectoryName(MainModel.GetInstance().Workspace.Path), "Targets", targetName, "Recorder", "RecorderSetup.xml");

            return setupPath;
        }

        /// <summary>
        /// Re-runs the dependent setup actions against the setup just loaded. Each action is looked
        /// up by type, and the as cast yields null when an action is not registered or has another
        /// signature, in which case that step is skipped.
        /// </summary>
        protected void AdjustSetup(RecorderToolModel toolModel)
        {
            var availableResolutionsAction = ActionsRepository.Instance.GetIAction(typeof(InitAvailableResolutionsAction)) as IActionBaseExt<Tuple<RecorderToolModel, IRecorderSettings>>;

            if (availableResolutionsAction != null)
            {
                // The settings part of the tuple is passed as null; only the tool model is
                // supplied to the resolution action.
                availableResolutionsAction.Execute(new Tuple<RecorderToolModel, IRecorderSettings>(toolModel, null));
            }

            var adjustBufferLengthAction = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderBufferLengthAction)) as IActionBaseExt<RecordingSetup>;

            if (adjustBufferLengthAction != null)
            {
                adjustBufferLengthAction.Execute(toolModel.CurrentRecordingSetup);
            }

            // The chosen duration is saved before the durations action runs and written back
            // afterwards. The action may refill the list of available durations and change the
            // value, and this keeps the loaded duration either way.
            var duration = toolModel.CurrentRecordingSetup.RecordingDuration;
            var adjustDurationsAction = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderAvailableDurationsAction)) as IActionBaseExt<RecordingSetup>;

            if (adjustDurationsAction != null)
            {
                adjustDurationsAction.Execute(toolModel.CurrentRecordingSetup);
            }

            toolModel.CurrentRecordingSetup.RecordingDuration = duration;

            // Raises a TrigMode change on the stored setup's trigger so that the listeners copied
            // onto it refresh their trigger-mode state.
            toolModel.RecordingSetups[toolModel.SelectedTarget].TriggerSetup.NotifyPropertyChanged("TrigMode");
        }

        /// <summary>
        /// XDocument.Load throws on a missing, unreadable or malformed file, and that exception
        /// reaches the catch in Execute. OpenRecorderSetUp fills the empty setup from the document
        /// before the core step validates and installs it.
        /// </summary>
        protected void LoadRecordingSetup(RecorderToolModel toolModel, string path)
        {
            RecordingSetup newSetup = new RecordingSetup();

            XDocument document = XDocument.Load(path);

            RecorderSaveUtils saveUtils = new RecorderSaveUtils();

            saveUtils.OpenRecorderSetUp(newSetup, document);

            LoadRecordingSetupCore(toolModel, newSetup);
        }

        /// <summary>
        /// Public entry point that also accepts a setup already in memory. A null setup is replaced
        /// by a default one for the selected target. The method ends with the same swap as Execute:
        /// unsubscribe the old setup, store the new one, refresh signals and raise the updated
        /// event.
        /// </summary>
        public void LoadRecordingSetupCore(RecorderToolModel toolModel, RecordingSetup recordingSetup)
        {
            #region Validity checks

            if (recordingSetup != null)
            {

                //Strict checking for compatibility of existing recording setup to current selected target
                if (!MatchingTargetTypes(recordingSetup.TargetType, toolModel.SelectedTarget.TargetType))
                {
                    throw new WrongRecordingSetupTargetTypeException(toolModel.SelectedTarget.TargetType, recordingSetup.TargetType);
                }

                // Deserialized signals carry only a target name, so each one is re-linked to a
                // live target object here. Maestro, Smarteye and the two GMAS stack types resolve
                // by axis name in GmasAxes, while all other target types use the selected target
                // itself. SingleOrDefault throws if two axes share the same name.
                recordingSetup.Target = toolModel.SelectedTarget;
                SubscribeRecorderSetupEvents(toolModel, recordingSetup);

                if (recordingSetup.XAxisSignals != null)
                {
                    foreach (var signalSetup in recordingSetup.XAxisSignals.Values.OfType<SignalSetup>())
                    {
                        if (toolModel.SelectedTarget.IsMaestro() || toolModel.SelectedTarget.TargetType == TargetType.Smarteye
                            || toolModel.SelectedTarget.TargetType == TargetType.GMAS_EthercatStack || toolModel.SelectedTarget.TargetType == TargetType.GMAS_CanStack)
                        {
                            signalSetup.Target = toolModel.GmasAxes.SingleOrDefault(s => s.Key.Name == signalSetup.TargetName).Key;
                        }
                        else
                        {
                            signalSetup.Target = toolModel.SelectedTarget;
                        }
                    }
                }

                foreach (var signalSetups in recordingSetup.SignalData.Values)
                {
                    for (int i = 0; i < signalSetups.Count; i++)
                    {
                        if (toolModel.SelectedTarget.IsMaestro() || toolModel.SelectedTarget.TargetType == TargetType.Smarteye
                               || toolModel.SelectedTarget.TargetType == TargetType.GMAS_EthercatStack || toolModel.SelectedTarget.TargetType == TargetType.GMAS_CanStack)
                        {
                            signalSetups[i].Target = toolModel.GmasAxes.SingleOrDefault(s => s.Key.Name == signalSetups[i].TargetName).Key;
                        }
                        else
                        {
                            signalSetups[i].Target = toolModel.SelectedTarget;
                        }
                    }
                }

                // Rewrites each analysis entry in CollectionOne and CollectionTwo to the matching
                // signal instance from SignalData, so an analysis and its chart refer to the same
                // object. The first chart list that holds a match is used, and within that list
                // the first matching signal is used.
                foreach (var analysis in recordingSetup.AnalysisSetupModels.Values)
                {
                    foreach (var analysisSetupModel in analysis)
                    {
                        for (int i = 0; i < analysisSetupModel.CollectionOne.Count; i++)
                        {
                            //Selecting multiple signals for analysis might cause GUI to hang or crash 
                            if (toolModel.IsGmas)
                            {
                                // The GMAS branch is chosen by toolModel.IsGmas, not by the
                                // target-type list used above. A signal matches when its
                                // TargetName is equal and either its MetaData or its PIData is
                                // equal, where each side is compared only if it is non-null. When
                                // nothing matches, the entry is left as deserialized.
                                var collection = recordingSetup.SignalData.Where(s => s.Value.Where(t => t.TargetName.Equals(analysisSetupModel.CollectionOne[i].TargetName)).Where(t => (t.MetaData != null && t.MetaData.Equals(analysisSetupModel.CollectionOne[i].MetaData)) ||
                                                    (t.PIData != null && t.PIData.Equals(analysisSetupModel.CollectionOne[i].PIData))).Count() > 0).FirstOrDefault();


                                if (collection.Value != null)
                                {
                                    analysisSetupModel.CollectionOne[i] = collection.Value.Where(t => t.TargetName.Equals(analysisSetupModel.CollectionOne[i].TargetName)).Where(t => (t.MetaData != null && t.MetaData.Equals(analysisSetupModel.CollectionOne[i].MetaData)) ||
                                                    (t.PIData != null && t.PIData.Equals(analysisSetupModel.CollectionOne[i].PIData))).FirstOrDefault();
                                }
                            }
                            else
                            {
                                // The non-GMAS branch matches on MetaData and DeveloperID
                                // together. When no signal matches, the entry stays a separate
                                // object and only gets the selected target.
                                var collection = recordingSetup.SignalData.Where(s => s.Value.Where(t => t.MetaData.Equals(analysisSetupModel.CollectionOne[i].MetaData) && t.DeveloperID == analysisSetupModel.CollectionOne[i].DeveloperID).Count() > 0).FirstOrDefault();

                                if (collection.Value != null)
                                {
                                    analysisSetupModel.CollectionOne[i] = collection.Value.Where(t => t.MetaData.Equals(analysisSetupModel.CollectionOne[i].MetaData) && t.DeveloperID == analysisSetupModel.CollectionOne[i].DeveloperID).FirstOrDefault();
                                }
                                else
                                {
                                    analysisSetupModel.CollectionOne[i].Target = toolModel.SelectedTarget;
                                }
                            }
                        }

                        // Same matching as CollectionOne, applied to the second collection of each
                        // analysis.
                        for (int i = 0; i < analysisSetupModel.CollectionTwo.Count; i++)
                        {
                            if (toolModel.IsGmas)
                            {
                                var collection = recordingSetup.SignalData.Where(s => s.Value.Where(t=> t.TargetName.Equals(analysisSetupModel.CollectionTwo[i].TargetName)).Where(t => (t.MetaData != null && t.MetaData.Equals(analysisSetupModel.CollectionTwo[i].MetaData)) ||
                                    (t.PIData != null && t.PIData.Equals(analysisSetupModel.CollectionTwo[i].PIData))).Count() > 0).FirstOrDefault();

                                if (collection.Value != null)
                                {
                                    analysisSetupModel.CollectionTwo[i] = collection.Value.Where(t => t.TargetName.Equals(analysisSetupModel.CollectionTwo[i].TargetName)).Where(t => (t.MetaData != null && t.MetaData.Equals(analysisSetupModel.CollectionTwo[i].MetaData)) ||
                                                    (t.PIData != null && t.PIData.Equals(analysisSetupModel.CollectionTwo[i].PIData))).FirstOrDefault();
                                }
                            }
                            else
                            {
                                var collection = recordingSetup.SignalData.Where(s => s.Value.Where(t => t.MetaData.Equals(analysisSetupModel.CollectionTwo[i].MetaData) && t.DeveloperID == analysisSetupModel.CollectionTwo[i].DeveloperID).Count() > 0).FirstOrDefault();

                                if (collection.Value != null)
                                {
                                    analysisSetupModel.CollectionTwo[i] = collection.Value.Where(t => t.MetaData.Equals(analysisSetupModel.CollectionTwo[i].MetaData) && t.DeveloperID == analysisSetupModel.CollectionTwo[i].DeveloperID).FirstOrDefault();
                                }
                                else
                                {
                                    analysisSetupModel.CollectionTwo[i].Target = toolModel.SelectedTarget;
                                }
                            }
                        }
                    }
                }

                if (toolModel.SelectedTarget.IsMaestro() || toolModel.SelectedTarget.TargetType == TargetType.Smarteye
                    || toolModel.SelectedTarget.TargetType == TargetType.GMAS_EthercatStack || toolModel.SelectedTarget.TargetType == TargetType.GMAS_CanStack)
                {
                    // The trigger is bound to the axis with the matching name. If a name was saved
                    // but no such axis exists any more, the whole trigger is reset to a fresh
                    // TriggerSetup, which takes over the trigger handlers as well.
                    recordingSetup.TriggerSetup.Target = toolModel.GmasAxes.SingleOrDefault(s => s.Key.Name == recordingSetup.TriggerSetup.TargetName).Key;
                    // This check depends on an unmatched lookup leaving Target null. A trigger
                    // saved without any name keeps its settings, and the else-if branch then
                    // copies the trigger's Target, possibly null, onto its trigger signal.
                    if (recordingSetup.TriggerSetup.Target == null && recordingSetup.TriggerSetup.TargetName != null)
                    {
                        // The replacement TriggerSetup is attached to the handlers of the
                        // currently stored setup's trigger, matching what
                        // SubscribeRecorderSetupEvents did for the original trigger.
                        recordingSetup.TriggerSetup = new TriggerSetup();
                        foreach (var item in toolModel.RecordingSetups[toolModel.SelectedTarget].TriggerSetup.GetPropertyChangedInvokationList())
                        {
                            recordingSetup.TriggerSetup.PropertyChanged += (System.ComponentModel.PropertyChangedEventHandler)(item);
                        }
                    }
                    else if (recordingSetup.TriggerSetup.TriggerSignal != null)
                    {
                        recordingSetup.TriggerSetup.TriggerSignal.Target = recordingSetup.TriggerSetup.Target;
                    }
                }
                else
                {
                    // For other target types, both the trigger and its signal are bound to the
                    // selected target.
                    recordingSetup.TriggerSetup.Target = toolModel.SelectedTarget;
                    if (recordingSetup.TriggerSetup.TriggerSignal != null)
                    {
                        recordingSetup.TriggerSetup.TriggerSignal.Target = toolModel.SelectedTarget;
                    }
                }
            }
            else
            {
                recordingSetup = new RecordingSetup(toolModel.SelectedTarget);
                SubscribeRecorderSetupEvents(toolModel, recordingSetup);
            }

            #endregion Validity checks

            #region UnSubscribe the events and null

            // Old handlers are removed only now, after every copy from the stored setup above has
            // been made. The new setup then replaces the old one for the selected target.
            UnSubscribeRecorderSetupEvents(toolModel, toolModel.RecordingSetups[toolModel.SelectedTarget]);

            toolModel.RecordingSetups[toolModel.SelectedTarget] = recordingSetup;
            #region Refresh Empty Signals

            // Runs after the new setup is stored, so the signal refresh sees the loaded setup. The
            // refresh is skipped if the action is not registered.
            var refreshAction = ActionsRepository.Instance.GetIAction(typeof(RefreshSignalsAction)) as IActionBaseExt<RecorderToolModel>;

            if (refreshAction != null)
            {
                refreshAction.Execute(toolModel);
            }

            #endregion

            toolModel.InvokeRecordingSetupUpdatedEvent();

            #endregion //UnSubscribe the events and null
        }

        /// <summary>
        /// Makes signals that share a name share one MetaData object. The first signal met with a
        /// given name supplies the instance. For example, if two charts each contain Velocity, the
        /// second Velocity gets the first one's MetaData, and so does any analysis entry named
        /// Velocity. Analysis entries whose names appear in no chart keep their own MetaData.
        /// </summary>
        protected void ArrangeSignalsMetaData(RecordingSetup recordingSetup)
        {
            if (recordingSetup == null) return;
            var dicMetaData = new System.Collections.Generic.Dictionary<string, DraleLix.Common.EASComponents.Personality.SignalMetaData>();
            foreach (var chartSignals in recordingSetup.SignalData.Values)
            {
                foreach (var signalSetup in chartSignals)
                {
                    if (!dicMetaData.ContainsKey(signalSetup.Name))
                    {
                        dicMetaData.Add(signalSetup.Name, signalSetup.MetaData);
                    }
                    else
                        signalSetup.MetaData = dicMetaData[signalSetup.Name];

                }
            }

            foreach (var chartAnalyses in recordingSetup.AnalysisSetupModels.Values)
            {
                foreach (var analysisSetupModel in chartAnalyses)
                {
                    foreach (var analysisSetupModelInner in analysisSetupModel.CollectionOne)
                    {
                        if (dicMetaData.ContainsKey(analysisSetupModelInner.Name))
                            analysisSetupModelInner.MetaData = dicMetaData[analysisSetupModelInner.Name];
                    }

                    foreach (var analysisSetupModelInner in analysisSetupModel.CollectionTwo)
                    {
                        if (dicMetaData.ContainsKey(analysisSetupModelInner.Name))
                            analysisSetupModelInner.MetaData = dicMetaData[analysisSetupModelInner.Name];
                    }
                }
            }
        }

        /// <summary>
        /// A saved setup fits a target only when both types fall in the same family, drive or
        /// GMAS/PMAS. For example, a DriveNG setup loads on a DrivePlatinum target but not on a
        /// GMAS target.
        /// </summary>
        private bool MatchingTargetTypes(TargetType setupType, TargetType targetType)
        {
            // Smarteye and the GMAS stack types are in neither group, so a setup with one of
            // those types never matches.
            if (IsDrive(setupType) && IsDrive(targetType))
            {
                return true;
            }

            if (IsGmas(setupType) && IsGmas(targetType))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// The drive family, including the two GMAS-host drive variants.
        /// </summary>
        private bool IsDrive(TargetType targetType)
        {
            switch (targetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveSimpleIQGMASHost:
                    return true;

                default:
                    return false;
            }
        }
        /// <summary>
        /// The controller family. GMAS and PMAS, each in plain and CAN form, count as one group for
        /// setup compatibility.
        /// </summary>
        private bool IsGmas(TargetType targetType)
        {
            switch (targetType)
            {
                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                    return true;

                default:
                    return false;
            }
        }

        #endregion IActionBaseExt<RecorderToolModel> Members

        #region IActionBase Members

        /// <summary>
        /// The action needs a tool model, so the parameterless overload is rejected with
        /// NotSupportedException.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion IActionBase Members
    }
}
