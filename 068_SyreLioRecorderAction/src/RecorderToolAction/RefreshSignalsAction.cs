/*
 * Compares the loaded recording setup against the signals the selected target currently offers,
 * and drops signals, analyses and trigger settings that no longer match. Execute picks one of two
 * paths by target type: drive targets are checked against the model's signal setup dictionary, and
 * all other targets against the GMAS axes. Each path checks the trigger first and then the
 * recorded signals, collecting display names of what was dropped for a single warning. Afterwards,
 * in automatic trigger mode, the user is asked whether to remove unsupported analyses and X-axis
 * signals; answering No reverts the trigger mode instead. All checks change
 * toolModel.CurrentRecordingSetup in place.
 */
namespace SyreLio.Recorder.Action.RecorderToolAction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Collections;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.ErrorProcessing;
    using SyreLio.Recorder.Action.Properties;
    using SyreLio.Recorder.Model;
    using SyreLio.Recorder.Model.Analysis;
    using SyreLio.Recorder.Model.Setup;
    using SyreLio.Target.Model;

    /// <summary>
    /// Refresh all signals action does a loaded signal setup file test against the current units and axes.
    /// </summary>
    public class RefreshSignalsAction : IActionBaseExt<RecorderToolModel>
    {
        #region IActionBaseExt<RecorderToolModel> members

        /// <summary>
        /// Executes the action on the given model.
        /// Checks the  signal and analysis substitution if/when needed.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        public void Execute(RecorderToolModel toolModel)
        {
            // A null model or a model with no loaded setup is ignored silently, because every
            // later step reads CurrentRecordingSetup.
            if (toolModel == null)
            {
                return;
            }

            if (toolModel.CurrentRecordingSetup == null)
            {
                return;
            }

            // These lists collect display strings across the helper calls. modifiedSignals feeds
            // the warning below, and modifiedAnalyses feeds the automatic-mode prompt in
            // CheckAutoAnalyses.
            var modifiedSignals = new List<string>();
            var modifiedAnalyses = new List<string>();

            // On the drive path this stays an empty list, so CheckAutoAnalyses has nothing to
            // remove there. On the GMAS path the out parameter of CheckMaestroSignals replaces it.
            var analysesToRemove = new List<AnalysisSetupModel>();

            // Drives, gateway drives included, are checked against the drive signal dictionary.
            // Every other target type is checked against the GMAS axes.
            if ((toolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQ) || (toolModel.SelectedTarget.TargetType == TargetType.DriveNG)
                || (toolModel.SelectedTarget.TargetType == TargetType.DrivePlatinum) || (toolModel.SelectedTarget.TargetType == TargetType.DriveNGGMASHost)
                || (toolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASHost))
            {
                // The trigger is checked before the signals, so its outcome does not depend on
                // signals removed later in the same run.
                this.CheckDriverTrigger(toolModel);
                CheckDriveSignals(toolModel, modifiedSignals);
            }
            else
            {
                this.CheckGMASTrigger(toolModel);
                CheckMaestroSignals(toolModel, modifiedSignals, modifiedAnalyses, out analysesToRemove);
            }

            // One warning lists every dropped entry, one per line; nothing is shown when all
            // signals still match.
            if (modifiedSignals.Count > 0)
            {
                var sb = new StringBuilder();
                foreach (var signalName in modifiedSignals)
                {
                    sb.AppendLine(signalName);
                }

                // GMAS and non-GMAS setups use different message resources, chosen by IsGmas
                // rather than by the target type tested above.
                string messageConstantName = toolModel.IsGmas ? "recorderSignalsGMASNotMatch" : "recorderSignalsNotMatch";
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, false, messageConstantName, sb.ToString());
            }

            // The analyses prompt runs before the X-axis prompt. If the user answers No here, the
            // trigger mode reverts to PrevTrigMode. CheckAutoXAxis then returns early unless that
            // previous mode was also Automatic.
            this.CheckAutoAnalyses(toolModel, modifiedAnalyses, analysesToRemove);
            this.CheckAutoXAxis(toolModel);
        }

        /// <summary>
        /// Checks the maestro signals.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        /// <param name="modifiedSignalNames">The names of the modified signals.</param>
        /// <param name="modifiedAnalysesNames">The names of the modified analyses.</param>
        /// <param name="analysesToRemove">The analyses to remove.</param>
        private static void CheckMaestroSignals(RecorderToolModel toolModel, List<string> modifiedSignalNames, List<string> modifiedAnalysesNames, out List<AnalysisSetupModel> analysesToRemove)
        {
            // Captured once before any changes. It decides whether analyses collected below are
            // only reported, for a later prompt, or removed right away.
            var isAutoMode = toolModel.CurrentRecordingSetup != null && toolModel.CurrentRecordingSetup.TriggerSetup != null
                             && (toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic);

            List<SignalSetup> modifiedSignals = new List<SignalSetup>();

            analysesToRemove = new List<AnalysisSetupModel>();

            // First pass only collects mismatches. Signals and analyses are removed after the
            // loops, because these collections are being enumerated here.
            foreach (var signals in toolModel.CurrentRecordingSetup.SignalData.Values)
            {
                foreach (var signalSetup in signals)
                {
                    // if the target used for this axis does not exist within the gmas axes, it means that the axis was already removed in the GMAS tool
                    if (signalSetup.Target != null && (!toolModel.GmasAxes.ContainsKey(signalSetup.Target)))
                    {
                        // A target that is not itself a key is rebound to the axis key with the
                        // same Name. The loop does not stop at the first hit, so with duplicate
                        // names the last matching key wins.
                        foreach (var t in toolModel.GmasAxes.Keys)
                        {
                            if (string.Equals(t.Name, signalSetup.Target.Name))
                            {
                                signalSetup.Target = t;
                            }
                        }
                    }

                    if (signalSetup.Target != null && toolModel.GmasAxes.ContainsKey(signalSetup.Target))
                    {
                        var signalSetups = toolModel.GmasAxes[signalSetup.Target].SignalSetups;

                        // A stored signal matches an axis signal by PI InOutType plus VarOffset,
                        // or by MetaData SignalIndex. SingleOrDefault throws if more than one axis
                        // signal matches.
                        var result =
                            signalSetups.SingleOrDefault(
                                s =>
                                    (s.PIData != null && signalSetup.PIData != null && s.PIData.InOutType == signalSetup.PIData.InOutType
                                        && s.PIData.VarOffset == signalSetup.PIData.VarOffset)
                                    || (s.MetaData != null && signalSetup.MetaData != null && s.MetaData.SignalIndex == signalSetup.MetaData.SignalIndex));

                        // A signal is dropped when no axis signal matches, or when the match has a
                        // different MetaData BaseName or PI Name. In other words, the slot still
                        // exists but now holds a different signal.
                        if ((result == null) || 
                            ((result.MetaData != null && (signalSetup.MetaData != null && result.MetaData.BaseName != signalSetup.MetaData.BaseName))
                            || ((result.PIData != null && signalSetup.PIData != null && (result.PIData.Name != signalSetup.PIData.Name)))))
                        {
                            // the signal was removed, need to add to the remove list of both analyses and signals, and add the display to the user message.
                            modifiedSignals.Add(signalSetup);

                            string name;
                            if (signalSetup.PIData != null)
                            {
                                // PI signals without a Name are shown by Alias. For example,
                                // TargetName "A" and Alias "V1" produce the entry "A.V1".
                                name = string.IsNullOrEmpty(signalSetup.PIData.Name) ? signalSetup.PIData.Alias : signalSetup.PIData.Name;
                            }
                            else
                            {
                                name = signalSetup.MetaData.Name;
                            }

                            if (!modifiedSignalNames.Contains(name))
                            {
                                modifiedSignalNames.Add(signalSetup.TargetName + "." + name);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the signal has no target or its target is still unknown
                        // after rebinding by name, so the signal is always dropped.
                        modifiedSignals.Add(signalSetup);
                        string name;
                        if (signalSetup.PIData != null)
                        {
                            name = string.IsNullOrEmpty(signalSetup.PIData.Name) ? signalSetup.PIData.Alias : signalSetup.PIData.Name;
                        }
                        else
                        {
                            name = signalSetup.MetaData.Name;
                        }

                        if (!modifiedSignalNames.Contains(name))
                        {
                            modifiedSignalNames.Add(signalSetup.TargetName + "." + name);
                        }
                    }
                }
            }

            foreach (var signal in modifiedSignals)
            {
                foreach (var signals in toolModel.CurrentRecordingSetup.SignalData.Values)
                {
                    signals.Remove(signal);
                }

                foreach (var signalAnalyses in toolModel.CurrentRecordingSetup.AnalysisSetupModels.Values)
                {
                    // Only the first analysis in each collection that uses the signal in either of
                    // its two collections is removed for that signal. FirstOrDefault yields null
                    // when none does.
                    signalAnalyses.Remove(signalAnalyses.FirstOrDefault(x => x.CollectionOne.Contains(signal) || x.CollectionTwo.Contains(signal)));
                }
            }

            foreach (var index in toolModel.CurrentRecordingSetup.AnalysisSetupModels.Keys)
            {
                foreach (var analysis in toolModel.CurrentRecordingSetup.AnalysisSetupModels[index])
                {
                    // In automatic trigger mode, TimeToFollow, IsValid and SRSCaptureTimeToFollow
                    // analyses are collected for removal. These are the analyses the later prompt
                    // offers to remove.
                    if (toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic)
                    {
                        if (analysis.Type == AnalysisType.TimeToFollow || analysis.Type == AnalysisType.IsValid
                            || analysis.Type == AnalysisType.SRSCaptureTimeToFollow)
                        {
                            analysesToRemove.Add(analysis);
                        }
                    }
                }
            }

            var modifiedAnalysisCollectionKeys = new List<int>();

            foreach (AnalysisSetupModel analysis in analysesToRemove)
            {
                // In automatic mode the analyses are only named here; the actual removal waits for
                // the user's answer in CheckAutoAnalyses.
                if (isAutoMode)
                {
                    modifiedAnalysesNames.Add(analysis.Name);
                }
                else
                {
                    // Otherwise the analysis is removed from every collection at once, and its
                    // name joins the signal warning.
                    modifiedSignalNames.Add(analysis.Name);
                    foreach (int key in toolModel.CurrentRecordingSetup.AnalysisSetupModels.Keys)
                    {
                        if (toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Contains(analysis))
                        {
                            toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Remove(analysis);
                        }

                        if (toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Count == 0)
                        {
                            modifiedAnalysisCollectionKeys.Add(key);
                        }
                    }
                }
            }

            // Empty collections are dropped after the key loop above, since the dictionary cannot
            // change while its Keys are being enumerated.
            if (!isAutoMode)
            {
                foreach (int index in modifiedAnalysisCollectionKeys)
                {
                    toolModel.CurrentRecordingSetup.AnalysisSetupModels.Remove(index);
                }
            }
        }

        /// <summary>
        /// Checks the drive signals.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        /// <param name="modifiedSignalNames">The names of the modified signals.</param>
        private static void CheckDriveSignals(RecorderToolModel toolModel, List<string> modifiedSignalNames)
        {
            // run thorugh the signal setup dictionary and and check for existance of the signals in the target results
            SignalKey searchSignalKey = new SignalKey();
            // Drive signals are looked up by signal index plus the optional axis or socket index.
            // This assumes every stored drive signal carries MetaData. One key object is reused
            // for each lookup and is never stored.
            List<SignalSetup> removeSignals = new List<SignalSetup>();
            // removeSignals is filled while walking a list and applied only after the for loop, so
            // removals do not shift the indices still being visited.
            foreach (SerializableList<SignalSetup> signals in toolModel.CurrentRecordingSetup.SignalData.Values)
            {
                for (int i = 0; i < signals.Count; i++)
                {
                    searchSignalKey.SignalIndex = signals[i].MetaData.SignalIndex;
                    searchSignalKey.AxisOrSocktIndex = signals[i].AxisOrSocketIndex.HasValue ? (int?)signals[i].AxisOrSocketIndex.Value : null;

                    if (toolModel.SignalSetupDictionary.ContainsKey(searchSignalKey))
                    {
                        // The index pair still exists but now names a different signal, so the
                        // stored entry is treated as changed and dropped.
                        if (signals[i].MetaData.Name != toolModel.SignalSetupDictionary[searchSignalKey].MetaData.Name)
                        {
                            if (!modifiedSignalNames.Contains(signals[i].MetaData.Name))
                            {
                                modifiedSignalNames.Add(signals[i].MetaData.Name);
                            }

                            removeSignals.Add(signals[i]);
                        }
                    }
                    else
                    {
                        if (!modifiedSignalNames.Contains(signals[i].MetaData.Name))
                        {
                            // Axis-related names show the axis index plus one, so a stored index
                            // of 0 is displayed as axis 1. Socket-related names show the stored
                            // index unchanged.
                            if (signals[i].MetaData.AxisRelated)
                            {
                                modifiedSignalNames.Add(string.Format(Resources.AxisRelatedSignalNameFormat, signals[i].AxisOrSocketIndex + 1, signals[i].MetaData.Name));
                            }
                            else if (signals[i].MetaData.SocketRelated)
                            {
                                modifiedSignalNames.Add(string.Format(Resources.SocketRelatedSignalNameFormat, signals[i].AxisOrSocketIndex, signals[i].MetaData.Name));
                            }
                            else
                            {
                                modifiedSignalNames.Add(signals[i].MetaData.Name);
                            }
                        }

                        removeSignals.Add(signals[i]);
                    }
                }

                if (removeSignals.Count > 0)
                {
                    foreach (var index in removeSignals)
                    {
                        signals.Remove(index);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the GMAS trigger.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        private void CheckGMASTrigger(RecorderToolModel toolModel)
        {
            bool remove = false;
            // Nothing is checked unless GMAS axes are loaded and the trigger signal has a target;
            // otherwise the trigger is kept as is.
            if ((toolModel.GmasAxes != null) && (toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal != null) && (toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal.Target != null))
            {
                var triggerSignalToCheck = toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal;

                if (triggerSignalToCheck.MetaData != null)
                {
                    // The trigger target is rebound by TargetName. When no axis has that name, the
                    // default pair's Key is null and the trigger is removed. More than one axis
                    // with that name makes SingleOrDefault throw.
                    toolModel.CurrentRecordingSetup.TriggerSetup.Target =
                            toolModel.GmasAxes.SingleOrDefault(s => s.Key.Name == toolModel.CurrentRecordingSetup.TriggerSetup.TargetName).Key;

                    if (toolModel.CurrentRecordingSetup.TriggerSetup.Target != null)
                    {
                        var signalSetups = toolModel.GmasAxes[toolModel.CurrentRecordingSetup.TriggerSetup.Target].SignalSetups;
                        // A MetaData trigger survives only if the axis still has a signal with the
                        // same BaseName and SignalIndex.
                        remove =
                            signalSetups.Where(
                                    s =>
                                        s.MetaData != null && s.MetaData.BaseName == triggerSignalToCheck.MetaData.BaseName
                                        && s.MetaData.SignalIndex == triggerSignalToCheck.MetaData.SignalIndex).FirstOrDefault() == null;
                    }
                    else
                    {
                        remove = true;
                    }
                }
                else if (toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal.PIData != null)
                {
                    // A PI trigger keeps its current target while that target is still an axis
                    // key. Only otherwise is it looked up by TargetName, and the result, possibly
                    // null, is stored back.
                    var piTarget = toolModel.CurrentRecordingSetup.TriggerSetup.Target;
                    if (piTarget == null || !toolModel.GmasAxes.ContainsKey(piTarget))
                    {
                        piTarget = toolModel.GmasAxes.Keys.FirstOrDefault(k => k.Name == toolModel.CurrentRecordingSetup.TriggerSetup.TargetName);
                        toolModel.CurrentRecordingSetup.TriggerSetup.Target = piTarget;
                    }

                    if (piTarget == null)
                    {
                        remove = true;
                    }
                    else if (string.IsNullOrEmpty(triggerSignalToCheck.PIData.Name))
                    {
                        // With no PI Name, the trigger is matched by Alias and Index, mirroring
                        // how unnamed PI signals are shown by Alias.
                        var signalSetups = toolModel.GmasAxes[toolModel.CurrentRecordingSetup.TriggerSetup.Target].SignalSetups;
                        remove =
                            signalSetups.Where(s => s.PIData != null && s.PIData.Alias == triggerSignalToCheck.PIData.Alias
                                && s.PIData.Index == triggerSignalToCheck.PIData.Index).FirstOrDefault() == null;
                    }
                    else
                    {
                        var signalSetups = toolModel.GmasAxes[toolModel.CurrentRecordingSetup.TriggerSetup.Target].SignalSetups;
                        // Named PI triggers compare the axis signal's own Name with the trigger's
                        // PI Name, together with the PI Index.
                        remove = signalSetups.Where(s => s.PIData != null && s.Name == triggerSignalToCheck.PIData.Name
                            && s.PIData.Index == triggerSignalToCheck.PIData.Index).FirstOrDefault() == null;
                    }
                }
                else
                {
                    // A trigger signal with neither MetaData nor PIData is left in place.
                    remove = false;
                }
            }

            if (remove)
            {
                // Removal replaces the whole trigger setup with a fresh default one, not just the
                // trigger signal.
                toolModel.CurrentRecordingSetup.TriggerSetup = new TriggerSetup();
            }
        }

        /// <summary>
        /// Checks the driver trigger.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        private void CheckDriverTrigger(RecorderToolModel toolModel)
        {
            bool remove = false;
            if ((toolModel.SignalSetupDictionary != null) && (toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal != null) && (toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal.Target != null))
            {
                var triggerSignalToCheck = toolModel.CurrentRecordingSetup.TriggerSetup.TriggerSignal;

                if (triggerSignalToCheck.MetaData != null)
                {
                    // Drive triggers must match a dictionary entry with the same Target, MetaData
                    // Name and SignalIndex.
                    remove = toolModel.SignalSetupDictionary.Values.Where(s => s.Target == triggerSignalToCheck.Target && (s.MetaData != null) && (s.MetaData.Name == triggerSignalToCheck.MetaData.Name) && s.MetaData.SignalIndex == triggerSignalToCheck.MetaData.SignalIndex).FirstOrDefault() == null;

                    if (remove)
                    {
                        // A missing trigger whose name contains "Digital Input" is kept when its
                        // index lies strictly between 0x3e9 and 0x3f0, which is 1002 through 1007.
                        // Outside that range it is still removed.
                        if (triggerSignalToCheck.MetaData.Name.Contains("Digital Input"))
                        {
                            remove = !(triggerSignalToCheck.MetaData.SignalIndex > 0x3e9 && triggerSignalToCheck.MetaData.SignalIndex < 0x3f0);
                        }
                    }
                }
                else if (triggerSignalToCheck.PIData != null)
                {
                    if (string.IsNullOrEmpty(triggerSignalToCheck.PIData.Name))
                    {
                        // Same PI matching rule as the GMAS check: Alias plus Index when the name
                        // is empty, otherwise Name plus Index, and always restricted to the
                        // trigger's own target.
                        remove = toolModel.SignalSetupDictionary.Values.Where(s => s.Target == triggerSignalToCheck.Target && s.PIData != null && s.PIData.Alias == triggerSignalToCheck.PIData.Alias
                            && s.PIData.Index == triggerSignalToCheck.PIData.Index).FirstOrDefault() == null;
                    }
                    else
                    {
                        remove = toolModel.SignalSetupDictionary.Values.Where(s => s.Target == triggerSignalToCheck.Target && s.PIData != null && s.PIData.Name == triggerSignalToCheck.PIData.Name
                            && s.PIData.Index == triggerSignalToCheck.PIData.Index).FirstOrDefault() == null;
                    }
                }
                else
                {
                    remove = false;
                }
            }

            if (remove)
            {
                toolModel.CurrentRecordingSetup.TriggerSetup = new TriggerSetup();
            }
        }

        /// <summary>
        /// Checks the automatic X axis.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        private void CheckAutoXAxis(RecorderToolModel toolModel)
        {
            // Only automatic trigger mode is checked. This is re-read after CheckAutoAnalyses,
            // which may already have reverted the mode.
            if ((toolModel.CurrentRecordingSetup == null) || (toolModel.CurrentRecordingSetup.TriggerSetup == null) || (toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic))
            {
                return;
            }

            var xAxisSignalsWithAutomatic = new List<string>();

            if (toolModel.CurrentRecordingSetup.XAxisSignals != null)
            {
                foreach (var signalSetup in toolModel.CurrentRecordingSetup.XAxisSignals.Values)
                {
                    // All X-axis signals are listed, not only changed ones, because any X-axis
                    // signal conflicts with automatic mode here.
                    xAxisSignalsWithAutomatic.Add(signalSetup.Name);
                }
            }

            if (xAxisSignalsWithAutomatic.Count > 0)
            {
                var xAxisMessagePanelText = new StringBuilder();

                xAxisMessagePanelText.AppendLine(Resources.XAxis_signals_with_auto_details);

                foreach (var signalName in xAxisSignalsWithAutomatic)
                {
                    xAxisMessagePanelText.AppendLine(signalName);
                }

                xAxisMessagePanelText.AppendLine(Resources.XAxis_signals_with_auto_res);

                // The Yes/No answer decides which side gives way: Yes keeps automatic mode and
                // clears every X-axis signal, while No keeps the signals and restores
                // PrevTrigMode.
                var result = MessagePanel.ShowWarningMessagePanel(Resources.XAxis_signals_with_auto_title, xAxisMessagePanelText.ToString(), MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    toolModel.CurrentRecordingSetup.XAxisSignals.Clear();
                }
                else
                {
                    toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode = toolModel.CurrentRecordingSetup.TriggerSetup.PrevTrigMode;
                }
            }
        }

        /// <summary>
        /// Check automatic analyses asks whether to remove the analyses that are not supported in automatic trigger mode.
        /// </summary>
        /// <param name="toolModel">The recorder tool model.</param>
        /// <param name="modifiedAnalysesNames">The names of the modified analyses.</param>
        /// <param name="analysesToRemove">The analyses to remove.</param>
        private void CheckAutoAnalyses(RecorderToolModel toolModel, List<string> modifiedAnalysesNames, List<AnalysisSetupModel> analysesToRemove)
        {
            // Same automatic-mode guard as CheckAutoXAxis. On the drive path modifiedAnalysesNames
            // is empty, so no prompt is shown.
            if ((toolModel.CurrentRecordingSetup == null) || (toolModel.CurrentRecordingSetup.TriggerSetup == null) || (toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic))
            {
                return;
            }

            if (modifiedAnalysesNames.Count > 0)
            {
                var analysesMessagePanelText = new StringBuilder();

                // The X-axis resource strings are reused for the title and the text around the
                // analysis names.
                analysesMessagePanelText.AppendLine(Resources.XAxis_signals_with_auto_details);

                foreach (var signalName in modifiedAnalysesNames)
                {
                    analysesMessagePanelText.AppendLine(signalName);
                }

                analysesMessagePanelText.AppendLine(Resources.XAxis_signals_with_auto_res);

                var result = MessagePanel.ShowWarningMessagePanel(Resources.XAxis_signals_with_auto_title, analysesMessagePanelText.ToString(), MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    var modifiedAnalysisCollectionKeys = new List<int>();

                    // Each collected analysis is removed from every collection holding it. A key
                    // can be recorded more than once as empty; removing an absent key from the
                    // dictionary does nothing.
                    foreach (AnalysisSetupModel analysis in analysesToRemove)
                    {
                        foreach (int key in toolModel.CurrentRecordingSetup.AnalysisSetupModels.Keys)
                        {
                            if (toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Contains(analysis))
                            {
                                toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Remove(analysis);
                            }

                            if (toolModel.CurrentRecordingSetup.AnalysisSetupModels[key].Count == 0)
                            {
                                modifiedAnalysisCollectionKeys.Add(key);
                            }
                        }
                    }

                    // Empty collections are dropped only after the key loop, since the dictionary
                    // cannot change while its Keys are enumerated.
                    foreach (int index in modifiedAnalysisCollectionKeys)
                    {
                        toolModel.CurrentRecordingSetup.AnalysisSetupModels.Remove(index);
                    }
                }
                else
                {
                    // Declining keeps the analyses and restores the trigger mode held before
                    // automatic was chosen.
                    toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode = toolModel.CurrentRecordingSetup.TriggerSetup.PrevTrigMode;
                }
            }
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <exception cref="System.NotSupportedException">Not supported.</exception>
        public void Execute()
        {
            // Only the model overload is supported; this action always needs a RecorderToolModel
            // to work on.
            throw new NotSupportedException();
        }

        #endregion
    }
}
