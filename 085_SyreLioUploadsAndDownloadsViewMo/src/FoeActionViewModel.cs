/*
 * Drives a tree of targets in which the targets where IsEthercatMaestro is true are roots and the
 * other targets hang under the root their ParentGMASName names, and only one root subtree is
 * selected at a time. InitTreeTargets builds the tree, then SelectedItemChanged reacts to each
 * check or uncheck. It switches SelectedParent, keeps the root's tri-state check in step through
 * SetParentState, and adds or removes one ProcessStatus per checked child in Model.TargetsData.
 * The SelectedParent setter owns a separate ProcessStatus for the root, whose Note and progress
 * mode are copied into Status and IsMainProgressIndeterminate. IsActionAvailable combines the base
 * rule with the working mode and the children's PAL match.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public class FoeActionViewModel : UpDownloadViewModelBase
    {
        protected override void InitTreeTargets()
        {
            // Roots are keyed by target name; Add throws ArgumentException if two root targets
            // share a name.
            Dictionary<string, TreeElementViewModel> gmases = new Dictionary<string, TreeElementViewModel>();

            // Sorting by ParentGMASName and then Name puts the children of each root in name
            // order.
            foreach (TargetModel target in Model.AvailableTargets.OrderBy(x => x.ParentGMASName).ThenBy(x => x.Name))
            {
                if (target.IsEthercatMaestro())
                {
                    gmases.Add(target.Name, new TreeElementViewModel(target, this, null));
                }
                else
                {
                    // Each child needs its root already in the dictionary when the child is
                    // reached, or the indexer throws KeyNotFoundException.
                    TreeElementViewModel parent = gmases[target.ParentGMASName];

                    // Childrens is created only when the first child arrives, so a root without
                    // children keeps a null collection.
                    if (parent.Childrens == null)
                    {
                        parent.Childrens = new ObservableCollection<TreeElementViewModel>();
                    }

                    parent.Childrens.Add(new TreeElementViewModel(target, this, parent));
                }
            }

            foreach (TreeElementViewModel gmas in gmases.Values)
            {
                this.Targets.Add(gmas);
            }
        }

        private TreeElementViewModel selectedParent;
        public TreeElementViewModel SelectedParent
        {
            get { return selectedParent; }
            set
            {
                if (selectedParent != value)
                {
                    // The old root's status is detached first so it can no longer overwrite Status
                    // or the progress mode after the switch.
                    if (((UpDownloadFoeModel)Model).SelectedGMAS != null)
                    {
                        ((UpDownloadFoeModel)Model).SelectedGMAS.PropertyChanged -= GmasProcessStatusPropertyChanged;
                    }

                    this.selectedParent = value;

                    // A fresh ProcessStatus is built for each new root; clearing the selection
                    // leaves SelectedGMAS null.
                    if (value != null)
                    {
                        ((UpDownloadFoeModel)Model).SelectedGMAS = new ProcessStatus(selectedParent.Target, Model);
                        ((UpDownloadFoeModel)Model).SelectedGMAS.PropertyChanged += GmasProcessStatusPropertyChanged;
                    }
                    else
                    {
                        ((UpDownloadFoeModel)Model).SelectedGMAS = null;
                    }
                }
            }
        }

        public UpDownloadFoeModel CastedModel
        {
            get
            {
                // The as cast yields null for a model of another type, while the rest of the class
                // uses direct casts that throw instead.
                return this.Model as UpDownloadFoeModel;
            }
        }

        private void SetParentState(TreeElementViewModel element)
        {
            // Starts null, takes the first child's state, and returns with the root set to null
            // (mixed) as soon as a child differs. For example, children true, true, false give
            // null, all true give true, and all false give false. The root needs at least one
            // child, because Value is read after the loop.
            bool? isChildenChecked = null;

            foreach (TreeElementViewModel child in element.Childrens)
            {
                if (isChildenChecked != null && (child.GetIsSelected() != isChildenChecked.Value
                    || !isChildenChecked.HasValue))
                {
                    element.IsSelected = null;
                    return;
                }

                isChildenChecked = child.GetIsSelected();
            }

            if (isChildenChecked.Value)
            {
                element.IsSelected = true;
                return;
            }

            element.IsSelected = false;
        }

        public override void SelectedItemChanged(TreeElementViewModel item)
        {
            // The mixed state is not a check or an uncheck, so it changes nothing here.
            if (item.IsSelected == null)
            {
                return;
            }
            // For a checked child, the network-parameter action runs on its target after
            // TargetsData is updated, with the target cast by as to GMASNetworkTargetModel.
            if (item.GetIsSelected())
            {
                if (item.Parent == null)
                {
                    // Checking another root first clears the previously selected subtree, so only
                    // one root stays active.
                    if (SelectedParent != item)
                    {
                        ClearNodes(SelectedParent);
                        SelectedParent = item;
                    }

                    // Checking a root checks each of its unchecked children and leaves already
                    // checked ones alone.
                    if (item.HasChildrens)
                    {
                        foreach (TreeElementViewModel child in item.Childrens)
                        {
                            if (!child.GetIsSelected())
                            {
                                child.IsSelected = true;
                            }
                        }
                    }
                }
                else
                {
                    // A child of a different root discards every status of the old subtree,
                    // detaching its handler, and restarts TargetsData with this child alone.
                    if (SelectedParent != item.Parent)
                    {
                        ClearNodes(SelectedParent);

                        foreach (ProcessStatus process in Model.TargetsData)
                        {
                            process.PropertyChanged -= ProcessStatusPropertyChanged;
                        }

                        Model.TargetsData.Clear();

                        ProcessStatus initialData = new ProcessStatus(item.Target, Model);
                        initialData.PropertyChanged += ProcessStatusPropertyChanged;
                        Model.TargetsData.Add(initialData);
                        NotifyPropertyChanged("TargetsData");

                        // The new root must be set before SetParentState, which reads that root's
                        // children.
                        SelectedParent = item.Parent;
                        SetParentState(SelectedParent);
                    }
                    else
                    {
                        SetParentState(SelectedParent);

                        ProcessStatus initialData = new ProcessStatus(item.Target, Model);
                        initialData.PropertyChanged += ProcessStatusPropertyChanged;
                        Model.TargetsData.Add(initialData);
                        NotifyPropertyChanged("TargetsData");
                    }

                    ((IActionBaseExt<GMASNetworkTargetModel>)ActionsRepository.Instance.GetIAction(typeof(GetNetwotkTargetParamsAction))).Execute(item.Target as GMASNetworkTargetModel);
                }
            }
            else
            {
                if (item.Parent == null)
                {
                    // Unchecking the root drops the whole selection, including the root's own
                    // ProcessStatus through the SelectedParent setter.
                    ClearNodes(SelectedParent);
                    SelectedParent = null;
                    NotifyPropertyChanged("TargetsData");
                }
                else
                {
                    SetParentState(SelectedParent);

                    // A child with no status in TargetsData is skipped, so a repeated uncheck
                    // removes nothing.
                    ProcessStatus data = Model.GetProcessStatus(item.Target);

                    if (data != null)
                    {
                        data.PropertyChanged -= ProcessStatusPropertyChanged;
                        Model.TargetsData.Remove(data);
                        NotifyPropertyChanged("TargetsData");
                    }
                }
            }

            // Both derived properties depend on the selection and TargetsData, so they are raised
            // after every handled change.
            NotifyPropertyChanged("AtleastOneTargetSelected");
            NotifyPropertyChanged("IsActionAvailable");
        }

        private string status;

        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                // The notification is raised on every set, even when the value is unchanged.
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        private bool isMainProgressIndeterminate;

        public bool IsMainProgressIndeterminate
        {
            get { return isMainProgressIndeterminate; }
            set
            {
                isMainProgressIndeterminate = value;
                NotifyPropertyChanged("IsMainProgressIndeterminate");
            }
        }

        private void GmasProcessStatusPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names other than Note and IsProgressIndeterminate on the root status are
            // ignored.
            switch (e.PropertyName)
            {
                case "Note":
                    this.Status = ((UpDownloadFoeModel)Model).SelectedGMAS.Note;
                    break;
                case "IsProgressIndeterminate":
                    this.IsMainProgressIndeterminate = ((UpDownloadFoeModel)Model).SelectedGMAS.IsProgressIndeterminate;
                    break;
            }
        }

        public override bool IsActionAvailable
        {
            get
            {
                // In DownloadFoeFirmware mode the base rule alone decides. In any other mode at
                // least one status in TargetsData must also have IsPalMatch, so statuses with
                // false and true give true, while none at all give false.
                if (this.Model.UploadDownloadWorkingMode == SyreLio.UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadFoeFirmware)
                {
                    return base.IsActionAvailable;
                }

                if (!base.IsActionAvailable)
                {
                    return false;
                }

                foreach (ProcessStatus status in this.Model.TargetsData)
                {
                    if (status.IsPalMatch)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
