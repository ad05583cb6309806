/*
 * Turns one row of personality-file data into a parameter object, converting its default value
 * text to the parameter's numeric type and numbering its group. Group names are kept in the order
 * first seen, so their positions serve as group ids for the lifetime of this instance. Reserved
 * entries get names from a running counter. Conversion failures are appended to the error list
 * passed to the constructor instead of being thrown. The static parsers accept either a "0x"
 * hexadecimal string or a decimal string read with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DraleLix.Common.EASComponents.Personality;


namespace DraleLix.Drive.EASComponents.Personality
{
	public class DriveParsingCommon
	{
		private List<string> _groups = new List<string>();

		/// <summary>
		/// Stores Personality loading erros
		/// </summary>
		private List<ErrorDescription> _errorsWhileLoadingPersonality;
		/// <summary>
		/// Counts the reserved buffers created by this instance; it is incremented before use, so
		/// the first one is named Reserved1.
		/// </summary>
		private int reserveParametersBufferCounter = 0;

		public DriveParsingCommon(List<ErrorDescription> errorsWhileLoadingPersonality )
		{
			// The list is kept by reference, so errors added during parsing appear in the caller's
			// list.
			_errorsWhileLoadingPersonality = errorsWhileLoadingPersonality;
		}

		/// <summary>
		/// Gets the groups.
		/// </summary>
		/// <value>
		/// The groups.
		/// </value>
		public List<string> Groups
		{
			get
			{
				return this._groups;
			}
		}

		/// <summary>
		/// Gets the group id.
		/// </summary>
		/// <param name="group">The group.</param>
		private int GetGroupId(string group)
		{
			// A null or empty name gets int.MinValue. A known name returns its position, and a new
			// name is appended, so with groups ["A"] the name "B" becomes 1.
			if (string.IsNullOrEmpty(group))
				return int.MinValue;
			int retVal = _groups.IndexOf(group);

			if (retVal != -1)
				return retVal;

			_groups.Add(group);

			return _groups.Count - 1;
		}
		
		public DriveParameterBase ConvertToIDriveParamsData(string enumStr, int? size, string code, string help, string group, Type type, string grade, string defaultVal, bool isBulkReadSupported, bool edit, bool view, bool isReserved = false)
        {
            // The default value and group id are worked out before the reserved check, so a
            // reserved entry still registers its group.
            object defoltValue = ConvertDefaultValue(defaultVal, type);

            int groupID = GetGroupId(group);

		    // Reserved entries need size to have a value; a null size makes size.Value throw
		    // InvalidOperationException.
		    if (isReserved)
			    return new DriveReservedBuffer("Reserved"+(++reserveParametersBufferCounter), help, size.Value, groupID, type);
			switch (enumStr)
			{
				case null:
				case "":
					// With no enum name, a size above 1 gives a simple array, and a missing size
					// or a size of 1 gives a single parameter.
					if ((size.HasValue) && (size > 1))
						return new DriveSimpleArray(code, help, size.Value, groupID, defoltValue, type, isBulkReadSupported);

					return new DriveParameterModel(code, help, groupID, grade, defoltValue, type, edit, view);

				// These names always give a simple array, even for size 1, and they also require
				// size.
				case "ENUM_NONE":
				case "none":
					return new DriveSimpleArray(code, help, size.Value, groupID, defoltValue, type, isBulkReadSupported);

				// Any other value is handed to the structure array as its enum name.
				default:
					return new DriveStructureArray(code, help, size.Value, type, enumStr, groupID,isBulkReadSupported);
			}
		}


        /// <summary>
        /// Converts the default value from string to the specified type.
        /// </summary>
        /// <param name="defaultVal">The default val.</param>
        /// <param name="type">The type.</param>
        private object ConvertDefaultValue(string defaultVal, Type type)
        {
            // Null or empty text is returned as it is, so the parameter gets no numeric default.
            if (string.IsNullOrEmpty(defaultVal))
                return defaultVal;

            try
            {
                // Only the integer types and Single are converted; other types, such as Double or
                // String, fall through and keep the raw text.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Int16:
                        {
                            return ConvertToInt16(defaultVal);
                        }

                    case TypeCode.Int32:
                        {
                            return ConvertToInt32(defaultVal);
                        }

                    case TypeCode.Int64:
                        {
                            return ConvertToInt64(defaultVal);
                        }

                    case TypeCode.UInt16:
                        {
                            return ConvertToUInt16(defaultVal);
                        }

                    case TypeCode.UInt32:
                        {
                            return ConvertToUInt32(defaultVal);
                        }

                    case TypeCode.UInt64:
                        {
                            return ConvertToUInt64(defaultVal);
                        }

                    case TypeCode.Single:
                        {
                            return ParseFloat(defaultVal);
                        }
                }
            }
            catch (Exception ex)
            {
                // A parse failure is recorded and the unconverted string is returned, so loading
                // continues.
                _errorsWhileLoadingPersonality.Add(new ErrorDescription("Can't parse default value of Single Axis Personality file", ex));
            }

            return defaultVal;
        }
        public static ulong ConvertToUInt64(string str)
        {
            // The "0x" check is case-sensitive. Other text is parsed with NumberStyles.Any, which
            // accepts signs and thousands separators, so "1,000" gives 1000.
            if (str.StartsWith("0x"))
            {
                return ulong.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);                  
            }
            else
            {
                return ulong.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        
        public static uint ConvertToUInt32(string str)
        {
            if (str.StartsWith("0x"))
            {
                return uint.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return uint.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        
        public static ushort ConvertToUInt16(string str)
        {
            if (str.StartsWith("0x"))
            {
                return ushort.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return ushort.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        
        public static long ConvertToInt64(string str)
        {
            if (str.StartsWith("0x"))
            {
                return long.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return long.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        
        public static int ConvertToInt32(string str)
        {
            if (str.StartsWith("0x"))
            {
                // Hex parsing reads the digits as a bit pattern, so "0xFFFFFFFF" gives -1 instead
                // of overflowing.
                return int.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return int.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }

        public static short ConvertToInt16(string str)
        {
            if (str.StartsWith("0x"))
            {
                return short.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return short.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        public static float ParseFloat(string str)
        {
            if (str.StartsWith("0x"))
            {
                // Hex text is read as an integer value and widened to float, so "0x10" gives 16.0
                // rather than a reinterpretation of the bits.
                return long.Parse(str.Substring(2),  NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return float.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
        public static double ParseDouble(string str)
        {
            if (str.StartsWith("0x"))
            {
                return long.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else
            {
                return double.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }
     }
}
