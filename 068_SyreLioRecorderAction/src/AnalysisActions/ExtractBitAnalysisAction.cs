using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Analysis action used for extracting desired bit out of integer signal
    /// </summary>
    public class ExtractBitAnalysisAction : AnalysisBaseAction
    {
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues,
            ref List<double> analysisYValues)
        {
            List<double> tmpList = null;
            int powerOfTwo;
            int index;

            switch (operation)
            {
                case 1:
                    tmpList = xValues;
                    break;
                case 2:
                    tmpList = yValues;
                    break;
            }

            analysisYValues = new List<double>();
            // Factor carries the bit position, truncated to an integer; Factor 3 tests the value
            // 8.
            powerOfTwo = (int)_analysisModel.Factor;
            for (index = 0; index < tmpList.Count; index++)
            {
                //Set bit on certain position
                int bitPower = 1 << powerOfTwo;
                // Values are truncated to int before masking, so 5.9 is tested as 5, giving 1 for
                // bit 0 and 0 for bit 1.
                analysisYValues.Add((((int) tmpList[index] & (bitPower)) == 0) ? 0 : 1);
            }
        }

        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            //Additional calculation isn't required for this analysis method
        }
    }
}
