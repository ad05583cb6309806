/*
 * Backs the slave memory page. At construction it loads memory field descriptions from an XML file
 * in the application's Configuration folder and hands the bit tables to a SlaveMemoryModel. Each
 * time the page is made visible it runs the update slave memory command on that model. The tool
 * model is not kept here but stored on and read from the memory model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.SlaveMemory;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using Common.Logging;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class MemoryPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MemoryPageViewModel));
        /// <summary>
        /// Holds the field descriptions parsed from the XML file; its tables are copied into the
        /// memory model once, in the constructor.
        /// </summary>
        private readonly MemoryFieldDescriptionMapperXMLWrapper wrapper;
        #region ctor
        public MemoryPageViewModel()
        {
            string path = InitMemoryFieldPath();

            wrapper = new MemoryFieldDescriptionMapperXMLWrapper(path);
            // FromXml has to run before the tables are read below, or the model gets the wrapper's
            // unloaded tables.
            wrapper.FromXml();

            MemoryModel = new SlaveMemoryModel();
            MemoryModel.ListBitsTable = wrapper.ListBitsTable;
            MemoryModel.ListBitsTable06 = wrapper.ListBitsTable06;
            MemoryModel.ListBitsTable08 = wrapper.ListBitsTable08;
            MemoryModel.ListBitsTable09 = wrapper.ListBitsTable09;

            MemoryModel.Model = new TreeModelMemory
                {
                Children = new ObservableCollection<BitsTable>()
            };

            UpdateSlaveMemoryCommand = CommandRepository.Instance.GetCommand(typeof(UpdateSlaveMemoryCommand));
        }


        #endregion ctor

        #region Interface Members

        /// <summary>
        /// Delegates to the memory model, so the tool model lives in one place; reads return null
        /// and writes are dropped while no memory model exists.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get
            {
                return (MemoryModel != null) ? MemoryModel.EtherCATToolModel : null;
            }
            set
            {
                if (MemoryModel != null) MemoryModel.EtherCATToolModel = value;
            }
        }

        private SlaveMemoryModel memoryModel;

        /// <summary>
        /// A model for the drive memory
        /// </summary>
        public SlaveMemoryModel MemoryModel
        {
            get { return memoryModel; }
            private set
            {
                memoryModel = value;
                OnPropertyChanged("MemoryModel");
            }
        }

        public string Header { get { return Resources.MemoryPageHeader; } }

        public EtherCATConfigPageModelID ID { get { return EtherCATConfigPageModelID.Memory; } }
        #endregion

        private bool visible;

        /// <summary>
        /// Every assignment of true runs the update command, even if the page was already visible;
        /// false only stores the flag.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (visible)
                {
                    UpdateSlaveMemoryCommand.Execute(MemoryModel);
                }
            }
        }

        #region Commands
        /// <summary>
        /// Gets or sets the update slave memory command
        /// </summary>
        public ICommand UpdateSlaveMemoryCommand { get; set; }
        #endregion Commands

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handler exceptions are logged and swallowed rather than thrown back into the setter.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), exception);
            }
        }

        #endregion Events


        /// <summary>
        /// Builds the XML path as the application folder combined with "\Configuration\", followed
        /// by the file name.
        /// </summary>
        public static string InitMemoryFieldPath()
        {
            return StringHelper.CombineFolders(StringHelper.ApplicationFolder(), @"\Configuration\") + @"MemoryFieldDescriptionMapper.Xml";
        }
    }
}
