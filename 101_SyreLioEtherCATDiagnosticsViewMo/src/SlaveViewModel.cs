/*
 * Exposes one EtherCAT slave's diagnostics and process image to a WPF view as property lists and a
 * tree model. Assigning SlaveModel moves the model event subscriptions to the new slave and
 * rebuilds the two port objects. Model events then feed the general-diagnostic and port updaters,
 * which run their work through DispatchService.Invoke and raise PropertyChanged for the matching
 * list property. InitializeProcessImageGrid builds an input/output tree from the parent target's
 * process-image table and then runs the refresh action. EndEditItemCommand sends an edited output
 * value back through the update action. SlaveModel must be assigned through its setter before port
 * updates run, because only that setter creates PortA and PortB.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Threading;
using Common.Logging;
using SyreLio.EtherCAT.Slave_XML;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.EtherCATDiagnostics.ViewModel
{
    public class SlaveViewModel : INotifyPropertyChanged
    {
        #region Data Members
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveViewModel));
        private EtherCATDiagnosticsToolModel _diagnosticToolModel;
        //I init the SlaveModel in order to prevent exception when the application is opening and the event PropertyChanged is creating not first
        private SlaveModel _slaveModel = new SlaveModel();
        /// <summary>
        /// Created once and reused for every slave, so GeneralDiagnosticPropertyList always returns
        /// the same List object and only its values change.
        /// </summary>
        private GeneralDiagnostic GeneralDiagnostic = new GeneralDiagnostic();
        /// <summary>
        /// PortA and PortB stay null until the SlaveModel setter calls InitPortParamters, so the
        /// port list properties return null before then.
        /// </summary>
        private DiagnosticPort PortA;
        private DiagnosticPort PortB;
        private int _selectedOutputParam;
        private int _selectedIndex;
        private TreeNode _selectedItem;
        private TreeModelProcessImage _model;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Ctor
        public SlaveViewModel()
        {
            // Binds the command to EndEditItemExecute, which receives the command parameter as an
            // object.
            EndEditItemCommand = new RelayCommand<object>(EndEditItemExecute);

        }
        #endregion

        #region Methods
        /// <summary>
        /// Subscribes to the current SlaveModel's two diagnostic events. C# += adds the handler
        /// again on every call, so each call should be paired with
        /// UnRegisterSlaveDiagnosticModelEvents, as the SlaveModel setter does.
        /// </summary>
        public void RegisterSlaveDiagnosticModelEvents()
        {
            if (SlaveModel != null)
            {
                SlaveModel.SlaveDiagnosticChangedEvent += OnSlaveDiagnosticChanged;
                SlaveModel.PortDiagnosticChangedEvent += OnPortDiagnosticChanged;
            }
        }

        /// <summary>
        /// Removes the handlers from whichever SlaveModel is assigned at the time of the call, so
        /// it must run before the field is replaced.
        /// </summary>
        public void UnRegisterSlaveDiagnosticModelEvents()
        {
            if (SlaveModel != null)
            {
                SlaveModel.SlaveDiagnosticChangedEvent -= OnSlaveDiagnosticChanged;
                SlaveModel.PortDiagnosticChangedEvent -= OnPortDiagnosticChanged;
            }
        }

        private void OnSlaveDiagnosticChanged(object sender, EventArgs args)
        {
            // Reads the diagnostic byte and slave number from SlaveModel as it is now; the event
            // arguments are not used.
            UpdateGeneralDiagnosticParameters(SlaveModel.SlaveDiagnostic, SlaveModel.slaveNum);
        }

        private void OnPortDiagnosticChanged(object sender, EventArgs args)
        {
            try
            {
                // Any exception from the port refresh is logged here and not passed back to the
                // code that raised the model event.
                SetDiagnosicPorts();
            }
            catch
            {
                Log.Error("OnPortDiagnosticChanged raise an exception");
            }
        }

        public void UpdateParmeters()
        {
            try
            {
                // Refreshes both the general panel and the port panels in one dispatched call; the
                // methods called inside dispatch again on their own.
                DispatchService.Invoke(() =>
                {
                    UpdateGeneralDiagnosticParameters(SlaveModel.SlaveDiagnostic, SlaveModel.slaveNum);
                    UpdatePortsView();
                });
            }
            catch (Exception e)
            {
                Log.Error("UpdateParmeters Exception",e);
            }
        }

        public void UpdatePortsView()
        {
            DispatchService.Invoke(() =>
                                       {
                                           // Only raises change notifications; the port values are
                                           // not reread from the buffer here.
                                           OnPropertyChanged("PortDiagnosticAPropertyList");
                                           OnPropertyChanged("PortDiagnosticBPropertyList");
                                       });
        }

        /// <summary>
        /// Resets the general flags and re-announces the port lists inside one dispatched call,
        /// with any exception logged.
        /// </summary>
        public void CleanParmeters()
        {
            try
            {
                DispatchService.Invoke(() =>
                {
                    CleanGeneralDiagnosticParameters();
                    UpdatePortsView();
                });
            }
            catch (Exception e)
            {
                Log.Error("CleanParmeters Exception", e);
            }
        }

        /// <summary>
        /// Decodes the low six bits of slaveDiagnostic into six "True"/"False" strings, one per
        /// flag. For example, 0x05 sets offlineProp and EtherCATStateNotConfigured to True and the
        /// other four to False. Bits 0x40 and 0x80 are not read.
        /// </summary>
        private void UpdateGeneralDiagnosticParameters(byte slaveDiagnostic, int slaveNum)
        {
            try
            {
                DispatchService.Invoke(() =>
                                           {
                                               #region Init General Diagnostic Parameters
                                               // The slave number is stored as given, with no
                                               // conversion.
                                               GeneralDiagnostic.onlinePosition.SetValue(slaveNum);
                                               GeneralDiagnostic.offlineProp.SetValue((((slaveDiagnostic & (0x01)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               GeneralDiagnostic.WrongEtherCATState.SetValue((((slaveDiagnostic & (0x02)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               GeneralDiagnostic.EtherCATStateNotConfigured.SetValue((((slaveDiagnostic & (0x04)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               GeneralDiagnostic.WrongDeviceType.SetValue((((slaveDiagnostic & (0x08)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               GeneralDiagnostic.InitializationFailed.SetValue((((slaveDiagnostic & (0x10)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               GeneralDiagnostic.MailboxInitializationFailed.SetValue((((slaveDiagnostic & (0x20)) != 0) ? Boolean.TrueString : Boolean.FalseString));
                                               // The two counters are read from the buffer only
                                               // when it holds at least 32 bytes; otherwise they
                                               // keep whatever values they had before.
                                               if (SlaveModel != null && SlaveModel.DiagnosticBuff != null && SlaveModel.DiagnosticBuff.Length >= 32)
                                               {
                                                   GeneralDiagnostic.ECATProcessingUnitError.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.ECATProcessingUnitError, SlaveModel.DiagnosticBuff));
                                                   GeneralDiagnostic.PDIErrorCounter.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PDIErrorCounter, SlaveModel.DiagnosticBuff));
                                               }
                                               // Raised once after every value is set, so the view
                                               // refreshes the whole general list together.
                                               OnPropertyChanged("GeneralDiagnosticPropertyList");
                                               #endregion
                                           });
            }
            catch (Exception e)
            {
                Log.Error("UpdateGeneralDiagnosticParameters Exception", e);
            }
        }

        /// <summary>
        /// Sets the online position to 0 and all six flags to False inside a dispatched call.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void CleanGeneralDiagnosticParameters()
        {
            try
            {
                DispatchService.Invoke(() =>
                                           {
                                               #region Clean General Diagnostic Parameters
                                               GeneralDiagnostic.onlinePosition.SetValue(0);
                                               GeneralDiagnostic.offlineProp.SetValue(Boolean.FalseString);
                                               GeneralDiagnostic.WrongEtherCATState.SetValue(Boolean.FalseString);
                                               GeneralDiagnostic.EtherCATStateNotConfigured.SetValue(Boolean.FalseString);
                                               GeneralDiagnostic.WrongDeviceType.SetValue(Boolean.FalseString);
                                               GeneralDiagnostic.InitializationFailed.SetValue(Boolean.FalseString);
                                               GeneralDiagnostic.MailboxInitializationFailed.SetValue(Boolean.FalseString);
                                               #endregion
                                           });
            }
            catch (Exception e)
            {
                Log.Error("CleanGeneralDiagnosticParameters Exception",e);
            }

        }

        /// <summary>
        /// Creates new DiagnosticPort objects on each slave change, so earlier counter values are
        /// dropped and only the resource port names are filled in.
        /// </summary>
        private void InitPortParamters()
        {
            Log.Debug("Init Slave Diagnostic Parmeters ");
            try
            {
                DispatchService.Invoke(() =>
                                           {
                                               #region Init Ports
                                               #region Init Port A
                                               PortA = new DiagnosticPort();
                                               PortA.PortName.SetValue(Properties.Resources.PortA);
                                               #endregion
                                               #region Init Port B
                                               PortB = new DiagnosticPort();
                                               PortB.PortName.SetValue(Properties.Resources.PortB);
                                               #endregion
                                               #endregion

                                           });
            }
            catch (Exception e)
            {
                Log.Error("InitParmeters Exception",e);
            }

        }
        /// <summary>
        /// Copies the four per-port counters for ports A and B from SlaveModel.DiagnosticBuff into
        /// the port objects. PortA and PortB must already exist, so SlaveModel must have been
        /// assigned through its setter. Any exception is logged and swallowed.
        /// </summary>
        public void SetDiagnosicPorts()
        {
            Log.Debug("SetDiagnosicPorts ");
            try
            {
                DispatchService.Invoke(() =>
                                           {

                                               // Each counter is written only when the buffer value
                                               // differs from the stored one, so unchanged values
                                               // are not set again. GetDiagnosticValue is called
                                               // twice for each counter that changes.
                                               if ((byte)PortA.RxErrors.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_RxErrors, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortA.RxErrors.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_RxErrors, SlaveModel.DiagnosticBuff));
                                               }

                                               if ((byte)PortA.LostLinks.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_LostLinks, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortA.LostLinks.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_LostLinks, SlaveModel.DiagnosticBuff));
                                               }

                                               if ((byte)PortA.InvalidFrames.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_InvalidFrames, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortA.InvalidFrames.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_InvalidFrames, SlaveModel.DiagnosticBuff));
                                               }

                                               if ((byte)PortA.ForwardedRXError.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_ForwardedRXError, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortA.ForwardedRXError.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_ForwardedRXError, SlaveModel.DiagnosticBuff));
                                               }

                                               // Port B uses the same compare-then-set pattern with
                                               // its own DiagnosticsBuffData entries.
                                               if ((byte)PortB.RxErrors.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_RxErrors, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortB.RxErrors.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_RxErrors, SlaveModel.DiagnosticBuff));
                                               }
                                               if ((byte)PortB.LostLinks.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_LostLinks, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortB.LostLinks.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_LostLinks, SlaveModel.DiagnosticBuff));
                                               }

                                               if ((byte)PortB.InvalidFrames.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_InvalidFrames, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortB.InvalidFrames.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_InvalidFrames, SlaveModel.DiagnosticBuff));
                                               }

                                               if ((byte)PortB.ForwardedRXError.GetValue() != EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_ForwardedRXError, SlaveModel.DiagnosticBuff))
                                               {
                                                   PortB.ForwardedRXError.SetValue(EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_ForwardedRXError, SlaveModel.DiagnosticBuff));
                                               }
                                               // Both port lists are re-announced after every call,
                                               // even when no counter changed.
                                               OnPropertyChanged("PortDiagnosticAPropertyList");
                                               OnPropertyChanged("PortDiagnosticBPropertyList");

                                           });
            }
            catch (Exception e)
            {
                Log.Error("SetDiagnosicPorts Exception",e);
            }
        } 
        #endregion

        #region Properties
        /// <summary>
        /// Plain storage with no change notification. GetTable, the refresh action and
        /// EndEditItemExecute read this, so it must be set before they run.
        /// </summary>
        public EtherCATDiagnosticsToolModel DiagnosticToolModel
        {
            get
            {
                return _diagnosticToolModel;
            }
            set
            {
                _diagnosticToolModel = value;

            }
        }

        /// <summary>
        /// Compares by reference, so assigning the same instance again does nothing.
        /// </summary>
        public SlaveModel SlaveModel
        {
            get { return _slaveModel; }
            set
            {
                if (_slaveModel != value)
                {
                    // Must run while _slaveModel still holds the old slave so that slave's
                    // handlers are removed; after the swap, registration attaches the handlers to
                    // the new one.
                    UnRegisterSlaveDiagnosticModelEvents();
                    _slaveModel = value;
                    RegisterSlaveDiagnosticModelEvents();
                    InitPortParamters();
                    // Only PropertyList is announced here; the port and general lists are
                    // re-announced later by their update methods.
                    OnPropertyChanged("PropertyList");
                }

            }
        }

        /// <summary>
        /// Passes through to the current SlaveModel's TargetModel; GetTable relies on this to reach
        /// the parent target.
        /// </summary>
        public GMASNetworkTargetModel SlaveTargetModel
        {
            get
            {
                return SlaveModel.TargetModel;
            }

        }

        public ObservableCollection<IPropItem> PropertyList
        {
            // Returns the slave's own state collection, so the view binds straight to SlaveModel's
            // data.
            get { return SlaveModel.SlaveStateList; }
        }

        public ObservableCollection<IPropItem> PortDiagnosticAPropertyList
        {
            get
            {
                // Returns null until InitPortParamters has created the port.
                if (PortA != null)
                    return PortA.List;
                return null;
            }
        }

        public ObservableCollection<IPropItem> PortDiagnosticBPropertyList
        {
            get
            {
                if (PortB != null)
                    return PortB.List;
                return null;
            }
        }

        public ObservableCollection<IPropItem> GeneralDiagnosticPropertyList
        {
            get
            {
                // Always returns the same collection object because GeneralDiagnostic is never
                // replaced.
                return GeneralDiagnostic.List;
            }
        }

        /// <summary>
        /// Builds two root nodes, inputs then outputs, and fills each one through GetTable. If
        /// GetTable finds nothing, a root keeps an empty Children list. The List setter stores the
        /// result on SlaveModel and notifies the view, and Model wraps the same list for the tree
        /// view. The refresh action runs last so the values are loaded into nodes that already
        /// exist.
        /// </summary>
        public void InitializeProcessImageGrid()
        {
            List = new List<HierarchyProcessImage>();
            HierarchyProcessImage inputsList = new HierarchyProcessImage()
                                                   {
                                                       Header = "",
                                                       Children = new List<HierarchyProcessImage>(),
                                                       InOutput = Properties.Resources.Input
                                                   };
            // First level of children - input-output variable 
            GetTable(inputsList.Children, InOutputType.Input);
            // The final header is assigned after GetTable has filled the children; the empty
            // header above is only a placeholder during construction.
            inputsList.Header = Properties.Resources.Input_variables_;
            List.Add(inputsList);

            HierarchyProcessImage outputsList = new HierarchyProcessImage()
                                                    {
                                                        Header = "",
                                                        Children = new List<HierarchyProcessImage>(),
                                                        InOutput = Properties.Resources.Output
                                                    };
            GetTable(outputsList.Children, InOutputType.Output);
            outputsList.Header = Properties.Resources.Output_variables;
            List.Add(outputsList);

            Model = new TreeModelProcessImage
                                         {
                                             // Set to the view children of Model 
                                             Children = List
                                         };

            // The action comes from the shared repository by type and is cast to its concrete
            // type. It receives DiagnosticToolModel, not this view model.
            var refresh = (EtherCATRefreshProcessImageValuesAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATRefreshProcessImageValuesAction));
            refresh.Execute(DiagnosticToolModel);
        }

        /// <summary>
        /// Adds one HierarchyProcessImage per variable of this slave to childrenListSlave. It walks
        /// SlaveTargetModel, then the parent MaestroTargetModel, then GallerexPI, then the slave
        /// entry keyed by SlaveModel.slaveNum. If any link is missing, it returns and adds nothing.
        /// </summary>
        private void GetTable(IList childrenListSlave, InOutputType inOutput)
        {
            //if network is down or target was not selected
            if (SlaveTargetModel == null || SlaveTargetModel.Parent == null)
            {
                return;
            }

            // The as cast yields null when the parent is some other target type, and the null
            // check below then ends the method.
            MaestroTargetModel TargetModel = SlaveTargetModel.Parent as MaestroTargetModel;
            if (TargetModel == null || TargetModel.GallerexPI == null || TargetModel.GallerexPI.SlaveGallerexPIList == null)
            {
                return;
            }
            
            SlaveGallerexPI slave;
            // The lookup uses the slave number as the key; a slave with no entry in the table gets
            // no children.
            if (!TargetModel.GallerexPI.SlaveGallerexPIList.TryGetValue(SlaveModel.slaveNum, out slave))
            {
                return;
            }

            if (slave == null)
            {
                return;
            }
            if (inOutput == InOutputType.Input)
            {
                // Set the Input parameters
                if (slave.InputList != null)
                {
                    // Every input node is created with Editable false, so inputs can never be
                    // edited in the tree.
                    foreach (VariableGallerexPIEx child in slave.InputList)
                    {   
                        var slaveChildren = new HierarchyProcessImage
                        {
                            Header = child.Name
                            , InOutput = InOutputType.Input.ToString()
                            , SlaveTargetModel = SlaveModel.TargetModel
                            , Pi = child
                            , Editable = false
                        };
                        childrenListSlave.Add(slaveChildren);
                    }
                }
            }
            else if (inOutput == InOutputType.Output)
            {
                if (slave.OutputList != null)
                {
                    // Set the Output parameters
                    foreach (VariableGallerexPIEx child in slave.OutputList)
                    {

                        // Output nodes leave Editable at its default until the device-type check
                        // below sets it.
                        var slaveChildren = new HierarchyProcessImage
                        {
                            Header = child.Name,
                            InOutput = InOutputType.Output.ToString(),
                            SlaveTargetModel = SlaveModel.TargetModel,
                            Pi = child
                        };

                        if (slaveChildren.SlaveTargetModel!=null)
                        {
                            // An output is locked only when both conditions hold. For example, an
                            // Etherlink target whose alias is in NonEditableAliasesList gives
                            // false, while any other device type gives true even if its alias is
                            // listed.
                            if (slaveChildren.SlaveTargetModel.DeviceType == DeviceTypeEnum.Etherlink && DiagnosticToolModel.NonEditableAliasesList.Contains(child.Alias))
                            {
                                slaveChildren.Editable = false;
                            }
                            else
                            {
                                slaveChildren.Editable = true;
                            }
                        }
               
                        childrenListSlave.Add(slaveChildren);
                    }
                }
            }
        }

        /// <summary>
        /// The backing list lives on SlaveModel, so replacing SlaveModel also changes what this
        /// property returns.
        /// </summary>
        public List<HierarchyProcessImage> List
        {
            get { return SlaveModel.List; }
            set
            {
                SlaveModel.List = value;
                OnPropertyChanged("List");
            }
        }

        public int SelectedOutputParam
        {
            get
            {
                return _selectedOutputParam;
            }
            set
            {
                // Notifies the view on every assignment, even when the value is unchanged.
                _selectedOutputParam = value;
                OnPropertyChanged("SelectedOutputParam");
            }
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Same pattern: stored, then always announced.
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        public TreeNode SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // EndEditItemExecute reads this field to find the node being edited, so the view
                // must keep it current.
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public TreeModelProcessImage Model
        {
            get { return _model; }
            set
            {
                // Replacing the model notifies the view so the tree rebinds to the new root.
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        #endregion

        #region Events
        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string name)
        {
            // Exceptions thrown by subscribers are logged and swallowed, so a failing handler does
            // not break the update code that raised the change.
            try
            {
                // The check skips raising the event when nobody has subscribed yet.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion

        /// <summary>
        /// Assigned once in the constructor; the setter is public, so other code can replace the
        /// command.
        /// </summary>
        public ICommand EndEditItemCommand
        {
            get;
            set;
        }


        /// <summary>
        /// Runs when the view finishes editing a tree cell. It does nothing without a selected
        /// item. If the parameter is a TextBox with validation errors, the first error is shown in
        /// a message panel. It then sends the selected node to EtherCATUpdateOutValueAction, but
        /// only when the node is a HierarchyProcessImage and the selected target is a
        /// MaestroTargetModel with the required feature.
        /// </summary>
        private void EndEditItemExecute(object param)
        {
            if (_selectedItem==null)
            {
                return;
            }

            if (param is TextBox)
            {
                TextBox txtBox = (TextBox)param;
                if (txtBox != null)
                {
                    if (Validation.GetHasError(txtBox))
                    {
                        // Only the first validation error is shown, even if the TextBox holds
                        // several.
                        string msg = Validation.GetErrors(txtBox)[0].ErrorContent.ToString();
                        MessagePanel.ShowErrorMessagePanel(Properties.Resources.UpdateFailed, msg, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }

            // The node's Tag carries the HierarchyProcessImage built in GetTable; any other Tag
            // type gives null and nothing is sent.
            var hierarchyProcessImage = _selectedItem.Tag as HierarchyProcessImage;
            var target = DiagnosticToolModel.SelectedTarget as MaestroTargetModel;
            if (hierarchyProcessImage != null && target != null)
            {
                // Targets without this feature get no update, so an edit on them is never sent.
                if (target.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1))
                {
                    var outValueAction = (EtherCATUpdateOutValueAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATUpdateOutValueAction));
                    outValueAction.Execute(hierarchyProcessImage);
                }
            }
        }
    }
}
