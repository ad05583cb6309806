/*
 * Builds the recorder's signal catalogue for the selected target along one of two paths, chosen by
 * target type. Drive targets get a personality picked by device type and firmware version. Each
 * signal in its metadata whose name group isn't "None" becomes a SignalSetup in
 * SignalSetupDictionary, with one entry per axis or socket for signals tied to an axis or socket.
 * Maestro targets instead get the Maestro personality's category and order lists, plus GmasAxes.
 * GmasAxes maps the Maestro target and each of its network drives, axis groups and gantry groups
 * to a node description from SignalsUtils. Target types in neither case leave the model unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;

using SyreLio.Main.Model;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes the personality and recorder signals of the selected target.
    /// </summary>
    public class InitRecorderTargetAndSignals : IActionBaseExt<RecorderToolModel>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(InitRecorderTargetAndSignals));

        private const string NameDefault = "Default";

        #region Implementation of IAction

        /// <summary>
        /// Initializes the personality and recorder signals of the selected target.
        /// </summary>
        /// <param name="toolModel">Model with recording data.</param>
        public void Execute(RecorderToolModel toolModel)
        {
            // There is no default branch, so target types outside both case lists do nothing.
            switch (toolModel.SelectedTarget.TargetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveSimpleIQGMASHost:
                    InitDriveSignalsMetaData(toolModel);
                    break;
                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                  InitMaestroSignalsMetaData(toolModel);
                    break;
            }
        }

        private void InitDriveSignalsMetaData(RecorderToolModel toolModel)
        {
            // Clearing the GMAS flag and GmasAxes keeps Maestro data from an earlier selection
            // from staying in the model.
            toolModel.IsGmas = false;
            toolModel.GmasAxes = null;
            // The device type decides which family of personalities the repository searches.
            var deviceType = toolModel.SelectedTarget.GetTargetDeviceType();
            string version;
            if (toolModel.SelectedTarget != null)
            {
                // Single-axis targets use FirmwareVersion and fall back to "Default" when it is
                // blank. Other targets pass Version through as it is, with no "Default"
                // substitution.
                var singleAxisTarget = toolModel.SelectedTarget as SingleAxisTargetModel;
                if (singleAxisTarget != null)
                {
                    version = singleAxisTarget.FirmwareVersion;
                    if (string.IsNullOrWhiteSpace(version))
                    {
                        version = NameDefault;
                    }
                }
                else
                {
                    version = toolModel.SelectedTarget.Version;
                }
            }
            else
            {
                version = NameDefault;
            }
            // If the requested version is unknown, it is logged and the device type's default
            // personality is used instead.
            toolModel.Personality = PersonalitiesRepository.Instance.GetPersonality(deviceType, version);
            if (toolModel.Personality == null)
            {
                _log.Info(string.Format("Personality version {0} not found, using default Personality", version));
                toolModel.Personality = PersonalitiesRepository.Instance.GetDefaultPersonality(deviceType);
            }
            // A fresh dictionary on each call drops the signals of the previous target. It stays
            // empty when the personality is not a DrivePersonalityModel, because the method
            // returns just below.
            toolModel.SignalSetupDictionary = new Dictionary<SignalKey, SignalSetup>();
            
            var drivePersonalityModel = toolModel.Personality as DrivePersonalityModel;
            if (drivePersonalityModel == null)
            {
                return;
            }
            foreach (var signalMetaDataKeyValuePair in drivePersonalityModel.SignalsMetaData)
            {
                var signalMetaData = signalMetaDataKeyValuePair.Value;
                // For signals with indices 89, 90 and 194, the volt display unit is appended in
                // brackets, so "Name" becomes "Name [unit]". The Contains check stops the unit
                // from being appended a second time when the name already holds it.
                if (signalMetaData.SignalIndex == 89 || signalMetaData.SignalIndex == 90 || signalMetaData.SignalIndex == 194)
                {
                    if (!signalMetaData.Name.Contains(Resources.Volt_DisplayUnit))
                    {
                        signalMetaData.Name = string.Format("{0} [{1}]", signalMetaData.Name, Resources.Volt_DisplayUnit);
                    }
                }

                // For index 105, everything from the first '[' on is cut and the rest trimmed, so
                // "Name [x]" becomes "Name". A name without '[' is only trimmed.
                if (signalMetaData.SignalIndex == 105)
                {
                   signalMetaData.Name = signalMetaData.Name.Split('[')[0].Trim();
                }

                // Signals whose NameGroup is "None" get no setup entry at all.
                if (!"None".Equals(signalMetaDataKeyValuePair.Value.NameGroup))
                {
                    if (signalMetaData.AxisRelated)
                    {
                        // An axis-related signal gets entries for axis indices 0 to NumAxes-1. A
                        // socket-related signal gets entries for socket indices 1 to NumSockets;
                        // for example, NumSockets 3 gives 1, 2 and 3.
                        CreateAxisOrSocketRelatedSignals(toolModel, signalMetaData, 0, drivePersonalityModel.NumAxes);
                    }
                    else if (signalMetaData.SocketRelated)
                    {
                        CreateAxisOrSocketRelatedSignals(toolModel, signalMetaData, 1, drivePersonalityModel.NumSockets + 1);
                    }
                    else
                    {
                        var signalSetup = new SignalSetup
                        {
                            MetaData = signalMetaData,
                            Name = signalMetaData.Name,
                            Target = toolModel.SelectedTarget
                        };
                        // A signal with no axis or socket is keyed by its SignalIndex alone.
                        // Dictionary.Add throws ArgumentException if that key already exists.
                        toolModel.SignalSetupDictionary.Add(signalMetaData.SignalIndex, signalSetup);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one setup per index, from startIndex up to but not including count, each keyed by
        /// SignalIndex together with that index. Nothing is added when count is not greater than
        /// startIndex.
        /// </summary>
        private void CreateAxisOrSocketRelatedSignals(RecorderToolModel toolModel,  SignalMetaData signalMetaData, int startIndex, int count)
        {
            SignalSetup signalSetup = null;
            for (var i = startIndex; i < count; i++)
            {
                signalSetup = new SignalSetup
                {
                    MetaData = signalMetaData,
                    Name =  signalMetaData.Name,
                    Target = toolModel.SelectedTarget,
                    AxisOrSocketIndex = (uint) i
                };
                toolModel.SignalSetupDictionary.Add(new SignalKey(signalMetaData.SignalIndex, i), signalSetup);
            }
        }

        private void InitMaestroSignalsMetaData(RecorderToolModel toolModel)
        {

            toolModel.IsGmas = true;

            // Names are gathered by kind and sorted, so nodes are added in alphabetical order
            // within each kind.
            var listAxis = new List<string>();
            var listAxisGroup = new List<string>();
            var listGantry = new List<string>();
            var targetModelsCollection = new TargetModelsCollection();

            var targetMaestro = toolModel.SelectedTarget as MaestroTargetModel;

            // Both calls find targets by the Maestro's name and add them to the same collection
            // passed by ref.
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkTargets(targetMaestro.Name, ref targetModelsCollection);
            MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(targetMaestro.Name, ref targetModelsCollection);


            // Only network drives, groups and gantry groups are collected; other target types are
            // ignored.
            foreach (var targetModel in targetModelsCollection)
            {
                switch (targetModel.TargetType)
                {
                    case TargetType.DriveNGGMASNetwork:
                    case TargetType.DriveSimpleIQGMASNetwork:
                        listAxis.Add(targetModel.Name);
                        break;
                    case TargetType.Group:
                        listAxisGroup.Add(targetModel.Name);
                        break;
                    case TargetType.GMAS_GroupGantry:
                        listGantry.Add(targetModel.Name);
                        break;
                }
            }
            listAxis.Sort();
            listAxisGroup.Sort();
            listGantry.Sort();

            // A missing Maestro target or a blank version both lead to the "Default" key.
            string version = null;
            if (targetMaestro != null && !string.IsNullOrWhiteSpace(targetMaestro.Version))
            {
                version = targetMaestro.Version;
            }
            else
            {
                version = NameDefault;
            }
            toolModel.Personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, version );
            if (toolModel.Personality == null)
            {
                _log.Info(string.Format("Personality version {0} not found, using default Personality", version));
                toolModel.Personality = PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.Maestro);
            }
            // The personality must be a MaestroPersonality, or these casts throw
            // InvalidCastException.
            toolModel.RecCategoriesList = ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.RecCategoriesList;
            toolModel.RecOrderList = ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.RecOrderList;


            // Entries are added in this order: the Maestro itself with its global description,
            // then axes, axis groups and gantry groups. Adding a target that is already a key
            // throws ArgumentException.
            var listNode = new Dictionary<TargetModel, GmasNodeDescription>();

            var globalNodeDescription = new SignalsUtils().GetGmasGlobalNodeDescription(toolModel, targetMaestro);
            listNode.Add(targetMaestro, globalNodeDescription);

            foreach (var axisName in listAxis)
            {
                AddAxisTarget(toolModel, targetModelsCollection, targetMaestro, listNode, axisName);
            }
            // Axis groups go through AddAxisTarget too, whose lookup also accepts Group targets,
            // so they get axis node descriptions.
            foreach (var axisName in listAxisGroup)
            {
                AddAxisTarget(toolModel, targetModelsCollection, targetMaestro, listNode, axisName);
            }
            foreach (var groupsName in listGantry)
            {
                // Only the first gantry group with this name is used, and a name with no match is
                // skipped.
                var tarGet = targetModelsCollection.FirstOrDefault(s => s.Name == groupsName && s.TargetType == TargetType.GMAS_GroupGantry);
                if (tarGet != null)
                {
                    var groupNodeDescription = new SignalsUtils().GetGmasGroupNodeDescription(toolModel, tarGet);
                    listNode.Add(tarGet, groupNodeDescription);
                }
            }

            // GmasAxes is replaced as a whole by the newly built map.
            toolModel.GmasAxes = listNode;
        }

        private void AddAxisTarget(RecorderToolModel toolModel, TargetModelsCollection targetModelsCollection, MaestroTargetModel targetMaestro, Dictionary<TargetModel, GmasNodeDescription> listNode, string axisName)
        {
            // The lookup takes the first target with this name whose type is a network drive or a
            // group; if none matches, no node is added.
            var target = targetModelsCollection.FirstOrDefault(s => s.Name == axisName && (s.TargetType == TargetType.DriveNGGMASNetwork || s.TargetType == TargetType.DriveSimpleIQGMASNetwork || s.TargetType == TargetType.Group));
            if (target != null)
            {
                var axisNodeDescription = new SignalsUtils().GetGmasAxisNodeDescription(toolModel, targetMaestro, target);
                listNode.Add(target, axisNodeDescription);
            }
        }


        /// <summary>
        /// Not supported; use the overload with a model.
        /// </summary>
        public void Execute()
        {
            // Callers must use the overload that takes a RecorderToolModel.
            throw new NotSupportedException();
        }

        #endregion
    }
}
