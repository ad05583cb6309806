/*
 * Turns numeric EtherCAT master result codes into display text by keeping a lookup table from code
 * to a resource string. The constructor fills the table once, and GetErrorString only reads it,
 * returning an empty string for any code the table lacks instead of throwing. The texts are read
 * from Resource while the constructor runs and stored in the table, so a lookup never goes back to
 * Resource.
 */
using System.Collections.Generic;
using SyreLio.EtherCATConfig.Model.Properties;

namespace SyreLio.EtherCATConfig.Model.Errors
{
  /// <summary>
  /// Each instance builds its own full table in the constructor. EtherCATErrors keeps one static
  /// instance and sends all its lookups through it.
  /// </summary>
  public class ErrorClassifications
  {
    /// <summary>
    /// This field is public and writable, so other code can add, remove or replace entries.
    /// GetErrorString needs it to be non-null and reads whatever it holds at call time.
    /// </summary>
    public Dictionary<int, string> EcatMasterErrorList;

    /// <summary>
    /// Example: GetErrorString(0x8002) returns the Function_calls_with_invalid_arguments__ text. An
    /// unmapped code returns string.Empty.
    /// </summary>
    public string GetErrorString(int error)
    {
      // This is the result for codes with no entry. For example, 0x8040 falls in the gap between
      // 0x803F and 0x8050 and keeps this empty string.
      string outputErrorString = string.Empty;

      // Checking ContainsKey first keeps the indexer from throwing KeyNotFoundException on an
      // unknown code.
      if (EcatMasterErrorList.ContainsKey(error))
      {
        outputErrorString = EcatMasterErrorList[error];
      }

      return outputErrorString;
    }

    /// <summary>
    /// Add throws ArgumentException on a repeated key, so each code may appear only once. A
    /// duplicate would make this constructor fail, and with it any static field that creates an
    /// instance.
    /// </summary>
    public ErrorClassifications()
    {
      // A fresh table per instance, not shared with other ErrorClassifications objects.
      EcatMasterErrorList = new Dictionary<int, string>();

      // 0x0 to 0x9 is the low block. EtherCATErrors.GetErrorMessage never looks up 0; for code 0
      // it returns the function name instead.
      EcatMasterErrorList.Add(0x0, Resource.No_error__);
      EcatMasterErrorList.Add(0x1, Resource.Buffer_size_limit_for_current_call__Require_more_calls__);
      EcatMasterErrorList.Add(0x2, Resource.No_more_items__for_get_next_functions___);
      EcatMasterErrorList.Add(0x3, Resource.Process_Image_double_buffer_is_already_synchronized__);
      EcatMasterErrorList.Add(0x4, Resource.No_more_items__but_wait_for_new_events_mailbox___);
      EcatMasterErrorList.Add(0x5, Resource.Timeout__);
      EcatMasterErrorList.Add(0x6, Resource.Thread_exit_code__);
      EcatMasterErrorList.Add(0x7, Resource.Call_need_synchronization__internal___);
      EcatMasterErrorList.Add(0x8, Resource.Indicate_network_redundancy_state__);
      EcatMasterErrorList.Add(0x9, Resource.Try_again__);

      // A second small block at 0x100 and 0x101, well below the 0x8000 range.
      EcatMasterErrorList.Add(0x100, Resource.Invalid_license__);
      EcatMasterErrorList.Add(0x101, Resource.Demo_time_expired__);

      // From here on every key has bit 0x8000 set. The run from 0x8001 to 0x803F has no gaps.
      EcatMasterErrorList.Add(0x8001, Resource.Memory_limit_usually_can_not_allocate_new_memory___);
      EcatMasterErrorList.Add(0x8002, Resource.Function_calls_with_invalid_arguments__);
      EcatMasterErrorList.Add(0x8003, Resource.General_error__);
      EcatMasterErrorList.Add(0x8004, Resource.Function_not_implemented__);
      EcatMasterErrorList.Add(0x8005, Resource.Can_t_open_xml_file__);
      EcatMasterErrorList.Add(0x8006, Resource.Xml_configuration_file_contains_errors__);
      EcatMasterErrorList.Add(0x8007, Resource.Master_not_configured__You_must_configure_master_before_call__);
      EcatMasterErrorList.Add(0x8008, Resource.Master_not_connected__You_must_connect_master_before_call__);
      EcatMasterErrorList.Add(0x8009, Resource.Master_already_connected__);
      EcatMasterErrorList.Add(0x800A, Resource.Invalid_slave_index__);
      EcatMasterErrorList.Add(0x800B, Resource.Invalid_transition__Can_t_transit_master_to_request_state__);
      EcatMasterErrorList.Add(0x800C, Resource.Can_t_load_driver__);
      EcatMasterErrorList.Add(0x800D, Resource.Can_t_initialize_driver__);
      EcatMasterErrorList.Add(0x800E, Resource.Driver_not_supported__);
      EcatMasterErrorList.Add(0x800F, Resource.Driver_not_loaded__);
      EcatMasterErrorList.Add(0x8010, Resource.Can_t_send_frame__);
      EcatMasterErrorList.Add(0x8011, Resource.Can_t_receive_frame__);
      EcatMasterErrorList.Add(0x8012, Resource.Trace_buffer_overflow__);
      EcatMasterErrorList.Add(0x8013, Resource.Incorrect_transition_for_current_master_state__);
      EcatMasterErrorList.Add(0x8014, Resource.Transition_error__);
      EcatMasterErrorList.Add(0x8015, Resource.Invalid_pointer__);
      EcatMasterErrorList.Add(0x8016, Resource.Invalid_command_type__);
      EcatMasterErrorList.Add(0x8017, Resource.Transition_forbidden__can_t_send_frames_to_the_network___);
      EcatMasterErrorList.Add(0x8018, Resource.Call_timeout__);
      EcatMasterErrorList.Add(0x8019, Resource.Mailbox_CanOpen_transition_aborted__);
      EcatMasterErrorList.Add(0x801A, Resource.Invalid_working_counter_received__);
      EcatMasterErrorList.Add(0x801B, Resource.Invalid_slave_state__);
      EcatMasterErrorList.Add(0x801C, Resource.Data_lose_at_snapshot_call__);
      EcatMasterErrorList.Add(0x801D, Resource.Can_t_open_license_xml_file__);
      EcatMasterErrorList.Add(0x801E, Resource.License_Xml_configuration_file_contains_errors__);
      EcatMasterErrorList.Add(0x801F, Resource.License_Xml_configuration_file_doesn_t_contain_Product_tag__);
      EcatMasterErrorList.Add(0x8020, Resource.License_Xml_configuration_file_doesn_t_contain_LicensedTo_tag__);
      EcatMasterErrorList.Add(0x8021, Resource.License_Xml_configuration_file_doesn_t_contain_ExpirationDate_tag__);
      EcatMasterErrorList.Add(0x8022, Resource.License_Xml_configuration_file_doesn_t_contain_DemoMode_tag__);
      EcatMasterErrorList.Add(0x8023, Resource.License_Xml_configuration_file_doesn_t_contain_HardwareBinding_tag__);
      EcatMasterErrorList.Add(0x8024, Resource.License_Xml_configuration_file_doesn_t_contain_ProductKey_tag__);
      EcatMasterErrorList.Add(0x8025, Resource.Acyclic_cmd_data_is_not_set__);
      EcatMasterErrorList.Add(0x8026, Resource.Can_t_add_reserved_cmd_to_command_container__);
      EcatMasterErrorList.Add(0x8027, Resource.Buffer_size_limit__);
      EcatMasterErrorList.Add(0x8028, Resource.Can_t_build_ecat_telegram__);
      EcatMasterErrorList.Add(0x8029, Resource.Can_t_build_ecat_frame__);
      EcatMasterErrorList.Add(0x802A, Resource.Can_t_load_configuration_at_current_master_state__);
      EcatMasterErrorList.Add(0x802B, Resource.Can_t_load_configuration_because_verification_errors__);
      EcatMasterErrorList.Add(0x802C, Resource.Can_t_read_slave_states_from_network__);
      EcatMasterErrorList.Add(0x802D, Resource.Can_t_transit_slave_to_request_state__);
      EcatMasterErrorList.Add(0x802E, Resource.Can_t_send_master_init_commands__);
      EcatMasterErrorList.Add(0x802F, Resource.Master_already_started__);
      EcatMasterErrorList.Add(0x8030, Resource._Can_t_initialize_thread__);
      EcatMasterErrorList.Add(0x8031, Resource.Error_occurred_while_reading_EEPROM__);
      EcatMasterErrorList.Add(0x8032, Resource.Mailbox_not_supported__);
      EcatMasterErrorList.Add(0x8033, Resource.Mailbox_CoE_not_supported__);
      EcatMasterErrorList.Add(0x8034, Resource.Process_Image_already_unlocked__);
      EcatMasterErrorList.Add(0x8035, Resource.Process_frame_error__invalid_frame_size__);
      EcatMasterErrorList.Add(0x8036, Resource.Process_frame_error__unsupported_EtherCAT_frame_type__);
      EcatMasterErrorList.Add(0x8037, Resource.Process_frame_error__invalid_command_length__);
      EcatMasterErrorList.Add(0x8038, Resource.Process_frame_error__invalid_internal_data__);
      EcatMasterErrorList.Add(0x8039, Resource.Error_occurred_while_writing_EEPROM__);
      EcatMasterErrorList.Add(0x803A, Resource.Master_not_started__You_must_start_master_before_call__);
      EcatMasterErrorList.Add(0x803B, Resource.Array_bounds_error_exceeded__);
      // Maps to the same text as 0x100, so these two codes display the same message. Only the
      // numeric code that EtherCATErrors writes to the log tells them apart.
      EcatMasterErrorList.Add(0x803C, Resource.Invalid_license__);
      EcatMasterErrorList.Add(0x803D, Resource.Frame_receive_time_out__);
      EcatMasterErrorList.Add(0x803E, Resource.Access_to_EEPROM_temporary_denided__);
      EcatMasterErrorList.Add(0x803F, Resource.Busy__);

      // Codes 0x8040 to 0x804F have no entry and yield an empty string.
      EcatMasterErrorList.Add(0x8050, Resource.Can_t_open_file__);
      EcatMasterErrorList.Add(0x8051, Resource.Can_t_write_to_file__);
      EcatMasterErrorList.Add(0x8052, Resource.Can_t_read_from_file__);
      EcatMasterErrorList.Add(0x8053, Resource.Can_t_obtain_hardware_key__);
      EcatMasterErrorList.Add(0x8054, Resource.Can_t_encode_data__);
      EcatMasterErrorList.Add(0x8055, Resource.Can_t_decode_data__);

      // Block 0x8100 to 0x8104, followed by the lone 0x8140 below. Codes 0x8105 to 0x813F are
      // unmapped.
      EcatMasterErrorList.Add(0x8100, Resource.CoE__Unsupported_CANOpen_data_type__);
      EcatMasterErrorList.Add(0x8101, Resource.CoE__Access_to_read_only_object__);
      EcatMasterErrorList.Add(0x8102, Resource.CoE__Access_to_write_only_object__);
      EcatMasterErrorList.Add(0x8103, Resource.CoE__Incomplete_object_entry_description__);
      EcatMasterErrorList.Add(0x8104, Resource.CoE__SDO_information_error_response__);
      EcatMasterErrorList.Add(0x8140, Resource.Mailbox_VoE_not_supported__);

      // The blocks at 0x8200, 0x8300, 0x8310 and 0x8400 are each numbered up from their own base.
      // The codes between the blocks are unmapped.
      EcatMasterErrorList.Add(0x8200, Resource.Master_is_already_locked__);
      EcatMasterErrorList.Add(0x8201, Resource.No_rights_to_complete_this_operation__);
      EcatMasterErrorList.Add(0x8202, Resource.User_not_found_in_the_configuration__);

      EcatMasterErrorList.Add(0x8300, Resource.Error_code_in_AoE_header_is_received__);
      EcatMasterErrorList.Add(0x8301, Resource.Result_in_AoE_command_response_not_0__);
      EcatMasterErrorList.Add(0x8302, Resource.Failed_to_build_parse_AoE_header__);
      EcatMasterErrorList.Add(0x8303, Resource.Mailbox_AoE_not_supported__);

      EcatMasterErrorList.Add(0x8310, Resource.Mailbox_SoE_not_supported__);
      EcatMasterErrorList.Add(0x8311, Resource.Error_bit_in_SoE_response_is_true__See_error_code_for_more_information__);
      EcatMasterErrorList.Add(0x8312, Resource.Failed_to_build_parse_SoE_header__);
      EcatMasterErrorList.Add(0x8313, Resource.SoE_Fragment_is_left__);

      EcatMasterErrorList.Add(0x8400, Resource.No_object_in_OD__);
      EcatMasterErrorList.Add(0x8401, Resource.Object_is_already_in_OD__);
      EcatMasterErrorList.Add(0x8402, Resource.OD_entry_description_already_exists__);
      EcatMasterErrorList.Add(0x8403, Resource.Failed_to_create_OD_entry_description__);
      EcatMasterErrorList.Add(0x8404, Resource.OD_object_type_is_invalid__);
      EcatMasterErrorList.Add(0x8405, Resource.OD_access_type_is_invalid___);
      EcatMasterErrorList.Add(0x8406, Resource.Invalid_OD_data_type___);
      EcatMasterErrorList.Add(0x8407, Resource.Access_to_OD_denied__);
      EcatMasterErrorList.Add(0x8408, Resource.OD_has_not_been_created__);
      EcatMasterErrorList.Add(0x8409, Resource.Mailbox_error__not_supported_CoE_service_in_CoE_header__);
      EcatMasterErrorList.Add(0x840A, Resource.Mailbox_error__invalid_CoE_SDO_header__);
      EcatMasterErrorList.Add(0x840B, Resource.Mailbox_error__CoE_SDO_service_with_Len___10__);
      EcatMasterErrorList.Add(0x840C, Resource.Mailbox_error__invalid_size__);
      EcatMasterErrorList.Add(0x840D, Resource.Sub_object_not_found_in_object__);
      EcatMasterErrorList.Add(0x840E, Resource.Entry_value_is_more_than_maximum__);
      // This is the highest key. Any code above 0x840F, and any negative code, finds no entry.
      EcatMasterErrorList.Add(0x840F, Resource.Entry_value_is_less_than_minimum__);
    }
  }
}
