/*
 * Reads a controller's resource XML file and rebuilds that controller's children in the current
 * workspace from it. Execute checks that the file exists, is not empty and parses, then hands it
 * to LoadMaestroFromResource. That method copies global parameters onto the controller target,
 * chooses its CAN or EtherCAT type, and fills a temporary WorkspaceModel with group and device
 * targets built from the file. MergeWorkspaces then compares these with the controller's current
 * children in MainModel.Instance.Workspace, keeping unchanged ones, replacing changed ones, adding
 * new ones and passing vanished ones to RemoveTargetAction. isMaestroTypeChanged is set while
 * parameters load and read during the merge, so that order matters.
 */
namespace SyreLio.Workspace.Action
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Controller.Action;
    using Common.Logging;
    using Communication.Base;
    using Communication.Drive;
    using Core.Base.Collections;
    using Core.Base.Elements;
    using Core.Base.Strings;
    using Core.Base.Utils;
    using DraleLix.Drive.EASComponents;
    using ErrorProcessing;
    using Main.Model;
    using Target.Model;
    using Target.Model.TargetDevices;
    using Workspace.Model;

    /// <summary>
    /// Load the resource when Open Maestro windows.
    /// </summary>
    public class LoadMaestroResourceFileAction : IActionBaseExt<Tuple<string, TargetModel>>
    {
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadMaestroResourceFileAction));

        /// <summary>
        /// Set by LoadMaestroFromResource when the file switches the controller between CAN and
        /// EtherCAT. MergeWorkspaces reads it: while it is true, no matched child is kept as is,
        /// and each one is removed and re-added.
        /// </summary>
        private bool isMaestroTypeChanged = false;

        /// <summary>
        /// Run for each former child of the controller that the resource file no longer lists; when
        /// null, nothing is done for those children.
        /// </summary>
        private IActionBaseExt<TargetModel> RemoveTargetAction;

        /// <summary>
        /// Executes the specified pair.
        /// </summary>
        /// <param name="pair">The pair.</param>
        public void Execute(Tuple<string,TargetModel> pair)
        {
            // Item1 is the resource file path and Item2 the controller target that the file
            // describes, used here as a MaestroTargetModel.
            string xmlfilepath = pair.Item1;
            MaestroTargetModel maestroTarget = pair.Item2 as MaestroTargetModel;
            string maestroName = maestroTarget.Name;

            // Any exception from loading or merging, not only a bad file, ends in the same
            // "corrupted" warning for the file path.
            try
            {
                //check file exist
                if (!System.IO.File.Exists(xmlfilepath))
                {
                    // A missing file is only logged, while an empty or unparsable file below
                    // raises a user-visible warning.
                    log.Error("Cannot load maestro resource file due to file is missing, Maestro name = " + maestroName + " , file path=" + xmlfilepath);
                    return;
                }

                //check file size
                long length = new System.IO.FileInfo(xmlfilepath).Length;
                // A zero-length file is reported as corrupted without any attempt to parse it.
                if (length == 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "corrupted", xmlfilepath);
                    return;
                }

                //Check file format
                var xmlDocument = new GmasResourcesXmlWrapper();
                // With XmlResolver null, external references in the file are not resolved during
                // Load.
                xmlDocument.XmlResolver = null;
                try
                {
                    xmlDocument.Load(xmlfilepath);
                }
                catch
                {
                    // A parse failure is caught here on its own, so the warning is shown and
                    // nothing on the target has been changed yet.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "corrupted", xmlfilepath);
                    return;
                }



                LoadMaestroFromResource(maestroTarget, xmlDocument, maestroName);
            }
            catch (Exception)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true,"corrupted", xmlfilepath);
            }
        }

        /// <summary>
        /// Load all devices and virtual groups of the maestro from resource file.
        /// Save all hardware devices in temp workspace for future processing
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="xmlDocument">The XML document.</param>
        private void LoadMaestroFromResource(TargetModel target, GmasResourcesXmlWrapper xmlDocument, string maestroName)
        {
            // load maestro params
            target.Parameters.CycleTime = (UInt32)xmlDocument.GetGlobalParams("CYCLE_TIME").ParseStringToIntWithDefaultValue(0);
            // Missing or non-numeric CYCLE_TIME and SYNC_DELAY_TIME fall back to 0; the cast to
            // UInt32 is unchecked by default, so -1 would become 4294967295.
            target.Parameters.SyncDelayTime = (UInt32)xmlDocument.GetGlobalParams("SYNC_DELAY_TIME").ParseStringToIntWithDefaultValue(0);
            string netType = xmlDocument.GetGlobalParams("NET_TYPE");
            // Any NET_TYPE other than exactly "ETHERCAT" (case-sensitive comparison) takes the CAN
            // branch.
            if (netType.Equals("ETHERCAT"))
            {
                // only if try to change from CAN to Ethercat
                isMaestroTypeChanged = target.IsCanMaestro();
                // The controller keeps its GMAS or PMAS family and only its bus type changes: a
                // GMAS target becomes GMAS, any other becomes PMAS.
                target.TargetType = (target.IsGMAS())? TargetType.GMAS: TargetType.PMAS;
                // MB and BG cycle times are read only for EtherCAT; on CAN they keep their
                // previous values.
                target.Parameters.MBCycleTime = (UInt32)xmlDocument.GetGlobalParams("MB_CYCLE_TIME").ParseStringToIntWithDefaultValue(0);
                target.Parameters.BGCycleTime = (UInt32)xmlDocument.GetGlobalParams("BG_CYCLE_TIME").ParseStringToIntWithDefaultValue(0);
            }
            else   //"CAN"
            {
                // only if try to change from Ethercat to CAN
                isMaestroTypeChanged =target.IsEthercatMaestro();
                // Mirror of the EtherCAT case: GMAS becomes GMASCAN, any other becomes PMASCAN.
                target.TargetType = (target.IsGMAS())?TargetType.GMASCAN:TargetType.PMASCAN;
            }
            // BAUDRATE is read on both bus types.
            string baudRate = xmlDocument.GetGlobalParams("BAUDRATE");
            int baudRateVal;
            StringHelper.TryParseInt32(baudRate, out baudRateVal);
            // The parsed integer is cast straight to BaudRateCAN, so the number in the file must
            // match that enum's values.
            target.Parameters.BaudRateCAN = (BaudRateCAN)baudRateVal;
            // Any positive ENQUIRE_FB_STATUS, for example "1", turns feedback status on; 0, a
            // negative number or a non-numeric value turns it off.
            target.Parameters.ReceiveFBstatus = (xmlDocument.GetGlobalParams("ENQUIRE_FB_STATUS").ParseStringToIntWithDefaultValue(0) > 0);

            log.Info("building new targets");
            // New targets are built in a temporary workspace so they can be compared with the live
            // one before it changes; that workspace is disposed after the merge.
            using (WorkspaceModel tempWorkspace = new WorkspaceModel())
            {
                // Groups are loaded before devices, and both go only into tempWorkspace.
                LoadMaestroVirtualObjectsFromResource(xmlDocument, maestroName, tempWorkspace);
                // The controller's host address is passed as text so that IP gateway drives get
                // the same host.
                LoadMaestroSubnetsFromResource(xmlDocument, target, target.CommunicationInfo.IpInfo.HostAddress.ToString(), tempWorkspace);

                log.Info("Merge with workspace");
                MergeWorkspaces(MainModel.Instance.Workspace, tempWorkspace, target.Name);
            }

            // ResID
            if (target.Parameters.ResID != xmlDocument.GetGlobalParams("RES_ID"))
            {
                // The workspace is marked changed only when RES_ID differs. EqualTargets ignores
                // ResID, so this is the only place it is compared.
                MainModel.Instance.Workspace.Changed = true;
                target.Parameters.ResID = xmlDocument.GetGlobalParams("RES_ID");
            }
            log.Info("LoadMaestroFromResource " + target.Name + " - " + target.Parameters.ResID);
        }

        /// <summary>
        /// targetsToRemove starts as every current child of maestroName, and each match found in
        /// the new set is taken out of it, so what is left at the end are children the file no
        /// longer lists. Example: the workspace has A, B, C and the file has A, a changed B, and D.
        /// A stays, B is removed and its new version added, D is added, and C is passed to
        /// RemoveTargetAction.
        /// </summary>
        private  void MergeWorkspaces(WorkspaceModel existWorkspace, WorkspaceModel toMergeWorkspace, string maestroName)
        {
            TargetModelsCollection targetsToRemove = new TargetModelsCollection();
            existWorkspace.Targets.GetMaestroChildren(maestroName, ref targetsToRemove);
            foreach (TargetModel trg in toMergeWorkspace.Targets)
            {
                bool remained = false;
                // Matching between old and new targets is by DictionaryName.
                if (targetsToRemove.Contains(trg.DictionaryName, true))
                {
                    TargetModel existTrg = targetsToRemove.GetTarget(trg.DictionaryName);
                    if (existTrg == null)
                    {
                        // If the name matches but no target comes back, the new target is skipped
                        // and not added.
                        continue;
                    }
                    // A child is kept only if Equals holds, all public Parameters properties
                    // except ResID match, and the bus type did not switch.
                    if (EqualTargets(existTrg, trg) && !isMaestroTypeChanged)
                    {
                        // no change , remain as is
                        targetsToRemove.Remove(existTrg);
                        // A kept target whose address, host address or port differs marks the
                        // workspace as changed.
                        if (CheckIfIpInfoChanged(existTrg, trg))
                        {
                            // IP change are not relevant for WS30. For case one of the parameters changed, update all values of the existing target
                            MainModel.Instance.Workspace.Changed = true;
                            SingleAxisTargetModel existSaTrg = existTrg as SingleAxisTargetModel;
                            SingleAxisTargetModel trgSaTrg = trg as SingleAxisTargetModel;
                            // Only a differing WS30 value triggers copying the hardware name,
                            // rereading drive info and raising a Connected change.
                            if (existSaTrg != null && trgSaTrg != null && existSaTrg.WS30 != trgSaTrg.WS30)
                            {
                                existSaTrg.WS30 = trgSaTrg.WS30;
                                existSaTrg.HardwareName = trgSaTrg.HardwareName;
                                existSaTrg.ReadDriveInfo();
                                existSaTrg.OnPropertyChanged("Connected");
                            }
                        }
                        // in any case, update the parameters
                        existTrg.CommunicationInfo = trg.CommunicationInfo;
                        remained = false;
                    }
                    else
                    {
                        // A changed child is removed from the workspace and its replacement is
                        // added below. Taking it out of targetsToRemove keeps RemoveTargetAction
                        // from running for it as well.
                        targetsToRemove.Remove(existTrg);
                        existWorkspace.RemoveTarget(existTrg, false);
                        remained = true;
                    }
                }
                else
                {
                    // A target with no current match is new and is added.
                    remained = true;
                }
                if (remained)
                {
                    // Gateway drives are added with addresses from their communication info: a
                    // CAN-over-IP node's board IP and host first, otherwise the IP gateway
                    // address, host and port. Any other target is added without addresses.
                    if (trg.TargetType == TargetType.DriveNGGMASHost || trg.TargetType == TargetType.DriveSimpleIQGMASHost)
                    {

                        if (trg.CommunicationInfo is CommunicationInfo && (trg.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo != null
                            && (trg.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo != null)
                        {
                            // IPCAN. propagate the ip to drive model
                            existWorkspace.AddTargetInList(trg, false, false, (trg.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIP,
                                    (trg.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIPHost, (ushort)0);
                            // continue skips the generic add at the end, so the target is not
                            // added twice.
                            continue;
                        }
                    }
                    if (trg.TargetType == TargetType.DriveNGGMASHost || trg.TargetType == TargetType.DriveSimpleIQGMASHost)
                    {
                        if (trg.CommunicationInfo != null && trg.CommunicationInfo.IpInfo != null)
                        {
                            // etherCAT IPGW
                            existWorkspace.AddTargetInList(trg, false, false, trg.CommunicationInfo.IpInfo.Address,
                                trg.CommunicationInfo.IpInfo.HostAddress, trg.CommunicationInfo.IpInfo.Port);
                            continue;
                        }
                    }
                    existWorkspace.AddTargetInList(trg, false, false, null, null, (ushort)0);
                }
            }

            // Whatever remains was matched by no new target from the file.
            foreach (TargetModel removedTargets in (ListWithEvents<TargetModel>)targetsToRemove)
            {
                // when the resource file is edited and some target are deleted, remove them from the tree (no change window appears)
                if (RemoveTargetAction != null)
                {
                    RemoveTargetAction.Execute(removedTargets);
                }
            }
        }
        /// <summary>
        /// return true if trg1 parameters are equal to trg2
        /// </summary>
        /// <param name="trg1"></param>
        /// <param name="trg2"></param>
        /// <returns></returns>
        private static bool EqualTargets(TargetModel trg1, TargetModel trg2)
        {
            // Two targets are equal only if TargetModel.Equals holds and the public instance
            // properties of their Parameters match. ResID is left out because
            // LoadMaestroFromResource handles it separately.
            if (trg1 == null || trg2 == null)
            {
                return false;
            }
            if (!trg1.Equals(trg2))
            {
                return false;
            }
            return EnumHelperUtil.PublicInstancePropertiesEqual(trg1.Parameters, trg2.Parameters, new string[]{"ResID"});
        }

        /// <summary>
        /// Builds one Group target for each of this controller's virtual objects in the file. Each
        /// group gets a GroupReference child for every axis listed under the same name in
        /// virtualMembersDictionary, and the groups go into tempWorkspace without addresses.
        /// </summary>
        private void LoadMaestroVirtualObjectsFromResource(GmasResourcesXmlWrapper xmlDocument, string maestroName, WorkspaceModel tempWorkspace)
        {
            Dictionary<string, GmasResourcesXmlWrapper.GmasVirtualMember> virtualMembersDictionary;

            //VirtualObjects
            List<GmasResourcesXmlWrapper.GmasAttribute> grouplist = xmlDocument.GetVirtualObjects(maestroName, out virtualMembersDictionary);//   get Virtual Members
            //заполняем дерево списком объектов
            foreach (GmasResourcesXmlWrapper.GmasAttribute gmasAttribute in grouplist)
            {
                // create the group

                GMASGroupTargetModel trg = new GMASGroupTargetModel(gmasAttribute.Name)
                                           {
                                               Selected = false,
                                               Active = true,
                                               TargetType = TargetType.Group,
                                               ParentGMASName = maestroName,
                                               ID = gmasAttribute.ID.ParseStringToIntWithDefaultValue(0)
                                           };
                // put parameters in the base target
                trg.Parameters.CycleTimeModulo = gmasAttribute.Modulo.ParseStringToIntWithDefaultValue(0);
                // Modulo, divider and NC axis default to 0 when missing or not numeric; divider
                // and NC values are cast straight to their enums.
                trg.Parameters.CycleTimeDivider = (TimeDivider)gmasAttribute.Divider.ParseStringToIntWithDefaultValue(0);
                trg.Parameters.Nnc = (NNC)gmasAttribute.NcAxis.ParseStringToIntWithDefaultValue(0);
                // add group members
                foreach (string virtualMemberName in virtualMembersDictionary.Keys)
                {
                    // Scanning all keys for the group's name finds its members; a group with no
                    // entry gets no axes.
                    if (virtualMemberName.Equals(gmasAttribute.Name))
                    {
                        foreach (KeyValuePair<int, string> axis in virtualMembersDictionary[virtualMemberName].Axis)
                        {
                            GMASGroupsReferenceTargetModel virtualMember = new GMASGroupsReferenceTargetModel(axis.Value);
                            // Key is the axis number; Value is the axis name, used both for the
                            // reference target and as its key in Axes.
                            virtualMember.NumberAxis = axis.Key;
                            virtualMember.GroupName = virtualMemberName;
                            virtualMember.ParentGMASName = trg.ParentGMASName;
                            virtualMember.TargetType = TargetType.GroupReference;
                            trg.Axes.Add(virtualMember.Name, virtualMember);
                        }
                    }
                }
                tempWorkspace.AddTargetInList(trg, false,false, (IPAddress)null, (IPAddress)null, (ushort)0);

            }

        }

        /// <summary>
        /// Turns each of the controller's device entries into a target in tempWorkspace. Network
        /// and I/O devices become GMASNetworkTargetModel, and gateway drives become
        /// SingleAxisTargetModel with CAN or IP gateway addressing. Any other type is ignored.
        /// </summary>
        private  void LoadMaestroSubnetsFromResource(GmasResourcesXmlWrapper xmlDocument, TargetModel maestroTrg, string hostAddress, WorkspaceModel tempWorkspace)
        {
            string maestroId = maestroTrg.Name;
            // the Devices collection is ("NameInMaestro", "AttributesDictionary")
            List<GmasResourcesXmlWrapper.GmasAttribute> Devices = xmlDocument.GetDevices(maestroId);
            foreach (GmasResourcesXmlWrapper.GmasAttribute gmasAttribute in Devices)
            {
                switch (gmasAttribute.TargetType)
                {
                    case TargetType.DriveSimpleIQGMASNetwork:
                    case TargetType.DriveNGGMASNetwork:
                    // DeviceType is parsed from the lower-cased Type attribute, and Enum.Parse is
                    // case-sensitive here. An unknown name throws, and Execute's catch reports it
                    // as a corrupted file.
                    case TargetType.DriveIOGMASNetwork:
                        //we check and apply the other I/O type that might exist
                        GMASNetworkTargetModel networkTrg = new GMASNetworkTargetModel(gmasAttribute.Name)
                        {
                            Selected = false,
                            Active = true,
                            TargetType = gmasAttribute.TargetType,
                            ParentGMASName = maestroId,// All the group save here
                            ID = gmasAttribute.ID.ParseStringToIntWithDefaultValue(0),
                            DeviceType = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), gmasAttribute.Type.ToLower()),
                            SubType = gmasAttribute.SubType
                        };
                        // put parameters in the base target
                        networkTrg.Parameters.CycleTimeModulo = gmasAttribute.Modulo.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.CycleTimeDivider = (TimeDivider)gmasAttribute.Divider.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.Nnc = (NNC)gmasAttribute.NcAxis.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.Functionality = gmasAttribute.Functionality;
                        // HbtSupport and DoutSupport are true for any positive number; the I/O
                        // counts below default to 0.
                        networkTrg.Parameters.HbtSupport = (gmasAttribute.HbtSupport.ParseStringToIntWithDefaultValue(0) > 0);
                        networkTrg.Parameters.DoutSupport = (gmasAttribute.DoutSupport.ParseStringToIntWithDefaultValue(0) > 0);
                        networkTrg.Parameters.IOModuleType = (uint)gmasAttribute.IOModuleType.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.DiInputCount = (uint)gmasAttribute.DiInputCount.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.DiOutputCount = (uint)gmasAttribute.DiOutputCount.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.AnInputCount = (uint)gmasAttribute.AnInputCount.ParseStringToIntWithDefaultValue(0);
                        networkTrg.Parameters.AnOutputCount = (uint)gmasAttribute.AnOutputCount.ParseStringToIntWithDefaultValue(0);
                        tempWorkspace.AddTargetInList(networkTrg, false,false, (IPAddress)null, (IPAddress)null, (ushort)0);
                        break;
    
                    case TargetType.DriveSimpleIQGMASHost:
                    case TargetType.DriveNGGMASHost:
                        // The entry's name is rewritten as maestroId + "." + the axis name from
                        // GetAxisNameWithoutGmasPrefix; controller M1 with axis name X gives M1.X.
                        string axisName = gmasAttribute.Name.GetAxisNameWithoutGmasPrefix(maestroId);
                        gmasAttribute.Name = maestroId + "." + axisName;
                        // check in the parameters if the real physical device is Ethercat or CAN IPGW
                        DeviceTypeEnum deviceType = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), gmasAttribute.Type);
                        // Init the device type to that which is calculated from the Maestro or set from the device type
                        if (deviceType == DeviceTypeEnum.IPSingleGw || deviceType == DeviceTypeEnum.Unknown)
                        {
                            // IPSingleGw or Unknown is resolved from the controller's bus, and any
                            // other explicit type is kept as given.
                            if (maestroTrg.IsEthercatMaestro())
                            {
                                deviceType = DeviceTypeEnum.IPSingleGw;
                            }
                            else
                            {
                                // On a CAN controller, a DriveNGGMASHost maps to the GMASTCPCAN_NG type
                                // and any other gateway drive to GMASTCPCAN.
                                deviceType = gmasAttribute.TargetType == TargetType.DriveNGGMASHost ? DeviceTypeEnum.GMASTCPCAN_NG : DeviceTypeEnum.GMASTCPCAN;
                            }
                        }
                        // initialize target
                        SingleAxisTargetModel saTrg = new SingleAxisTargetModel(gmasAttribute.Name, -1) { TargetType = gmasAttribute.TargetType, ParentGMASName = maestroId, DeviceType = deviceType };
                        // Device types other than the three handled below leave saTrg out of
                        // tempWorkspace.
                        switch (deviceType)
                        {
                            case DeviceTypeEnum.GMASTCPCAN:
                            case DeviceTypeEnum.GMASTCPCAN_NG:
                                IPCANBaseInfo info = new IPCANBaseInfo();
                                // if this is CAN drive, find the mboxAttribite of the maestro, then find the RecievedCAN setting, and use it as CANId
                                TargetModel maestroNetworkChild = MainModel.Instance.Workspace.Targets.GetMaestroNetworkChild(maestroId, axisName);
                                if (maestroNetworkChild != null)
                                {
                                    info._canid = (ushort)maestroNetworkChild.ID;
                                }
                                else
                                {
                                    info._canid = 1;
                                }
                                // CAN drives are added with the controller's own address and host,
                                // and port 0.
                                tempWorkspace.AddTargetInList(saTrg, false,false, maestroTrg.CommunicationInfo.IpInfo.Address,
                                    maestroTrg.CommunicationInfo.IpInfo.HostAddress, (ushort)0);
                                break;
                            case DeviceTypeEnum.IPSingleGw:
                                // IP gateway drives get communication info built from the device's
                                // IP, the controller's host address and the device ID, and are
                                // added with its address, host and port.
                                saTrg.CommunicationInfo = Communication.Base.CommunicationInfo.CreateIPGWCommunicationInfo(gmasAttribute.IP, hostAddress, gmasAttribute.ID);
                                IIPBaseInfo ipinfo = saTrg.CommunicationInfo.IpInfo;
                                tempWorkspace.AddTargetInList(saTrg, false,false, ipinfo.Address, ipinfo.HostAddress, ipinfo.Port);
                                break;
                        }
                        break;
                    default:
                        break;
                }

            }


        }

        /// <summary>
        /// Only single-axis targets are compared; for any other pair the result is false. Missing
        /// CommunicationInfo on either side counts as a change, even when both are missing. Missing
        /// IpInfo counts as a change unless both are missing. Otherwise any difference in address,
        /// host address or port is a change.
        /// </summary>
        private bool CheckIfIpInfoChanged(TargetModel t1, TargetModel t2)
        {
            SingleAxisTargetModel sa1 = t1 as SingleAxisTargetModel;
            SingleAxisTargetModel sa2 = t2 as SingleAxisTargetModel;
            if (sa1 == null || sa2 == null)
            {
                return false;
            }
            if (sa1.CommunicationInfo == null || sa2.CommunicationInfo == null)
            {
                return true;
            }
            if (sa1.CommunicationInfo.IpInfo == null || sa2.CommunicationInfo.IpInfo == null)
            {
                if (sa1.CommunicationInfo.IpInfo == null && sa2.CommunicationInfo.IpInfo == null)
                {
                    return false;
                }
                return true;
            }
            if (!(sa1.CommunicationInfo.IpInfo.Address.Equals(sa2.CommunicationInfo.IpInfo.Address)) ||
                !(sa1.CommunicationInfo.IpInfo.HostAddress.Equals(sa2.CommunicationInfo.IpInfo.HostAddress)) ||
                !(sa1.CommunicationInfo.IpInfo.Port.Equals(sa2.CommunicationInfo.IpInfo.Port)))
            {
                return true;
            }
            return false;
        }

        public void Execute()
        {
            // Callers must use the overload that takes the path and target pair.
            throw new NotSupportedException();
        }
    }
}
