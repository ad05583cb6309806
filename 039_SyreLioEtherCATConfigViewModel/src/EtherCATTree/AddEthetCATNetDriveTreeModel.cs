/*
 * Builds the library tree of known slave devices for adding drives, with one root caption, vendors
 * beneath it and devices under each vendor. ApplyTree creates a fresh TreeRepository carrying the
 * tool model, lets GetCategories fill the category list, and wraps each category in an
 * EtherCATNetDriveTreeNodeModel as a root node. GetCategories reads ConfigXml.ListXmlWrapper; when
 * that is null no category is added and the returned collection is empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Logging;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using SyreLio.Controls.ViewModel;
using SyreLio.EtherCAT.ConfigurationFile;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    internal class AddEthetCATNetDriveTreeModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddEthetCATNetDriveTreeModel));

        private List<EtherCATDriveXmlWrapper> listXmlWrapper;
        private EtherCATConfigToolModel toolModel;
        private TreeRepository treeRepository;
        private List<TreeCaption> categories;
        public EtherCATConfigToolModel ToolModel
        {
            get { return toolModel; }
            set { toolModel = value; }
        }
        public AddEthetCATNetDriveTreeModel()
        {

        }
      

        /// <summary>
        /// Each call builds a new repository and category list, so repeated calls do not accumulate
        /// nodes from earlier calls.
        /// </summary>
        public ReadOnlyCollection<TreeNodeViewModel> ApplyTree()
        {
            treeRepository = new TreeRepository
                           {
                           ToolModel = ToolModel
                           };
            categories = new List<TreeCaption>();
            GetCategories();
            treeRepository.Categories = categories;
            var rootNodes = new ReadOnlyCollection<TreeNodeViewModel>((from child in treeRepository.Categories select new EtherCATNetDriveTreeNodeModel(child)).ToList<TreeNodeViewModel>());
            return rootNodes;
        }

        private void GetCategories()
        {
            // Without a loaded device library the root caption is never added, leaving categories
            // empty.
            if (ConfigXml.ListXmlWrapper == null)
                return;
            var root = new TreeCaption
                           {
                                ToolModel = ToolModel,
                                Name = Resources.Slaves_Library,
                           };
            categories.Add(root);

            listXmlWrapper = ConfigXml.ListXmlWrapper;
            // Vendor nodes are keyed by name alone, so wrappers with the same vendor name share
            // one node whose label shows the first wrapper's Id.
            Dictionary<string, TreeLevel1Caption> dictVendor = new Dictionary<string, TreeLevel1Caption>();

            foreach (var Vendor in listXmlWrapper)
            {
                TreeLevel1Caption node1;
                if (!dictVendor.ContainsKey(Vendor.Vendor.Name))
                {
                    var vendorName = string.Format(Resources.VendorID___1__,Vendor.Vendor.Name, Vendor.Vendor.Id);
                     node1 = new TreeLevel1Caption
                    {
                        ToolModel = ToolModel,
                        Name = vendorName,
                    };
                    dictVendor.Add(Vendor.Vendor.Name, node1);
                    root.Items.Add(node1);
                }
                else
                {
                    node1 = dictVendor[Vendor.Vendor.Name];
                }
                // Every device of the wrapper becomes a product node under its vendor, labelled
                // with name, product code and revision, and keeps the device object.
                foreach (var device in Vendor.DeviceList.Values)
                {
                    var productName = string.Format(Resources.Product___1__Revision___2__, device.Name, device.ProductCode, device.RevisionNo);
                    var node2 = new TreeLevel2Caption
                                    {
                                        ToolModel = ToolModel,
                                        Name = productName,
                                        Device = device
                                    };
                    node1.Items.Add(node2);
                }
            }
        }


    }
}
