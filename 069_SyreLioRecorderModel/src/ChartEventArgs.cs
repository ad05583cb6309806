/*
 * Carries data for a chart event: one constructor builds a connect event from a ConnectParameter
 * and a checked flag, and the other sets only the event kind.
 */
using System;
using SyreLio.Core.Base;


namespace SyreLio.Recorder.Model
{
    public class ChartEventArgs : EventArgs
    {
        
        public MarkerParameter ChartParameter
        {
            get;
            set;
        }

        public ConnectParameter ChartConnectParameter
        {
            get;
            set;
        }

        public ChartEventParameter ChartEventParam
        {
            get;
            set;
        }

        public bool Cheked
        {
            get;
            set;
        }

        public ChartEventArgs(ConnectParameter param, bool cheked)
        {
            ChartConnectParameter = param;
            ChartEventParam = ChartEventParameter.Connect;
            Cheked = cheked;
        }

        /// <summary>
        /// ChartConnectParameter and ChartParameter stay unset here and Cheked stays false, so
        /// handlers should read only ChartEventParam for events built this way.
        /// </summary>
        public ChartEventArgs(ChartEventParameter prm)
        {
            ChartEventParam = prm;
        }
    }
}
