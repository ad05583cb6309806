/*
 * Builds and adjusts the signal setups the recorder offers for a Maestro target tree. The three
 * node builders read the personality's recorder signal dictionary, filter it for a global, group
 * or axis node and wrap each match in a SignalSetup holding a Clone of its metadata. The axis
 * builder can also add process-image entries, which carry PIData instead of MetaData. The other
 * helpers work on single setups: renaming by user units, finding the axis reference, flagging
 * developer signals and sizing vectors, with separate sizing for metadata and process-image
 * signals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Main.Model;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Recorder.Action
{
    public class SignalsUtils
    {
        /// <summary>
        /// Only setups whose NameUnit is exactly "Position User Units" or "Kinematic User Units"
        /// are renamed; other units, and setups without MetaData such as process-image entries, are
        /// left as they are. Both branches expect the target to be a GMASNetworkTargetModel.
        /// </summary>
        public void UpdateSignalNameByUU(SignalSetup signalSetup, bool addTargetNamePrefix = false)
        {
            if (signalSetup.MetaData == null) return;
            if (signalSetup.MetaData.NameUnit == "Position User Units")
            {
                // The name is rebuilt from BaseName rather than the current Name, so calling this
                // again after a unit change replaces the unit text instead of appending a second
                // one.
                signalSetup.MetaData.Name = (signalSetup.MetaData.BaseName + " " +
                                             UU_Utils.GetUnitNameText(
                                                 (signalSetup.Target as GMASNetworkTargetModel).PositionDisplayUnits,
                                                 DispalyUnitsType.Position));

                if (addTargetNamePrefix)
                {
                    // With the prefix, a target named A1 gives "A1." followed by the metadata
                    // name.
                    signalSetup.Name = string.Format(@"{0}.{1}", signalSetup.Target.Name, signalSetup.MetaData.Name);
                }
                else
                {
                    signalSetup.Name = signalSetup.MetaData.Name;
                }
            }
            else if (signalSetup.MetaData.NameUnit == "Kinematic User Units")
            {
                // Same as the position branch but with the target's velocity display units.
                signalSetup.MetaData.Name = (signalSetup.MetaData.BaseName + " " +
                                             UU_Utils.GetUnitNameText(
                                                 (signalSetup.Target as GMASNetworkTargetModel).VelocityDisplayUnits,
                                                 DispalyUnitsType.Velocity));

                if (addTargetNamePrefix)
                {
                    signalSetup.Name = string.Format(@"{0}.{1}", signalSetup.Target.Name, signalSetup.MetaData.Name);
                }
                else
                {
                    signalSetup.Name = signalSetup.MetaData.Name;
                }
            }
        }

        /// <summary>
        /// Takes the axis reference from a group target's MMC axis or a network target's AxisRef (0
        /// when that is null), and 0 for any other target type.
        /// </summary>
        public int GetActualTargetAxisRef(SignalSetup signalSetup)
        {
            var axisRef = 0;
            if (signalSetup.Target is GMASGroupTargetModel)
            {
                axisRef = (signalSetup.Target as GMASGroupTargetModel).MmcAxis.AxisReference;
            }
            else if (signalSetup.Target is GMASNetworkTargetModel)
            {
                axisRef = (signalSetup.Target as GMASNetworkTargetModel).AxisRef ?? 0;
            }

            //SignalSetups with different setups which are generated from smb signal, where AxisNumber is not from the target
            if (signalSetup.AxisOrSocketIndex.HasValue)
            {
                // An explicit AxisOrSocketIndex overrides the target's value: a network target
                // with AxisRef 3 and index 5 yields 5.
                axisRef = (int)signalSetup.AxisOrSocketIndex.Value;
            }

            return axisRef;
        }

        public bool IsDeveloperSignal(SignalSetup signalSetup)
        {
            // Gives false rather than an exception when the setup or its metadata is null.
            return signalSetup != null && signalSetup.MetaData != null && signalSetup.MetaData.NameUser == "Developer";
        }


        public GmasNodeDescription GetGmasGlobalNodeDescription(RecorderToolModel toolModel,
            TargetModel gmasTargetModel)
        {
            var globalNodeDescription = new GmasNodeDescription(GmasNodeType.Global, gmasTargetModel, Resources.GlobalName);
            globalNodeDescription.SignalSetups = new List<SignalSetup>();

            // The personality is cast to MaestroPersonality; global signals are those flagged for
            // none of group, axes or IO.
            var ggSignals =
                (from s in ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.SignalMetaDataDictionary.Values
                 where !s.InGroup && !s.InAxes && !s.InIO
                 select s).ToList();
            if (ggSignals != null)
            {
                foreach (var ggSignal in ggSignals)
                {
                    // The setup is given the result of Clone() instead of the shared dictionary
                    // entry itself.
                    var ggSignalSetup = new SignalSetup
                    {
                        MetaData = (SignalMetaData)ggSignal.Clone(),
                        Target = gmasTargetModel,
                        Name = ggSignal.Name
                    };

                    globalNodeDescription.SignalSetups.Add(ggSignalSetup);
                }
            }

            return globalNodeDescription;
        }


        public GmasNodeDescription GetGmasGroupNodeDescription(RecorderToolModel toolModel,
            TargetModel groupTargetModel)
        {
            var groupNodeDescription = new GmasNodeDescription(GmasNodeType.Group, groupTargetModel);
            
            groupNodeDescription.SignalSetups = new List<SignalSetup>();


            var groupSignals =
                (from s in ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.SignalMetaDataDictionary.Values
                 where s.InGroup
                 select s).ToList();

            if (groupSignals != null)
            {
                foreach (var groupSignal in groupSignals)
                {
                    var groupSignalSetup = new SignalSetup
                    {
                        MetaData = (SignalMetaData)groupSignal.Clone(),
                        Target = groupTargetModel,
                        Name = groupSignal.Name
                    };

                    groupNodeDescription.SignalSetups.Add(groupSignalSetup);
                }
            }

            return groupNodeDescription;
        }

        public GmasNodeDescription GetGmasAxisNodeDescription(RecorderToolModel toolModel,
            MaestroTargetModel targetGmas, TargetModel axisTargetModel)
        {
            var axisNodeDescription = new GmasNodeDescription(GmasNodeType.Axis, axisTargetModel);
            axisNodeDescription.SignalSetups = new List<SignalSetup>();

            // With no axis target the type defaults to DriveNGGMASNetwork, so non-IO axis signals
            // are still listed, each setup with a null Target.
            var axisTargetType = TargetType.DriveNGGMASNetwork;
            if (axisTargetModel != null)
            {
                axisTargetType = axisTargetModel.TargetType;
            }

            // A signal passes when its protocol fits the controller (the CanMaestro bit on a CAN
            // Maestro, the EthercatMaestro bit on an EtherCAT Maestro, or Protocols exactly
            // Common) and its placement fits the axis type (axis signals not marked IO on NG,
            // SimpleIQ or group targets; IO signals on IO targets).
            var axisSignals =
                (from s in ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.SignalMetaDataDictionary.Values
                 where
                     ((s.Protocols & (uint)MaestroCommunicationProtocol.CanMaestro) > 0 && targetGmas.IsCanMaestro() ||
                      ((s.Protocols & (uint)MaestroCommunicationProtocol.EthercatMaestro) > 0 &&
                       targetGmas.IsEthercatMaestro()) || s.Protocols == (uint)MaestroCommunicationProtocol.Common) &&
                     ((s.InAxes && !s.InIO &&
                       (axisTargetType == TargetType.DriveNGGMASNetwork || axisTargetType == TargetType.DriveSimpleIQGMASNetwork || axisTargetType == TargetType.Group)) ||
                      (s.InIO && axisTargetType == TargetType.DriveIOGMASNetwork))
                 select s).ToList();

            foreach (var axisSignal in axisSignals)
            {
                var axisSignalSetup = new SignalSetup
                {
                    MetaData = (SignalMetaData) axisSignal.Clone(),
                    Target = axisTargetModel,
                    Name = axisSignal.Name
                };

                axisNodeDescription.SignalSetups.Add(axisSignalSetup);
            }

            // Process-image signals are added only for a non-null axis target on an EtherCAT
            // Maestro that has the PI_MANAGER2 feature.
            if (axisTargetModel != null && targetGmas.IsEthercatMaestro())
            {
                if (targetGmas.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2))
                {
                    if (!targetGmas.GallerexPILoaded)
                    {
                        // The process image is loaded from the workspace path only while
                        // GallerexPILoaded is false.
                        targetGmas.LoadGallerexPI(MainModel.Instance.Workspace.Path);
                    }

                    ObservableCollection<VariableGallerexPIEx> gallerexPIList;
                    // Input entries are looked up by the axis target's ID; a null list adds
                    // nothing.
                    targetGmas.GetInputGallerexPIList(axisTargetModel.ID, out gallerexPIList);

                    if (gallerexPIList != null)
                    {
                        foreach (var gallerexPI in gallerexPIList)
                        {
                            // Entries whose DataType is "11" or "12" are skipped.
                            if (gallerexPI.DataType != "11" && gallerexPI.DataType != "12")
                            {
                                // These setups carry PIData and no MetaData, so they are sized
                                // with GetPISignalVectorSize, and the name falls back to Alias
                                // when Name is null or empty.
                                var axisSignalSetup = new SignalSetup
                                {
                                    PIData = gallerexPI,
                                    Target = axisTargetModel,
                                    Name = string.IsNullOrEmpty(gallerexPI.Name) ? gallerexPI.Alias : gallerexPI.Name 
                                };

                                axisNodeDescription.SignalSetups.Add(axisSignalSetup);
                            }
                        }
                    }

                    ObservableCollection<VariableGallerexPIEx> variableList;
                    // Output entries use the same filter and naming as the inputs and are appended
                    // after them.
                    targetGmas.GetOutputGallerexPIList(axisTargetModel.ID, out variableList);

                    if (variableList != null)
                    {
                        foreach (var gallerexPI in variableList)
                        {
                            if (gallerexPI.DataType != "11" && gallerexPI.DataType != "12")
                            {
                                var axisSignalSetup = new SignalSetup
                                {
                                    PIData = gallerexPI,
                                    Target = axisTargetModel,
                                    Name = string.IsNullOrEmpty(gallerexPI.Name) ? gallerexPI.Alias : gallerexPI.Name 
                                };

                                axisNodeDescription.SignalSetups.Add(axisSignalSetup);
                            }
                        }
                    }
                }
            }

            return axisNodeDescription;
        }

        public int GetGmasSignalVectorSize(SignalSetup signalSetup)
        {
            // Returns SignalSize but never less than 32: 8 gives 32 and 64 stays 64. It reads
            // MetaData, so it does not suit process-image setups.
            if (signalSetup.MetaData.SignalSize >= 32)
                return signalSetup.MetaData.SignalSize;
            else
                return 32;
        }


        public int GetPISignalVectorSize(SignalSetup signalSetup)
        {
            // BitSize goes through Convert.ToInt16, so a value of 16 yields 32 and 48 yields 48.
            if (Convert.ToInt16(signalSetup.PIData.BitSize) >= 32)
                return Convert.ToInt16(signalSetup.PIData.BitSize);
            else
                return 32;
        }

        public bool IsGmasTotalSignalsSizeIsValid(int totalSize)
        {
            // Strict bound: a total of 1023 passes and 1024 fails.
            return totalSize < 1024;
        }

    }
}
