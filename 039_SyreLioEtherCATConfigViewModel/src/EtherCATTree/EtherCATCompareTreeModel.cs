/*
 * Builds two comparison trees of EtherCAT slaves and returns each as read-only tree node view
 * models: one from the current configuration and one from a bus scan. ApplyTreeExisting and
 * ApplyTreeScanning each fill a fresh repository with one top caption. That caption holds a
 * level-one node per slave, named from the configuration or the device descriptions and extended
 * with the Vendor, Product or Revision values flagged in the difference map. Both share
 * _listXmlWrapper, the device-description wrappers searched by the name and device lookups.
 * ToolModel must be set before either is called, and the scan path loops through the import
 * command while its build step reports 2.
 */
using System.Collections.Generic;
using SyreLio.EtherCAT.ConfigurationFile;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using SyreLio.Controls.ViewModel;
using SyreLio.Controller.Command;
using SyreLio.EtherCATConfig.Command;
using SyreLio.Core.Base.Strings;
using Common.Logging;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class EtherCATCompareTreeModel
    {
        //数据文件
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATCompareTreeModel));
        /// <summary>
        /// Device-description wrappers searched by the lookups; replaced on each apply call, from
        /// ConfigXml for the existing tree and from SetEtherCATDriveList for the scan.
        /// </summary>
        private List<EtherCATDriveXmlWrapper> _listXmlWrapper;

        //树型结构链表
        private TreeRepository _treeRepositoryExisting;
        private List<TreeCaption> _categoriesExisting;

        //工具模型类
        private EtherCATConfigToolModel _toolModel;
        /// <summary>
        /// Must be set before either apply method: it is copied into every repository, caption and
        /// node, and its ConfigMain and StatusICommand drive the lookups and the scan build.
        /// </summary>
        public EtherCATConfigToolModel ToolModel
        {
            get { return _toolModel; }
            set { _toolModel = value; }
        }


        //扫描结果树型结构链表
        private TreeRepository _treeRepositoryScanning;
        private List<TreeCaption> _categoriesScanning;


        /// <summary>
        /// Returns null when no wrappers are loaded; otherwise a one-element collection wrapping
        /// the Current Configuration caption. minNumber marks slaves whose negated IncAddress
        /// reaches it.
        /// </summary>
        public ReadOnlyCollection<TreeNodeViewModel> ApplyTreeExisting(Dictionary<int, DriveInfo> driveListConfig,
            Dictionary<string, string> listDifference, int minNumber)
        {
            _listXmlWrapper = ConfigXml.ListXmlWrapper;
            if (_listXmlWrapper == null)
            {
                Log.Error("ListXmlWrapper is null");
                return null;
            }

            _treeRepositoryExisting = new TreeRepository(){ToolModel = ToolModel};//创建界面布局List
            _categoriesExisting = new List<TreeCaption>();

            // Skips each slave whose vendor id is zero or whose device description cannot be
            // found. The tree still holds all the other slaves.
            GetCategoriesExisting(driveListConfig,listDifference,minNumber);

            _treeRepositoryExisting.Categories = _categoriesExisting;
            return new ReadOnlyCollection<TreeNodeViewModel>(_treeRepositoryExisting.Categories.Select(child => new EtherCATCompareTreeNodeMode(child)).ToList<TreeNodeViewModel>());
        }

        public ReadOnlyCollection<TreeNodeViewModel> ApplyTreeScanning(Dictionary<int, DriveInfo> driveListScanning,
        Dictionary<string, string> listDifference, int minNumber)
        {
            // Wrappers are rebuilt from the scanned drives before the build, and
            // GetCategoriesScanning rebuilds them again at its start.
            _listXmlWrapper = _toolModel.ConfigMain.SetEtherCATDriveList(driveListScanning);
            _treeRepositoryScanning = new TreeRepository() { ToolModel = ToolModel };//创建界面布局List
            _categoriesScanning = new List<TreeCaption>();

           // A null result means the build or an import step stopped because StatusICommand was
           // false.
           if(!InsertDeviceListAndImportEsiFile(driveListScanning, listDifference))
               return null;

            _treeRepositoryScanning.Categories = _categoriesScanning;
            return new ReadOnlyCollection<TreeNodeViewModel>(_treeRepositoryScanning.Categories.Select(child => new EtherCATCompareTreeNodeMode(child)).ToList<TreeNodeViewModel>());
        }

        /// <summary>
        /// Formats Vendor, Product and Revision values for the name suffixes through ToStringHex
        /// with width 8.
        /// </summary>
        private string HexAndUintName(uint value)
        {
            return EtherCATDriveXmlWrapper.ToStringHex(value, 8);
        }

        
        //获取当前配置sales伺服驱动器完整设备名称
        private string GetNameSlaveDriveListConfig(int id)
        {
            // Returns "SlaveName (DeviceType)" of the first slave config whose AutoIncAddr equals
            // id, or an empty string when none matches, so a node name may start empty.
            foreach (SlaveConfig slaveConfig in _toolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.AutoIncAddr == id)
                {
                    return string.Format("{0} ({1})",slaveConfig.SlaveMain.SlaveName,slaveConfig.SlaveMain.DeviceType);
                }
            }

            return string.Empty;
        }

        //获取扫描结果sales伺服驱动器完整设备名称
        private string GetNameSlaveDriveListScanning(int id, List<EtherCATDriveXmlWrapper> listXmlWrapper, DriveInfo driveInfo)
        {
            // The first wrapper whose GetDriveInfo recognises the drive supplies the device type,
            // giving "Name (Type)"; with no match only the drive's own name is returned.
            foreach (EtherCATDriveXmlWrapper xmlWrapper in listXmlWrapper)
            {
                DeviceEtherCAT device;
                if (xmlWrapper.GetDriveInfo(driveInfo, out device))
                {
                    return string.Format("{0} ({1})", driveInfo.Name,device.Type);
                }
            }

            return driveInfo.Name;
        }

        //获取现有配置与当前配置对比结果表
        private void GetCategoriesExisting(Dictionary<int, DriveInfo> driveListConfig, 
            Dictionary<string, string> listDifference, int minNumber)
        {
            //创建树
            TreeCaption treeCaption = new TreeCaption() {Name = Resources.Current_Configuration, ToolModel = ToolModel};
            // The caption is added before the loop, so it appears even when driveListConfig is
            // empty or every slave is skipped.
            _categoriesExisting.Add(treeCaption);

            //添加树节点
            foreach (KeyValuePair<int, DriveInfo> value in driveListConfig)
            {
                string name =  GetNameSlaveDriveListConfig(value.Value.IncAddress);

                // Lookup name used to match difference keys; the address is negated and narrowed
                // to short before the call.
                string nameList = EtherCATConfigToolModel.GetSlaveName((short)-value.Value.IncAddress,
                    value.Value.VendorId, null);

                foreach (KeyValuePair<string, string> dic in listDifference)
                {
                    // Keys are expected as "configName:scanName", and this side matches on the
                    // part before the colon. The continue inside the switch moves on to the next
                    // difference entry, so one slave can collect several suffixes, while values
                    // other than Vendor, Product and Revision add nothing.
                    var nameTemp = dic.Key.Split(':');
                    if (nameTemp[0].Equals(nameList))
                    {
                        switch (dic.Value)
                        {
                            case "Vendor":
                                name += "   Vendor-" + HexAndUintName(value.Value.VendorId);
                                continue;
                            case "Product":
                                name += "   Product-"+ HexAndUintName(value.Value.Product);
                                continue;
                            case "Revision":
                                name += "   Revision-" + HexAndUintName(value.Value.Revision);
                                continue;
                        }
                    }
                }

                // Marks slaves at or beyond minNumber; for example, IncAddress -3 with minNumber 2
                // gives 3 >= 2. The Contains check keeps the marker from being appended twice.
                if (-value.Value.IncAddress >= minNumber)
                {
                    if (!name.Contains(NotationConventions.NoneAstr))
                    {
                        name += NotationConventions.NoneAstr;
                    }
                }

                DeviceEtherCAT device = null;
                // The name is built before this check, but a slave with vendor id 0 still gets no
                // node.
                if (value.Value.VendorId == 0)
                {
                    Log.Error("VendorId is null");
                    continue;
                }

                // The key uses product and revision only, and the first wrapper holding it wins
                // regardless of its vendor, unlike GetDeviceEtherCAT.
                string slaveKey = Utility.GetSlaveKey(value.Value.Product, value.Value.Revision);

                foreach (EtherCATDriveXmlWrapper xmlWrapper in _listXmlWrapper)
                {
                    if (xmlWrapper.DeviceList.ContainsKey(slaveKey))
                    {
                        device = xmlWrapper.DeviceList[slaveKey];
                        break;
                    }
                }

                if (device == null)
                {
                    Log.Error("device is null");
                    continue;
                }

                // Junctions and other slaves both become a plain level-one node carrying the name
                // built above.
                if (Utility.SlaveIsJunction(device.Physics))
                {

                    TreeLevel1Caption treeLevel1CaptionJunction = new TreeLevel1Caption() {Name = name, ToolModel = ToolModel};
                    treeCaption.Items.Add(treeLevel1CaptionJunction);
                    continue;
                }

                TreeLevel1Caption treeLevel1CaptionDriver = new TreeLevel1Caption() {Name = name, ToolModel = ToolModel};
                treeCaption.Items.Add(treeLevel1CaptionDriver);

            }
        }

        //获取扫描结果表
        private int GetCategoriesScanning(Dictionary<int, DriveInfo> driveListScanning, Dictionary<string, string> listDifference)
        {
            // Returns 0 without building when StatusICommand is false; otherwise returns 1 once
            // the caption is filled.
            if (!ToolModel.StatusICommand)
                return 0;

            // Re-reads the wrappers so that a rebuild after an import sees newly loaded
            // descriptions.
            _listXmlWrapper = _toolModel.ConfigMain.SetEtherCATDriveList(driveListScanning);

            //创建树
            TreeCaption treeCaption = new TreeCaption(){Name = Resources.Scan_Results,ToolModel = ToolModel};
            _categoriesScanning.Add(treeCaption);

            //添加树节点
            foreach (KeyValuePair<int, DriveInfo> value in driveListScanning)
            {
                string name = GetNameSlaveDriveListScanning(value.Value.IncAddress, _listXmlWrapper, value.Value);

                string nameList = EtherCATConfigToolModel.GetSlaveName((short)-value.Value.IncAddress,value.Value.VendorId,null);

                foreach (KeyValuePair<string, string> dic in listDifference)
                {
                    var nameTemp = dic.Key.Split(':');
                    // The scan side matches on the part after the colon, so each key must contain
                    // a colon for index 1 to exist.
                    if (nameTemp[1].Equals(nameList))
                    {
                        switch (dic.Value)
                        {
                            case "Vendor":
                                name += "   Vendor-" + HexAndUintName(value.Value.VendorId);
                                continue;
                            case "Product":
                                name += "   Product-" + HexAndUintName(value.Value.Product);
                                continue;
                            case "Revision":
                                name += "   Revision-" + HexAndUintName(value.Value.Revision);
                                continue;
                        }
                    }
                }

                // Unlike the existing tree, scanned slaves with vendor id 0 or no matching
                // description are still listed, as the same node type.
                DeviceEtherCAT device = GetDeviceEtherCAT(value.Value);

                if (value.Value.VendorId == 0 || device == null)
                {
                    TreeLevel1Caption treeLevel1Caption = new TreeLevel1Caption() {Name = name, ToolModel = ToolModel};
                    treeCaption.Items.Add(treeLevel1Caption);
                    continue;
                }

                TreeLevel1Caption treeLevel1CaptionDriver = new TreeLevel1Caption() { Name = name, ToolModel = ToolModel };
                treeCaption.Items.Add(treeLevel1CaptionDriver);
            }

            return 1;
        }

        //根据上位机当前扫描到的设备 查询ESI文件中是否有此设备的记录
        public DeviceEtherCAT GetDeviceEtherCAT(DriveInfo driveInfo)
        {
            DeviceEtherCAT device = null;
                // Returns null for vendor id 0, or when no wrapper both has that vendor id and
                // lists the product-revision key; otherwise returns the first match.
                if (driveInfo.VendorId != 0)
                {
                    string slaveKey = Utility.GetSlaveKey(driveInfo.Product, driveInfo.Revision);

                    foreach (EtherCATDriveXmlWrapper xmlWrapper in _listXmlWrapper)
                    {
                        if (xmlWrapper.Vendor.Id == driveInfo.VendorId && xmlWrapper.DeviceList.ContainsKey(slaveKey))
                        {
                            device = xmlWrapper.DeviceList[slaveKey];
                            break;
                        }
                    }
                }

            return device;
        }

        /// <summary>
        /// Builds the scan caption and, while the build reports 2, runs the ESI import command and
        /// rebuilds. Returns false as soon as a build reports 0 or an import leaves StatusICommand
        /// false.
        /// </summary>
        public bool InsertDeviceListAndImportEsiFile(Dictionary<int, DriveInfo> driveListScanning,
            Dictionary<string, string> listDifference)
        {
            //创建扫描结果清单
            int ret = GetCategoriesScanning(driveListScanning,listDifference);
            if (ret == 0)
                return false;

            //导入ESI从站数据文件
            while (ret == 2)
            {
                var importEsiFile = CommandRepository.Instance.GetCommand(typeof(ImportEtherCATConfigFileCommand));
                importEsiFile.Execute(ToolModel);

                // StatusICommand is read as the import's outcome; false ends the loop and the
                // whole scan tree.
                if(!ToolModel.StatusICommand)
                    return false;

                _listXmlWrapper = _toolModel.ConfigMain.SetEtherCATDriveList(driveListScanning);
                // Cleared before rebuilding so the result holds a single Scan Results caption.
                _categoriesScanning.Clear();

                ret = GetCategoriesScanning(driveListScanning, listDifference);
                if(ret == 0)
                    return false;
            }

            return true;
        }
    }
}
