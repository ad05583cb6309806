/*
 * Builds two trees of firmware targets from the workspace: one for firmware files and one for PAL
 * files. Each tree node offers the files in the workspace firmware folder whose extension suits
 * its type, and the selected file is saved to and restored from a project XML element.
 * WFDViewModel_Init calls SetTargetList, which builds a fresh FirmwareModel from
 * MainModel.Instance.Workspace.Targets and assigns it through Model, moving the DirtyChanged
 * subscription to it. OpenConfigurationXML only matches names and types against that model, so it
 * should run after the model is built. AfterBrowserFiles copies picked files into the firmware
 * folder and adds them to every matching node. The two Update commands copy one node's file choice
 * to matching nodes.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    using SyreLio.Communication.Base;
    using SyreLio.Core;
    using SyreLio.Core.Base.Collections;
    using SyreLio.Core.Base.Elements;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.Model;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Core.UI.NotifyDirty;
    using SyreLio.Core.UI.WPF.TreeGrid.Tree;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
    using SyreLio.UploadsAndDownloads.ViewModel.Properties;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Xml.Linq;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

    /// <summary>
    /// Firmware View Model.
    /// </summary>
    public class FirmwareViewModel : WFDPageVMBase
    {
        #region Consts

        /// <summary>
        /// Project configuration main element
        /// </summary>
        private const string FIRMWARE_PAGE = "Firmware_Page";

        /// <summary>
        /// Firmware targets configuration container element
        /// </summary>
        private const string FIRMWARE_LIST = "Firmware_List";

        /// <summary>
        /// Axis list configuration container element
        /// </summary>
        private const string AXIS_LIST = "Axis_List";

        /// <summary>
        /// MAESTRO Child"s targets list configuration container element
        /// </summary>
        private const string PAL_LIST = "PAL_List";

        /// <summary>
        /// Firmware configuration firmware version file name attribute 
        /// </summary>
        private const string FILE_NAME_ATTRIBUTE = "fileName";

        /// <summary>
        /// Firmware configuration type attribute 
        /// </summary>
        private const string TYPE_ATTRIBUTE = "type";

        /// <summary>
        /// Firmware configuration target name attribute 
        /// </summary>
        private const string NAME_ATTRIBUTE = "name";

        /// <summary>
        /// Target element name
        /// </summary>
        private const string TARGET = "Target";

        #endregion

        #region Fields
        /// <summary>
        /// Firmware Model field
        /// </summary>
        private FirmwareModel model;

        /// <summary>
        /// Firmware browse path field
        /// </summary>
        private string _firmwareBrowserPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// PAL browse path field
        /// </summary>
        private string _palBrowserPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Selected PAL tree node field
        /// </summary> 
        private TreeNode _selectedPALTarget;

        /// <summary>
        /// Selected Frimware tree node field
        /// </summary> 
        private TreeNode _selectedFirmwareTarget;
        #endregion

        /// <summary>
        /// Initializes a new instance of the FirmwareViewModel class.
        /// </summary>
        public FirmwareViewModel()
            : base()
        {
            // Assigning through the property rather than the field hooks DirtyChanged on the
            // model; this empty model is later replaced by the one SetTargetList builds.
            Model = new FirmwareModel();
            Name = "Firmware";

            // Each command's CanExecute is true only when its selected tree node is tagged with a
            // FirmwareTarget that reports a file, so Apply does nothing without a file to copy.
            UpdateSelectedVersionFirmware = new RelayCommand(ApplyTargetsSelectionFirmwareVersion, ApplyFirmwareVersionCanExecute);
            UpdateSelectedVersionPAL = new RelayCommand(ApplyTargetsSelectionPALVersion, ApplyPALVersionCanExecute);
        }

        #region PublicMethods

        /// <summary>
        /// Gets or sets the Firmware Model
        /// </summary>
        public FirmwareModel Model
        {
            get
            {
                return this.model;
            }

            set
            {

                // The reference check means assigning the current model again neither raises a
                // change nor subscribes OnDirtyChanged a second time.
                if (this.model != value)
                {
                    if (this.model != null) //Remove Model listeners
                    {
                        this.model.DirtyChanged -= this.OnDirtyChanged;
                    }

                    this.model = value;

                    if (this.model != null) // Add Model listeners                    
                    {
                        this.model.DirtyChanged += this.OnDirtyChanged;
                    }
                    // Raised after the handlers have moved, so listeners reacting to the change
                    // already see the new model wired to OnDirtyChanged.
                    OnPropertyChanged("Model", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Selected PAL Target.
        /// </summary>
        public TreeNode SelectedPALTarget
        {
            get
            {
                return this._selectedPALTarget;
            }

            set
            {
                // No equality check here, so every assignment raises the change, even one that
                // sets the same node again.
                this._selectedPALTarget = value;
                this.OnPropertyChanged("SelectedPALTarget", true);
            }
        }
        /// <summary>
        /// Gets or sets the Selected Firmware Target.
        /// </summary>
        public TreeNode SelectedFirmwareTarget
        {
            get
            {
                return this._selectedFirmwareTarget;
            }

            set
            {
                // Same pattern as SelectedPALTarget; the apply command for the firmware tree reads
                // this node's Tag when it runs.
                this._selectedFirmwareTarget = value;
                this.OnPropertyChanged("SelectedFirmwareTarget", true);
            }
        }

        /// <summary>
        /// Gets or sets the Firmware Browser Path
        /// </summary>
        public string FirmwareBrowserPath
        {
            get
            {
                return this._firmwareBrowserPath;
            }

            set
            {
                // The backing field starts at the user's Documents folder, taken once when the
                // view model is created.
                this._firmwareBrowserPath = value;
                OnPropertyChanged("FirmwareBrowserPath", true);
            }
        }

        /// <summary>
        /// Gets or sets the PAL Browser Path
        /// </summary>
        public string PALBrowserPath
        {
            get
            {
                return this._palBrowserPath;
            }

            set
            {
                this._palBrowserPath = value;
                OnPropertyChanged("PALBrowserPath", true);
            }
        }

        /// <summary>
        /// SaveXML
        /// </summary>
        /// <param name="doc">XML document</param>
        public override void SaveModelXML(XDocument doc)
        {
            // With no model or no document nothing is written, and no Firmware_Page element is
            // added.
            if (Model != null && doc != null)
            {
                try
                {
                    // The page is appended under the root element named by GetRootXMLXElementName;
                    // if the document has no such element, Add runs on null, and the exception is
                    // caught and ignored, leaving the document unchanged.
                    XElement rootXElement = doc.Element(GetRootXMLXElementName());
                    // Produces Firmware_Page holding Firmware_List and PAL_List, each with one
                    // Target per top-level node. GenerateXElementItemFirmware returns null for
                    // nodes with nothing to save, and LINQ to XML skips null content, so those
                    // nodes leave no element.
                    rootXElement.Add(new XElement(FIRMWARE_PAGE,
                        new XElement(FIRMWARE_LIST, from item in Model.FirmwareCollection.Children
                                                    where item != null
                                                    select GenerateXElementItemFirmware(item)),
                        new XElement(PAL_LIST, from item in Model.PALCollection.Children
                                               where item != null
                                               select GenerateXElementItemFirmware(item, true))));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Open Configuration XML
        /// </summary>
        /// <param name="rootXElement">XML root element</param>
        public override void OpenConfigurationXML(XElement rootXElement)
        {
            try
            {
                // A missing rootXElement throws here and is swallowed by the catch, so a bad root
                // simply leaves the model as it was.
                XElement pageXElement = rootXElement.Element(FIRMWARE_PAGE);

                if (Model != null && pageXElement != null)
                {
                    // Without Firmware_List the method returns before reading PAL_List, so a PAL
                    // list is only read when a firmware list is present too.
                    if (!this.IsXElementContainXElement(pageXElement, FIRMWARE_LIST))
                    {
                        return;
                    }

                    XElement firmwareList = pageXElement.Element(FIRMWARE_LIST);
                    // Only updates targets already in Model; entries whose name and type match no
                    // current target are ignored.
                    ExtractListFromXML(firmwareList, Model.FirmwareCollection);

                    if (!this.IsXElementContainXElement(pageXElement, PAL_LIST))
                    {
                        return;
                    }

                    XElement palList = pageXElement.Element(PAL_LIST);
                    // If an exception occurs partway, choices already applied from the firmware
                    // list stay in place.
                    ExtractListFromXML(palList, Model.PALCollection);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Initial the WFD VM
        /// </summary>
        public override void WFDViewModel_Init(bool onClear = false)
        {
            // The onClear flag is not used; every call rebuilds the model from the current
            // workspace targets and discards the previous file choices.
            SetTargetList();
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Generate XElement item by FirmwareTarget object
        /// </summary>
        /// <param name="item">Firmware Target</param>
        /// <returns>XElement object</returns>
        private XElement GenerateXElementItemFirmware(FirmwareTarget item, bool isPal = false)
        {
            // A non-GMAS node with no file is never saved; a GMAS node is kept here so its
            // children can still be checked.
            if (item.FirmwareType != FirmwareTargetTypeEnum.GMAS && !item.HasFile())
            {
                return null;
            }

            bool isChildValid = false;
            if (item.Children != null && item.Children.Count > 0)
            {
                // One child with a file is enough to save the parent, even when the parent has
                // none.
                isChildValid = item.Children.Any(network => network.HasFile());
            }

            // For example, a MAESTRO with no file and one drive child with a file passes this
            // test; the same MAESTRO with no child files returns null.
            if (!item.HasFile() && !isChildValid)
            {
                return null;
            }

            XElement xelement = null;
            // In the firmware tree every saved node carries a fileName attribute, GMAS nodes
            // included.
            if (!isPal)
            {
                xelement = new XElement(TARGET,
                    new XAttribute(NAME_ATTRIBUTE, item.FirmwareTargetName),
                    new XAttribute(TYPE_ATTRIBUTE, item.FirmwareType),
                    new XAttribute(FILE_NAME_ATTRIBUTE, item.FirmwareVersion.FileName));
            }
            else
            {
                xelement = new XElement(TARGET,
                     new XAttribute(NAME_ATTRIBUTE, item.FirmwareTargetName),
                     new XAttribute(TYPE_ATTRIBUTE, item.FirmwareType));
                // GMAS entries in the PAL tree get no fileName, which is why ExtractListFromXML
                // treats that attribute as optional at the top level.
                if (item.FirmwareType != FirmwareTargetTypeEnum.GMAS)
                {
                    xelement.Add(new XAttribute(FILE_NAME_ATTRIBUTE, item.FirmwareVersion.FileName));
                }
            }

            if (isChildValid)
            {
                // Children are written through the same method, so a child without a file yields
                // null and is dropped from Axis_List; only children of valid parents are nested,
                // one level as built by SetTargetList.
                xelement.Add(new XElement(AXIS_LIST,
                    from network in item.Children
                    where network != null
                    select GenerateXElementItemFirmware(network, isPal)));
            }

            // Shape: Target name, type, optional fileName, then an optional Axis_List of Target
            // elements of the same shape.
            return xelement;
        }

        /// <summary>
        /// Extract target list data from XElement
        /// </summary>
        /// <param name="extractList">XElement list</param>
        private void ExtractListFromXML(XElement extractList, CollectionTargetsTreeModel targetList)
        {
            foreach (XElement item in extractList.Elements())
            {
                // Every top-level entry must have a name attribute; a missing one throws, and the
                // caller's catch stops reading the rest of the list.
                string targetName = item.Attribute(NAME_ATTRIBUTE).Value;

                // Top-level entries without fileName, such as GMAS PAL nodes, only serve as
                // parents for their Axis_List.
                if (item.Attribute(FILE_NAME_ATTRIBUTE) != null)
                {
                    SetVersionToMatchTarget(targetList, item.Attribute(TYPE_ATTRIBUTE).Value,
                        targetName, item.Attribute(FILE_NAME_ATTRIBUTE).Value);
                }

                // Axis entries must carry type, name and fileName; a missing attribute throws and
                // ends the restore.
                if (item.Element(AXIS_LIST) != null)
                {
                    foreach (XElement axis in item.Element(AXIS_LIST).Elements())
                    {
                        // The parent entry's name is passed as parentTarget so a child is matched
                        // only under that parent when names repeat.
                        SetVersionToMatchTarget(targetList, axis.Attribute(TYPE_ATTRIBUTE).Value,
                            axis.Attribute(NAME_ATTRIBUTE).Value, axis.Attribute(FILE_NAME_ATTRIBUTE).Value, targetName);
                    }
                }
            }

        }

        /// <summary>
        /// set the file reference version in the firmware version list
        /// </summary>
        /// <param name="targetList">list of models and versions</param>
        /// <param name="typeAttribute">type of the model</param>
        /// <param name="nameAttribute">name of the model</param>
        /// <param name="fileVersion">selected file name</param>
        private void SetVersionToMatchTarget(CollectionTargetsTreeModel targetList, string typeAttribute,
            string nameAttribute, string fileVersion, string parentTarget = "")
        {
            FirmwareTargetTypeEnum type;
            // The result of TryParse is not checked; an unknown type string leaves type at the
            // enum's default value, and matching goes on with that.
            Enum.TryParse(typeAttribute, out type);

            if (targetList.Children != null)
            {
                // Top-level nodes are searched first by name and type, ignoring parentTarget.
                FirmwareTarget targetItem = targetList.Children.FirstOrDefault(x => x.FirmwareTargetName == nameAttribute && x.FirmwareType == type);

                if (targetItem == null)
                {
                    // Otherwise the children of each top-level node are searched in order,
                    // stopping at the first child whose name, type and ParentTarget all match.
                    for (int index = 0; index < targetList.Children.Count() && targetItem == null; index++)
                    {
                        FirmwareTarget item = targetList.Children[index];

                        var childrenList = item.Children;

                        if (childrenList != null && childrenList.Count > 0)
                        {
                            targetItem = childrenList.FirstOrDefault(x => x.FirmwareTargetName == nameAttribute
                                && x.FirmwareType == type && x.ParentTarget == parentTarget);
                        }
                    }
                }

                if (targetItem != null)
                {
                    // An empty or null file name keeps the node's current version.
                    if (!string.IsNullOrEmpty(fileVersion))
                    {
                        // The saved None marker maps to VersionList[0], which SetVersionList
                        // always fills with the None entry before adding any file.
                        if (fileVersion == NotationConventions.None)
                        {
                            targetItem.FirmwareVersion = targetItem.VersionList[0];
                            return;
                        }

                        // A saved file no longer in the node's version list, for example one
                        // deleted from the firmware folder, leaves the current choice unchanged.
                        FileVersion version = targetItem.VersionList.FirstOrDefault(x => x.FileName == fileVersion);

                        if (version != null)
                        {
                            targetItem.FirmwareVersion = version;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the number of the network type to sort by network
        /// </summary>
        /// <param name="target">Target</param>
        /// <returns>integer number</returns>
        private int GetNetworkTypeNumber(TargetModel target)
        {
            // Rank used by SetTargetList: direct access drives 1, MAESTROs 2, every other target
            // 3; for example, a MAESTRO is listed before any target of rank 3, whatever their
            // names.
            if (target.IsDirectAccessDrive())
            {
                return 1;
            }
            if (target.IsMaestro())
            {
                return 2;
            }
            return 3;
        }
        
        /// <summary>
        /// Gets the target lists from workspace and build FirmwareModel.
        /// </summary>
        private void SetTargetList()
        {
            // A new model is built each time; the old one and the file choices in it are replaced
            // at the end.
            FirmwareModel model = new FirmwareModel();
            model.FirmwareCollection.Children = new NotifyDirtyCollection<FirmwareTarget> { NotifyOnCollectionChanged = false };
            model.PALCollection.Children = new NotifyDirtyCollection<FirmwareTarget> { NotifyOnCollectionChanged = false };

            // sorting the target list - direct access drives first, MAESTROs second, all others last
            TargetModelsCollection resultList = MainModel.Instance.Workspace.Targets;
            // The order matters: a GMAS network child is attached only if its parent's entry is
            // already in the collection, so a parent must come earlier in this list than its
            // children.
            List<TargetModel> sortedList = resultList.OrderBy(x => GetNetworkTypeNumber(x)).ThenBy(x => x.Name).ToList();

            foreach (TargetModel item in sortedList)
            {
                bool isFirmware = false;
                bool isPal = false;

                // Virtual GMAS targets never appear in either list.
                if (item.TargetType != TargetType.VirtualGmas)
                {
                    // This node is created for every non-virtual target but is only added when
                    // isFirmware ends up true.
                    FirmwareTarget firmwareTarget = new FirmwareTarget { FirmwareTargetModel = item, FirmwareTargetName = item.Name, ParentTarget = item.ParentGMASName };

                    // A MAESTRO always goes to the firmware tree as a GMAS node.
                    if (item.IsMaestro())
                    {
                        firmwareTarget.FirmwareType = FirmwareTargetTypeEnum.GMAS;
                        isFirmware = true;
                        TargetModelsCollection childList = new TargetModelsCollection();
                        // GetMaestroChildren fills childList through the ref argument with the
                        // targets under this MAESTRO.
                        MainModel.Instance.Workspace.Targets.GetMaestroChildren(item.Name, ref childList);

                        // if maestro has slaves and it isn't C1M
                        if (childList.Count > 0 && !item.IsCanMaestro())
                        {
                            // This PAL entry gets no version list, as GMAS entries in the PAL tree
                            // hold no file of their own and only group drive children; its
                            // ParentTarget is empty.
                            model.PALCollection.Children.Add(new FirmwareTarget { FirmwareTargetModel = item, FirmwareTargetName = item.Name, FirmwareType = FirmwareTargetTypeEnum.GMAS, ParentTarget = string.Empty });
                        }
                    }
                    else if (item.IsGoldOrPlatDrive() || item.IsSimplIQDrive())
                    {
                        // Drives that are neither Gold/Platinum nor SimplIQ fall through and
                        // appear in neither tree.
                        bool isSimpliQDrive = item.IsSimplIQDrive();
                        FirmwareTarget palTarget = new FirmwareTarget { FirmwareTargetModel = item, FirmwareTargetName = item.Name, ParentTarget = item.ParentGMASName };
                        // A drive on a GMAS network qualifies as an EtherCAT slave only when it
                        // has a parent name, is not a virtual drive and its parent target exists
                        // and is not a CAN MAESTRO.
                        if (item.TargetType == TargetType.GMASNetwork)
                        {
                            // The cast assumes that TargetType.GMASNetwork targets are
                            // GMASNetworkTargetModel instances; the later type checks also rely on
                            // that class.
                            if (!string.IsNullOrEmpty(item.ParentGMASName) && !(item as GMASNetworkTargetModel).IsVirtualDrive)
                            {
                                TargetModel parent = MainModel.Instance.Workspace.Targets.GetTarget(item.ParentGMASName);

                                if (parent != null && !parent.IsCanMaestro())
                                {
                                    firmwareTarget.FirmwareType = FirmwareTargetTypeEnum.DriveEtherCATSlave;
                                    palTarget.FirmwareType = FirmwareTargetTypeEnum.DriveEtherCATSlave;
                                    isFirmware = true;
                                    isPal = true;
                                }
                            }
                        }
                        else
                        {
                            // A directly connected drive qualifies only with a serial, IP
                            // single-peer or CAN connection; a null CommunicationInfo leaves it
                            // out of both trees.
                            ICommunicationInfo communicationInfo = item.CommunicationInfo;

                            if (communicationInfo != null)
                            {
                                if (communicationInfo.Type == SenderTypes.SerialSinglePeer
                                    || communicationInfo.Type == SenderTypes.IPSinglePeer
                                    || communicationInfo.Type == SenderTypes.CAN)
                                {
                                    firmwareTarget.FirmwareType = FirmwareTargetTypeEnum.DriveUSB_RS232;
                                    palTarget.FirmwareType = FirmwareTargetTypeEnum.DriveUSB_RS232;
                                    isFirmware = true;

                                    // SimplIQ drives get firmware entries but no PAL entry.
                                    if (!isSimpliQDrive)
                                    {
                                        isPal = true;
                                    }
                                }
                            }
                        }
                        // The version list is set before the node is placed, so each added node
                        // already offers its files.
                        if (isPal)
                        {
                            SetVersionList(palTarget, true);
                            if (item is GMASNetworkTargetModel)
                            {
                                // Children attach to the PAL entry with the parent's name; if the
                                // parent was not added to the PAL tree, the child is dropped.
                                FirmwareTarget pastTarget = model.PALCollection.Children.FirstOrDefault(x => x.FirmwareTargetName == item.ParentGMASName);
                                if (pastTarget != null)
                                {
                                    if (pastTarget.Children == null)
                                    {
                                        // A parent's child collection is created only when its
                                        // first child arrives, so childless nodes keep Children
                                        // null.
                                        pastTarget.Children = new NotifyDirtyCollection<FirmwareTarget> { NotifyOnCollectionChanged = false };
                                    }
                                    pastTarget.Children.Add(palTarget);
                                }
                            }
                            else
                            {
                                model.PALCollection.Children.Add(palTarget);
                            }
                        }
                    }
                    if (isFirmware)
                    {
                        SetVersionList(firmwareTarget, false);
                        // Same attachment rule for the firmware tree: a child whose parent entry
                        // is missing is silently left out.
                        if (item is GMASNetworkTargetModel)
                        {
                            FirmwareTarget pastTarget = model.FirmwareCollection.Children.FirstOrDefault(x => x.FirmwareTargetName == item.ParentGMASName);
                            if (pastTarget != null)
                            {
                                if (pastTarget.Children == null)
                                {
                                    pastTarget.Children = new NotifyDirtyCollection<FirmwareTarget> { NotifyOnCollectionChanged = false };
                                }
                                pastTarget.Children.Add(firmwareTarget);
                            }
                        }
                        else
                        {
                            model.FirmwareCollection.Children.Add(firmwareTarget);
                        }
                    }
                }
            }

            // Assigning through Model swaps the DirtyChanged handler to the new model and raises
            // the change.
            this.Model = model;
        }

        /// <summary>
        /// setr the Version list
        /// </summary>
        /// <param name="firmwareModel">the firmware model</param>
        /// <param name="isPAL">if PAL or firmware</param>
        private void SetVersionList(FirmwareTarget firmwareModel, bool isPAL)
        {
            // The None entry is always added first, so VersionList[0] is the "no file" choice that
            // SetVersionToMatchTarget relies on.
            ObservableCollection<FileVersion> result = new ObservableCollection<FileVersion>();
            FileVersion none = new FileVersion();
            none.SetFileName(NotationConventions.None);
            result.Add(none);

            // Files are read from the Firmware folder under WFDViewModel.CurrentPath; if it does
            // not exist, only None is offered.
            string thePath = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.Firmware));

            if (Directory.Exists(thePath))
            {
                DirectoryInfo firmwareFolderInfo = new DirectoryInfo(thePath);
                FileInfo[] filenames = firmwareFolderInfo.GetFiles();

                foreach (var file in filenames)
                {
                    string fileExtension = Path.GetExtension(file.Name).ToLower();

                    // The lower-cased extension is checked against the node's type, its tree and
                    // its target, so the same folder gives different lists to different nodes.
                    if (IsLegalExtension(fileExtension, firmwareModel.FirmwareType, isPAL, firmwareModel.FirmwareTargetModel))
                    {
                        // A name already in the list is not added twice.
                        if (result.FirstOrDefault(x => x.FileName == file.Name) == null)
                        {
                            // .gms and .pms files become GmasFileVersion, other accepted files
                            // become DriveFileVersion.
                            if (fileExtension == ".gms" || fileExtension == ".pms")
                            {
                                result.Add(new GmasFileVersion { FileProp = file });
                            }
                            else
                            {
                                result.Add(new DriveFileVersion { FileProp = file });
                            }
                        }
                    }
                }
            }
            // The default view of an ObservableCollection in WPF is a ListCollectionView; sorting
            // is applied to the view, so result itself keeps None at index 0.
            firmwareModel.FirmwareChildrenCollectionView = CollectionViewSource.GetDefaultView(result) as ListCollectionView;
            // Sort order: Version ascending, then VersionBuild ascending for GMAS nodes or
            // VersionDate descending for the rest.
            firmwareModel.FirmwareChildrenCollectionView.SortDescriptions.Add(new SortDescription("Version", ListSortDirection.Ascending));
            if (firmwareModel.FirmwareType == FirmwareTargetTypeEnum.GMAS)
            {
                firmwareModel.FirmwareChildrenCollectionView.SortDescriptions.Add(new SortDescription("VersionBuild", ListSortDirection.Ascending));
            }
            else
            {
                firmwareModel.FirmwareChildrenCollectionView.SortDescriptions.Add(new SortDescription("VersionDate", ListSortDirection.Descending));
            }

            ListCollectionView daravot = firmwareModel.FirmwareChildrenCollectionView as ListCollectionView;
            if (daravot != null)
            {
                // The default choice is whatever item sorts first in the view, not necessarily
                // None.
                firmwareModel.FirmwareVersion = daravot.GetItemAt(0) as FileVersion;
            }

            // VersionList holds the unsorted collection behind the view, so later additions to it
            // also show up in the sorted view.
            firmwareModel.VersionList = result;
        }

        /// <summary>
        /// After Browser Files for updates firmware PAL 
        /// </summary>
        /// <param name="fileName">full name of file</param>
        /// <param name="safeFileNames">file safe name</param>
        public void AfterBrowserFiles(string fileName, string[] safeFileNames,
            FirmwareTarget selectedTarget, bool isFirmware = true)
        {
            // The firmware folder is created if needed so the copies below have a destination.
            string currentDirectoryPath = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.Firmware));
            bool isExist = Directory.Exists(currentDirectoryPath);
            if (!isExist)
            {
                Directory.CreateDirectory(currentDirectoryPath);
            }

            // Every safe name is taken from the folder of fileName, so all picked files are
            // expected to sit in one folder.
            string firmwareDirectoryPath = Path.GetDirectoryName(fileName);
            string filesNoMatchExtension = string.Empty;
            string filesExist = string.Empty;
            // Maps each accepted file name to whether it was copied; a repeated name in
            // safeFileNames makes Add throw.
            Dictionary<string, bool> filesNamesAdded = new Dictionary<string, bool>();
            foreach (string safeFileName in safeFileNames)
            {
                bool canAddToList = true;

                string fileExtension = Path.GetExtension(safeFileName).ToLower();

                // A name with no extension is skipped without being reported.
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    string desPath = Path.Combine(currentDirectoryPath, safeFileName);
                    // .gabs and .abs are accepted from both trees, .gms and .pms only for
                    // firmware, .pbin only for PAL; anything else is reported as a wrong
                    // extension.
                    if (fileExtension == ".gabs" || fileExtension == ".abs" || (fileExtension == ".gms" && isFirmware) ||
                        (fileExtension == ".pms" && isFirmware) || (fileExtension == ".pbin" && !isFirmware))
                    {
                        // An existing file is never overwritten; it is recorded with false so it
                        // is not added to version lists a second time.
                        if (File.Exists(desPath))
                        {
                            canAddToList = false;
                            filesExist += "   *" + safeFileName + ",\n";
                        }
                        else
                        {
                            File.Copy(Path.Combine(firmwareDirectoryPath, safeFileName), desPath);
                        }
                        filesNamesAdded.Add(safeFileName, canAddToList);
                    }
                    else
                    {
                        // Each rejected name is added as "   *name,\n" so the list can be shown in
                        // the warning.
                        filesNoMatchExtension += "   *" + safeFileName + ",\n";
                        canAddToList = false;
                    }
                }
            }

            // Called even when nothing was copied; AddFilesToVersionList still updates the
            // selected target's chosen version.
            this.AddFilesToVersionList(filesNamesAdded, selectedTarget); // add files that copied to version list

            string message = string.Empty;

            if (!string.IsNullOrEmpty(filesNoMatchExtension))
            {
                // Cutting from the last comma removes the trailing ",\n"; for example "   *a.x,\n
                // *b.y,\n" becomes "   *a.x,\n   *b.y".
                filesNoMatchExtension = filesNoMatchExtension.Remove(filesNoMatchExtension.LastIndexOf(','));
                message = string.Format(Resource.WrongExtensionMessage, filesNoMatchExtension);
            }

            if (!string.IsNullOrEmpty(filesExist))
            {
                filesExist = filesExist.Remove(filesExist.LastIndexOf(','));
                // Both messages are joined into one text so a single warning covers wrong
                // extensions and existing files.
                message += string.Format(Resource.FilesExistMessage, filesExist);
            }

            if (!string.IsNullOrEmpty(message))
            {
                // The warning appears only if some file was rejected or already present; a fully
                // successful copy shows nothing.
                MessagePanel.ShowWarningMessagePanel(Resource.IllegalFilesTitle, message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Add Files To Version List Fief two collections, one for firmware and one for pal targets
        /// </summary>
        /// <param name="filesNamesAdded">List of file names</param>
        /// <param name="selectedFirmware">The selected firmware should be updated</param>
        private void AddFilesToVersionList(Dictionary<string, bool> filesNamesAdded, FirmwareTarget selectedFirmware)
        {
            string directoryPath = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.Firmware));

            foreach (KeyValuePair<string, bool> file in filesNamesAdded)
            {
                // Only copied files are added, so files that already existed are not listed twice.
                if (file.Value) // only when can add the file
                {
                    FirmwareModel firmwarePALModel = this.Model;

                    // A copied file goes to every node in both trees whose type accepts its
                    // extension, not only to the selected one.
                    AddFilesToLists(firmwarePALModel.FirmwareCollection.Children, false, directoryPath, file.Key);
                    AddFilesToLists(firmwarePALModel.PALCollection.Children, true, directoryPath, file.Key);
                }
                
                // This step runs once for each dictionary entry, after that entry's file has been
                // added.
                ListCollectionView listCollectionView = selectedFirmware.FirmwareChildrenCollectionView as ListCollectionView;

                if (listCollectionView != null)
                {
                    // When the selected node offers more than the None entry, it picks the version
                    // named by the dictionary's first key; the result is null if that name is not
                    // in its list.
                    if (listCollectionView.Count > 1)
                    {
                        ObservableCollection<FileVersion> versionList = listCollectionView.SourceCollection as ObservableCollection<FileVersion>;
                        if (versionList != null)
                        {
                            selectedFirmware.FirmwareVersion = versionList.FirstOrDefault(x => x.FileName == filesNamesAdded.Keys.First());
                        }
                    }
                    else
                    {
                        // With only one item in the view, that item, the None entry, becomes the
                        // choice.
                        selectedFirmware.FirmwareVersion = listCollectionView.GetItemAt(0) as FileVersion;
                    }
                }
            }
        }

        /// <summary>
        /// add file versions that were copied to version list ACCORDING TO extension OF FILE
        /// </summary>
        /// <param name="listModel">list model</param>
        /// <param name="isPAL">if the list is that of pal or firmware targets</param>
        /// <param name="directoryPath">directory Path</param>
        /// <param name="fileName">list of file name</param>        
        private void AddFilesToLists(ObservableCollection<FirmwareTarget> listModel, bool isPAL, string directoryPath, string fileName)
        {
            // Each top-level node is offered the file, then the children of GMAS nodes, one level
            // deep.
            foreach (FirmwareTarget target in listModel)
            {
                AddFilesToTarget(target, fileName, directoryPath, isPAL);

                if (target.FirmwareType == FirmwareTargetTypeEnum.GMAS && target.Children != null)
                {
                    foreach (FirmwareTarget axisTarget in target.Children)
                    {
                        AddFilesToTarget(axisTarget, fileName, directoryPath, isPAL);
                    }
                }
            }
        }

        /// <summary>
        /// Add file to target version list
        /// </summary>
        /// <param name="target">firmware target</param>
        /// <param name="fileName">file name</param>
        /// <param name="directoryPath">file path</param>
        /// <param name="isPAL">if is PAL targets or firmware targets</param>
        private void AddFilesToTarget(FirmwareTarget target, string fileName, string directoryPath, bool isPAL)
        {
            string fileExtension = Path.GetExtension(fileName).ToLower();

            // The same extension rules as SetVersionList decide whether this node may take the
            // file.
            if (IsLegalExtension(fileExtension, target.FirmwareType, isPAL, target.FirmwareTargetModel))
            {
                FileInfo file = new FileInfo(Path.Combine(directoryPath, fileName));
                // The file is added to VersionList without checking for an entry of the same name;
                // the caller passes only freshly copied files.
                if (fileExtension == ".gms" || fileExtension == ".pms")
                {
                    target.VersionList.Add(new GmasFileVersion { FileProp = file });
                }
                else
                {
                    target.VersionList.Add(new DriveFileVersion { FileProp = file });
                }
            }
        }

        /// <summary>
        /// Checks if is legal extension to target
        /// </summary>
        /// <param name="extension">file extension</param>
        /// <param name="firmwareType">type of the firmware if is drive or PAL</param>
        /// <param name="isPAL">PAL or Firmware collection</param>
        /// <returns>true or false</returns>
        private bool IsLegalExtension(string extension, FirmwareTargetTypeEnum firmwareType, bool isPAL, TargetModel target)
        {
            // Callers pass the extension already lower-cased; an empty one is never legal.
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            switch (firmwareType)
            {
                // A GMAS node accepts .gms only when its target is a GMAS and .pms only when it is
                // a PMAS, in either tree.
                case FirmwareTargetTypeEnum.GMAS:
                    if ((target.IsGMAS() && (extension == ".gms")) || (target.IsPMAS() && (extension == ".pms")))
                    {
                        return true;
                    }
                    break;
                // USB/RS232 drives take .gabs in both trees.
                case FirmwareTargetTypeEnum.DriveUSB_RS232:
                    if (extension == ".gabs")
                    {
                        return true;
                    }
                    break;
                // EtherCAT slave drives take .abs in the firmware tree and .pbin in the PAL tree.
                case FirmwareTargetTypeEnum.DriveEtherCATSlave:
                    if ((!isPAL && (extension == ".abs")) || (isPAL && (extension == ".pbin")))
                    {
                        return true;
                    }
                    break;
                // Any other type accepts no file.
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Apply all match targets version applied to the selected target
        /// </summary>
        /// <param name="collectionTargets">the collection of all targets</param>
        /// <param name="selectedTreeNode">the selected tree node- the target selected in the tree view</param>
        private void ApplyAllMatchTargetsSelectionsVersion(CollectionTargetsTreeModel collectionTargets, TreeNode selectedTreeNode)
        {
            // Copies the selected node's file name to matching nodes by name; a node lacking a
            // file of that name gets a null version.
            FirmwareTarget selectedTarget = selectedTreeNode.Tag as FirmwareTarget;

            if (selectedTarget != null && selectedTarget.HasFile())
            {
                foreach (FirmwareTarget item in collectionTargets.Children)
                {
                    // For an EtherCAT slave choice, every top-level node with children passes it
                    // to children of the same type, then skips itself with continue.
                    if (selectedTarget.FirmwareType == FirmwareTargetTypeEnum.DriveEtherCATSlave)
                    {
                        // all drives
                        if (item.Children != null && item.Children.Count > 0)
                        {
                            foreach (FirmwareTarget target in item.Children)
                            {
                                FirmwareTarget targetToUpdate = target;
                                if (targetToUpdate.FirmwareType == selectedTarget.FirmwareType)
                                {
                                    // Matching is by file name only, so each child picks the same
                                    // file name from its own version list.
                                    targetToUpdate.FirmwareVersion = targetToUpdate.VersionList.FirstOrDefault(x => x.FileName == selectedTarget.FirmwareVersion.FileName);
                                }
                            }
                            continue;
                        }
                    }

                    // Top-level nodes of the same type take the choice too, including childless
                    // nodes skipped by the branch above.
                    if (item.FirmwareType == selectedTarget.FirmwareType)
                    {
                        // all same category - firmware or PAL
                        if (selectedTarget.FirmwareType != FirmwareTargetTypeEnum.GMAS || (selectedTarget.FirmwareTargetModel.IsPMAS() == item.FirmwareTargetModel.IsPMAS()))
                        {
                            // GMAS choices spread only between targets that agree on IsPMAS, so a
                            // .gms pick never goes to a PMAS node, which offers .pms files only.
                            item.FirmwareVersion = item.VersionList.FirstOrDefault(x => x.FileName == selectedTarget.FirmwareVersion.FileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get if leaf is selected and has file
        /// </summary>
        /// <param name="selectedTreeNode">selected node to apply</param>
        /// <returns>true or false</returns>
        private bool GetHasSelectedWithFile(TreeNode selectedTreeNode)
        {
            // Backs both commands' CanExecute: a node must be selected, tagged with a
            // FirmwareTarget, and that target must report a file.
            if (selectedTreeNode != null && selectedTreeNode.Tag != null)
            {
                FirmwareTarget selectedTarget = selectedTreeNode.Tag as FirmwareTarget;
                if (selectedTarget != null && selectedTarget.HasFile())
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Update selected version Command Firmware Clicked - Apply the selected one to all
        /// </summary>

        public ICommand UpdateSelectedVersionFirmware { get; set; }

        /// <summary>
        /// Bound to UpdateSelectedVersionFirmware; applies the firmware tree's selected choice
        /// across the firmware collection.
        /// </summary>
        private void ApplyTargetsSelectionFirmwareVersion()
        {
            if (SelectedFirmwareTarget != null && SelectedFirmwareTarget.Tag != null)
            {
                ApplyAllMatchTargetsSelectionsVersion(Model.FirmwareCollection, SelectedFirmwareTarget);
            }
        }

        /// <summary>
        /// Re-evaluated by the command; false while no firmware node with a file is selected.
        /// </summary>
        private bool ApplyFirmwareVersionCanExecute()
        {
            return GetHasSelectedWithFile(SelectedFirmwareTarget);
        }

        /// <summary>
        /// Update selected version Command PAL Clicked - Apply the selected one to all
        /// </summary>

        public ICommand UpdateSelectedVersionPAL { get; set; }

        /// <summary>
        /// Bound to UpdateSelectedVersionPAL; the same spreading rules run over the PAL collection.
        /// </summary>
        private void ApplyTargetsSelectionPALVersion()
        {
            if (SelectedPALTarget != null && SelectedPALTarget.Tag != null)
            {
                ApplyAllMatchTargetsSelectionsVersion(Model.PALCollection, SelectedPALTarget);
            }
        }

        /// <summary>
        /// False while no PAL node with a file is selected.
        /// </summary>
        private bool ApplyPALVersionCanExecute()
        {
            return GetHasSelectedWithFile(SelectedPALTarget);
        }

        #endregion
    }
}
