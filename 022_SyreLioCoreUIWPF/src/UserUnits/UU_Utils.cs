using System;
using System.Collections.Generic;
using System.Text;

namespace SyreLio.Core.UI.WPF.UserUnits
{
    /// <summary>
    /// Helpers for unit display and for packing a double into two ints.
    /// </summary>
    public class UU_Utils
    {
        /// <summary>
        /// converst a double number to 2 int numbers to be used in PE NumberArray series
        /// this method handles properly NaN and Infinity values
        /// </summary>
        public static void DoubleToInt32(double num, out int a, out int b)
        {
            Byte[] bytes = BitConverter.GetBytes(num);
            a = BitConverter.ToInt32(bytes, 0);
            b = BitConverter.ToInt32(bytes, 4);
        }

        /// <summary>
        /// converst 2 int numbers to a double number to be used in PE NumberArray series
        /// this method handles properly NaN and Infinity values
        /// </summary>
        public static double Int32ToDouble(int a, int b)
        {
            Byte[] bytes1 = BitConverter.GetBytes(a);
            Byte[] bytes2 = BitConverter.GetBytes(b);
            Byte[] bytes = new Byte[8];
            bytes1.CopyTo(bytes, 0);
            bytes2.CopyTo(bytes, 4);
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// Replaces maskFormat in textMask with the localized unit name, looked up by the key
        /// "ClassName_EnumName". Acceleration and Jerk use fixed class names in place of the enum's
        /// type name. Without a mask the text is the unit name alone.
        /// </summary>
        public static string GetUnitNameText(Enum selectedDisplayUnits, DispalyUnitsType dispalyUnitsType = DispalyUnitsType.Position, string textMask = "*unit*", string maskFormat = "*unit*", bool useDS402Units = false)
        {
            if (selectedDisplayUnits == null) // happens if storyboard is running or during designtime
            {
                return textMask;
            }

            var type = selectedDisplayUnits.GetType();

            var className = type.Name;

            if (dispalyUnitsType == DispalyUnitsType.Acceleration)
            {
                className = "AccelerationDisplayUnits";
            }
            else if (dispalyUnitsType == DispalyUnitsType.Jerk)
            {
                className = "JerkDisplayUnits";
            }

            string unitValue;
            // In DS402 mode, selection 0 shows the "Other" unit name.
            if (useDS402Units && (Convert.ToInt32(selectedDisplayUnits) == 0))
            {
                unitValue = SyreLio.Core.Resources.Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", className, "Other"));
            }
            else
            {
                unitValue = SyreLio.Core.Resources.Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", className, Enum.GetName(type, selectedDisplayUnits)));
            }

            // A missing resource gives null, and the mask is then removed from the text.
            return textMask.Replace(maskFormat, unitValue);
        }
    }
}
