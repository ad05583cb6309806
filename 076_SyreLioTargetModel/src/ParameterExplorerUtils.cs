/*
 * Reads one drive parameter, by number and index, from the MMC node found for a GMAS network
 * target and writes it back through val. The current runtime type of val picks the read: double
 * uses GetParameter, while any other type uses GetBoolParameter and stores a UInt32.
 */
using System;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using gmas = DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model
{
    public static class ParameterExplorerUtils
    {
             /// <summary>
        /// Read parameter representation by param number and index path
        /// </summary>
        /// <param name="uiParameterNumber"></param>
        /// <param name="iParameterIndex"></param>
        /// <param name="gmasTargetModel"></param>
        /// <param name="val"></param>
        public static void ReadParameterValue(UInt32 uiParameterNumber, int iParameterIndex, SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel gmasTargetModel, ref object val)
        {
            gmas.MMCNode node = GMASParametersContainer.GetMMCNode(gmasTargetModel);

            // If no node is found, val is left as passed in.
            if (node != null)
            {
                // val must already hold a value, because its type chooses which read is made.
                if (val.GetType() == typeof(double))
                {
                    double value = node.GetParameter(uiParameterNumber, iParameterIndex);
                    val = value;
                }
                else
                {
                    UInt32 value = node.GetBoolParameter(uiParameterNumber, iParameterIndex);
                    val = value;
                }
            }
        }

    }
}
