/*
 * Compares the drives found by a new network scan with the drives in the current configuration,
 * shows both lists as trees, and records which side the user accepts. Init calls SetCompareTrees,
 * which reads the configured list and NewScanDriverList from the tool model and computes per-key
 * mismatches. It builds both trees from that difference map and the count of overlapping
 * positions, then fills VirtualText with scanned devices that have virtual sync managers.
 * SetResult copies the model's selection into CompareAccept. EtherCATConfigToolModel must be set
 * before Init, since SetCompareTrees calls into it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.ViewModel;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.EtherCATNetCompare;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using SyreLio.Controls.ViewModel;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class EtherCATNetCompareViewModel : OpenDialogViewModel, IHelpService
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof(FmmuPageViewModel));

        private EthetCATNetCompareModel _model;

        public EthetCATNetCompareModel Model
        {
            get { return _model; }
            set {   _model = value; }
        }

        private EtherCATConfigToolModel _etherCATConfigToolModel;

        public EtherCATConfigToolModel EtherCATConfigToolModel
        {
            get
            {
                return _etherCATConfigToolModel;
            }

            set
            {
                _etherCATConfigToolModel = value;
                // Passes the tool model on to the compare tree model so that both trees and the
                // device lookups in AddInNamelist use the same configuration.
                this._treeModel.ToolModel = EtherCATConfigToolModel;
            }
        }

        public ICommand AcceptScanNetCompareCommand { get; set; }

        public ICommand AcceptExistNetCompareCommand { get; set; }

        private ReadOnlyCollection<TreeNodeViewModel> _rootNodesScanning;
        private ReadOnlyCollection<TreeNodeViewModel> _rootNodesExisting;

        public ReadOnlyCollection<TreeNodeViewModel> RootNodesScanning
        {
            get { return _rootNodesScanning;}
            set { _rootNodesScanning = value; RaisePropertyChanged("RootNodesScanning"); }
        }
        public ReadOnlyCollection<TreeNodeViewModel> RootNodesExisting
        {
            get { return _rootNodesExisting; }
            set { _rootNodesExisting = value; RaisePropertyChanged("RootNodesExisting"); }
        }

        private string _virtualText;

        public string VirtualText
        {
            get { return _virtualText; }
            set { _virtualText = value; RaisePropertyChanged("VirtualText"); }
        }

        /// <summary>
        /// Created with the instance, so the EtherCATConfigToolModel setter can always forward to
        /// it.
        /// </summary>
        readonly EtherCATTree.EtherCATCompareTreeModel _treeModel = new EtherCATTree.EtherCATCompareTreeModel();

        public EtherCATNetCompareViewModel()
        {
            Model = new EthetCATNetCompareModel();
            //Register commands
            AcceptScanNetCompareCommand = Controller.Command.CommandRepository.Instance.GetCommand(typeof(AcceptScanNetCompareCommand));
            AcceptExistNetCompareCommand = Controller.Command.CommandRepository.Instance.GetCommand(typeof(AcceptExistNetCompareCommand));
        }

         public bool SetCompareTrees()
        {
            var driveListConfig = _etherCATConfigToolModel.GetDriveList();

            // Number of positions both lists can cover, e.g. 5 scanned and 3 configured drives
            // give 3; the tree builders receive it with the difference map.
            int numOfExistDrives = Math.Min(_etherCATConfigToolModel.NewScanDriverList.Count, driveListConfig.Count);

            // Keys are "configName:scanName" and values name the first field that differs, used by
            // both tree builders to mark the changed drives.
            Dictionary<string, string> difDict = GetDifference(_etherCATConfigToolModel.NewScanDriverList, driveListConfig);
            RootNodesExisting = _treeModel.ApplyTreeExisting(driveListConfig, difDict, numOfExistDrives);
            RootNodesScanning = _treeModel.ApplyTreeScanning(_etherCATConfigToolModel.NewScanDriverList, difDict, numOfExistDrives);
            
            string virtualSMtext = GetListDevicesVirtualSm(_etherCATConfigToolModel.NewScanDriverList, driveListConfig);
            // VirtualText changes only when some device qualifies; otherwise it keeps whatever
            // value it held before.
            if (!string.IsNullOrEmpty(virtualSMtext))
            {
                VirtualText = string.Format(Resources.Virtual_SM_definition,virtualSMtext);        
            }

            // Only the scanning tree is checked; a null result resets CompareAccept to None and
            // makes Init report failure.
            if (RootNodesScanning == null)
            {
                _etherCATConfigToolModel.CompareAccept = Accept.None;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares drives only where both dictionaries have the same key; keys present on one side
        /// alone add nothing. Vendor, product and revision are checked in that order and only the
        /// first mismatch is recorded. Example: key 2 configured as "A", scanned as "B", same
        /// vendor, different product, gives "A:B" → "Product". Dictionary.Add throws if two pairs
        /// produce the same name combination.
        /// </summary>
        public static Dictionary<string, string> GetDifference(Dictionary<int, DriveInfo> newScanDriverList, Dictionary<int, DriveInfo> driveListConfig)
        {
            var returnDict = new Dictionary<string, string>();
            foreach (var newScanDriverPair in newScanDriverList)
            {
                foreach (var driveListConfigPair in driveListConfig)
                    if (driveListConfigPair.Key == newScanDriverPair.Key)
                    {
                        if (driveListConfigPair.Value.VendorId != newScanDriverPair.Value.VendorId)
                            returnDict.Add(driveListConfigPair.Value.Name + ":" + newScanDriverPair.Value.Name, "Vendor");
                        else if (driveListConfigPair.Value.Product != newScanDriverPair.Value.Product)
                            returnDict.Add(driveListConfigPair.Value.Name + ":" + newScanDriverPair.Value.Name, "Product");
                        else if (driveListConfigPair.Value.Revision != newScanDriverPair.Value.Revision)
                            returnDict.Add(driveListConfigPair.Value.Name + ":" + newScanDriverPair.Value.Name, "Revision");
                    }
            }
            return returnDict;
        }

        private string GetListDevicesVirtualSm(Dictionary<int, DriveInfo> newScanDriverList, Dictionary<int, DriveInfo> driveListConfig)
        {

            string retStr = string.Empty;
            foreach (var newScanDriverPair in newScanDriverList)
            {
                // Keys below the configured count are treated as existing positions and only
                // listed on a vendor, product or revision mismatch; e.g. with 3 configured drives,
                // a scanned drive at key 3 or higher is always passed to AddInNamelist.
                if (newScanDriverPair.Key < driveListConfig.Count)
                {
                    foreach (var driveListConfigPair in driveListConfig)
                        if (driveListConfigPair.Key == newScanDriverPair.Key)
                        {
                            if (driveListConfigPair.Value.VendorId != newScanDriverPair.Value.VendorId)
                                retStr = AddInNamelist(newScanDriverPair, retStr);
                            else if (driveListConfigPair.Value.Product != newScanDriverPair.Value.Product)
                                retStr = AddInNamelist(newScanDriverPair, retStr);
                            else if (driveListConfigPair.Value.Revision != newScanDriverPair.Value.Revision)
                                retStr = AddInNamelist(newScanDriverPair, retStr);
                        }
                }
                else
                {
                    retStr = AddInNamelist(newScanDriverPair, retStr);
                }
            }
            return retStr;
        }

        /// <summary>
        /// Appends the slave name once if its device description has at least one virtual sync
        /// manager; devices without a description or without sync managers leave the list
        /// unchanged.
        /// </summary>
        private string AddInNamelist(KeyValuePair<int, DriveInfo> keyValuePair, string namelist)
        {
            DeviceEtherCAT dev = _treeModel.GetDeviceEtherCAT(keyValuePair.Value);
            if (dev != null && 
                dev.SmList != null && null != dev.SmList.Values)
            {
                foreach (SmEtherCAT sm in dev.SmList.Values)
                {
                    if (sm.Virtual)
                    {
                        // Separator only between entries, so "X" becomes "X, Y" and an empty list
                        // becomes "Y".
                        if (!string.IsNullOrEmpty(namelist))
                        {
                            namelist += ", ";
                        }
                        String name = EtherCATConfigToolModel.GetSlaveName((short)(-keyValuePair.Value.IncAddress), keyValuePair.Value.VendorId, null);
                        namelist += name;
                        // One virtual sync manager is enough, so the name is not repeated for
                        // further ones.
                        break;
                    }
                }
            }
            return namelist;
        }

        public string HelpKey
        {
            get { return @"QuickStart_EtherCAT"; }
        }

        public override bool Init()
        {
            return SetCompareTrees();
        }

        public override bool SetResult()
        {
            // The selection made in the dialog becomes the tool model's compare decision; this
            // never fails.
            _etherCATConfigToolModel.CompareAccept = Model.Selectlist;
            return true;
        }
    }
}
