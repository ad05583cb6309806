using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace SyreLio.EtherCATConfig.ViewModel.Properties
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("SyreLio.EtherCATConfig.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Current_Configuration
        {
            get { return ResourceManager.GetString("Current_Configuration", resourceCulture); }
        }

        internal static string CyclicPageHeader
        {
            get { return ResourceManager.GetString("CyclicPageHeader", resourceCulture); }
        }

        internal static string DiagnosticHeader
        {
            get { return ResourceManager.GetString("DiagnosticHeader", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewMode_Offline
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewMode_Offline", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_1__General_Diagnostics
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_1__General_Diagnostics", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_ECatProcessingUnitError
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_ECatProcessingUnitError", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Forwarded_Links
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Forwarded_Links", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Forwarded_RX_Error
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Forwarded_RX_Error", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Initialization_Failed
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Initialization_Failed", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Invalid_Frames
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Invalid_Frames", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Lost_Links
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Lost_Links", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Mailbox_Initialization_Failed
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Mailbox_Initialization_Failed", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_PDIErrorCounter
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_PDIErrorCounter", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_PDI_Watchdog_Expired
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_PDI_Watchdog_Expired", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Port_Diagnostic
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Port_Diagnostic", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Rx_Errors
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Rx_Errors", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Wrong_Device_Type
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Wrong_Device_Type", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModel_Wrong_EtherCAT_State
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModel_Wrong_EtherCAT_State", resourceCulture); }
        }

        internal static string DiagnosticSlavePageViewModels_Online_Position
        {
            get { return ResourceManager.GetString("DiagnosticSlavePageViewModels_Online_Position", resourceCulture); }
        }

        internal static string DistributedClocksPageHeader
        {
            get { return ResourceManager.GetString("DistributedClocksPageHeader", resourceCulture); }
        }

        internal static string EepromPageHeader
        {
            get { return ResourceManager.GetString("EepromPageHeader", resourceCulture); }
        }

        internal static string ErrorsTabHeader
        {
            get { return ResourceManager.GetString("ErrorsTabHeader", resourceCulture); }
        }

        internal static string EtherCAT_Configuration
        {
            get { return ResourceManager.GetString("EtherCAT_Configuration", resourceCulture); }
        }

        internal static string FmmuPageHeader
        {
            get { return ResourceManager.GetString("FmmuPageHeader", resourceCulture); }
        }

        internal static string IP_address_
        {
            get { return ResourceManager.GetString("IP_address_", resourceCulture); }
        }

        internal static string InitCommandsPageHeader
        {
            get { return ResourceManager.GetString("InitCommandsPageHeader", resourceCulture); }
        }

        internal static string Input
        {
            get { return ResourceManager.GetString("Input", resourceCulture); }
        }

        internal static string MailboxPageHeader
        {
            get { return ResourceManager.GetString("MailboxPageHeader", resourceCulture); }
        }

        internal static string MasterPageHeader
        {
            get { return ResourceManager.GetString("MasterPageHeader", resourceCulture); }
        }

        internal static string MasterPageViewModel_Auto_recovery_timeout__µs_
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Auto_recovery_timeout__µs_", resourceCulture); }
        }

        internal static string MasterPageViewModel_Connection_settings_for_master_server
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Connection_settings_for_master_server", resourceCulture); }
        }

        internal static string MasterPageViewModel_Create_Gateway
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Create_Gateway", resourceCulture); }
        }

        internal static string MasterPageViewModel_Cycle_time__µs_
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Cycle_time__µs_", resourceCulture); }
        }

        internal static string MasterPageViewModel_Destination_MAC
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Destination_MAC", resourceCulture); }
        }

        internal static string MasterPageViewModel_EoE_IP_Start_Address
        {
            get { return ResourceManager.GetString("MasterPageViewModel_EoE_IP_Start_Address", resourceCulture); }
        }

        internal static string MasterPageViewModel_EoE_IP_parameters
        {
            get { return ResourceManager.GetString("MasterPageViewModel_EoE_IP_parameters", resourceCulture); }
        }

        internal static string MasterPageViewModel_Ethernet_frame_max_size__Byte_
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Ethernet_frame_max_size__Byte_", resourceCulture); }
        }

        internal static string MasterPageViewModel_Ethernet_type
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Ethernet_type", resourceCulture); }
        }

        internal static string MasterPageViewModel_Frame_parameters
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Frame_parameters", resourceCulture); }
        }

        internal static string MasterPageViewModel_Host_name
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Host_name", resourceCulture); }
        }

        internal static string MasterPageViewModel_Initial_master_state
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Initial_master_state", resourceCulture); }
        }

        internal static string MasterPageViewModel_Mailbox_cycle_time__µs_
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Mailbox_cycle_time__µs_", resourceCulture); }
        }

        internal static string MasterPageViewModel_Master_parameters
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Master_parameters", resourceCulture); }
        }

        internal static string MasterPageViewModel_Port_number
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Port_number", resourceCulture); }
        }

        internal static string MasterPageViewModel_Set_EoE_IP_Start_Address
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Set_EoE_IP_Start_Address", resourceCulture); }
        }

        internal static string MasterPageViewModel_Source_MAC
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Source_MAC", resourceCulture); }
        }

        internal static string MasterPageViewModel_Watchdog
        {
            get { return ResourceManager.GetString("MasterPageViewModel_Watchdog", resourceCulture); }
        }

        internal static string MemoryPageHeader
        {
            get { return ResourceManager.GetString("MemoryPageHeader", resourceCulture); }
        }

        internal static string MessagesTabHeader
        {
            get { return ResourceManager.GetString("MessagesTabHeader", resourceCulture); }
        }

        internal static string Multiplier_Watchdog
        {
            get { return ResourceManager.GetString("Multiplier_Watchdog", resourceCulture); }
        }

        internal static string Name_exist_
        {
            get { return ResourceManager.GetString("Name_exist_", resourceCulture); }
        }

        internal static string OnIPChanged_
        {
            get { return ResourceManager.GetString("OnIPChanged_", resourceCulture); }
        }

        internal static string PDI_Watchdog
        {
            get { return ResourceManager.GetString("PDI_Watchdog", resourceCulture); }
        }

        internal static string ProcessImagePageHeader
        {
            get { return ResourceManager.GetString("ProcessImagePageHeader", resourceCulture); }
        }

        internal static string Product___1__Revision___2__
        {
            get { return ResourceManager.GetString("Product___1__Revision___2__", resourceCulture); }
        }

        internal static string QuickSettingsPageHeader
        {
            get { return ResourceManager.GetString("QuickSettingsPageHeader", resourceCulture); }
        }

        internal static string ResXResourceReader
        {
            get { return ResourceManager.GetString("ResXResourceReader", resourceCulture); }
        }

        internal static string ResXResourceWriter
        {
            get { return ResourceManager.GetString("ResXResourceWriter", resourceCulture); }
        }

        internal static string SM_Watchdog
        {
            get { return ResourceManager.GetString("SM_Watchdog", resourceCulture); }
        }

        internal static string Scan_Results
        {
            get { return ResourceManager.GetString("Scan_Results", resourceCulture); }
        }

        internal static string SlaveModularDevicePageHeader
        {
            get { return ResourceManager.GetString("SlaveModularDevicePageHeader", resourceCulture); }
        }

        internal static string SlavePageHeader
        {
            get { return ResourceManager.GetString("SlavePageHeader", resourceCulture); }
        }

        internal static string SlavePageViewModel_Auto_Inc_Address
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Auto_Inc_Address", resourceCulture); }
        }

        internal static string SlavePageViewModel_Device_Name
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Device_Name", resourceCulture); }
        }

        internal static string SlavePageViewModel_Device_Type
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Device_Type", resourceCulture); }
        }

        internal static string SlavePageViewModel_Name
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Name", resourceCulture); }
        }

        internal static string SlavePageViewModel_PhysicalAddress
        {
            get { return ResourceManager.GetString("SlavePageViewModel_PhysicalAddress", resourceCulture); }
        }

        internal static string SlavePageViewModel_Process_data_handling
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Process_data_handling", resourceCulture); }
        }

        internal static string SlavePageViewModel_Product_Code
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Product_Code", resourceCulture); }
        }

        internal static string SlavePageViewModel_Slave_parameters
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Slave_parameters", resourceCulture); }
        }

        internal static string SlavePageViewModel_Vendor_ID
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Vendor_ID", resourceCulture); }
        }

        internal static string SlavePageViewModel_Vendor_Name
        {
            get { return ResourceManager.GetString("SlavePageViewModel_Vendor_Name", resourceCulture); }
        }

        internal static string SlavePageViewModel_dsType
        {
            get { return ResourceManager.GetString("SlavePageViewModel_dsType", resourceCulture); }
        }

        internal static string SlavePageViewModels_Revision_Number
        {
            get { return ResourceManager.GetString("SlavePageViewModels_Revision_Number", resourceCulture); }
        }

        internal static string Slaves_Library
        {
            get { return ResourceManager.GetString("Slaves_Library", resourceCulture); }
        }

        internal static string StatePageHeader
        {
            get { return ResourceManager.GetString("StatePageHeader", resourceCulture); }
        }

        internal static string SystemInformationPageDropped_Transmitted
        {
            get { return ResourceManager.GetString("SystemInformationPageDropped_Transmitted", resourceCulture); }
        }

        internal static string SystemInformationPageFrames_per_second
        {
            get { return ResourceManager.GetString("SystemInformationPageFrames_per_second", resourceCulture); }
        }

        internal static string SystemInformationPageHeader
        {
            get { return ResourceManager.GetString("SystemInformationPageHeader", resourceCulture); }
        }

        internal static string SystemInformationPageView_1__Cycle__µs_
        {
            get { return ResourceManager.GetString("SystemInformationPageView_1__Cycle__µs_", resourceCulture); }
        }

        internal static string SystemInformationPageWrongly_Received
        {
            get { return ResourceManager.GetString("SystemInformationPageWrongly_Received", resourceCulture); }
        }

        internal static string SystemInformationPageWrongly_Transmitted
        {
            get { return ResourceManager.GetString("SystemInformationPageWrongly_Transmitted", resourceCulture); }
        }

        internal static string SystemInformationPage_2__Byts
        {
            get { return ResourceManager.GetString("SystemInformationPage_2__Byts", resourceCulture); }
        }

        internal static string SystemInformationPage_2__Mailbox_Cycle__µs_
        {
            get { return ResourceManager.GetString("SystemInformationPage_2__Mailbox_Cycle__µs_", resourceCulture); }
        }

        internal static string SystemInformationPage_3__Collisions
        {
            get { return ResourceManager.GetString("SystemInformationPage_3__Collisions", resourceCulture); }
        }

        internal static string SystemInformationPage_3__Errors
        {
            get { return ResourceManager.GetString("SystemInformationPage_3__Errors", resourceCulture); }
        }

        internal static string SystemInformationPage_Average
        {
            get { return ResourceManager.GetString("SystemInformationPage_Average", resourceCulture); }
        }

        internal static string SystemInformationPage_Average_jitter
        {
            get { return ResourceManager.GetString("SystemInformationPage_Average_jitter", resourceCulture); }
        }

        internal static string SystemInformationPage_Dropped_Received
        {
            get { return ResourceManager.GetString("SystemInformationPage_Dropped_Received", resourceCulture); }
        }

        internal static string SystemInformationPage_Frams
        {
            get { return ResourceManager.GetString("SystemInformationPage_Frams", resourceCulture); }
        }

        internal static string SystemInformationPage_Maximum
        {
            get { return ResourceManager.GetString("SystemInformationPage_Maximum", resourceCulture); }
        }

        internal static string SystemInformationPage_Minimum
        {
            get { return ResourceManager.GetString("SystemInformationPage_Minimum", resourceCulture); }
        }

        internal static string SystemInformationPage_Multicast
        {
            get { return ResourceManager.GetString("SystemInformationPage_Multicast", resourceCulture); }
        }

        internal static string SystemInformationPage_Number
        {
            get { return ResourceManager.GetString("SystemInformationPage_Number", resourceCulture); }
        }

        internal static string SystemInformationPage_Parse
        {
            get { return ResourceManager.GetString("SystemInformationPage_Parse", resourceCulture); }
        }

        internal static string SystemInformationPage_Receive
        {
            get { return ResourceManager.GetString("SystemInformationPage_Receive", resourceCulture); }
        }

        internal static string SystemInformationPage_Received
        {
            get { return ResourceManager.GetString("SystemInformationPage_Received", resourceCulture); }
        }

        internal static string SystemInformationPage_Send
        {
            get { return ResourceManager.GetString("SystemInformationPage_Send", resourceCulture); }
        }

        internal static string SystemInformationPage_Slaves_Responds
        {
            get { return ResourceManager.GetString("SystemInformationPage_Slaves_Responds", resourceCulture); }
        }

        internal static string SystemInformationPage_Transmitted
        {
            get { return ResourceManager.GetString("SystemInformationPage_Transmitted", resourceCulture); }
        }

        internal static string SystemInformationPage_wrong_working_counter
        {
            get { return ResourceManager.GetString("SystemInformationPage_wrong_working_counter", resourceCulture); }
        }

        internal static string Tools
        {
            get { return ResourceManager.GetString("Tools", resourceCulture); }
        }

        internal static string Unable_to_read_AL_status
        {
            get { return ResourceManager.GetString("Unable_to_read_AL_status", resourceCulture); }
        }

        internal static string Unable_to_read_DL_status
        {
            get { return ResourceManager.GetString("Unable_to_read_DL_status", resourceCulture); }
        }

        internal static string User_Init
        {
            get { return ResourceManager.GetString("User_Init", resourceCulture); }
        }

        internal static string Value_must_be_in_the_range
        {
            get { return ResourceManager.GetString("Value_must_be_in_the_range", resourceCulture); }
        }

        internal static string VendorID___1__
        {
            get { return ResourceManager.GetString("VendorID___1__", resourceCulture); }
        }

        internal static string Virtual_SM_definition
        {
            get { return ResourceManager.GetString("Virtual_SM_definition", resourceCulture); }
        }

        internal static string WarningsTabHeader
        {
            get { return ResourceManager.GetString("WarningsTabHeader", resourceCulture); }
        }

        internal static string __Oversampling
        {
            get { return ResourceManager.GetString("__Oversampling", resourceCulture); }
        }

        internal static string ___Signal_s__detected_on_port_s____
        {
            get { return ResourceManager.GetString("___Signal_s__detected_on_port_s____", resourceCulture); }
        }
    }
}
