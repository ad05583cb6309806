/*
 * Builds the tree-view node collections for quick settings. A library tree groups the configured
 * slaves under vendor and device captions taken from the loaded device description wrappers.
 * Separate Output, Input and user-init trees are built from template files in a folder, keeping
 * only templates whose device list matches a given device parameter. ApplyTree rebuilds the
 * library tree only when VerifyCategories finds the cached captions out of step with the
 * configured slaves. Otherwise it hands back the cached nodes. Slave lookups read
 * toolModel.ConfigMain, so ToolModel must be set before ApplyTree runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Controls.ViewModel;
using Common.Logging;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// Holds the library tree across calls so it can be reused, while the three template trees are
    /// rebuilt on every Update call.
    /// </summary>
    public class EtherCATQuickSettingsTreeModel
    {
        #region Properties

        /// <summary>
        /// Represents the ToolModel object
        /// </summary>
        public EtherCATConfigToolModel ToolModel
        {
            get
            {
                return toolModel;
            }
            // Assigning here does not update treeRepository, which received its ToolModel value
            // once in the constructor.
            set { toolModel = value; }
        }
        #endregion

        #region private variables
        /// <summary>
        /// Refilled from ConfigXml.ListXmlWrapper by both VerifyCategories and GetCategories, so it
        /// reflects whichever of them ran last.
        /// </summary>
        List<EtherCATDriveXmlWrapper> listXmlWrapper;
        private readonly TreeRepository treeRepository;
        private readonly List<TreeCaption> categories;
        /// <summary>
        /// Cached library nodes, returned unchanged by ApplyTree when VerifyCategories reports that
        /// the captions still match.
        /// </summary>
        private ReadOnlyCollection<TreeNodeViewModel> rNodes;

        private ReadOnlyCollection<TreeNodeViewModel> rNodesOutput;
        private ReadOnlyCollection<TreeNodeViewModel> rNodesInput;
        private ReadOnlyCollection<TreeNodeViewModel> rNodesUserInit;

        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATQuickSettingsTreeModel));
        private EtherCATConfigToolModel toolModel;

        /// <summary>
        /// Each of these repository/category pairs is replaced by a new instance on every matching
        /// Update call, so earlier trees are not kept.
        /// </summary>
        private TreeRepository treeRepositoryOutput;
        private List<TreeCaption> categoriesOutput;
        private TreeRepository treeRepositoryInput;
        private List<TreeCaption> categoriesInput;
        private TreeRepository treeRepositoryUserInit;
        private List<TreeCaption> categoriesUserInit;

       
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public EtherCATQuickSettingsTreeModel()
        {
            // Copies the ToolModel value present at construction, which is the field's default
            // unless it was assigned beforehand.
            treeRepository = new TreeRepository {ToolModel = ToolModel};
            categories = new List<TreeCaption>();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Retrieve library
        /// </summary>
        public bool ApplyTree(out ReadOnlyCollection<TreeNodeViewModel> retNodes)
        {
            // Despite its name, the flag is true when the existing captions still match the
            // configured slaves. In that case the cached rNodes are returned with false, meaning
            // nothing was rebuilt.
            bool library_dropped = VerifyCategories();
            if (library_dropped)
            {
                retNodes = rNodes;
                return false;
            }
            // If ConfigXml.ListXmlWrapper is null, GetCategories returns early and the nodes below
            // are built from whatever categories already holds, which is empty on the first call.
            GetCategories();
            treeRepository.Categories = categories;
            // Wraps only the root captions; the vendor, device and slave levels are reached
            // through each caption's Items.
            rNodes = new ReadOnlyCollection<TreeNodeViewModel>(treeRepository.Categories.Select(child => new EtherCATQuickSettingsTreeNodeModel(child)).ToList<TreeNodeViewModel>());
            retNodes = rNodes;
            return true;
        }
        /// <summary>
        /// Uses string.Equals, which is ordinal and case-sensitive. Slaves whose VendorName is null
        /// are skipped rather than compared.
        /// </summary>
        private bool SlaveVendorExist(string vendor)
        {
            foreach (var slaveConfig in toolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.VendorName != null && slaveConfig.SlaveMain.VendorName.Equals(vendor))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches on revision and product code only, not on vendor. Every configured slave with
        /// that pair contributes its name, so the list can hold several entries, including repeated
        /// names.
        /// </summary>
        private List<string> GetSlavesApproach(long revision, long product)
        {
            List<string> retList = new List<string>();
            foreach (var slaveConfig in toolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.RevisionNumber == revision && slaveConfig.SlaveMain.ProductCode == product)
                {
                    retList.Add(slaveConfig.SlaveMain.SlaveName);
                }
            }
            return retList;
        }
        /// <summary>
        /// Checks whether the existing categories and their children still match the configured slaves.
        /// </summary>
        private bool VerifyCategories()
        {
            if (categories.Count == 0)
            {
                return false;
            }

            TreeCaption controlLibroot;
            // Only the first root caption is checked, because GetCategories creates a single root.
            controlLibroot = categories[0];
            listXmlWrapper = ConfigXml.ListXmlWrapper;
            // Sets are used because several wrappers can share a vendor name and resolve to the
            // same caption. This mirrors how GetCategories merges such vendors through dictVendor.
            HashSet<TreeLevel1Caption> seenVendors = new HashSet<TreeLevel1Caption>();
            HashSet<TreeLevel2Caption> seenDevices = new HashSet<TreeLevel2Caption>();
            foreach (EtherCATDriveXmlWrapper ec1 in listXmlWrapper)
            {
                if (SlaveVendorExist(ec1.Vendor.Name))
                {
                    TreeLevel1Caption vendor = null;
                    bool VendorEqual = false;
                    foreach (TreeLevel1Caption level1Caption in controlLibroot.Items)
                    {
                        if (level1Caption.Name.Equals(ec1.Vendor.Name))
                        {
                            vendor = level1Caption;
                            VendorEqual = true;
                            break;
                        }
                    }
                    // A vendor that has configured slaves but no caption with its name means the
                    // tree is stale.
                    if (!VendorEqual)
                        return false;
                    seenVendors.Add(vendor);

                    foreach (DeviceEtherCAT dev in ec1.DeviceList.Values)
                    {
                        List<string> slavesList = GetSlavesApproach(dev.RevisionNo, dev.ProductCode);
                        if (slavesList.Count != 0)
                        {
                            bool productEqual = false;
                            TreeLevel2Caption deviceCaption = null;
                            foreach (TreeLevel2Caption level2Caption in vendor.Items)
                            {
                                if (level2Caption.Name.Equals(dev.Name))
                                {
                                    deviceCaption = level2Caption;
                                    productEqual = true;
                                    break;
                                }
                            }
                            if (!productEqual)
                                return false;
                            seenDevices.Add(deviceCaption);

                            // The counts are compared first so that the name loop below, which
                            // only checks that each slave has a match, cannot pass when the tree
                            // holds extra children.
                            if (slavesList.Count != deviceCaption.Items.Count())
                            {
                                return false;
                            }

                            foreach (string slave in slavesList)
                            {
                                bool slaveEqual = false;
                                foreach (TreeLevel2Caption level2Caption in deviceCaption.Items)
                                {
                                    if (level2Caption.Name.Equals(slave))
                                    {
                                        slaveEqual = true;
                                        break;
                                    }
                                }
                                if (!slaveEqual)
                                    return false;
                            }
                        }
                    }
                }
            }
            // These totals catch captions left over from slaves or devices that are no longer
            // configured. No path through the loops above would reach such captions, so without
            // this check they would survive unnoticed.
            if (seenVendors.Count != controlLibroot.Items.Count())
                return false;
            if (seenDevices.Count != controlLibroot.Items.Cast<TreeLevel1Caption>().Sum(v => v.Items.Count()))
                return false;
            return true;
        }
        /// <summary>
        /// Build categories
        /// </summary>
        private void GetCategories()
        {
            //Add Ethercat Control Library category
            if (ConfigXml.ListXmlWrapper == null)
                return;
            // The list is cleared in place instead of replaced because treeRepository.Categories
            // was given this same list instance by ApplyTree.
            if (categories.Count > 0)
                categories.Clear();

            TreeCaption category = new TreeCaption { ToolModel = ToolModel, Name = Properties.Resources.Slaves_Library };//слейвы
            categories.Add(category);
            listXmlWrapper = ConfigXml.ListXmlWrapper;
            // Merges wrappers that report the same vendor name into one vendor caption.
            Dictionary<string, TreeLevel1Caption> dictVendor = new Dictionary<string, TreeLevel1Caption>();
            foreach (EtherCATDriveXmlWrapper ec in listXmlWrapper)
            {
                if (SlaveVendorExist(ec.Vendor.Name))
                {
                    TreeLevel1Caption vendor;//вендора
                    // A vendor caption is created as soon as any configured slave carries that
                    // vendor name, even if none of its devices end up with matching slaves, so a
                    // vendor node may have no children.
                    if (!dictVendor.ContainsKey(ec.Vendor.Name))
                    {
                        vendor = new TreeLevel1Caption { ToolModel = ToolModel, Name = ec.Vendor.Name };
                        dictVendor.Add(ec.Vendor.Name, vendor);
                        category.Items.Add(vendor);
                    }
                    else
                    {
                        vendor = dictVendor[ec.Vendor.Name];
                    }
                    foreach (DeviceEtherCAT dev in ec.DeviceList.Values)
                    {
                        List<string> slavesList = GetSlavesApproach(dev.RevisionNo, dev.ProductCode);
                        if (slavesList.Count != 0)
                        {
                            // The caption is built before the duplicate check and simply dropped
                            // when an earlier device under this vendor already has the same
                            // product code and revision.
                            TreeLevel2Caption deviceCaption = new TreeLevel2Caption
                            {
                                ToolModel = ToolModel,
                                Name = dev.Name,
                                Device = dev
                            };
                            // The first device with a given product/revision pair under a vendor
                            // wins. Later devices with the same pair are logged as warnings and
                            // skipped, so one set of slaves does not appear twice under that
                            // vendor.
                            if (!ContainsProductRevision(vendor, dev))
                            {
                                foreach (string slave in slavesList)
                                {
                                    TreeLevel2Caption slaveQuickSettingsCaption = new TreeLevel2Caption
                                    {
                                        Name = slave,
                                        ToolModel = ToolModel
                                    };
                                    deviceCaption.Items.Add(slaveQuickSettingsCaption);
                                    
                                }
                                vendor.Items.Add(deviceCaption);
                            }
                        }
                    }
                }
            }

            
        }
        /// <summary>
        /// Reads Device from each existing child, which holds for the device captions GetCategories
        /// adds, since every one of them is created with Device set.
        /// </summary>
        private static bool ContainsProductRevision(TreeLevel1Caption treeLevel1Caption, DeviceEtherCAT dev)
        {
            bool isContainsProductRevision = false;

            foreach (TreeLevel2Caption treeLevel2 in treeLevel1Caption.Items)
            {
                if (treeLevel2.Device.ProductCode == dev.ProductCode &&
                    treeLevel2.Device.RevisionNo == dev.RevisionNo)
                {
                    Log.Warn($"Contains Product-{dev.ProductCode} Revision-{dev.RevisionNo}");
                    isContainsProductRevision = true;
                    break;
                }
            }

            return isContainsProductRevision;
        }

        #region Output
        public ReadOnlyCollection<TreeNodeViewModel> UpdateOutputTree(string folder, DeviceParameter param)
        {
            // The template list is read from the folder for output templates each time, so changes
            // to those files show up on the next call.
            List<FmmuTemplateXml> list = FmmuTemplateXml.GetDriveList(folder, InOutputType.Output);
            treeRepositoryOutput = new TreeRepository { ToolModel = ToolModel };
            categoriesOutput = new List<TreeCaption>();
            GetCategoriesInOutput(list, param, InOutputType.Output);
            treeRepositoryOutput.Categories = categoriesOutput;
            // Root captions are wrapped in EtherCATQuickSettingsApplayTreeNodeModel here, unlike
            // the library tree, which uses EtherCATQuickSettingsTreeNodeModel.
            rNodesOutput = new ReadOnlyCollection<TreeNodeViewModel>(treeRepositoryOutput.Categories.Select(child => new EtherCATQuickSettingsApplayTreeNodeModel(child)).ToList<TreeNodeViewModel>());
            return rNodesOutput;
        }
        #endregion

        #region Input
        public ReadOnlyCollection<TreeNodeViewModel> UpdateInputTree(string folder, DeviceParameter param)
        {
            List<FmmuTemplateXml> list = FmmuTemplateXml.GetDriveList(folder, InOutputType.Input);
            treeRepositoryInput = new TreeRepository { ToolModel = ToolModel };
            categoriesInput = new List<TreeCaption>();
            GetCategoriesInOutput(list, param, InOutputType.Input);
            treeRepositoryInput.Categories = categoriesInput;
            rNodesInput = new ReadOnlyCollection<TreeNodeViewModel>(treeRepositoryInput.Categories.Select(child => new EtherCATQuickSettingsApplayTreeNodeModel(child)).ToList<TreeNodeViewModel>());
            return rNodesInput;
        }
        #endregion

        #region UserInit
        public ReadOnlyCollection<TreeNodeViewModel> UpdateUserInitTree(string folder, DeviceParameter param)
        {
            // User-init templates come from their own loader and are filtered by the same device
            // match in GetCategoriesUserInit.
            List<InitUserTemplateXml> list = InitUserTemplateXml.GetInitUserTemplateList(folder);
            treeRepositoryUserInit = new TreeRepository { ToolModel = ToolModel };
            categoriesUserInit = new List<TreeCaption>();
            GetCategoriesUserInit(list, param);
            treeRepositoryUserInit.Categories = categoriesUserInit;
            rNodesUserInit = new ReadOnlyCollection<TreeNodeViewModel>(treeRepositoryUserInit.Categories.Select(child => new EtherCATQuickSettingsApplayTreeNodeModel(child)).ToList<TreeNodeViewModel>());
            return rNodesUserInit;
        }
        #endregion

        /// <summary>
        /// A template applies to the device only when product code, revision and vendor name all
        /// match one of its entries. An empty entry list never matches.
        /// </summary>
        private bool DeviceInList(List<DeviceParameter> deviceParameterList, DeviceParameter param)
        {
            foreach (DeviceParameter item in deviceParameterList)
            {
                if (item.ProductCode == param.ProductCode && item.RevisionNo == param.RevisionNo && item.VendorName.Equals(param.VendorName))
                    return true;
            }
            return false;
        }
        private void GetCategoriesInOutput(List<FmmuTemplateXml> list, DeviceParameter param, InOutputType type)
        {
            // The root caption is named from the enum value, for example "Output". It goes into
            // categoriesOutput or categoriesInput, so the matching Update method must have created
            // that list first.
            TreeCaption category = new TreeCaption { ToolModel = ToolModel, Name = type.ToString() };
            if (type == InOutputType.Output)
                categoriesOutput.Add(category);
            else
                categoriesInput.Add(category);
            // The dictionary only detects repeated template names. A duplicate is logged but still
            // added to the tree as a second node with the same name.
            Dictionary<string, TreeLevel1Caption> dictTemplate = new Dictionary<string, TreeLevel1Caption>();
            foreach (FmmuTemplateXml elem in list)
            {
                bool devInlist = DeviceInList(elem.DeviceParameterList, param);
                if (devInlist)
                {
                    
                    TreeLevel1Caption template = new TreeLevel1Caption { ToolModel = ToolModel, Name = elem.NameTemplate };
                    template.FmmuList = elem.FmmuList;
                    if (!dictTemplate.ContainsKey(elem.NameTemplate))
                    {
                        dictTemplate.Add(elem.NameTemplate, template);
                    }
                    else
                    {
                        Log.Error($"Dublicate key-{elem.NameTemplate}");
                    }

                    if (type == InOutputType.Output)
                        category.Items.Add(template);
                    else
                        category.Items.Add(template);
                    // Each template variable becomes a leaf under the template node, in file
                    // order.
                    foreach (string item in elem.VariableList)
                    {
                        TreeLevel2Caption quickSettingsItem = new TreeLevel2Caption { ToolModel = ToolModel, Name = item };
                        template.Items.Add(quickSettingsItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single root named from the User_Init resource, with one node per matching
        /// template.
        /// </summary>
        private void GetCategoriesUserInit(List<InitUserTemplateXml> list, DeviceParameter param)
        {
            TreeCaption category = new TreeCaption { ToolModel = ToolModel, Name = Properties.Resources.User_Init };
            categoriesUserInit.Add(category);
            Dictionary<string, TreeLevel1Caption> dictTemplate = new Dictionary<string, TreeLevel1Caption>();
            foreach (InitUserTemplateXml elem in list)
            {
                bool devInlist = DeviceInList(elem.DeviceParameterList, param);
                if (devInlist)
                {
                    TreeLevel1Caption template = new TreeLevel1Caption { ToolModel = ToolModel, Name = elem.NameTemplate };
                    // FmmuList is filled with the init command list here, and the mailbox commands
                    // travel separately in InitCmdsMailboxList.
                    template.FmmuList = elem.InitCmdList;
                    template.InitCmdsMailboxList = elem.InitCmdsMailboxList;
                    if (!dictTemplate.ContainsKey(elem.NameTemplate))
                    {
                        dictTemplate.Add(elem.NameTemplate, template);
                    }
                    else
                    {
                        Log.Error($"Dublicate key-{elem.NameTemplate}");
                    }
                    category.Items.Add(template);

                    // Templates with a null or empty command list still appear in the tree, but as
                    // nodes with no children.
                    if(elem.InitCmdList != null && elem.InitCmdList.Count != 0)
                    {
                        foreach (string item in elem.InitCmdList)
                        {
                            TreeLevel2Caption quickSettingsItem = new TreeLevel2Caption { ToolModel = ToolModel, Name = item  };
                            template.Items.Add(quickSettingsItem);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
