/*
 * Translates between three forms of a status-grid column key: the localized default header text
 * from Resources, a binding-path constant, and the set of bulk-read parameters that fetch that
 * column's values from a device. A column header may carry user text after the default name as
 * "Default[custom]"; the parsing methods split it, MakeCustomHeader joins it, and
 * GetBindingByColumn chains header stripping with the header-to-binding lookup. Every lookup falls
 * back to an empty string or null instead of throwing. The XAML section builds a ControlTemplate
 * and a Style from inline markup through XamlReader and returns null when parsing fails.
 */
namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;

	using DraleLix.GMAS.MMCLibDotNET;
	using SyreLio.Target.Model;
	using SyreLio.MaestroStatusViewer.ViewModel.Properties;

	/// <summary>
	/// Helper class for working with GridViewDataGrid columns
	/// </summary>
	public static class ColumnHelper
	{
		/// <summary>
		/// The binding constants serve both as property paths and as case labels in the switches
		/// below, so they must stay compile-time constants. This one's value differs from its name:
		/// the device-number header maps to the "RowIndex" path.
		/// </summary>
		public const string DeviceNumberBinding = "RowIndex";
		public const string DeviceNameBinding = "DeviceName";
		public const string PlcStatusBinding = "PlcStatus";
		public const string MotionStatusBinding = "MotionStatus";
		public const string MotorStatusBinding = "MotorStatus";
		/// <summary>
		/// No default header maps to or from AxisStatus, so GetDefaultHeaderByBinding returns an
		/// empty string for it.
		/// </summary>
		public const string AxisStatusBinding = "AxisStatus";
		public const string OpModeBinding = "OpMode";
		public const string ActualPositionBinding = "ActualPosition";
		public const string ActualVelocityBinding = "ActualVelocity";
		public const string ActiveCurrentBinding = "ActiveCurrent";
		public const string TemperatureBinding = "Temperature";
		public const string PositionCommandBinding = "PositionCommand";
		public const string TargetPositionBinding = "TargetPosition";
		public const string VelocityCommandBinding = "VelocityCommand";
		public const string TargetVelocityBinding = "TargetVelocity";
		public const string TargetTorqueBinding = "TargetTorque";
		public const string AcDcBinding = "AcDc";
		public const string ControlWordBinding = "ControlWord";
		public const string StatusWordBinding = "StatusWord";
		public const string DigitalInputsBinding = "DigitalInputs";
		public const string DigitalOutputsBinding = "DigitalOutputs";
		public const string AnalogInputBinding = "AnalogInput";
		public const string DCBusVoltageBinding = "DCBusVoltage";
		public const string DeviceSerialNumberBinding = "DeviceSerialNumber";
		public const string NodeIDBinding = "NodeID";
		public const string OnNetworkBinding = "OnNetwork";
		public const string EcatStateBinding = "EcatState";
		public const string InputPortBinding = "InputPort";
		/// <summary>
		/// Dotted values are nested property paths under the port object; none has a case in either
		/// switch, so each gets an empty default header and a null bulk-read set.
		/// </summary>
		public const string InputPortRxErrorsBinding = "InputPort.RxErrors";
		public const string InputPortLostLinksBinding = "InputPort.LostLinks";
		public const string InputPortInvalidFramesBinding = "InputPort.InvalidFrames";
		public const string OutputPortBinding = "OutputPort";
		public const string OutputPortRxErrorsBinding = "OutputPort.RxErrors";
		public const string OutputPortLostLinksBinding = "OutputPort.LostLinks";
		public const string OutputPortInvalidFramesBinding = "OutputPort.InvalidFrames";
		/// <summary>
		/// The network-drive bindings, like the port sub-paths, have no header and no bulk-read
		/// mapping here.
		/// </summary>
		public const string NetworkDriveStatusBinding = "NetworkDriveStatus";
		public const string NetworkDriveStatusErrorBinding = "NetworkDriveStatus.ErrorStatus";
		public const string NetworkDriveLastErrorBinding = "NetworkDriveLastError";
		public const string NetworkDriveLastErrorMessageBinding = "NetworkDriveLastError.ErrorMessage";
		public const string CommunicationErrorCodeBinding = "CommunicationErrorCode";
		public const string LastEmcyErrorCodeBinding = "LastEmcyErrorCode";
		/// <summary>
		/// The DS402 and Gallerex flags and the two error-code bindings have no default header; the
		/// error codes are only filled as extra reads beside the status columns.
		/// </summary>
		public const string IsAxisDs402Binding = "IsAxisDs402";
		public const string IsGallerexAxisBinding = "IsGallerexAxis";

		// Traits
		public const string NanTag = "NaN";
		/// <summary>
		/// Delimiters for user text in a header. MakeCustomHeader places them directly after the
		/// default name, and the parsers search for the first occurrence of each.
		/// </summary>
		public const string HeaderCustomTag1 = "[";
		public const string HeaderCustomTag2 = "]";

		private static string isAxisDs402Binding;

		/// <summary>
		/// Проверка, нужно ли задавать для хедера столбца двойную высоту
		/// </summary>
		/// <param name="columns">Перечень столбцов</param>
		/// <returns>Нужно ли удваивать высоту хедера столбца</returns>
		public static bool NeedDoubleHeaderHeight(List<string> columns)
		{
			// A null or empty list needs no double height, and the check avoids running the query
			// on null.
			if (columns == null || columns.Count == 0)
			{
				return false;
			}

			// Each column is first stripped of its bracketed user text, so a header with added
			// text still counts as a port header. The result is true as soon as one input-port or
			// output-port column is found.
			return columns.Select(GetDefaultHeaderByColumn).Any(header => header == Resources.InputPortHeader || header == Resources.OutputPortHeader);
		}

		/// <summary>
		/// Возвращает биндинг по дефолтному заголовку колонки
		/// </summary>
		/// <param name="header">Заголовок</param>
		/// <returns>Дефолтный биндинг</returns>
		public static string GetBindingByDefaultHeader(string header)
		{
			// The == operator compares strings ordinally and by exact case, so the header must
			// match the current resource text exactly. A header that still carries "[...]" matches
			// nothing; pass it through GetDefaultHeaderByColumn first, as GetBindingByColumn does.
			if (header == Resources.DeviceNumberHeader)
			{
				return DeviceNumberBinding;
			}

			if (header == Resources.DeviceNameHeader)
			{
				return DeviceNameBinding;
			}

			if (header == Resources.PlcStatusHeader)
			{
				return PlcStatusBinding;
			}

			if (header == Resources.MotionStatusHeader)
			{
				return MotionStatusBinding;
			}

			if (header == Resources.MotorStatusHeader)
			{
				return MotorStatusBinding;
			}

			if (header == Resources.OpModeHeader)
			{
				return OpModeBinding;
			}

			if (header == Resources.ActualPositionHeader)
			{
				return ActualPositionBinding;
			}

			if (header == Resources.ActualVelocityHeader)
			{
				return ActualVelocityBinding;
			}

			if (header == Resources.ActiveCurrentHeader)
			{
				return ActiveCurrentBinding;
			}

			if (header == Resources.TemperatureHeader)
			{
				return TemperatureBinding;
			}

			if (header == Resources.PositionCommandHeader)
			{
				return PositionCommandBinding;
			}

			if (header == Resources.TargetPositionHeader)
			{
				return TargetPositionBinding;
			}

			if (header == Resources.VelocityCommandHeader)
			{
				return VelocityCommandBinding;
			}

			if (header == Resources.TargetVelocityHeader)
			{
				return TargetVelocityBinding;
			}

			if (header == Resources.TargetTorqueHeader)
			{
				return TargetTorqueBinding;
			}

			if (header == Resources.AcDcHeader)
			{
				return AcDcBinding;
			}

			if (header == Resources.ControlWordHeader)
			{
				return ControlWordBinding;
			}

			if (header == Resources.StatusWordHeader)
			{
				return StatusWordBinding;
			}

			if (header == Resources.DigitalInputsHeader)
			{
				return DigitalInputsBinding;
			}

			if (header == Resources.DigitalOutputsHeader)
			{
				return DigitalOutputsBinding;
			}

			if (header == Resources.AnalogInputHeader)
			{
				return AnalogInputBinding;
			}

			if (header == Resources.DCBusVoltageHeader)
			{
				return DCBusVoltageBinding;
			}

			// The serial-number header maps to DeviceSerialNumber, not to a binding named after
			// the header.
			if (header == Resources.SerialNumberHeader)
			{
				return DeviceSerialNumberBinding;
			}

			if (header == Resources.EcatStateHeader)
			{
				return EcatStateBinding;
			}

			if (header == Resources.InputPortHeader)
			{
				return InputPortBinding;
			}

			if (header == Resources.OutputPortHeader)
			{
				return OutputPortBinding;
			}

			if (header == Resources.NodeIDHeader)
			{
				return NodeIDBinding;
			}
			
			if (header == Resources.OnNetworkHeader)
			{
				return OnNetworkBinding;
			}

			// An unknown header or a null header ends here. The caller gets an empty string, not
			// null, and must test for it.
			return string.Empty;
		}

		/// <summary>
		/// Возвращает дефолтный заголовок колонки по биндингу
		/// </summary>
		/// <param name="binding">Биндинг колонки</param>
		/// <returns>Дефолтный заголовок</returns>
		public static string GetDefaultHeaderByBinding(string binding)
		{
			// Reverse of GetBindingByDefaultHeader. Add a new column to both methods, or the round
			// trip from header to binding and back breaks. A null binding matches no case and
			// reaches the default.
			switch (binding)
			{
				case DeviceNumberBinding:
					return Resources.DeviceNumberHeader;

				case DeviceNameBinding:
					return Resources.DeviceNameHeader;

				case PlcStatusBinding:
					return Resources.PlcStatusHeader;

				case MotionStatusBinding:
					return Resources.MotionStatusHeader;

				case MotorStatusBinding:
					return Resources.MotorStatusHeader;

				case OpModeBinding:
					return Resources.OpModeHeader;

				case ActualPositionBinding:
					return Resources.ActualPositionHeader;

				case ActualVelocityBinding:
					return Resources.ActualVelocityHeader;

				case ActiveCurrentBinding:
					return Resources.ActiveCurrentHeader;

				case TemperatureBinding:
					return Resources.TemperatureHeader;

				case PositionCommandBinding:
					return Resources.PositionCommandHeader;

				case TargetPositionBinding:
					return Resources.TargetPositionHeader;

				case VelocityCommandBinding:
					return Resources.VelocityCommandHeader;

				case TargetVelocityBinding:
					return Resources.TargetVelocityHeader;

				case TargetTorqueBinding:
					return Resources.TargetTorqueHeader;

				case AcDcBinding:
					return Resources.AcDcHeader;

				case ControlWordBinding:
					return Resources.ControlWordHeader;

				case StatusWordBinding:
					return Resources.StatusWordHeader;

				case DigitalInputsBinding:
					return Resources.DigitalInputsHeader;

				case DigitalOutputsBinding:
					return Resources.DigitalOutputsHeader;

				case AnalogInputBinding:
					return Resources.AnalogInputHeader;

				case DCBusVoltageBinding:
					return Resources.DCBusVoltageHeader;

				case DeviceSerialNumberBinding:
					return Resources.SerialNumberHeader;

				case EcatStateBinding:
					return Resources.EcatStateHeader;

				case InputPortBinding:
					return Resources.InputPortHeader;

				case OutputPortBinding:
					return Resources.OutputPortHeader;

				case NodeIDBinding:
					return Resources.NodeIDHeader;

				case OnNetworkBinding:
					return Resources.OnNetworkHeader;

				// Bindings with no default header end here: AxisStatus, the port and network-drive
				// sub-paths, the error-code bindings and the axis flags.
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Возвращает набор параметров для выполнения BulkRead для заданного биндинга
		/// </summary>
		/// <param name="binding">Биндинг</param>
		/// <returns>Набор параметров для BulkRead</returns>
		public static BulkReadParam[] GetBulkReadParamsByBinding(string binding)
		{
			// Each call builds a new array, so callers may keep or change it freely. Every
			// parameter is keyed by a binding name, which links each read value to its column.
			switch (binding)
			{
				case PlcStatusBinding:
					// The first entry is keyed by the column's own binding. The other two use
					// fixed keys that are the same in all three status cases, so merging the
					// arrays for several status columns yields those two keys more than once.
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationPlcStatus),
							new UintBulkReadParam(CommunicationErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationCommunicationErrorCode),
							new UintBulkReadParam(LastEmcyErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationLastEmcyErrorCode)
						};

				case MotionStatusBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationMotionStatus),
							new UintBulkReadParam(CommunicationErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationCommunicationErrorCode),
							new UintBulkReadParam(LastEmcyErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationLastEmcyErrorCode)
						};

				case OpModeBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationOpMode),
							new UintBulkReadParam(CommunicationErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationCommunicationErrorCode),
							new UintBulkReadParam(LastEmcyErrorCodeBinding, NC_PARAM_NAMES_ENUM.NCP_ApplicationLastEmcyErrorCode)
						};

				// Double reads take a second parameter name, the matching FactorIndex entry, next
				// to the value parameter. Integer, unsigned and float reads take only one.
				case ActualPositionBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationActualPosition, NC_PARAM_NAMES_ENUM.NCP_ApplicationActualPositionFactorIndex)
						};

				case ActualVelocityBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationActualVelocity, NC_PARAM_NAMES_ENUM.NCP_ApplicationActualVelocityFactorIndex)
						};

				// Active current is the only column read as a signed integer.
				case ActiveCurrentBinding:
					return new BulkReadParam[]
						{
							new IntBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationActiveCurrent)
						};

				case PositionCommandBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationPositionCommand, NC_PARAM_NAMES_ENUM.NCP_ApplicationPositionCommandFactorIndex)
						};

				case TargetPositionBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetPosition, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetPositionFactorIndex)
						};

				case VelocityCommandBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationVelocityCommand, NC_PARAM_NAMES_ENUM.NCP_ApplicationVelocityCommandFactorIndex)
						};

				case TargetVelocityBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetVelocity, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetVelocityFactorIndex)
						};

				case TargetTorqueBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetTorque, NC_PARAM_NAMES_ENUM.NCP_ApplicationTargetTorqueFactorIndex)
						};

				case AcDcBinding:
					return new BulkReadParam[]
						{
							new DoubleBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationDsAcDc, NC_PARAM_NAMES_ENUM.NCP_ApplicationDsAcDcFactorIndex)
						};

				case ControlWordBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationDsControlWord)
						};

				case StatusWordBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationDsStatusWord)
						};

				case DigitalInputsBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationDigitalInput)
						};

				case DigitalOutputsBinding:
					return new BulkReadParam[]
						{
							new UintBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationDigitalOut)
						};

				// Analog input is the only column read as a float.
				case AnalogInputBinding:
					return new BulkReadParam[]
						{
							new FloatBulkReadParam(binding, NC_PARAM_NAMES_ENUM.NCP_ApplicationAnalogIn)
						};

				// Columns without a bulk read return null, not an empty array. This includes
				// DeviceName, MotorStatus, Temperature, DCBusVoltage, serial number, node, network
				// and port columns, so callers must check for null before iterating.
				default:
					return null;
			}
		}

		/// <summary>
		/// Возвращает биндинг по заголовку колонки
		/// </summary>
		/// <param name="column">Заголовок</param>
		/// <returns>Биндинг по данному заголовку</returns>
		public static string GetBindingByColumn(string column)
		{
			// For example, a column "Position [axis 1]" is reduced to "Position" and then looked
			// up. An unknown header gives an empty string.
			var defHeader = GetDefaultHeaderByColumn(column);
			return GetBindingByDefaultHeader(defHeader);
		}

		/// <summary>
		/// Вовзвращает дефолтный заголовок колонки
		/// Из заголовка может быть убран введенный пользователем дополнительно текст
		/// </summary>
		/// <param name="column">Заголовок</param>
		/// <returns>Дефолтный заголовок</returns>
		public static string GetDefaultHeaderByColumn(string column)
		{
			// Null comes back as null and "" as "", so callers can still get null from this
			// method.
			if (string.IsNullOrEmpty(column))
			{
				return column;
			}

			// Only the first '[' matters. A closing ']' is not required, so "Position [axis" still
			// yields "Position".
			var indexTag1 = column.IndexOf(HeaderCustomTag1, System.StringComparison.InvariantCulture);
			// An index of -1 (no bracket) or 0 (bracket first) returns the text unchanged. A
			// header such as "[x]" is therefore taken whole as a default header.
			if (indexTag1 <= 0)
			{
				return column;
			}

			// Worked example: "Position [axis 1]" has '[' at index 9, Substring(0, 9) gives
			// "Position ", and Trim gives "Position".
			var header = column.Substring(0, indexTag1);

			return header.Trim();
		}

		/// <summary>
		/// Вовзвращает введенный текст для заголовка
		/// Без дефолтного заголовка
		/// </summary>
		/// <param name="column">Заголовок</param>
		/// <returns>Дефолтный заголовок</returns>
		public static string GetHeaderByColumn(string column)
		{
			if (string.IsNullOrEmpty(column))
			{
				return column;
			}

			// Both searches look from the start, so a ']' placed before the first '[' yields a
			// negative length and the text is returned as it is.
			var indexTag1 = column.IndexOf(HeaderCustomTag1, System.StringComparison.InvariantCulture);
			var indexTag2 = column.IndexOf(HeaderCustomTag2, System.StringComparison.InvariantCulture);
			// Worked example: "Position [axis 1]" has '[' at 9 and ']' at 16, so the length is 16
			// - 9 - 1 = 6 and Substring(10, 6) gives "axis 1".
			var length = indexTag2 - indexTag1 - 1;
			// With no brackets, a leading '[', a ']' before '[', or "[]" with nothing inside, the
			// whole column is returned, not an empty string. Use HasCustomHeader to tell these
			// cases apart from real user text.
			if (indexTag1 <= 0 || indexTag2 <= 0 || length <= 0)
			{
				return column;
			}

			var header = column.Substring(indexTag1 + 1, length);

			return header.Trim();
		}

		/// <summary>
		/// Проверка наличия введенного текста в заголовке
		/// </summary>
		/// <param name="column">Заголовок</param>
		/// <returns>Признак наличия</returns>
		public static bool HasCustomHeader(string column)
		{
			if (string.IsNullOrEmpty(column))
			{
				return false;
			}

			var indexTag1 = column.IndexOf(HeaderCustomTag1, System.StringComparison.InvariantCulture);
			var indexTag2 = column.IndexOf(HeaderCustomTag2, System.StringComparison.InvariantCulture);
			var length = indexTag2 - indexTag1 - 1;
			if (indexTag1 <= 0 || indexTag2 <= 0 || length <= 0)
			{
				return false;
			}

			var header = column.Substring(indexTag1 + 1, length);

			// Uses the same bounds as GetHeaderByColumn, but also rejects whitespace-only text.
			// "Position [ ]" gives false here, while GetHeaderByColumn returns "" for it.
			return !string.IsNullOrWhiteSpace(header);
		}

		/// <summary>
		/// Формирование заголовка колонки со штатным наименованием и вводимым пользователем текстом
		/// </summary>
		/// <param name="defValue">Штатное значение</param>
		/// <param name="newValue">Вводимое значение</param>
		/// <returns>Результат</returns>
		public static string MakeCustomHeader(string defValue, string newValue)
		{
			// No space is inserted: "Position" and "axis 1" give "Position[axis 1]", which the
			// parsers read back because '[' sits at index 8. A null newValue gives "Position[]",
			// which HasCustomHeader reports as having no custom text. An empty defValue puts '['
			// at index 0, so the parsers treat the result as having no custom text. A ']' inside
			// newValue cuts the extracted text at that point.
			return string.Format(@"{0}{1}{2}{3}", defValue, HeaderCustomTag1, newValue, HeaderCustomTag2);
		}

		#region Creating XAML

		/// <summary>
		/// Создание объекта по тексту Xaml описания и списку необходимых пространств имен
		/// </summary>
		/// <typeparam name="T">Тип создаваемого объекта</typeparam>
		/// <param name="xaml">текст Xaml описания</param>
		/// <param name="namespaces">список необходимых пространств имен (ключ - префикс для описания, значение - само пространство имен)</param>
		/// <returns>Созданный объект заданного типа</returns>
		public static T CreateMarkupObject<T>(string xaml, Dictionary<string, string> namespaces = null)
		{
			// Blank markup skips parsing and gives default(T), which is null for the template and
			// style callers.
			if (string.IsNullOrWhiteSpace(xaml))
			{
				return default(T);
			}

			// The type mapper gets no extra assembly names. Types outside the WPF namespaces must
			// be reached through the prefix entries passed in namespaces.
			var context = new ParserContext
			{
				XamlTypeMapper = new XamlTypeMapper(new string[] { })
			};
			// The default and "x" prefixes are registered here, so the markup text itself needs no
			// xmlns declarations.
			context.XmlnsDictionary.Add(string.Empty, @"http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			context.XmlnsDictionary.Add(@"x", @"http://schemas.microsoft.com/winfx/2006/xaml");
			if (namespaces != null)
			{
				foreach (var space in namespaces)
				{
					// Blank keys and "x" in any case are skipped because they would collide with
					// the default and x entries already registered, so callers cannot redefine
					// either.
					if (string.IsNullOrWhiteSpace(space.Key) || string.Compare(space.Key, @"x", System.StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						continue;
					}

					context.XmlnsDictionary.Add(space.Key, space.Value);
				}
			}

			// Any parse error, unresolved type or wrong root type is caught, and the caller gets
			// default(T) with no reason given. A null result is the only sign of failure.
			try
			{
				var root = XamlReader.Parse(xaml, context);
				// The cast throws when the root is of another type than T. The catch below turns
				// that into default(T) as well.
				return root == null ? default(T) : (T)root;
			}
			catch
			{
				return default(T);
			}
		}

		/// <summary>
		/// Создание ControlTemplate по тексту Xaml описания и списку необходимых пространств имен
		/// </summary>
		/// <param name="xaml">текст Xaml описания</param>
		/// <param name="namespaces">список необходимых пространств имен (ключ - префикс для описания, значение - само пространство имен)</param>
		/// <returns>созданный ControlTemplate</returns>
		public static ControlTemplate CreateTemplate(string xaml, Dictionary<string, string> namespaces = null)
		{
			return CreateMarkupObject<ControlTemplate>(xaml, namespaces);
		}
		
		/// <summary>
		/// Создание Style по тексту Xaml описания и списку необходимых пространств имен
		/// </summary>
		/// <param name="xaml">текст Xaml описания</param>
		/// <param name="namespaces">список необходимых пространств имен (ключ - префикс для описания, значение - само пространство имен)</param>
		/// <returns>созданный Style</returns>
		public static Style CreateStyle(string xaml, Dictionary<string, string> namespaces = null)
		{
			return CreateMarkupObject<Style>(xaml, namespaces);
		}


		#region ControlTemplates

		/// <summary>
		/// Создание Template - 'Красная кнопка'
		/// </summary>
		/// <returns>созданный Template</returns>
		public static ControlTemplate CreateRedButtonTemplate()
		{
			// The prefix maps the markup's "AttachProperties" to a CLR namespace in another
			// assembly; the MultiTrigger condition on LostFocusAttached.IsLostFocus needs it. If
			// that type cannot be resolved, parsing fails and the method returns null.
			var namespaces = new Dictionary<string, string>
			{
				{ @"AttachProperties", @"clr-namespace:SyreLio.Core.UI.WPF.AttachProperties;assembly=SyreLio.Core.UI.WPF" }
			};

			// Each visual state animates the gradient stops of the element named "Border" by index
			// [0] and [1], so that brush must keep two stops and that name. The "activeBorder"
			// overlay becomes visible when the button has keyboard focus, or when IsDefault and
			// IsLostFocus are both true.
			string xaml =
				@"<ControlTemplate x:Key=""RedButtonTemplate"" TargetType=""{x:Type Button}"">
    <Grid>
        <VisualStateManager.VisualStateGroups>
            <VisualStateGroup x:Name=""CommonStates"">
                <VisualState x:Name=""Normal"">
                    <Storyboard>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[1].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFB13838""/>
                        </ColorAnimationUsingKeyFrames>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[0].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFD15959""/>
                        </ColorAnimationUsingKeyFrames>
                    </Storyboard>
                </VisualState>
                <VisualState x:Name=""MouseOver"">
                    <Storyboard>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[1].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFB50B0B""/>
                        </ColorAnimationUsingKeyFrames>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[0].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFD52B2B""/>
                        </ColorAnimationUsingKeyFrames>
                    </Storyboard>
                </VisualState>
                <VisualState x:Name=""Pressed"">
                    <Storyboard>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[1].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFD52B2B""/>
                        </ColorAnimationUsingKeyFrames>
                        <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[0].(GradientStop.Offset)"" Storyboard.TargetName=""Border"">
                            <EasingDoubleKeyFrame KeyTime=""0"" Value=""0.004""/>
                        </DoubleAnimationUsingKeyFrames>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[0].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFB50B0B""/>
                        </ColorAnimationUsingKeyFrames>
                    </Storyboard>
                </VisualState>
                <VisualState x:Name=""Disabled"">
                    <Storyboard>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[0].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFBCBCBC""/>
                        </ColorAnimationUsingKeyFrames>
                        <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[1].(GradientStop.Offset)"" Storyboard.TargetName=""Border"">
                            <EasingDoubleKeyFrame KeyTime=""0"" Value=""0.892""/>
                        </DoubleAnimationUsingKeyFrames>
                        <ColorAnimationUsingKeyFrames Storyboard.TargetProperty=""(Panel.Background).(GradientBrush.GradientStops)[1].(GradientStop.Color)"" Storyboard.TargetName=""Border"">
                            <EasingColorKeyFrame KeyTime=""0"" Value=""#FFABABAB""/>
                        </ColorAnimationUsingKeyFrames>
                    </Storyboard>
                </VisualState>
            </VisualStateGroup>
        </VisualStateManager.VisualStateGroups>

        <Border  x:Name=""Border""  CornerRadius=""0"" BorderThickness=""1"">
            <Border.Background>
                <LinearGradientBrush EndPoint=""0.5,1"" StartPoint=""0.5,0"">
                    <GradientStop Color=""White"" Offset=""0""/>
                    <GradientStop Color=""White"" Offset=""0.905""/>
                </LinearGradientBrush>
            </Border.Background>
            <ContentPresenter Margin=""2"" HorizontalAlignment=""Center"" VerticalAlignment=""Center"" RecognizesAccessKey=""True""/>
        </Border>
        <Border x:Name=""activeBorder""  BorderBrush=""#FFB13838"" Visibility=""Collapsed"" Margin=""-2"" BorderThickness=""1""/>
    </Grid>
    <ControlTemplate.Triggers>
        <Trigger Property=""IsKeyboardFocused"" Value=""True"">
            <Setter Property=""Visibility"" TargetName=""activeBorder"" Value=""Visible""/>
        </Trigger>
        <MultiTrigger>
            <MultiTrigger.Conditions>
                <Condition Property=""IsDefault"" Value=""True""/>
                <Condition Property=""AttachProperties:LostFocusAttached.IsLostFocus"" Value=""True""/>
            </MultiTrigger.Conditions>
            <MultiTrigger.Setters>
                <Setter Property=""Visibility"" TargetName=""activeBorder"" Value=""Visible""/>
            </MultiTrigger.Setters>
        </MultiTrigger>
    </ControlTemplate.Triggers>
</ControlTemplate>";

			// Returns null instead of a template if the markup or the namespace mapping fails to
			// parse.
			return CreateTemplate(xaml, namespaces);
		}

		#endregion

		#region Styles

		/// <summary>
		/// Создание Style - 'Текст для кнопки с красным фоном'
		/// </summary>
		/// <returns>созданный Style</returns>
		public static Style CreateRedButtonTextStyle()
		{
			// Only TextBlock and standard properties are used, so the default and x prefixes are
			// enough and no namespaces are passed.
			string xaml =
				@"    <Style TargetType=""{x:Type TextBlock}"" x:Key=""RedButtonTextStyle"">
        <Setter Property=""FontFamily"" Value=""Arial""/>
        <Setter Property=""FontSize"" Value=""11""/>
        <Setter Property=""FontWeight"" Value=""Bold""/>
        <Setter Property=""Foreground"" Value=""#e3e3e3""/>
    </Style>";

			// As with the template, a parse failure shows up only as a null Style.
			return CreateStyle(xaml);
		}

		#endregion

		#endregion
	}
}
