namespace SyreLio.EtherCATConfig.Model.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {}
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.EtherCATConfig.Model.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string _Can_t_initialize_thread__ {
            get {
                return ResourceManager.GetString("_Can_t_initialize_thread__", resourceCulture);
            }
        }
        
        internal static string Access_to_EEPROM_temporary_denided__ {
            get {
                return ResourceManager.GetString("Access_to_EEPROM_temporary_denided__", resourceCulture);
            }
        }
        
        internal static string Access_to_OD_denied__ {
            get {
                return ResourceManager.GetString("Access_to_OD_denied__", resourceCulture);
            }
        }
        
        internal static string Acyclic_cmd_data_is_not_set__ {
            get {
                return ResourceManager.GetString("Acyclic_cmd_data_is_not_set__", resourceCulture);
            }
        }
        
        internal static string Additive_forward_time_closed_Port {
            get {
                return ResourceManager.GetString("Additive_forward_time_closed_Port", resourceCulture);
            }
        }
        
        internal static string All_objects {
            get {
                return ResourceManager.GetString("All_objects", resourceCulture);
            }
        }
        
        internal static string Array_bounds_error_exceeded__ {
            get {
                return ResourceManager.GetString("Array_bounds_error_exceeded__", resourceCulture);
            }
        }
        
        internal static string Bootstrap_Receive_Mailbox_Size {
            get {
                return ResourceManager.GetString("Bootstrap_Receive_Mailbox_Size", resourceCulture);
            }
        }
        
        internal static string Bootstrap_RReceive_Mailbox_Offset {
            get {
                return ResourceManager.GetString("Bootstrap_RReceive_Mailbox_Offset", resourceCulture);
            }
        }
        
        internal static string Bootstrap_Send_Mailbox_Offset {
            get {
                return ResourceManager.GetString("Bootstrap_Send_Mailbox_Offset", resourceCulture);
            }
        }
        
        internal static string Bootstrap_Send_Mailbox_Size {
            get {
                return ResourceManager.GetString("Bootstrap_Send_Mailbox_Size", resourceCulture);
            }
        }
        
        internal static string Buffer_size_limit__ {
            get {
                return ResourceManager.GetString("Buffer_size_limit__", resourceCulture);
            }
        }
        
        internal static string Buffer_size_limit_for_current_call__Require_more_calls__ {
            get {
                return ResourceManager.GetString("Buffer_size_limit_for_current_call__Require_more_calls__", resourceCulture);
            }
        }
        
        internal static string Busy__ {
            get {
                return ResourceManager.GetString("Busy__", resourceCulture);
            }
        }
        
        internal static string Call_need_synchronization__internal___ {
            get {
                return ResourceManager.GetString("Call_need_synchronization__internal___", resourceCulture);
            }
        }
        
        internal static string Call_timeout__ {
            get {
                return ResourceManager.GetString("Call_timeout__", resourceCulture);
            }
        }
        
        internal static string Can_not_make_EtherCAT_Topology_ {
            get {
                return ResourceManager.GetString("Can_not_make_EtherCAT_Topology_", resourceCulture);
            }
        }
        
        internal static string Can_t_add_reserved_cmd_to_command_container__ {
            get {
                return ResourceManager.GetString("Can_t_add_reserved_cmd_to_command_container__", resourceCulture);
            }
        }
        
        internal static string Can_t_build_ecat_frame__ {
            get {
                return ResourceManager.GetString("Can_t_build_ecat_frame__", resourceCulture);
            }
        }
        
        internal static string Can_t_build_ecat_telegram__ {
            get {
                return ResourceManager.GetString("Can_t_build_ecat_telegram__", resourceCulture);
            }
        }
        
        internal static string Can_t_decode_data__ {
            get {
                return ResourceManager.GetString("Can_t_decode_data__", resourceCulture);
            }
        }
        
        internal static string Can_t_encode_data__ {
            get {
                return ResourceManager.GetString("Can_t_encode_data__", resourceCulture);
            }
        }
        
        internal static string Can_t_initialize_driver__ {
            get {
                return ResourceManager.GetString("Can_t_initialize_driver__", resourceCulture);
            }
        }
        
        internal static string Can_t_load_configuration_at_current_master_state__ {
            get {
                return ResourceManager.GetString("Can_t_load_configuration_at_current_master_state__", resourceCulture);
            }
        }
        
        internal static string Can_t_load_configuration_because_verification_errors__ {
            get {
                return ResourceManager.GetString("Can_t_load_configuration_because_verification_errors__", resourceCulture);
            }
        }
        
        internal static string Can_t_load_driver__ {
            get {
                return ResourceManager.GetString("Can_t_load_driver__", resourceCulture);
            }
        }
        
        internal static string Can_t_obtain_hardware_key__ {
            get {
                return ResourceManager.GetString("Can_t_obtain_hardware_key__", resourceCulture);
            }
        }
        
        internal static string Can_t_open_file__ {
            get {
                return ResourceManager.GetString("Can_t_open_file__", resourceCulture);
            }
        }
        
        internal static string Can_t_open_license_xml_file__ {
            get {
                return ResourceManager.GetString("Can_t_open_license_xml_file__", resourceCulture);
            }
        }
        
        internal static string Can_t_open_xml_file__ {
            get {
                return ResourceManager.GetString("Can_t_open_xml_file__", resourceCulture);
            }
        }
        
        internal static string Can_t_read_from_file__ {
            get {
                return ResourceManager.GetString("Can_t_read_from_file__", resourceCulture);
            }
        }
        
        internal static string Can_t_read_slave_states_from_network__ {
            get {
                return ResourceManager.GetString("Can_t_read_slave_states_from_network__", resourceCulture);
            }
        }
        
        internal static string Can_t_receive_frame__ {
            get {
                return ResourceManager.GetString("Can_t_receive_frame__", resourceCulture);
            }
        }
        
        internal static string Can_t_send_frame__ {
            get {
                return ResourceManager.GetString("Can_t_send_frame__", resourceCulture);
            }
        }
        
        internal static string Can_t_send_master_init_commands__ {
            get {
                return ResourceManager.GetString("Can_t_send_master_init_commands__", resourceCulture);
            }
        }
        
        internal static string Can_t_transit_slave_to_request_state__ {
            get {
                return ResourceManager.GetString("Can_t_transit_slave_to_request_state__", resourceCulture);
            }
        }
        
        internal static string Can_t_write_to_file__ {
            get {
                return ResourceManager.GetString("Can_t_write_to_file__", resourceCulture);
            }
        }
        
        internal static string Checksum {
            get {
                return ResourceManager.GetString("Checksum", resourceCulture);
            }
        }
        
        internal static string CoE__Access_to_read_only_object__ {
            get {
                return ResourceManager.GetString("CoE__Access_to_read_only_object__", resourceCulture);
            }
        }
        
        internal static string CoE__Access_to_write_only_object__ {
            get {
                return ResourceManager.GetString("CoE__Access_to_write_only_object__", resourceCulture);
            }
        }
        
        internal static string CoE__Incomplete_object_entry_description__ {
            get {
                return ResourceManager.GetString("CoE__Incomplete_object_entry_description__", resourceCulture);
            }
        }
        
        internal static string CoE__SDO_information_error_response__ {
            get {
                return ResourceManager.GetString("CoE__SDO_information_error_response__", resourceCulture);
            }
        }
        
        internal static string CoE__Unsupported_CANOpen_data_type__ {
            get {
                return ResourceManager.GetString("CoE__Unsupported_CANOpen_data_type__", resourceCulture);
            }
        }
        
        internal static string Configured_Station_Alias {
            get {
                return ResourceManager.GetString("Configured_Station_Alias", resourceCulture);
            }
        }
        
        internal static string Data_lose_at_snapshot_call__ {
            get {
                return ResourceManager.GetString("Data_lose_at_snapshot_call__", resourceCulture);
            }
        }
        
        internal static string Demo_time_expired__ {
            get {
                return ResourceManager.GetString("Demo_time_expired__", resourceCulture);
            }
        }
        
        internal static string Do_you_want_to_continue__ {
            get {
                return ResourceManager.GetString("Do_you_want_to_continue__", resourceCulture);
            }
        }
        
        internal static string Driver_not_loaded__ {
            get {
                return ResourceManager.GetString("Driver_not_loaded__", resourceCulture);
            }
        }
        
        internal static string Driver_not_supported__ {
            get {
                return ResourceManager.GetString("Driver_not_supported__", resourceCulture);
            }
        }
        
        internal static string EEPROM_reading_error {
            get {
                return ResourceManager.GetString("EEPROM_reading_error", resourceCulture);
            }
        }
        
        internal static string EEPROM_size {
            get {
                return ResourceManager.GetString("EEPROM_size", resourceCulture);
            }
        }
        
        internal static string EepromPageModel_EepromPageModel_Port2_Rx_Delay {
            get {
                return ResourceManager.GetString("EepromPageModel_EepromPageModel_Port2_Rx_Delay", resourceCulture);
            }
        }
        
        internal static string Entry_value_is_less_than_minimum__ {
            get {
                return ResourceManager.GetString("Entry_value_is_less_than_minimum__", resourceCulture);
            }
        }
        
        internal static string Entry_value_is_more_than_maximum__ {
            get {
                return ResourceManager.GetString("Entry_value_is_more_than_maximum__", resourceCulture);
            }
        }
        
        internal static string EoE_IP_addresses_will_be_in_the_following_range_ {
            get {
                return ResourceManager.GetString("EoE_IP_addresses_will_be_in_the_following_range_", resourceCulture);
            }
        }
        
        internal static string Error_bit_in_SoE_response_is_true__See_error_code_for_more_information__ {
            get {
                return ResourceManager.GetString("Error_bit_in_SoE_response_is_true__See_error_code_for_more_information__", resourceCulture);
            }
        }
        
        internal static string Error_code_in_AoE_header_is_received__ {
            get {
                return ResourceManager.GetString("Error_code_in_AoE_header_is_received__", resourceCulture);
            }
        }
        
        internal static string Error_occurred_while_reading_EEPROM__ {
            get {
                return ResourceManager.GetString("Error_occurred_while_reading_EEPROM__", resourceCulture);
            }
        }
        
        internal static string Error_occurred_while_writing_EEPROM__ {
            get {
                return ResourceManager.GetString("Error_occurred_while_writing_EEPROM__", resourceCulture);
            }
        }
        
        internal static string EtherCAT_Configuration {
            get {
                return ResourceManager.GetString("EtherCAT_Configuration", resourceCulture);
            }
        }
        
        internal static string EtherCAT_Topology {
            get {
                return ResourceManager.GetString("EtherCAT_Topology", resourceCulture);
            }
        }
        
        internal static string EtherCATConfigToolModel_QuestionDownloadConfiguration__And_ {
            get {
                return ResourceManager.GetString("EtherCATConfigToolModel_QuestionDownloadConfiguration__And_", resourceCulture);
            }
        }
        
        internal static string Execution_Delay {
            get {
                return ResourceManager.GetString("Execution_Delay", resourceCulture);
            }
        }
        
        internal static string Extended_PDI_Configuration {
            get {
                return ResourceManager.GetString("Extended_PDI_Configuration", resourceCulture);
            }
        }
        
        internal static string Failed_to_build_parse_AoE_header__ {
            get {
                return ResourceManager.GetString("Failed_to_build_parse_AoE_header__", resourceCulture);
            }
        }
        
        internal static string Failed_to_build_parse_SoE_header__ {
            get {
                return ResourceManager.GetString("Failed_to_build_parse_SoE_header__", resourceCulture);
            }
        }
        
        internal static string Failed_to_create_OD_entry_description__ {
            get {
                return ResourceManager.GetString("Failed_to_create_OD_entry_description__", resourceCulture);
            }
        }
        
        internal static string Forward_non_Port0_to_next_Port {
            get {
                return ResourceManager.GetString("Forward_non_Port0_to_next_Port", resourceCulture);
            }
        }
        
        internal static string Forward_Port0_to_next_Port {
            get {
                return ResourceManager.GetString("Forward_Port0_to_next_Port", resourceCulture);
            }
        }
        
        internal static string Frame_receive_time_out__ {
            get {
                return ResourceManager.GetString("Frame_receive_time_out__", resourceCulture);
            }
        }
        
        internal static string Function_calls_with_invalid_arguments__ {
            get {
                return ResourceManager.GetString("Function_calls_with_invalid_arguments__", resourceCulture);
            }
        }
        
        internal static string Function_not_implemented__ {
            get {
                return ResourceManager.GetString("Function_not_implemented__", resourceCulture);
            }
        }
        
        internal static string General_error__ {
            get {
                return ResourceManager.GetString("General_error__", resourceCulture);
            }
        }
        
        internal static string Incorrect_transition_for_current_master_state__ {
            get {
                return ResourceManager.GetString("Incorrect_transition_for_current_master_state__", resourceCulture);
            }
        }
        
        internal static string Indicate_network_redundancy_state__ {
            get {
                return ResourceManager.GetString("Indicate_network_redundancy_state__", resourceCulture);
            }
        }
        
        internal static string Invalid_command_type__ {
            get {
                return ResourceManager.GetString("Invalid_command_type__", resourceCulture);
            }
        }
        
        internal static string Invalid_EtherCAT_Master_Handle_ {
            get {
                return ResourceManager.GetString("Invalid_EtherCAT_Master_Handle_", resourceCulture);
            }
        }
        
        internal static string Invalid_license__ {
            get {
                return ResourceManager.GetString("Invalid_license__", resourceCulture);
            }
        }
        
        internal static string Invalid_OD_data_type___ {
            get {
                return ResourceManager.GetString("Invalid_OD_data_type___", resourceCulture);
            }
        }
        
        internal static string Invalid_pointer__ {
            get {
                return ResourceManager.GetString("Invalid_pointer__", resourceCulture);
            }
        }
        
        internal static string Invalid_slave_index__ {
            get {
                return ResourceManager.GetString("Invalid_slave_index__", resourceCulture);
            }
        }
        
        internal static string Invalid_slave_state__ {
            get {
                return ResourceManager.GetString("Invalid_slave_state__", resourceCulture);
            }
        }
        
        internal static string Invalid_transition__Can_t_transit_master_to_request_state__ {
            get {
                return ResourceManager.GetString("Invalid_transition__Can_t_transit_master_to_request_state__", resourceCulture);
            }
        }
        
        internal static string Invalid_working_counter_received__ {
            get {
                return ResourceManager.GetString("Invalid_working_counter_received__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_contains_errors__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_contains_errors__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_DemoMode_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_DemoMode_tag__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_ExpirationDate_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_ExpirationDate_tag__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_HardwareBinding_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_HardwareBinding_tag__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_LicensedTo_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_LicensedTo_tag__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_Product_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_Product_tag__", resourceCulture);
            }
        }
        
        internal static string License_Xml_configuration_file_doesn_t_contain_ProductKey_tag__ {
            get {
                return ResourceManager.GetString("License_Xml_configuration_file_doesn_t_contain_ProductKey_tag__", resourceCulture);
            }
        }
        
        internal static string Mailbox_AoE_not_supported__ {
            get {
                return ResourceManager.GetString("Mailbox_AoE_not_supported__", resourceCulture);
            }
        }
        
        internal static string Mailbox_CanOpen_transition_aborted__ {
            get {
                return ResourceManager.GetString("Mailbox_CanOpen_transition_aborted__", resourceCulture);
            }
        }
        
        internal static string Mailbox_CoE_not_supported__ {
            get {
                return ResourceManager.GetString("Mailbox_CoE_not_supported__", resourceCulture);
            }
        }
        
        internal static string Mailbox_error__CoE_SDO_service_with_Len___10__ {
            get {
                return ResourceManager.GetString("Mailbox_error__CoE_SDO_service_with_Len___10__", resourceCulture);
            }
        }
        
        internal static string Mailbox_error__invalid_CoE_SDO_header__ {
            get {
                return ResourceManager.GetString("Mailbox_error__invalid_CoE_SDO_header__", resourceCulture);
            }
        }
        
        internal static string Mailbox_error__invalid_size__ {
            get {
                return ResourceManager.GetString("Mailbox_error__invalid_size__", resourceCulture);
            }
        }
        
        internal static string Mailbox_error__not_supported_CoE_service_in_CoE_header__ {
            get {
                return ResourceManager.GetString("Mailbox_error__not_supported_CoE_service_in_CoE_header__", resourceCulture);
            }
        }
        
        internal static string Mailbox_not_supported__ {
            get {
                return ResourceManager.GetString("Mailbox_not_supported__", resourceCulture);
            }
        }
        
        internal static string Mailbox_Protocol {
            get {
                return ResourceManager.GetString("Mailbox_Protocol", resourceCulture);
            }
        }
        
        internal static string Mailbox_SoE_not_supported__ {
            get {
                return ResourceManager.GetString("Mailbox_SoE_not_supported__", resourceCulture);
            }
        }
        
        internal static string Mailbox_VoE_not_supported__ {
            get {
                return ResourceManager.GetString("Mailbox_VoE_not_supported__", resourceCulture);
            }
        }
        
        internal static string Mappable_objects__RxPDO_ {
            get {
                return ResourceManager.GetString("Mappable_objects__RxPDO_", resourceCulture);
            }
        }
        
        internal static string Mappable_objects__TxPDO_ {
            get {
                return ResourceManager.GetString("Mappable_objects__TxPDO_", resourceCulture);
            }
        }
        
        internal static string Master_already_connected__ {
            get {
                return ResourceManager.GetString("Master_already_connected__", resourceCulture);
            }
        }
        
        internal static string Master_already_started__ {
            get {
                return ResourceManager.GetString("Master_already_started__", resourceCulture);
            }
        }
        
        internal static string Master_is_already_locked__ {
            get {
                return ResourceManager.GetString("Master_is_already_locked__", resourceCulture);
            }
        }
        
        internal static string Master_not_configured__You_must_configure_master_before_call__ {
            get {
                return ResourceManager.GetString("Master_not_configured__You_must_configure_master_before_call__", resourceCulture);
            }
        }
        
        internal static string Master_not_connected__You_must_connect_master_before_call__ {
            get {
                return ResourceManager.GetString("Master_not_connected__You_must_connect_master_before_call__", resourceCulture);
            }
        }
        
        internal static string Master_not_started__You_must_start_master_before_call__ {
            get {
                return ResourceManager.GetString("Master_not_started__You_must_start_master_before_call__", resourceCulture);
            }
        }
        
        internal static string Memory_limit_usually_can_not_allocate_new_memory___ {
            get {
                return ResourceManager.GetString("Memory_limit_usually_can_not_allocate_new_memory___", resourceCulture);
            }
        }
        
        internal static string No_error__ {
            get {
                return ResourceManager.GetString("No_error__", resourceCulture);
            }
        }
        
        internal static string No_more_items__but_wait_for_new_events_mailbox___ {
            get {
                return ResourceManager.GetString("No_more_items__but_wait_for_new_events_mailbox___", resourceCulture);
            }
        }
        
        internal static string No_more_items__for_get_next_functions___ {
            get {
                return ResourceManager.GetString("No_more_items__for_get_next_functions___", resourceCulture);
            }
        }
        
        internal static string No_object_in_OD__ {
            get {
                return ResourceManager.GetString("No_object_in_OD__", resourceCulture);
            }
        }
        
        internal static string No_rights_to_complete_this_operation__ {
            get {
                return ResourceManager.GetString("No_rights_to_complete_this_operation__", resourceCulture);
            }
        }
        
        internal static string Object_is_already_in_OD__ {
            get {
                return ResourceManager.GetString("Object_is_already_in_OD__", resourceCulture);
            }
        }
        
        internal static string OD_access_type_is_invalid___ {
            get {
                return ResourceManager.GetString("OD_access_type_is_invalid___", resourceCulture);
            }
        }
        
        internal static string OD_entry_description_already_exists__ {
            get {
                return ResourceManager.GetString("OD_entry_description_already_exists__", resourceCulture);
            }
        }

        internal static string OD_has_not_been_created__ {
            get {
                return ResourceManager.GetString("OD_has_not_been_created__", resourceCulture);
            }
        }

        internal static string OD_object_type_is_invalid__ {
            get {
                return ResourceManager.GetString("OD_object_type_is_invalid__", resourceCulture);
            }
        }

        internal static string PDI_Configuration {
            get {
                return ResourceManager.GetString("PDI_Configuration", resourceCulture);
            }
        }

        internal static string PDI_Control {
            get {
                return ResourceManager.GetString("PDI_Control", resourceCulture);
            }
        }

        internal static string Please__you_must_run__Start_and_Download_Configuration_ {
            get {
                return ResourceManager.GetString("Please__you_must_run__Start_and_Download_Configuration_", resourceCulture);
            }
        }

        internal static string Port0_Delay {
            get {
                return ResourceManager.GetString("Port0_Delay", resourceCulture);
            }
        }

        internal static string Port0_Rx_Delay {
            get {
                return ResourceManager.GetString("Port0_Rx_Delay", resourceCulture);
            }
        }

        internal static string Port0_Tx_Delay {
            get {
                return ResourceManager.GetString("Port0_Tx_Delay", resourceCulture);
            }
        }

        internal static string Port1_Delay {
            get {
                return ResourceManager.GetString("Port1_Delay", resourceCulture);
            }
        }

        internal static string Port1_Rx_Delay {
            get {
                return ResourceManager.GetString("Port1_Rx_Delay", resourceCulture);
            }
        }

        internal static string Port1_Tx_Delay {
            get {
                return ResourceManager.GetString("Port1_Tx_Delay", resourceCulture);
            }
        }

        internal static string Port2_Rx_Delay {
            get {
                return ResourceManager.GetString("Port2_Rx_Delay", resourceCulture);
            }
        }

        internal static string Port2_Tx_Delay {
            get {
                return ResourceManager.GetString("Port2_Tx_Delay", resourceCulture);
            }
        }

        internal static string Port3_Rx_Delay {
            get {
                return ResourceManager.GetString("Port3_Rx_Delay", resourceCulture);
            }
        }

        internal static string Port3_Tx_Delay {
            get {
                return ResourceManager.GetString("Port3_Tx_Delay", resourceCulture);
            }
        }

        internal static string Process_frame_error__invalid_command_length__ {
            get {
                return ResourceManager.GetString("Process_frame_error__invalid_command_length__", resourceCulture);
            }
        }

        internal static string Process_frame_error__invalid_frame_size__ {
            get {
                return ResourceManager.GetString("Process_frame_error__invalid_frame_size__", resourceCulture);
            }
        }

        internal static string Process_frame_error__invalid_internal_data__ {
            get {
                return ResourceManager.GetString("Process_frame_error__invalid_internal_data__", resourceCulture);
            }
        }

        internal static string Process_frame_error__unsupported_EtherCAT_frame_type__ {
            get {
                return ResourceManager.GetString("Process_frame_error__unsupported_EtherCAT_frame_type__", resourceCulture);
            }
        }

        internal static string Process_Image_already_unlocked__ {
            get {
                return ResourceManager.GetString("Process_Image_already_unlocked__", resourceCulture);
            }
        }

        internal static string Process_Image_double_buffer_is_already_synchronized__ {
            get {
                return ResourceManager.GetString("Process_Image_double_buffer_is_already_synchronized__", resourceCulture);
            }
        }

        internal static string Product_Code {
            get {
                return ResourceManager.GetString("Product_Code", resourceCulture);
            }
        }

        internal static string Pulse_Length_of_SYNC_Signals {
            get {
                return ResourceManager.GetString("Pulse_Length_of_SYNC_Signals", resourceCulture);
            }
        }

        internal static string Reserved {
            get {
                return ResourceManager.GetString("Reserved", resourceCulture);
            }
        }

        internal static string Result_in_AoE_command_response_not_0__ {
            get {
                return ResourceManager.GetString("Result_in_AoE_command_response_not_0__", resourceCulture);
            }
        }

        internal static string Revision_Number {
            get {
                return ResourceManager.GetString("Revision_Number", resourceCulture);
            }
        }

        internal static string Serial_Number {
            get {
                return ResourceManager.GetString("Serial_Number", resourceCulture);
            }
        }

        internal static string Slave_Boot_mode {
            get {
                return ResourceManager.GetString("Slave_Boot_mode", resourceCulture);
            }
        }

        internal static string SoE_Fragment_is_left__ {
            get {
                return ResourceManager.GetString("SoE_Fragment_is_left__", resourceCulture);
            }
        }

        internal static string Standard_Receive_Mailbox_Offset {
            get {
                return ResourceManager.GetString("Standard_Receive_Mailbox_Offset", resourceCulture);
            }
        }

        internal static string Standard_Receive_Mailbox_Size {
            get {
                return ResourceManager.GetString("Standard_Receive_Mailbox_Size", resourceCulture);
            }
        }

        internal static string Standard_Send_Mailbox_Offset {
            get {
                return ResourceManager.GetString("Standard_Send_Mailbox_Offset", resourceCulture);
            }
        }

        internal static string Standard_Send_Mailbox_Size {
            get {
                return ResourceManager.GetString("Standard_Send_Mailbox_Size", resourceCulture);
            }
        }

        internal static string Sub_object_not_found_in_object__ {
            get {
                return ResourceManager.GetString("Sub_object_not_found_in_object__", resourceCulture);
            }
        }

        internal static string The_Main_Cycle_Time_GMAS {
            get {
                return ResourceManager.GetString("The_Main_Cycle_Time_GMAS", resourceCulture);
            }
        }

        internal static string Thread_exit_code__ {
            get {
                return ResourceManager.GetString("Thread_exit_code__", resourceCulture);
            }
        }

        internal static string Timeout__ {
            get {
                return ResourceManager.GetString("Timeout__", resourceCulture);
            }
        }

        internal static string Trace_buffer_overflow__ {
            get {
                return ResourceManager.GetString("Trace_buffer_overflow__", resourceCulture);
            }
        }

        internal static string Transition_error__ {
            get {
                return ResourceManager.GetString("Transition_error__", resourceCulture);
            }
        }

        internal static string Transition_forbidden__can_t_send_frames_to_the_network___ {
            get {
                return ResourceManager.GetString("Transition_forbidden__can_t_send_frames_to_the_network___", resourceCulture);
            }
        }

        internal static string Try_again__ {
            get {
                return ResourceManager.GetString("Try_again__", resourceCulture);
            }
        }

        internal static string User_not_found_in_the_configuration__ {
            get {
                return ResourceManager.GetString("User_not_found_in_the_configuration__", resourceCulture);
            }
        }

        internal static string Vendor_ID {
            get {
                return ResourceManager.GetString("Vendor_ID", resourceCulture);
            }
        }

        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        internal static string Wrong_incoming_port_for_slave_ID {
            get {
                return ResourceManager.GetString("Wrong_incoming_port_for_slave_ID", resourceCulture);
            }
        }

        internal static string Xml_configuration_file_contains_errors__ {
            get {
                return ResourceManager.GetString("Xml_configuration_file_contains_errors__", resourceCulture);
            }
        }

        internal static string You_are_trying_to_insert_a_mailbox_cycle_time {
            get {
                return ResourceManager.GetString("You_are_trying_to_insert_a_mailbox_cycle_time", resourceCulture);
            }
        }
    }
}
