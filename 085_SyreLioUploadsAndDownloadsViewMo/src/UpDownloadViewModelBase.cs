/*
 * Connects an upload or download model to a WPF view as a bindable view model. Assigning Model
 * subscribes to the model's PartChanged and OperationStarted events, builds the target tree,
 * selects a first element, runs the InitNewModel hook, and then notifies Targets. PartChanged is
 * turned into property notifications or a window visibility change, and OperationStarted calls the
 * SaveSettingsObject hook. Most properties read straight through to Model, so Model has to be set
 * before a view reads them. Action and tree selection availability depend on whether any
 * ProcessStatus in TargetsData is Running, and ProcessStatusPropertyChanged is not subscribed
 * here, so a derived class must attach it to each status for those flags to refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SyreLio.UploadsAndDownloads.Model;
using System.Collections.ObjectModel;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Commands;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using System.Windows;
using SyreLio.Core.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public abstract class UpDownloadViewModelBase : INotifyPropertyChanged, IHelpService
    {
        ILog log = LogManager.GetLogger(typeof(UpDownloadViewModelBase));

        #region Members
        /// <summary>
        /// Backing field for Model; stays null until a model is assigned, and almost every property
        /// dereferences it.
        /// </summary>
        private UpDownloadModelBase _model;
        /// <summary>
        /// Filled on the first read of StopUploadDownloadCommand; later reads return the same
        /// instance.
        /// </summary>
        private StopDownloadUploadCommand stopUploadDownloadCommand;
        /// <summary>
        /// Starts at the enum's default value, Visible, until the model reports a Visibility
        /// change.
        /// </summary>
        private Visibility windowVisibility;
        /// <summary>
        /// Starts true, so the tree accepts selection before any process status has been checked.
        /// </summary>
        bool isTreeSelectionAvailable = true;
        #endregion

        #region Ctor & Model

        /// <summary>
        /// The upload/download, browse and error commands are shared instances fetched from the
        /// CommandRepository singleton; the `as` casts yield null if the repository returns another
        /// type. The stop command is not fetched here and is created per view model.
        /// </summary>
        public UpDownloadViewModelBase()
        {
            UploadDownloadCommand = CommandRepository.Instance.GetCommand(typeof(DownloadUploadCommand)) as DownloadUploadCommand;
            BrowseCommand = CommandRepository.Instance.GetCommand(typeof(BrowseCommand)) as BrowseCommand;

            ErrorDispatchingCommand = CommandRepository.Instance.GetCommand(typeof(ErrorDispatchingCommand)) as ErrorDispatchingCommand;
        }

        public UpDownloadModelBase Model
        {
            get
            {
                return _model;
            }
            set
            {
                // Handlers are detached from the outgoing model first, so it stops calling into
                // this view model; Model still returns the old instance at this point.
                if (_model != null)
                {
                    Model.PartChanged -= new EventHandler<RefreshPartEventArgs>(ModelPartChanged);
                    Model.OperationStarted -= new EventHandler<EventArgs>(OperationStarted);
                }

                _model = value;               

                // Assigning null only detaches handlers: the previous tree is kept and no
                // notification is raised.
                if (_model != null)
                {
                    //handle buttons change event
                    Model.PartChanged += new EventHandler<RefreshPartEventArgs>(ModelPartChanged);
                    Model.OperationStarted += new EventHandler<EventArgs>(OperationStarted);

                    //tree creation
                    _targets = new ObservableCollection<TreeElementViewModel>();
                    InitTreeTargets();
                    InitFirstSelection();
                    InitNewModel();
                    NotifyPropertyChanged("Targets");
                }
            }
        }

        /// <summary>
        /// Hook for derived classes; it runs after the tree is built and the first element is
        /// selected, but before Targets is notified.
        /// </summary>
        protected virtual void InitNewModel()
        {
        }

        /// <summary>
        /// Top-level elements are sorted by Name. Each one receives this view model and null as its
        /// last argument, and no child levels are added here.
        /// </summary>
        protected virtual void InitTreeTargets()
        {
            foreach (TargetModel target in _model.AvailableTargets.OrderBy(x => x.Name))
            {
                TreeElementViewModel newElement = new TreeElementViewModel(target, this, null);
                _targets.Add(newElement);
            }
        }
    

        #endregion

        /// <summary>
        /// Handles the model's PartChanged event; any LogicPartToRefresh value other than the two
        /// handled cases is ignored.
        /// </summary>
        private void ModelPartChanged(object sender, RefreshPartEventArgs e)
        {
            switch (e.LogicPartToRefresh)
            {
                case LogicPartToRefresh.GlobalProperties:
                    RefreshContainerDialogProperties();
                    break;
                case LogicPartToRefresh.Visibility:
                    // A model that is not visible always maps to Hidden, never Collapsed.
                    if (this.Model.IsWindowVisible)
                    {
                        WindowVisibility = Visibility.Visible;
                    }
                    else
                    {
                        WindowVisibility = Visibility.Hidden;
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes bindings re-read the three pass-through properties from the model; derived classes
        /// can override it to notify more names.
        /// </summary>
        public virtual void RefreshContainerDialogProperties()
        {
            NotifyPropertyChanged("Path");
            NotifyPropertyChanged("IsPathValid");
            NotifyPropertyChanged("ContainerDialogError");
        }

        private void OperationStarted(object sender, EventArgs e)
        {
            // Settings are saved when an operation starts, through the virtual hook that does
            // nothing by default.
            SaveSettingsObject();
        }

        public virtual void SaveSettingsObject()
        {
        }

        #region Commands

        /// <summary>
        /// upload \ download command
        /// </summary>
        public DownloadUploadCommand UploadDownloadCommand
        {
            get;
            set;
        }

        /// <summary>
        /// stop upload \ download command
        /// </summary>
        public StopDownloadUploadCommand StopUploadDownloadCommand
        {
            get
            {
                if (stopUploadDownloadCommand == null)
                {
                    stopUploadDownloadCommand = new StopDownloadUploadCommand();
                }

                return stopUploadDownloadCommand;
            }
        }

        /// <summary>
        /// browse command
        /// </summary>
        public BrowseCommand BrowseCommand
        {
            get;
            set;
        }

        /// <summary>
        /// error dispatching command
        /// </summary>
        public ICommand ErrorDispatchingCommand
        {
            get;
            set;
        }

        #endregion

        #region Properties

        public string Caption
        {
            get 
            {
                return Model.Caption;
            }
        }

        public string Path
        {
            get
            {
                return Model.Path;
            }
            set
            {
                // Writes only when the value differs and raises no PropertyChanged itself; the
                // view re-reads Path, IsPathValid and ContainerDialogError when the model raises
                // PartChanged with GlobalProperties.
                if (Model.Path != value)
                {
                    Model.Path = value;
                }
            }
        }

        /// <summary>
        /// gets or sets whether the current path is valid or not
        /// </summary>
        public bool IsPathValid
        {
            get
            {
                return Model.IsPathValid;
            }
            set
            {
                if (Model.IsPathValid != value)
                {
                   Model.IsPathValid = value;
                }
            }
        }

        /// <summary>
        /// gets or sets the container dialog error string
        /// </summary>
        public string ContainerDialogError
        {
            get
            {
                return Model.ContainerDialogError;
            }
            set
            {
                if (Model.ContainerDialogError != value)
                {
                    Model.ContainerDialogError = value;
                }
            }
        }

        /// <summary>
        /// gets the string to be placed on the action button
        /// </summary>
        public string ActionButtonText
        {
            get
            {
                // Maps the model's working mode to the action button label. Download modes give
                // DownloadMessage, upload modes give UploadMessage, and any mode not listed falls
                // through to an empty string.
                switch (Model.UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
					case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
						case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
					case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
					case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
					return Resource.DownloadMessage;
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:                    
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
					return Resource.UploadMessage;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// gets the string to be placed on the cancel button
        /// </summary>
        public string CloseButtonText
        {
            get
            {
                return Resource.CloseMessage;
            }
        }

        /// <summary>
        /// gets the string to be placed on the stop process button
        /// </summary>
        public string StopButtonText
        {
            get
            {
                return Resource.StopMessage;
            }
        }

        /// <summary>
        /// gets or sets whether the selected process can be executed or not (based on selection path)
        /// </summary>
        public virtual bool IsActionAvailable
        {
            // With no target data there is nothing to act on, so this is false. It is also false
            // while any target is Running, so one running transfer blocks the action for all.
            get
            {
                //predefined false conditions

                if (Model.TargetsData.Count == 0)
                {
                    return false;
                }

                foreach (ProcessStatus status in this.Model.TargetsData)
                {
                    if (status.ProcessStage == ProcessStage.Running)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Unlike IsTreeSelectionAvailable, the setter notifies on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public Visibility WindowVisibility
        {
            get
            {
                return windowVisibility;
            }

            set
            {
                windowVisibility = value;
                NotifyPropertyChanged("WindowVisibility");
            }
        }

        #endregion

        /// <summary>
        /// Protected handler meant for ProcessStatus objects. LastError and ProcessStage changes
        /// refresh both IsActionAvailable and the tree selection flag, while IsPalMatch only
        /// re-notifies IsActionAvailable. Other property names are ignored.
        /// </summary>
        protected void ProcessStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LastError":
                case "ProcessStage":
                    NotifyPropertyChanged("IsActionAvailable");
                    CheckIfTreeSelectionAvailable();
                    break;
                case "IsPalMatch":
                    NotifyPropertyChanged("IsActionAvailable");
                    break;
            }
        }

        #region Tree Handling

        /// <summary>
        /// False by default; derived classes override it to offer a select-all option.
        /// </summary>
        public virtual bool SelectAllAvailable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Stays null until the first non-null Model is assigned, so Targets returns null before
        /// that.
        /// </summary>
        private ObservableCollection<TreeElementViewModel> _targets;
        public ObservableCollection<TreeElementViewModel> Targets
        {
            get { return _targets; }
        }

        /// <summary>
        /// gets the selected targets list (only for targets level, not for other sub-trees)
        /// </summary>
        public virtual List<String> GetLevel1SelectedTargets()
        {
            // Checks only the top-level elements and returns their names in collection order,
            // which is name order when the base InitTreeTargets built the tree.
            return Targets.Where(x => x.GetIsSelected()).Select(x => x.Name).ToList();
        }

        /// <summary>
        /// gets the selected targets list (only for targets level)
        /// </summary>
        public virtual List<TreeElementViewModel> GetLevel1SelectedTreeElement()
        {
            // Returns the same top-level selection as GetLevel1SelectedTargets, but as tree
            // elements instead of names.
            return Targets.Where(x => x.GetIsSelected()).ToList();
        }

        /// <summary>
        /// Deselects the node and then recurses depth-first through its Childrens; a null node or a
        /// null child collection ends that branch.
        /// </summary>
        public void ClearNodes(TreeElementViewModel node)
        {
            if (node == null)
            {
                return;
            }

            if (node.GetIsSelected())
            {
                node.IsSelected = false;
            }

            ClearNodes(node.Childrens);
        }

        /// <summary>
        /// Applies the same deselection to every node in the collection and to all of their
        /// descendants.
        /// </summary>
        public void ClearNodes(ObservableCollection<TreeElementViewModel> nodes)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (TreeElementViewModel node in nodes)
            {
                if (node.GetIsSelected())
                {
                    node.IsSelected = false;
                }

                ClearNodes(node.Childrens);
            }
        }

        /// <summary>
        /// Unlike ClearNodes, this deselects only the top-level elements and leaves selected
        /// descendants untouched.
        /// </summary>
        public void ClearAllNodes()
        {
            foreach (TreeElementViewModel node in Targets)
            {
                if (node.GetIsSelected())
                {
                    node.IsSelected = false;
                }
            }
        }

        public virtual void InitFirstSelection()
        {
            // If AvailableTargets was empty the tree has no elements, so nothing is selected.
            if (_targets.Count == 0)
            {
                return;
            }

            // Without a workspace target the first element is selected, which is the first by
            // name. For example, targets "B" and "A" give "A".
            if (Model.WorkspaceSelectedTarget == null)
            {
                //select the first logic element
                _targets.First().IsSelected = true;
                return;
            }

            // Finds the element whose Target equals the workspace target. If that target is not in
            // the tree, the first element is selected instead.
            TreeElementViewModel treeElement = _targets.Where(t => t.Target == Model.WorkspaceSelectedTarget).FirstOrDefault<TreeElementViewModel>();
            if (treeElement == null)
            {
                _targets.First().IsSelected = true;
            }
            else
            {
                //select the element that fits with the selected target from the workspace
                treeElement.IsSelected = true;
            }
        }

        #endregion

        #region IsTreeSelectionAvailable

        /// <summary>
        /// Derived classes must implement this to react when the tree's selected item changes.
        /// </summary>
        public abstract void SelectedItemChanged(TreeElementViewModel item);

        /// <summary>
        /// Sets the flag to false at the first Running status it finds and to true otherwise. An
        /// empty TargetsData therefore gives true, whereas IsActionAvailable returns false for an
        /// empty list.
        /// </summary>
        public void CheckIfTreeSelectionAvailable()
        {
            foreach (ProcessStatus status in this.Model.TargetsData)
            {
                if (status.ProcessStage == ProcessStage.Running)
                {
                    IsTreeSelectionAvailable = false;
                    return;
                }
            }

            IsTreeSelectionAvailable = true;
        }

        public bool IsTreeSelectionAvailable
        {
            get
            {
                return isTreeSelectionAvailable;
            }
            set
            {
                // Notifies only on a real change, so repeated checks with the same result do not
                // refresh the view.
                if (isTreeSelectionAvailable != value)
                {
                    isTreeSelectionAvailable = value;
                    NotifyPropertyChanged("IsTreeSelectionAvailable");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// event AD controls to tell them that the GUI has been changed. they need to know when to refresh
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// call to OnPropertyChanged. they fill the relevant EventArgs
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Checks for null because the event has no subscribers until a view binds to it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// function that raises the PropertyChanged event
        /// </summary>
        /// <param name="str">name of the filed that was changed</param>
        public void NotifyPropertyChanged(String str)
        {
            // Every notification in this class goes through here, using property names as literal
            // strings, so a renamed property needs its string changed to match.
            this.OnPropertyChanged(new PropertyChangedEventArgs(str));
        }
        #endregion

        #region IHelpService Members

        /// <summary>
        /// Implements IHelpService by passing through the model's HelpKey, so it also needs Model
        /// to be set.
        /// </summary>
        public string HelpKey
        {
            get 
            {
                return Model.HelpKey;
            }
        }

        #endregion
    }
}
