/*
 * Loads a Move & Settle experiment from an XML file picked in an open-file dialog and installs it
 * in the tool view model. Execute shows the dialog and calls LoadMapFile, which fills a new
 * MoveAndSettleModel through LoadExperimentDataModel. On success the model is wrapped in an
 * ExperimentTarget and set on the view model; on failure an error message is shown. Parsing first
 * checks the file's axes against the targets under the selected controller and records the names
 * that do not match, so later sections skip them. It then reads axis motion parameters, dwell
 * time, base targets, tests and steps in that order, because steps refer to tests by index and to
 * flat base targets by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tools.Model;
using SyreLio.Main.Model;

using GMAS = DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.Base.Elements;

namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    /// <summary>
    /// UI command whose parameter must be a MoveAndSettleToolViewModel with a non-null Model; any
    /// other parameter makes Execute do nothing.
    /// </summary>
    public class MoveAndSettleExperimentLoadCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleExperimentLoadCommand));

        /// <summary>
        /// The command is always enabled, so CanExecuteChanged is declared for ICommand but is not
        /// raised in this class.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // The as cast gives null for a missing or mismatched parameter, and the null check
                // below then skips all work.
                var viewModel = parameter as MoveAndSettleToolViewModel;

                if (viewModel != null && viewModel.Model != null)
                {
                    OpenFileDialog fileBrowserDialog = new OpenFileDialog();

                    fileBrowserDialog.FilterIndex = viewModel.ExperimentFilterIndex;
                    fileBrowserDialog.Filter = Resources.ExperimentSettingsDialogFilter;

                    // The remembered folder is used only if it still exists; otherwise the dialog
                    // opens in its default location.
                    if (Directory.Exists(viewModel.SettingsModel.LoadSavePath))
                        fileBrowserDialog.InitialDirectory = viewModel.SettingsModel.LoadSavePath;

                    fileBrowserDialog.CheckFileExists = true;
                    fileBrowserDialog.Title = Resources.OpenMoveSettleSeetingsDialogTitle;

                    if (fileBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        var fullFilePath = fileBrowserDialog.FileName;

                        log.Info(string.Format("Move & Settle: Open Experiment Settings File {0}", fullFilePath));

                        // LoadMapFile returns null for every failure it handles, so the null check
                        // below is the only success test.
                        ExperimentBaseModel mapFile = LoadMapFile(viewModel, fullFilePath);
                        // The folder is saved before the null check, so the next dialog opens in
                        // this folder even when the file was rejected.
                        viewModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileBrowserDialog.FileName);

                        if (mapFile != null)
                        {
                            var experimentTarget = new ExperimentTarget(mapFile);

                            viewModel.SetModel(experimentTarget);
                            viewModel.ExperimentFilterIndex = fileBrowserDialog.FilterIndex;
                            // The shown file name and folder are taken from the dialog only after
                            // the model has been replaced.
                            viewModel.ResetFilePath(fileBrowserDialog.SafeFileName, Path.GetDirectoryName(fileBrowserDialog.FileName), true);
                        }
                        else
                        {
                            log.Error(string.Format("Move & Settle: Failed opening - the illegal Experiment Settings file {0}",
                                fullFilePath));

                            // The message key and the file path argument are handed to the shared
                            // error service, which shows the user-facing error.
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.eINACTION, false,
                                "LoadSettingFaild", new[] { fullFilePath });
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the dialog, SetModel or ResetFilePath are only logged and not
                // rethrown, so the user gets no message for them.
                log.Error("Move & Settle: Failed during opening - Experiment Settings file", exc);
            }
        }

        /// <summary>
        /// Returns the parsed model, or null if the path is empty, the file is missing, the XML
        /// cannot be loaded, or LoadExperimentDataModel reports failure.
        /// </summary>
        public ExperimentBaseModel LoadMapFile(MoveAndSettleToolViewModel viewModel, string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {

                try
                {
                    XDocument doc = XDocument.Load(path);

                    // A new model is filled here, so a file that fails partway never alters the
                    // model the view model currently holds.
                    ExperimentBaseModel tempExperimentSettings = new MoveAndSettleModel();

                    // The root element must be named MoveAndSettleExperimentSettings; a file with
                    // any other root gives null.
                    if (LoadExperimentDataModel(tempExperimentSettings, viewModel, doc, "MoveAndSettleExperimentSettings"))
                        return tempExperimentSettings;
                    else
                        return null;

                }
                catch (Exception Ex)
                {
                    // Exceptions from XDocument.Load are logged with their message and turned into
                    // a null result.
                    log.Error(string.Format("Move & Settle: Failed opening - the illegal Experiment Settings file {0}\the Message: {1}",
                    path, Ex.Message));

                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the children of the given target that are GMAS drives, virtual axes or groups;
        /// a null target gives an empty list. The file's axes are matched against this list.
        /// </summary>
        private IList<ITargetModel> GetAvailableTargets(TargetModel gmas_target)
        {
            IList<ITargetModel> availableTargets = new List<ITargetModel>();
            var allTargets = new TargetModelsCollection();

            if (gmas_target != null)
            {
                // GetMaestroChildren fills the collection passed by ref with the targets under the
                // named parent.
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(gmas_target.Name, ref allTargets);

                foreach (var item in allTargets)
                {
                    if (item.TargetType == TargetType.DriveNGGMASNetwork ||
                        item.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                        item.TargetType == TargetType.MpMotionViriualAxisGmas ||
                        item.TargetType == TargetType.Group)
                    {
                        availableTargets.Add(item);
                    }
                }
            }

            return availableTargets;
        }

        /// <summary>
        /// Fills experimentModel from the document and returns true; it returns false for a null
        /// model or document, a wrong root name, or any exception. A document without a Properties
        /// element still returns true and leaves the model empty.
        /// </summary>
        private bool LoadExperimentDataModel(ExperimentBaseModel experimentModel, MoveAndSettleToolViewModel viewModel, XDocument doc, string header)
        {
            if (experimentModel == null || doc == null)
                return false;

            try
            {
                // An XDocument has at most one root element, so Last() is the root whose name is
                // compared with header.
                if (doc.Elements().Last().Name != header)
                    return false;

                var properties = doc.Element(header).Element("Properties");

                if (properties != null)
                {
                    List<string> axesNotInList = new List<string>();
                    // The available targets come from the view model's SelectedTarget, while
                    // SelectedAxisBySelectedTarget below searches under the main tool's selected
                    // target.
                    IList<ITargetModel> availableTargets = GetAvailableTargets(viewModel.SelectedTarget);

                    // Only the collected names are used; the boolean result is ignored, so
                    // mismatched axes are skipped rather than failing the load.
                    MatchAxesInSettingsFile(properties, availableTargets, axesNotInList);

                    if (properties.Element("AxesMotionParams") != null)
                    {
                        foreach (var axisNode in properties.Element("AxesMotionParams").Nodes())
                        {
                            // A missing Name or IsGroup attribute, or an IsGroup value that is not
                            // true or false, throws and makes the whole load return false.
                            string name = ((XElement)axisNode).Attribute("Name").Value;
                            bool isGroup = bool.Parse(((XElement)axisNode).Attribute("IsGroup").Value);

                            if (!axesNotInList.Contains(name))
                            {
                                var motionParam = new AxisMotionParams();

                                double param = 0;
                                // Each motion field must exist, because Element returning null
                                // makes .Value throw; its text is parsed with
                                // StringHelper.TryParseDouble.
                                StringHelper.TryParseDouble(((XElement)axisNode).Element("Acceleration").Value, out param);
                                motionParam.Acceleration = param;

                                param = 0;
                                StringHelper.TryParseDouble(((XElement)axisNode).Element("Deceleration").Value, out param);
                                motionParam.Deceleration = param;

                                param = 0;
                                StringHelper.TryParseDouble(((XElement)axisNode).Element("Velocity").Value, out param);
                                motionParam.Velocity = param;

                                param = 0;
                                StringHelper.TryParseDouble(((XElement)axisNode).Element("Jerk").Value, out param);
                                motionParam.Jerk = param;

                                // The name is resolved to a live TargetModel of the matching kind;
                                // unresolved names are dropped, and for a repeated target the
                                // first entry wins.
                                TargetModel target = SelectedAxisBySelectedTarget(name, isGroup);

                                if (target != null && !experimentModel.ExperimentSettings.AxesMotionParamsDic.ContainsKey(target))
                                {
                                    experimentModel.ExperimentSettings.AxesMotionParamsDic.Add(target, motionParam);
                                }
                            }
                        }
                    }

                    uint tempDwellTime = 0;
                    // uint.TryParse leaves 0 on failure, so a value such as "-5" or "abc" loads as
                    // a dwell time of 0.
                    uint.TryParse(properties.Element("DwellTime").Value, out tempDwellTime);
                    experimentModel.ExperimentSettings.DwellTime = tempDwellTime;

                    var tempRecord = false;
                    // bool.TryParse leaves false on failure, so any text other than true or false
                    // turns recording off.
                    bool.TryParse(properties.Element("RecordTests").Value.ToString(), out tempRecord);
                    (experimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel).RecordTests = tempRecord;

                    experimentModel.ExperimentSettings.ExperimentPath = properties.Element("ExperimentPath").Value;

                    // The BaseTargets element is required, because a missing element makes Nodes()
                    // throw and the load returns false.
                    var baseTargetsNode = properties.Element("BaseTargets");

                    foreach (var item in baseTargetsNode.Nodes())
                    {
                        bool isGroup = bool.Parse(((XElement)item).Attribute("IsGroup").Value);

                        // Base target names are taken from the element text, not a Name attribute,
                        // and mismatched names are skipped.
                        if (!axesNotInList.Contains(((XElement)item).Value))
                        {
                            TargetModel tempTarget = SelectedAxisBySelectedTarget(((XElement)item).Value, isGroup);

                            if (tempTarget != null)
                            {
                                experimentModel.ExperimentSettings.BaseTargets.Add(tempTarget);
                            }
                        }
                    }

                    // Called before the steps are read, because step values below are looked up in
                    // ExperimentSettings.FlatBaseTargets.
                    viewModel.AddFlatBaseTargets(experimentModel.ExperimentSettings.BaseTargets, experimentModel);

                    // Tests are loaded before the steps, because each step looks up its test by
                    // the index assigned there.
                    ExtractTestModelList(experimentModel, doc, header);

                    var expStepNodeList = properties.Element("ExpStepsList");

                    foreach (XElement expStepNode in expStepNodeList.Nodes())
                    {
                        TargetModel tempTarget = null;

                        // A step whose target was reported as mismatched is still added, with a
                        // null Target.
                        if (!axesNotInList.Contains(expStepNode.Element("Target").Value))
                        {
                            var isGroup = bool.Parse(expStepNode.Element("Target").Attribute("IsGroup").Value);
                            tempTarget = SelectedAxisBySelectedTarget(expStepNode.Element("Target").Value, isGroup);
                        }

                        // TestID is compared with the position-based index from
                        // ExtractTestModelList; no match, or a test of another type, leaves
                        // SingleTestModel null.
                        var expStep = new MoveAndSettleExpStepModel
                        {
                            Index = int.Parse(expStepNode.Element("Index").Value),
                            SingleTestModel = (experimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel).TestModelsList.FirstOrDefault(x => x.Index == int.Parse(expStepNode.Element("TestID").Value)) as SingleTestModel,
                            Target = tempTarget
                        };

                        experimentModel.ExperimentSettings.ExperimentSteps.Add(expStep);

                        var values = expStepNode.Element("Values");


                        // Files that name this element BasePoints are read through the fallback;
                        // if neither element exists, Nodes() throws and the load fails.
                        if (values == null)
                            values = expStepNode.Element("BasePoints");

                        foreach (XElement item in values.Nodes())
                        {

                            // The Target text can be a bare axis name or a group.axis pair, and it
                            // is resolved against the flat base targets.
                            var experimentTarget = SelectedAxisBySelectedTargetAndGroupParent(item.Element("Target").Value,
                                axesNotInList, experimentModel.ExperimentSettings.FlatBaseTargets);

                            // A value is kept only if its target resolves and is not already in
                            // the step, so the first position for a target wins.
                            if (experimentTarget != null && !expStep.Values.ContainsKey(experimentTarget))
                            {
                                expStep.Values.Add(experimentTarget,
                                       new DoubleValue(Convert.ToDouble(item.Element("Position").Value)));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Move & Settle: Failed opening - the illegal Experiment&Verification file", exc);
                // The model may already be partly filled at this point, but LoadMapFile returns
                // null in this case, so that model is dropped.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds one MoveAndSettleSingleTestModel per child of TestModelsList. Index is set by
        /// position from 1 (the third test gets 3), not from any id in the file. A missing element
        /// or bad number throws into the caller's catch.
        /// </summary>
        private void ExtractTestModelList(ExperimentBaseModel experimentSettings, XDocument doc, string header)
        {
            var testModelsListNode = doc.Element(header).Element("TestModelsList");
            int index = 0;

            foreach (XElement testNode in testModelsListNode.Nodes())
            {

                //create ISingleTestModel
                var singleTestModel = new MoveAndSettleSingleTestModel
                {
                    Index = ++index,
                    TestName = testNode.Element("TestName").Value,
                    Acceleration = StringHelper.ParseDouble(testNode.Element("Acceleration").Value),
                    Deceleration = StringHelper.ParseDouble(testNode.Element("Deceleration").Value),
                    Distance = ExtractDistanceValues(testNode),
                    GroupDimension = int.Parse(testNode.Element("GroupDimension").Value),
                    IsGroupTarget = bool.Parse(testNode.Element("IsGroupTarget").Value),
                    Jerk = StringHelper.ParseDouble(testNode.Element("Jerk").Value),
                    PositionUserUnit = (PositionDisplayUnits)Enum.Parse(typeof(PositionDisplayUnits), testNode.Element("PositionUserUnit").Value),
                    RelativePosition = StringHelper.ParseDouble(testNode.Element("RelativePosition").Value),
                    Repetitions = int.Parse(testNode.Element("Repetitions").Value),
                    TargetTime = StringHelper.ParseDouble(testNode.Element("TargetTime").Value),
                    Velocity = StringHelper.ParseDouble(testNode.Element("Velocity").Value)

                };

                //setting velocity units for version 2.2 compatible - v2.3 is always order 1/s
                if (testNode.Element("VelocityUserUnit") != null)
                {
                    // When VelocityUserUnit is missing, NoConversion is used.
                    singleTestModel.VelocityUserUnit =
                        (VelocityDisplayUnits) Enum.Parse(typeof (VelocityDisplayUnits),
                            testNode.Element("VelocityUserUnit").Value);
                }
                else
                {
                    singleTestModel.VelocityUserUnit = VelocityDisplayUnits.NoConversion;
                }

                (experimentSettings.ExperimentSettings as MoveAndSettleExperimentSettingsModel).TestModelsList.Add(singleTestModel);
            }
        }

        /// <summary>
        /// checks if targets in experiment file are registered in configuration
        /// and if targets properties (such as group dimension) match
        /// </summary> 
        private bool MatchAxesInSettingsFile(XElement properties, IList<ITargetModel> availableTargets, List<string> noMatchAxes)
        {
            // Tracks names already checked, so a target listed several times is tested and
            // reported only once.
            var axesInFile = new List<String>();

            var result = true;
            // Files with TargetsInUsed list every target with a Name attribute; files without it
            // are checked through their BaseTargets and step targets.
            if (properties.Element("TargetsInUsed") != null)
            {
                foreach (XElement node in properties.Element("TargetsInUsed").Nodes())
                {
                    if (!CheckTarget(axesInFile, availableTargets, node))
                    {
                        result = false;
                        // Names that fail the check are added to noMatchAxes, which the caller
                        // uses to skip those targets everywhere else.
                        noMatchAxes.Add(node.Attribute("Name").Value);
                    }
                }
            }
            else  //old files using targets and groups nodes
            {
                //check only base targets
                XElement targetForFileMatch = properties.Element("BaseTargets");

                // In this layout each base target's name is its element text, which CheckTarget
                // reads when there is no Name attribute.
                foreach (var node in targetForFileMatch.Nodes())
                {
                    var target = node as XElement;

                    if (!CheckTarget(axesInFile, availableTargets, target))
                    {
                        result = false;
                        noMatchAxes.Add((target).Value);
                    }
                }

                //check targets in steps list
                XElement expStepList = properties.Element("ExpStepsList");

                foreach (XElement expStep in expStepList.Nodes())
                {
                    // A step target already seen among the base targets passes at once, because
                    // CheckTarget skips names that are already recorded.
                    var checkTarget = CheckTarget(axesInFile, availableTargets, expStep.Element("Target"));

                    if (!checkTarget)
                    {
                        result = false;
                        noMatchAxes.Add(expStep.Element("Target").Value);
                    }
                }
            }


            // One modal warning is shown for all mismatches before loading goes on; the list is
            // empty on entry from the single caller.
            if (noMatchAxes.Count > 0)
            {
                string message = string.Empty;
                message = Resources.MismatchAxesWarning;
                MessagePanel.ShowWarningMessagePanel(Resources.MismatchAxesTitle, message, MessageBoxButtons.OK);
            }

            return result;
        }

        /// <summary>
        /// Returns true if the target matches or was already seen. A group must match a Group
        /// target with the same name and the same axis count, and each listed axis must be a key in
        /// its Axes. A non-group needs a non-Group target with the same name. Example: group G1
        /// with two AxesName children matches only a Group G1 holding exactly those two axes.
        /// </summary>
        private bool CheckTarget(List<string> axesInFile, IList<ITargetModel> availbaleTargets, XElement target)
        {
            string targetName = target.Attribute("Name") == null ? target.Value : target.Attribute("Name").Value;
            if (!string.IsNullOrEmpty(targetName) && !axesInFile.Contains(targetName))
            {
                // The name is recorded before the check, so a later repeat of a mismatched name
                // returns true and is not added to noMatchAxes again.
                axesInFile.Add(targetName);

                // IsGroup is required; a missing attribute or text that is not true or false
                // throws out of the load.
                var isGroup = bool.Parse(target.Attribute("IsGroup").Value);

                int axesCount = 0;

                // A group without an AxesName element gets a count of 0, so the count test accepts
                // only a group whose Axes is empty.
                if (isGroup && target.Element("AxesName") != null)
                    axesCount = target.Element("AxesName").Nodes().Count();


                var tempTarget =
                        availbaleTargets.FirstOrDefault(t => t.Name == targetName && ((isGroup && t.TargetType == TargetType.Group && (t as GMASGroupTargetModel).Axes.Count == axesCount) || (!isGroup && t.TargetType != TargetType.Group)));


                if (tempTarget != null)
                {
                    if (isGroup)
                    {
                        foreach (var node in target.Element("AxesName").Nodes())
                        {
                            var axisNode = node as XElement;

                            if (!(tempTarget as GMASGroupTargetModel).Axes.ContainsKey(axisNode.Value))
                            {
                                return false;
                            }
                        }
                    }

                }
                else
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns one double per child of the test's Distance element, in document order; a
        /// missing Distance element throws.
        /// </summary>
        private ObservableCollection<double> ExtractDistanceValues(XElement testNode)
        {
            var distanceValues = new ObservableCollection<double>();

            XElement distanceModelCollection = testNode.Element("Distance");

            foreach (XElement node in distanceModelCollection.Nodes())
            {
                distanceValues.Add(StringHelper.ParseDouble(node.Value));

            }

            return distanceValues;
        }

        /// <summary>
        /// Finds a child of the main tool's selected target with the given name and kind: GMAS
        /// drives or virtual axes when isgroup is false, Group targets when it is true. It returns
        /// the first match, or null for an empty name, no selected target or no match.
        /// </summary>
        private TargetModel SelectedAxisBySelectedTarget(string axis, bool isgroup)
        {
            if (String.IsNullOrEmpty(axis))
                return null;

            TargetModelsCollection children = new TargetModelsCollection();
            if (MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget != null)
            {
                MainModel.Instance.Workspace.Targets.GetMaestroChildren
                    (MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget.Name, ref children);

                foreach (var item in children)
                {
                    if (item.Name == axis)
                        if ((!isgroup && (item.TargetType == TargetType.DriveNGGMASNetwork
                            || item.TargetType == TargetType.DriveSimpleIQGMASNetwork
                            || item.TargetType == TargetType.MpMotionViriualAxisGmas)) || (isgroup && item.TargetType == TargetType.Group))
                        {
                            return item;
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Splits the text on '.': "X" gives axis X with a null parent group, and "G1.X" gives
        /// parent G1 and axis X. It returns the first flat base target with that target name and
        /// parent group, or null.
        /// </summary>
        private ExperimentBaseTarget SelectedAxisBySelectedTargetAndGroupParent(string axisWithParent, List<string> noMatchAxes, ObservableCollection<ExperimentBaseTarget> baseNetworkTargets)
        {
            string[] axisParts = axisWithParent.Split('.');
            string axis = String.Empty;
            string parentGroup = null;

            if (axisParts.Length == 1)
            {
                axis = axisParts[0];
            }
            else  //axisParts.Length==2
            {
                parentGroup = axisParts[0];
                axis = axisParts[1];
            }
            return baseNetworkTargets.FirstOrDefault(x => x.Target.Name == axis && x.ParentGroup == parentGroup);
        }
    }
}
