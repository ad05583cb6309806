/*
 * Presents the master's cyclic command settings as a page. It mirrors the model's maximum cyclic
 * error count into an editable property, and each time the page is shown it rebuilds a table with
 * one row per command in the cyclic frames the model generates. Editing the error count writes
 * straight back to the model and, once the page has been loaded, flags the configuration as
 * changed. The changedConfigurationValid flag separates loading from editing: Visible clears it
 * while the table is filled and sets it afterwards. EtherCATToolModel must be assigned before the
 * page is shown, or neither the table nor the enabled state gets set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class CyclicPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CyclicPageViewModel));
        #region Variable
        /// <summary>
        /// Local copy of the model's Cyclic.MaxErrors; the property setter keeps the two in step.
        /// </summary>
        private int upDownUMaxCyclicCommand;
        private EtherCATConfigToolModel etherCATToolModel;
        /// <summary>
        /// While false, SetChangedConfigurationParameter does nothing, so values written during
        /// loading do not flag the configuration as changed. The constructor starts it as false.
        /// </summary>
        private bool changedConfigurationValid;
        private bool visible;
        private bool enabledView;

        #endregion Variable

        #region Properties
        /// <summary>
        /// Gets the header.
        /// </summary>
        public string Header
        {
            get { return ViewModel.Properties.Resources.CyclicPageHeader; }
        }

        /// <summary>
        /// Gets the GetModelId.
        /// </summary>
        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.Cyclic; }
        }

        /// <summary>
        /// Gets or sets the EtherCAT tool model.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get
            {
                return etherCATToolModel;
            }
            set
            {
                etherCATToolModel = value;
                // Goes through the property setter, so MaxErrors is written back only when it
                // differs from the cached value, and the change flag is set only if
                // changedConfigurationValid is already true. The value must not be null, since its
                // ConfigMain is read here.
                UpDownUMaxCyclicCommand = etherCATToolModel.ConfigMain.Master.Cyclic.MaxErrors;
                // Each assignment of a model resets the cyclic type to LRW.
                GCyclicTypes = CyclicTypes.LRW;
            }
        }

        public int UpDownUMaxCyclicCommand
        {
            get
            {
                return upDownUMaxCyclicCommand;
            }

            set
            {
                // An equal value is ignored, so it causes no notification, no model write and no
                // change flag.
                if (this.upDownUMaxCyclicCommand != value)
                {
                    this.upDownUMaxCyclicCommand = value;
                    // A handler exception is logged inside OnPropertyChanged and not rethrown, so
                    // the model write below still runs.
                    OnPropertyChanged("UpDownUMaxCyclicCommand");
                    etherCATToolModel.ConfigMain.Master.Cyclic.MaxErrors = this.upDownUMaxCyclicCommand;
                    this.SetChangedConfigurationParameter();
                }
            }
        }

        /// <summary>
        /// This and the next two are plain auto-properties with no change notification and no link
        /// to the model.
        /// </summary>
        public bool SeparateIOUpdate { get; set; }

        public bool GenerateSeparateCyclicCmd { get; set; }

        public CyclicTypes GCyclicTypes { get; set; }

        public ObservableCollection<TableCyclicLine> TableCyclicLineList
        {
            get
            {
                return tableCyclicLineList;
            }

            set
            {
                this.tableCyclicLineList = value;
                OnPropertyChanged("TableCyclicLineList");
            }
        }

        /// <summary>
        /// Get or set the visible propertie
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                visible = value;
                if (visible)
                {
                    // If no model is set yet, the setter returns here with the flag false and
                    // EnabledView unchanged.
                    changedConfigurationValid = false;
                    if (null == etherCATToolModel)
                    {
                        return;
                    }

                    // The page is editable only while the master is not online.
                    EnabledView = !etherCATToolModel.OnlineMaster;
                    // Clearing the flag around SetCmdList keeps the rebuild from counting as a
                    // user change; setting it afterwards means later edits of the error count mark
                    // the configuration as changed.
                    this.changedConfigurationValid = false;
                    SetCmdList(etherCATToolModel.ConfigMain.SlaveConfigList);
                    this.changedConfigurationValid = true;
                }
                else
                {
                    // Hiding the page arms the change flag as well, so SetChangedConfigurationParameter
                    // marks the configuration as changed.
                    this.changedConfigurationValid = true;
                }
            }
        }

        public bool EnabledView
        {
            get { return enabledView; }
            set
            {
                enabledView = value;
                OnPropertyChanged("EnabledView");
            }
        }
        #endregion Properties
        #region Collection

        /// <summary>
        /// Starts as an empty collection that SetCmdList clears and refills in place; the property
        /// setter replaces it and notifies the view.
        /// </summary>
        private ObservableCollection<TableCyclicLine> tableCyclicLineList =
            new AsyncObservableCollection<TableCyclicLine>();

        #endregion Collection

        #region Public events

        /// <summary>
        /// PropertyChanged implementing INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public events

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CyclicPageViewModel class.
        /// </summary>
        public CyclicPageViewModel()
        {
            changedConfigurationValid = false;
        }

        #endregion Constructors

        #region Helpers

        private void SetCmdList(List<SlaveConfig> slaveConfigList)
        {
            // A null list returns early and leaves the previous rows in the table.
            if (slaveConfigList == null)
            {
                return;
            }
            TableCyclicLineList.Clear();
            TableCyclicLine tableCyclicLine;
            // Row numbers start at 1 and run on across all frames, so two frames holding two
            // commands and one command give rows 1, 2 and 3.
            int id = 1;
            Cyclic cyc = etherCATToolModel.ConfigMain.Master.Cyclic;
            // The frame list is regenerated from the current configuration before it is read, so
            // the rows reflect the model at the moment the page is shown.
            cyc.CreateFrameList();
            foreach (Frame f in cyc.FrameList)
            {
                foreach (var cmd in f.Cmds)
                {
                    string cmdPeek;
                    int addBase;
                    // Case-sensitive exact match on the command's Comment; any other comment falls
                    // to the LRD branch. Comment must not be null here.
                    if (cmd.Comment.Equals("LWR"))
                    {
                        cmdPeek = "11[LWR]";
                        addBase = cmd.InputOffset;
                    }
                    else
                    {
                        cmdPeek = "10[LRD]";
                        addBase = cmd.OutputOffset;
                    }
                    // LogAdrStart is the command address plus the chosen offset: for example, Addr
                    // 4096 with an InputOffset of 16 gives 4112.
                    tableCyclicLine = new TableCyclicLine
                    {
                        RowIndex = id++,
                        Cnt = cmd.Cnt,
                        CmdName = cmdPeek,
                        LogAdrStart = cmd.Addr + addBase,
                        LengthInByte = cmd.DataLength

                    };
                    TableCyclicLineList.Add(tableCyclicLine);
                }
            }

        }

        private void SetChangedConfigurationParameter()
        {
            // This method only ever sets the flag to true; it never clears it.
            if (changedConfigurationValid)
            {
                etherCATToolModel.ChangedConfigurationParameter = true;
            }
        }

        /// <summary>
        /// Fires the PropertyChanged event
        /// </summary>
        /// <param name="name">Property name</param>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        #endregion Helpers
    }
}
