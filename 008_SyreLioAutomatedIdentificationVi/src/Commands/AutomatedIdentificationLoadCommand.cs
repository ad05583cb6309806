using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Core.UI.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Tools.Model;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    /// <summary>
    /// Command bound to the tool's load action; it keeps no state of its own apart from the shared
    /// logger.
    /// </summary>
    public class AutomatedIdentificationLoadCommand : ICommand
    {

        /// <summary>
        /// One logger is shared by all instances; it records the chosen file and every failure on
        /// the load path.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationLoadCommand));


        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Loading is always allowed; the unsaved-changes check happens inside Execute instead.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Expects the tool's view model as the parameter. Any exception on the dialog or load path
        /// ends in the catch at the bottom, which only logs it.
        /// </summary>
        public void Execute(object parameter)
        {
            try
            {
                AutomatedIdentificationToolViewModel viewModel = parameter as AutomatedIdentificationToolViewModel;

                if (viewModel.Model == null || viewModel.Model == null)
                {
                    return;
                }

                // If the selected target has unsaved changes, the user must confirm with OK;
                // Cancel stops before any dialog opens or any model value changes.
                if (viewModel.SelectedTargetVM.HasChanges)
                {
                    if (MessagePanel.ShowWarningMessagePanel(Resources.OpenFileTitle, Resources.LoseUnsavedChangesMessge, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                OpenFileDialog openFileDlgLoadFile = new OpenFileDialog();
                // The filter string is built by formatting a resource string with the ".aix"
                // extension, and the filter index comes from the view model.
                openFileDlgLoadFile.FilterIndex = viewModel.ExperimentFilterIndex;
                openFileDlgLoadFile.Filter = string.Format(Resources.ExperimentSettingsDialogFilter, ".aix");

                // The last used folder is offered as the starting folder only when it still
                // exists, so a deleted or moved folder falls back to the dialog's default.
                if (System.IO.Directory.Exists(viewModel.SettingsModel.LoadSavePath))
                {
                    openFileDlgLoadFile.InitialDirectory = viewModel.SettingsModel.LoadSavePath;
                }

                // The dialog refuses names of files that do not exist; LoadSettingsFile checks
                // existence again.
                openFileDlgLoadFile.CheckFileExists = true;
                openFileDlgLoadFile.Title = Resources.OpenSettingsFileTitle;

                if (openFileDlgLoadFile.ShowDialog() == DialogResult.OK)
                {
                    string selectedFilePath = openFileDlgLoadFile.FileName;

                    log.Info(string.Format("Automated Identification: Open Experiment Settings File - {0}", selectedFilePath));

                    //Set current open path for future loading
                    viewModel.SettingsModel.LoadSavePath = System.IO.Path.GetDirectoryName(openFileDlgLoadFile.FileName);
                    // Undo history and the displayed file path change only after a successful
                    // load. On failure, settings already applied by the partial load stay in the
                    // model.
                    if (LoadSettingsFile(viewModel, selectedFilePath))
                    {
                        viewModel.UndoManager.ClearUndoStack();
                        // Passes the file name without its folder and the folder on its own, with
                        // the flag set to true.
                        viewModel.ResetFilePath(openFileDlgLoadFile.SafeFileName, Path.GetDirectoryName(openFileDlgLoadFile.FileName), true);
                    }
                    else
                    {
                        log.Error(string.Format("Automated Identification: Failed opening - the illegal Experiment Settings file {0}", selectedFilePath));
                        // The error is shown through the dispatching service under the
                        // "LoadSettingFaild" key, with the file path as its single argument.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileError, false, "LoadSettingFaild", new string[] { selectedFilePath });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Automated Identification: Failed during opening - Experiment Settings file", ex);
            }
        }

        /// <summary>
        /// Also public, so a path can be loaded without the dialog. Returns false for a null, empty
        /// or missing path, for XML that fails to parse, and for any result of false from
        /// LoadSettingsModel.
        /// </summary>
        public bool LoadSettingsFile(AutomatedIdentificationToolViewModel viewModel, string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            try
            {

                //Load file
                XDocument fileDoc = XDocument.Load(path);

                // If the view model's ExperimentSettings is not of this settings type, the cast
                // yields null and LoadSettingsModel returns false before it reads anything.
                AutomatedIdentificationExperimentSettingsModel settingsModel = viewModel.Model.ExperimentSettings as AutomatedIdentificationExperimentSettingsModel;

                //Load model
                return LoadSettingsModel(settingsModel, viewModel, fileDoc);

            }
            catch (Exception ex)
            {
                log.Error(string.Format("Automated Identification: Failed opening - the illegal Experiment Settings file {0}\the Message: {1}", path, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Applies the document to the settings model in a fixed order. Every exception thrown by
        /// the helpers below, such as a missing required element, a bool or enum text that will not
        /// parse, or a non-element child node, is caught here and reported as false.
        /// </summary>
        private bool LoadSettingsModel(AutomatedIdentificationExperimentSettingsModel settingsModel, AutomatedIdentificationToolViewModel viewModel, XDocument doc)
        {
            if (settingsModel == null || doc == null)
            {
                return false;
            }
            try
            {

                // A document whose root element has a different name is rejected before any model
                // value is touched.
                if ((doc.Elements().Last()).Name != "Automated-Identification-Experiment-Settings")
                {
                    return false;
                }

                XElement root = doc.Element("Automated-Identification-Experiment-Settings");

                // Experiment-Path is required. Without it the Value access throws and the load
                // fails at this point.
                settingsModel.ExperimentPath = root.Element("Experiment-Path").Value;

                var processSettings = root.Element("Process-Settings");
                // Process settings must come first. They rebuild BaseTargets, which the motion
                // parameters and the later steps depend on.
                if (!LoadProcessSettings(settingsModel, viewModel, processSettings))
                {
                    return false;
                }

                var experimentSettings = root.Element("Experiment-Settings");
                if (!LoadExperimentSettings(settingsModel, viewModel, experimentSettings))
                {
                    return false;
                }

                // Read only after both sections have loaded, so a failure in either section leaves
                // this flag unchanged.
                settingsModel.MotorOffBeforeExperiment = bool.Parse(processSettings.Element("Motor-Off-Before-Experiment").Value);

                //Load Steps List
                settingsModel.ExperimentSteps.Clear();
                var expStepListNode = root.Element("Experiment-Steps-List");
                if (expStepListNode != null)
                {
                    // Every child node is cast to XElement, so a comment or text node inside the
                    // list throws and fails the whole load.
                    foreach (XElement stepNode in expStepListNode.Nodes())
                    {
                        ExpStepModel newExpStepModel = new ExpStepModel();

                        // The step is added before its points are read, so a step whose points all
                        // fail to match stays in the list with no values.
                        settingsModel.ExperimentSteps.Add(newExpStepModel);

                        // Each step must contain a Base-Points element. Without one the loop below
                        // throws.
                        var basePointsNode = stepNode.Element("Base-Points");
                        foreach (XElement pointNode in basePointsNode.Nodes())
                        {
                            string targetName = pointNode.Element("TargetName").Value;
                            string parentGroupName = pointNode.Element("Parent-Group-Name").Value;

                            // A point matches a flat base target with the same name and the same
                            // parent group, and null and empty group names count as equal. For
                            // example, a target with a null ParentGroup matches a point whose
                            // Parent-Group-Name is empty.
                            ExperimentBaseTarget baseTarget = settingsModel.FlatBaseTargets.FirstOrDefault(x => x.Target.Name == targetName &&
                                                                                                        ((string.IsNullOrEmpty(x.ParentGroup) && string.IsNullOrEmpty(parentGroupName)) || parentGroupName == x.ParentGroup));
                            // Points whose target is not found are skipped silently. If a step
                            // lists the same target twice, the first position is kept.
                            if (baseTarget != null && !newExpStepModel.Values.ContainsKey(baseTarget))
                            {
                                double posDouble = 0;
                                StringHelper.TryParseDouble(pointNode.Element("Position").Value, out posDouble);
                                newExpStepModel.Values.Add(baseTarget, new DoubleValue(posDouble));
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Automated Identification: Failed loading settings file", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets and refills the selection-related parts of the model. When the Process-Settings
        /// element is absent, nothing is changed and true is returned.
        /// </summary>
        private bool LoadProcessSettings(AutomatedIdentificationExperimentSettingsModel settingsModel, AutomatedIdentificationToolViewModel viewModel, XElement processSettings)
        {
            if (processSettings != null)
            {
                // The tree selection is cleared before BaseTargets is emptied, so the tree and the
                // model start from the same empty state.
                viewModel.ClearSelection(viewModel.TreeList);

                settingsModel.BaseTargets.Clear();

                //Load Selected Drive
                var selectedDrive = viewModel.DrivesList.FirstOrDefault(x => x.Name == processSettings.Element("Selected-Drive").Value);
                if (selectedDrive != null)
                {
                    settingsModel.SelectedDrive = selectedDrive;
                }

                //Load Dwell Time
                uint dwellTime = 0;
                // uint.TryParse sets 0 when the text is not a valid unsigned number, so a bad or
                // negative value becomes a dwell time of 0.
                uint.TryParse(processSettings.Element("Dwell-Time").Value, out dwellTime);
                settingsModel.DwellTime = dwellTime;

                // This flag controls two later steps: whether a Maestro is looked up here, and
                // whether Jerk or Smooth-Factor is read for each axis below.
                settingsModel.MotionUnderMaestro = bool.Parse(processSettings.Element("Motion-Under-Maestro").Value);
                if (settingsModel.MotionUnderMaestro)
                {
                    //Find Selected Maestro
                    string selectedMaestroName = processSettings.Element("Selected-Maestro").Value;
                    if (!string.IsNullOrEmpty(selectedMaestroName))
                    {
                        // The Maestro is looked up by name among the workspace targets. A name
                        // that is missing or belongs to another target type leaves SelectedMaestro
                        // unchanged.
                        MaestroTargetModel selectedMaestro = MainModel.Instance.Workspace.Targets.GetTarget(selectedMaestroName) as MaestroTargetModel;
                        if (selectedMaestro != null)
                        {
                            settingsModel.SelectedMaestro = selectedMaestro;
                        }
                    }
                }

                // Holds the text of every base target entry that could not be matched, so that
                // their motion parameters can be skipped later.
                List<string> mismatchAxes = new List<string>();

                //Read Base Targets
                var baseTargetsNode = processSettings.Element("Base-Targets");
                IList<ITargetModel> availableTargets = viewModel.GetAvailableTargets();

                // Each entry is matched with a check of the group's axes. A group only matches if
                // its axis count and every axis name agree with the file.
                foreach (XElement targetNode in baseTargetsNode.Nodes())
                {
                    ITargetModel targetModel = FindMatchTarget(availableTargets, targetNode, true);
                    if (targetModel == null)
                    {
                        mismatchAxes.Add(targetNode.Value);
                    }
                    else
                    {
                        settingsModel.BaseTargets.Add(targetModel);
                    }
                }

                if (mismatchAxes.Count > 0)
                {
                    // A single warning is shown no matter how many targets were missing, and
                    // loading continues with the targets that did match.
                    MessagePanel.ShowWarningMessagePanel(Resources.MismatchAxesTitle, Resources.MismatchAxesWarning, MessageBoxButtons.OK);
                }

                //Read Axes Motion Parameters
                settingsModel.AxesMotionParamsDic.Clear();
                // Motion parameters are optional. The dictionary is emptied in either case, so a
                // file without this element leaves no parameters at all.
                if (processSettings.Element("Axes-Motion-Params") != null)
                {
                    var motionParamsNode = processSettings.Element("Axes-Motion-Params");
                    foreach (XElement motionParamNode in motionParamsNode.Nodes())
                    {
                        string targetName = motionParamNode.Attribute("Name").Value;
                        bool isGroup = bool.Parse(motionParamNode.Attribute("Is-Group").Value);


                        // Entries named in the mismatch list are skipped.
                        if (!mismatchAxes.Contains(targetName))
                        {
                            AxisMotionParams param = new AxisMotionParams();

                            double tempVal = 0;
                            StringHelper.TryParseDouble(motionParamNode.Element("Acceleration").Value, out tempVal);
                            param.Acceleration = tempVal;

                            tempVal = 0;
                            StringHelper.TryParseDouble(motionParamNode.Element("Deceleration").Value, out tempVal);
                            param.Deceleration = tempVal;

                            tempVal = 0;
                            StringHelper.TryParseDouble(motionParamNode.Element("Velocity").Value, out tempVal);
                            param.Velocity = tempVal;

                            tempVal = 0;
                            // Both file fields are stored in the same Jerk property. Under Maestro
                            // the Jerk element is read, otherwise the Smooth-Factor element, so
                            // only that element is required.
                            if (settingsModel.MotionUnderMaestro)
                            {
                                StringHelper.TryParseDouble(motionParamNode.Element("Jerk").Value, out tempVal);
                            }
                            else
                            {
                                StringHelper.TryParseDouble(motionParamNode.Element("Smooth-Factor").Value, out tempVal);
                            }
                            param.Jerk = tempVal;


                            // IsMsc is optional. When it is absent, IsMcs keeps whatever value a
                            // new AxisMotionParams starts with.
                            XElement isMscNode = motionParamNode.Element("IsMsc");
                            if (isMscNode != null)
                            {
                                param.IsMcs = bool.Parse(motionParamNode.Element("IsMsc").Value);
                            }

                            //Find target and match param
                            ITargetModel targetModel = FindMatchTarget(settingsModel.BaseTargets, motionParamNode, false);

                            // Parameters for a target with no match are dropped. If a target
                            // appears twice, the first entry wins.
                            if (targetModel != null && !settingsModel.AxesMotionParamsDic.ContainsKey(targetModel))
                            {
                                settingsModel.AxesMotionParamsDic.Add(targetModel, param);
                            }
                        }
                    }
                }

                // Called once base targets and their parameters are in place, so the view model
                // refreshes from the complete loaded state.
                viewModel.RefreshBaseTargetOnLoad();

                var otherNodes = processSettings.Element("Other-Nodes");

                if (otherNodes != null)
                {
                    // The selection handler is detached while check states are restored, so
                    // setting IsChecked below does not trigger selection handling for each node.
                    // It is attached again after the loop.
                    viewModel.UnregisterTreeSelectionEvent();

                    foreach (var maestroElement in otherNodes.Elements())
                    {
                        // A Maestro element matches a GMAS tree node whose target has the same
                        // name as its TargetName attribute. Elements with no matching node are
                        // ignored.
                        TreeNodeModel maestroNode = viewModel.TreeList.FirstOrDefault(x => x.NodeType == TreeNodeType.GMAS && ((WorkspaceTreeNodeModel)x).Target.Name == maestroElement.Attribute("TargetName").Value);

                        if (maestroNode != null)
                        {
                            maestroNode.IsChecked = bool.Parse(maestroElement.Attribute("Checked").Value);

                            foreach (var subElement in maestroElement.Elements())
                            {
                                // A child element matches a child node when the element's name
                                // equals the text form of the node's NodeType.
                                var matchSubNode = maestroNode.Children.FirstOrDefault(x => (XName)x.NodeType.ToString() == subElement.Name);

                                if (matchSubNode != null)
                                {
                                    matchSubNode.IsChecked = bool.Parse(subElement.Attribute("Checked").Value);
                                }
                            }
                        }
                    }

                    viewModel.RegisterTreeSelectionEvent();
                }

            }
            // Returns true in every case that gets this far; problems inside this method reach the
            // caller as exceptions, not as false.
            return true;
        }

        /// <summary>
        /// Sets the experiment type before the parameters are read, because the type decides which
        /// parameter set is loaded.
        /// </summary>
        private bool LoadExperimentSettings(AutomatedIdentificationExperimentSettingsModel settingsModel, AutomatedIdentificationToolViewModel viewModel, XElement experimentSettings)
        {
            if (experimentSettings != null)
            {

                // Enum.Parse requires the text to name an ExperimentType member; otherwise it
                // throws and the load fails.
                settingsModel.ExperimentType = (ExperimentType)Enum.Parse(typeof(ExperimentType), experimentSettings.Element("Experiment-Type").Value);
                LoadSpecificExperimentParameters(settingsModel, viewModel, experimentSettings.Element("Experiment-Parameters"));

            }
            return true;
        }


        /// <summary>
        /// Writes values into the data object for the current experiment type only, leaving the
        /// data objects of the other types as they were. Returns true whether or not the
        /// Experiment-Parameters element is present.
        /// </summary>
        private bool LoadSpecificExperimentParameters(AutomatedIdentificationExperimentSettingsModel settingsModel, AutomatedIdentificationToolViewModel viewModel, XElement experimentParameters)
        {
            int tempIntValue = 0;
            double tempDoubleValue = 0.0;

            if (experimentParameters != null)
            {

                // Three experiment types are handled. For any other type, or when the parameters
                // element is missing, nothing is loaded.
                switch (settingsModel.ExperimentType)
                {
                    #region Sine Sweep

                    case ExperimentType.SineSweepIdentification:

                        // Values are written into the existing sine sweep data object rather than
                        // a new one.
                        VelocitySineSweepDataModel sweepSettingsModel = settingsModel.SineSweepData;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Current-Level").Value, out tempIntValue);
                        sweepSettingsModel.CurrentLevel = tempIntValue;

                        // The current settings and controller mode are parsed as enum names.
                        // Unknown text throws and fails the load.
                        sweepSettingsModel.CurrentSettings = (CurrentSettings)Enum.Parse(typeof(CurrentSettings), experimentParameters.Element("Current-Settings").Value);

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("ER2").Value, out tempIntValue);
                        sweepSettingsModel.TrackingLimits.ER2 = tempIntValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("ER3").Value, out tempIntValue);
                        sweepSettingsModel.TrackingLimits.MaxPositionErrorER3 = tempIntValue;

                        sweepSettingsModel.SelectedControllerMode = (ControllerMode)Enum.Parse(typeof(ControllerMode), experimentParameters.Element("Selected-Controller-Mode").Value);

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Velocity-Controller-Gain").Value, out tempDoubleValue);
                        sweepSettingsModel.VelocityControllerGain = tempDoubleValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Velocity-Controller-Zero").Value, out tempDoubleValue);
                        sweepSettingsModel.VelocityControllerZero = tempDoubleValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Position-Controller-Gain").Value, out tempDoubleValue);
                        sweepSettingsModel.PositionControllerGain = tempDoubleValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Lpf-Frequency").Value, out tempDoubleValue);
                        sweepSettingsModel.LpfFrequency = tempDoubleValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Carrier-Level").Value, out tempIntValue);
                        sweepSettingsModel.CarrierLevel = tempIntValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Carrier-Frequency").Value, out tempIntValue);
                        sweepSettingsModel.CarrierFrequency = tempIntValue;

                        // Stores the table-or-range flag, while both the start/end/count range and
                        // the frequency table are always read and stored.
                        sweepSettingsModel.ExperimentFrequencies.ByFrequencyTable = bool.Parse(experimentParameters.Element("By-Frequency-Table").Value);

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Start-Frequency").Value, out tempDoubleValue);
                        sweepSettingsModel.ExperimentFrequencies.StartFrequency = tempDoubleValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("End-Frequency").Value, out tempDoubleValue);
                        sweepSettingsModel.ExperimentFrequencies.EndFrequency = tempDoubleValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Number-Of-Points").Value, out tempIntValue);
                        sweepSettingsModel.ExperimentFrequencies.NumberOfPoints = tempIntValue;

                        XElement frequencyTable = experimentParameters.Element("Frequency-Table");
                        // Builds a new table instead of changing the existing one. The
                        // Frequency-Table element is required, because Elements() is called on it
                        // directly.
                        NotifyDirtyCollection<FrequencyItem> freqsList = new NotifyDirtyCollection<FrequencyItem>();

                        int FrequencyItemIndex = 1;
                        foreach (var itemNode in frequencyTable.Elements())
                        {
                            FrequencyItem newItem = new FrequencyItem();

                            tempDoubleValue = 0;
                            StringHelper.TryParseDouble(itemNode.Element("Frequency").Value, out tempDoubleValue);
                            newItem.Frequency = tempDoubleValue;

                            tempDoubleValue = 0;
                            StringHelper.TryParseDouble(itemNode.Element("Amplitude").Value, out tempDoubleValue);
                            newItem.Amplitude = tempDoubleValue;

                            // Indexes are assigned from 1 in document order. Three items get 1, 2
                            // and 3, whatever order their frequencies are in.
                            newItem.Index = FrequencyItemIndex++;
                            newItem.IsNew = true;
                            freqsList.Add(newItem);
                        }

                        // The table reaches the model through the frequency editor's view model,
                        // not by direct assignment.
                        viewModel.FrequencyEditorVM.SetManualPlant(freqsList);
                        break;

                    #endregion

                    #region FastId
                    case ExperimentType.FastIdentification:
                        VelocityFastIdDataModel fastIdSettingsModel = settingsModel.FastIdData;
                        // The three band flags are parsed one by one, and this code does not
                        // require exactly one of them to be true.
                        fastIdSettingsModel.IsLowFrequncy = bool.Parse(experimentParameters.Element("Is-Low-Frequncy").Value);
                        fastIdSettingsModel.IsNormalBand = bool.Parse(experimentParameters.Element("Is-Normal-Band").Value);
                        fastIdSettingsModel.IsFullBand = bool.Parse(experimentParameters.Element("Is-Full-Band").Value);

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Current-Level").Value, out tempIntValue);
                        fastIdSettingsModel.FastCurrentLevel = tempIntValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("ER2").Value, out tempIntValue);
                        fastIdSettingsModel.TrackingLimits.ER2 = tempIntValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("ER3").Value, out tempIntValue);
                        fastIdSettingsModel.TrackingLimits.MaxPositionErrorER3 = tempIntValue;

                        break;
                    #endregion

                    #region Bode Verification
                    case ExperimentType.ClosedLoopBodeVerification:
                        // Only amplitude, current limit and the frequency range are read for Bode
                        // verification; there is no frequency table.
                        VelocityPositionBodeVerificationDataModel BodeSettingsModel = settingsModel.BodeVerificationData;
                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Amplitude").Value, out tempIntValue);
                        BodeSettingsModel.Amplitude = tempIntValue;

                        BodeSettingsModel.IsFixedAmplitude = bool.Parse(experimentParameters.Element("Is-Fixed-Amplitude").Value);

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Current-Limit").Value, out tempIntValue);
                        BodeSettingsModel.CurrentLimit = tempIntValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("Start-Frequency").Value, out tempDoubleValue);
                        BodeSettingsModel.ExperimentFrequencies.StartFrequency = tempDoubleValue;

                        tempDoubleValue = 0;
                        StringHelper.TryParseDouble(experimentParameters.Element("End-Frequency").Value, out tempDoubleValue);
                        BodeSettingsModel.ExperimentFrequencies.EndFrequency = tempDoubleValue;

                        tempIntValue = 0;
                        StringHelper.TryParseInt32(experimentParameters.Element("Number-Of-Points").Value, out tempIntValue);
                        BodeSettingsModel.ExperimentFrequencies.NumberOfPoints = tempIntValue;

                        break;
                    #endregion
                    default:
                        break;
                }

            }
            return true;
        }

        /// <summary>
        /// Returns the target from availableTargets that matches the entry, or null. The name comes
        /// from the Name attribute, or from the element's text when the attribute is missing. The
        /// Is-Group attribute is required.
        /// </summary>
        private ITargetModel FindMatchTarget(IList<ITargetModel> availableTargets, XElement target, bool checkGroupAxes)
        {
            string targetName = target.Attribute("Name") == null ? target.Value : target.Attribute("Name").Value;

            // An entry without a name never matches.
            if (string.IsNullOrEmpty(targetName))
            {
                return null;
            }

            bool isGroup = bool.Parse(target.Attribute("Is-Group").Value);
            XElement axesNameNode = target.Element("Axes-Name");

            int axesCount = 0;
            // The axis count is only needed for groups. Nodes() counts every child node, not just
            // elements.
            if (isGroup && axesNameNode != null)
            {
                axesCount = axesNameNode.Nodes().Count();
            }

            // A non-group entry matches only non-group targets, and a group entry matches only
            // group targets. With checkGroupAxes set, the axis count must also agree: an entry
            // listing 2 axes under a group name matches only a group of that name with 2 axes.
            ITargetModel matchTarget = availableTargets.FirstOrDefault(t => t.Name == targetName &&
                                                                            ((!isGroup && t.TargetType != TargetType.Group) ||
                                                                             (isGroup && t.TargetType == TargetType.Group && (!checkGroupAxes || (t as GMASGroupTargetModel).Axes.Count == axesCount))));
            if (matchTarget == null)
            {
                return null;
            }

            //Verify that all group axes exist
            if (checkGroupAxes && isGroup)
            {
                foreach (XElement axisNode in axesNameNode.Nodes())
                {
                    if (!(matchTarget as GMASGroupTargetModel).Axes.ContainsKey(axisNode.Value))
                    {
                        return null;
                    }
                }
            }

            return matchTarget;
        }
        #endregion
    }

}
