using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Model
{
    public class WorkspaceUtils
    {
        /// <summary>
        /// Creates a new target name based on the desired name in a way that does not conflict with existing target names in Workspace.
        /// The additional number is placed after the desired name and increased until the name is free.
        /// If additionalNumFirst is false, the desired name itself is tried first; for example if the new target name is drive
        /// and drive already exists, drive01 is tried next.
        /// If additionalNumFirst is true, the additional number is always appended; for example with additional number 5,
        /// drive05 is tried first, then drive06.
        /// </summary>
        /// <param name="wm"> Workspace model. This is necessary for doing the check if such target exists.</param>
        /// <param name="desiredName"> The desired name.</param>
        /// <param name="additionalNum"> Number to try to add to the desiredName </param>
        /// <param name="additionalNumFirst"> If true the number is appended from the first attempt on.</param>
        public static string GenerateUniqueTargetName(WorkspaceModel wm, string desiredName, int additionalNum, bool additionalNumFirst)
        {
            string targetName;
            if (additionalNumFirst)
            {
                targetName = desiredName + GetSymbolNumber(additionalNum);
                
                // The name check uses Contains with false; the loop never ends until a free name
                // is found, so it can only stop if the numbering eventually reaches a free name.
                while (wm.Targets.Contains(targetName, false))
                {
                    ++additionalNum;
                    targetName = desiredName + GetSymbolNumber(additionalNum);
                }
            }
            else
            {
                // The plain name is tried first; after a conflict the numbers start at
                // additionalNum, for example "drive" then "drive01", "drive02".
                targetName = desiredName;
                while (wm.Targets.Contains(targetName, false))
                {
                    targetName = desiredName + GetSymbolNumber(additionalNum);
                    ++additionalNum;
                }
            }
            return targetName;
        }

        /// <summary>
        /// Numbers below ten get a leading zero, so 5 gives "05" and 12 gives "12"; a negative
        /// number such as -3 builds "0-3" and returns "-3".
        /// </summary>
        public static string GetSymbolNumber(int num)
        {
            if (num >= 10)
            {
                return num.ToString();
            }
            else
            {
                string numStr = "0" + num;
                return numStr.Substring(numStr.Length - 2);
            }
        }

        /// <summary>
        /// Generate a unique target name that can be valid given an desiredName.
        /// If there is already a name conflict, the additional number is appended to the end of the name.
        /// </summary>
        public static string GenerateUniqueTargetName(WorkspaceModel wm, string desiredName, int additionalNum)
        {
            return GenerateUniqueTargetName(wm, desiredName, additionalNum, false);
        }

        public static string GenerateUniqueTargetName(WorkspaceModel wm, string desiredName)
        {
            return GenerateUniqueTargetName(wm, desiredName, 1, false);
        }

        public static string GetAxisNameWithoutGmasPrefix(string name, string parentGmasName)
        {
            if (!name.StartsWith(parentGmasName))
            {
                return name;
            }
            // One extra character is skipped after the prefix as a separator, for example "G1_ax"
            // with parent "G1" gives "ax"; a name equal to the prefix alone would throw.
            return name.Substring(parentGmasName.Length + 1);
        }

        public static TargetModel GetAxisTarget(WorkspaceModel workspace, TargetModel gateway)
        {
            // Only SimpleIQ and NG gateways (hosts) lead to an axis; any other type, or a gateway without
            // a parent GMAS name, yields null.
            if (gateway == null || (gateway.TargetType != TargetType.DriveNGGMASHost && gateway.TargetType != TargetType.DriveSimpleIQGMASHost))
            {
                return null;
            }
            string gmasGatewayName = gateway.ParentGMASName;

            if (string.IsNullOrEmpty(gmasGatewayName))
            {
                return null;
            }

            string axisName = GetAxisNameWithoutGmasPrefix(gateway.Name, gmasGatewayName);
            // A SimpleIQ gateway maps to a SimpleIQ network axis and an NG gateway to an NG network axis
            // with the same short name under the same GMAS.
            TargetType axisType = (gateway.TargetType == TargetType.DriveSimpleIQGMASHost) ? TargetType.DriveSimpleIQGMASNetwork : TargetType.DriveNGGMASNetwork;

            return workspace.Targets.GetTarget(axisName, axisType, gmasGatewayName);
        }
    }
}
