/*
 * Serialises a Move-and-Settle experiment into an XML ".msx" file. SaveMapFile checks the path and
 * extension, then has SaveMsx build the whole document in memory. The document is written to disk
 * only if that build succeeded, so a failed build leaves any existing file untouched. SaveMsx
 * writes the base targets, per-target motion parameters, test definitions and experiment steps. It
 * also gathers each distinct target they reference into a TargetsInUsed list that comes first in
 * the output. Both methods catch exceptions, log them and return false, so callers only ever get a
 * boolean.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Collections;
using SyreLio.Controller.Action;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.MoveAndSettle.Model;

namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    ///###########################################################################################
    /// <summary>
    /// 场值的保存
    /// </summary>
    public class MoveAndSettleSaveUtils
    {
        /// <summary>
        /// Shared logger for validation and serialisation failures.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAndSettleSaveUtils));

        /// <summary>
        /// Returns true only when the document was both built and saved; target may be null, and
        /// then an empty version string is written.
        /// </summary>
        public bool SaveMapFile(ExperimentBaseModel experimentBaseModel, String path, TargetModel target)
        {
            // A null model or an empty path fails before anything touches the disk.
            if (String.IsNullOrEmpty(path) || experimentBaseModel == null)
            {
                log.Error("The file path is empty");
                return false;
            }

            String fileExtension = Path.GetExtension(path);

            // The extension check is case-insensitive: "run.MSX" passes, while "run.xml" or a path
            // with no extension returns false.
            if (string.IsNullOrEmpty(fileExtension) || (!fileExtension.ToLower().Equals(".msx")))
            {
                log.Error("The file suffix path isn't match");
                return false;
            }

            try
            {
                XDocument document = new XDocument();
                bool isSuccess = false;
                // Only the target's Version is taken from the target, and it goes into the root
                // Version element.
                isSuccess = SaveMsx(experimentBaseModel, document, target == null ? string.Empty : target.Version);

                if (isSuccess)
                {
                    // An existing file at path is overwritten only after the full tree has been
                    // built.
                    document.Save(path);
                }

                return isSuccess;
            }
            catch (Exception e)
            {
                log.Error(String.Format("Can't save file {0} : {1}", path, e.Message));
                return false;
            }
        }

        //保存Experiment Setting
        private bool SaveMsx(ExperimentBaseModel experimentBaseModel, XDocument doc, string version)
        {
            try
            {
                // The declaration marks the document as UTF-8 and standalone.
                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");

                // Distinct referenced targets are collected in first-seen order and written later
                // as TargetsInUsed.
                List<TargetModel> targetsInUsed = new List<TargetModel>();
                XElement xTargetsInUsed = new XElement("TargetsInUsed");

                XElement xBaseTargets = new XElement("BaseTargets");
                foreach (TargetModel target in experimentBaseModel.ExperimentSettings.BaseTargets)
                {
                    // The name is the element text and IsGroup the attribute; a group target "G1"
                    // gives a Target element with IsGroup="true" and text G1.
                    xBaseTargets.Add(new XElement("Target", target.Name, new XAttribute("IsGroup", target.TargetType == TargetType.Group)));
                    AddTargetInUsed(targetsInUsed, target);
                }

                XElement xAxesMotionParams = new XElement("AxesMotionParams");
                // One AxisMotionParams element is written per dictionary entry, identified by the
                // key's name and group flag, with the four motion values as child elements.
                foreach (KeyValuePair<ITargetModel, AxisMotionParams> item in experimentBaseModel.ExperimentSettings.AxesMotionParamsDic)
                {
                    xAxesMotionParams.Add(new XElement("AxisMotionParams"
                        , new XAttribute("Name", item.Key.Name)
                        , new XAttribute("IsGroup", item.Key.TargetType == TargetType.Group)
                        , new XElement("Acceleration", item.Value.Acceleration)
                        , new XElement("Deceleration", item.Value.Deceleration)
                        , new XElement("Velocity", item.Value.Velocity)
                        , new XElement("Jerk", item.Value.Jerk)));
                }

                XElement xTestModelsList = new XElement("TestModelsList");
                // The settings are cast to MoveAndSettleExperimentSettingsModel; any other
                // settings type throws here, the exception is caught below, and SaveMsx returns
                // false.
                foreach (MoveAndSettleSingleTestModel testModel in ((MoveAndSettleExperimentSettingsModel)experimentBaseModel.ExperimentSettings).TestModelsList)
                {
                    XElement xDistance = new XElement("Distance");
                    // Each distance becomes its own Value child in list order, so distances {10,
                    // 20} give two Value elements.
                    foreach (double value in testModel.Distance)
                    {
                        xDistance.Add(new XElement("Value", value));
                    }

                    xTestModelsList.Add(new XElement("TestModel"
                        , new XElement("TestID", testModel.TestID)
                        , new XElement("TestName", testModel.TestName)
                        , new XElement("Acceleration", testModel.Acceleration)
                        , new XElement("Deceleration", testModel.Deceleration)
                        , xDistance
                        , new XElement("GroupDimension", testModel.GroupDimension)
                        , new XElement("IsGroupTarget", testModel.IsGroupTarget)
                        , new XElement("Jerk", testModel.Jerk)
                        , new XElement("PositionUserUnit", testModel.PositionUserUnit)
                        , new XElement("VelocityUserUnit", testModel.VelocityUserUnit)
                        , new XElement("RelativePosition", testModel.RelativePosition)
                        , new XElement("Repetitions", testModel.Repetitions)
                        , new XElement("TargetTime", testModel.TargetTime)
                        , new XElement("Velocity", testModel.Velocity)));
                }

                XElement xExpStepsList = new XElement("ExpStepsList");
                foreach (MoveAndSettleExpStepModel stepModel in experimentBaseModel.ExperimentSettings.ExperimentSteps)
                {
                    // Each step records its base-point positions, its index, the index of its
                    // single test model, and its target.
                    xExpStepsList.Add(new XElement("ExpStep"
                        , SerilizeBasePoints(stepModel)
                        , new XElement("Index", stepModel.Index)
                        , new XElement("TestID", stepModel.SingleTestModel.Index)
                        , new XElement("Target", stepModel.Target, new XAttribute("IsGroup", stepModel.Target != null && stepModel.Target.TargetType == TargetType.Group))));
                    AddTargetInUsed(targetsInUsed, stepModel.Target);
                }

                // This runs after base targets and steps have both been scanned, so the list holds
                // every target either of them referenced.
                foreach (TargetModel target in targetsInUsed)
                {
                    XElement xTarget = new XElement("Target", new XAttribute("Name", target.Name), new XAttribute("IsGroup", target.TargetType == TargetType.Group));
                    // Group targets also list their axis names, taken from the keys of the Axes
                    // dictionary.
                    if (target is GMASGroupTargetModel)
                    {
                        XElement xAxesName = new XElement("AxesName");
                        foreach (string axisName in ((target as GMASGroupTargetModel).Axes.Keys).ToList())
                        {
                            xAxesName.Add(new XElement("Axis", axisName));
                        }
                        xTarget.Add(xAxesName);
                    }
                    xTargetsInUsed.Add(xTarget);
                }

                // The root holds Version, then a Properties block (targets in use, base targets,
                // dwell time, steps, record flag, experiment path, motion parameters), then
                // TestModelsList as a sibling of Properties.
                doc.Add(new XElement("MoveAndSettleExperimentSettings",
                    new XElement("Version", version),
                    new XElement("Properties"
                        , xTargetsInUsed
                        , xBaseTargets
                        , new XElement("DwellTime", experimentBaseModel.ExperimentSettings.DwellTime)
                        , xExpStepsList
                        , new XElement("RecordTests", ((MoveAndSettleExperimentSettingsModel)experimentBaseModel.ExperimentSettings).RecordTests)
                        , new XElement("ExperimentPath", experimentBaseModel.ExperimentSettings.ExperimentPath)
                        , xAxesMotionParams)
                    , xTestModelsList));

                return true;
            }
            catch (Exception ex)
            {
                log.Error("Save .Dmp file failed, ", ex);
                return false;
            }
        }

        /// <summary>
        /// Null targets, targets already in the list (by Contains), and targets whose ID is -1 are
        /// all skipped.
        /// </summary>
        private void AddTargetInUsed(List<TargetModel> targetsInUsed, TargetModel target)
        {
            if (target != null && !targetsInUsed.Contains(target)
                && target.ID != -1)
            {
                targetsInUsed.Add(target);
            }
        }

        /// <summary>
        /// One Point is written per entry in the step's Values, pairing the base target's network
        /// name from ExperimentBaseUtils with the stored position.
        /// </summary>
        private XElement SerilizeBasePoints(ExpStepModel expStepModel)
        {
            XElement xBasepoints = new XElement("BasePoints");

            foreach (KeyValuePair<object, DoubleValue> entry in expStepModel.Values)
            {
                xBasepoints.Add(new XElement("Point",
                    new XElement("Target", ExperimentBaseUtils.GetBaseNetWorkTargetName(entry.Key as ExperimentBaseTarget)),
                    new XElement("Position", entry.Value.Value)));
            }

            return xBasepoints;
        }
    }
}
