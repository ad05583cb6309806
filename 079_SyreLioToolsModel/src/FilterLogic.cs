/*
 * Decides whether one target passes one device-list filter through a static predicate. Each filter
 * value maps to a test on the target's type, its IsMaestro result or its Connected flag. Filter
 * values without a case, and targets failing their case's test, reach the shared false return.
 */
using SyreLio.Target.Model;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Class that contains logic for the DeviceSelectionComboBox's filters.
    /// </summary>
    public class FilterLogic
    {
        /// <summary>
        /// Function that decides on filters logic based on the filters in TargetsFilterEnum.
        /// </summary>
        public static bool IsMatch(TargetsFilterEnum filter, TargetModel target)
        {
            switch (filter)
            {
                case TargetsFilterEnum.AllDevices:
                    return true;

                case TargetsFilterEnum.DirectAccess:
                    if (target.TargetType == TargetType.RTN ||
                        target.TargetType == TargetType.EASEthernet)
                        return true;
                    // Breaking instead of returning sends every non-matching target to the single
                    // false at the end.
                    break;

                case TargetsFilterEnum.Gateways:
                    if (target.TargetType == TargetType.NetworkGatewayEthernet ||
                        target.TargetType == TargetType.NetworkGatewayXGW)
                        return true;
                    break;

                case TargetsFilterEnum.GMAS:
                    if (target.IsMaestro())
                        return true;
                    break;

                case TargetsFilterEnum.ConnectedTargets:
                    if (target.Connected)
                        return true;
                    break;

            }
            // Example: a connected RTN target under Gateways fails the type test and returns false
            // here, because only the ConnectedTargets case checks Connected.
            return false;
        }

    }
}
