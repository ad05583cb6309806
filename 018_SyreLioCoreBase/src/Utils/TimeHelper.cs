using System;
using Common.Logging;


namespace SyreLio.Core.Base.Utils
{
    public class TimeHelper
    {
        /// <summary>
        /// Static and off by default. LogDuration writes nothing until this is enabled.
        /// </summary>
        public static bool EnableLogDuration = false;

        public static string GetDateTime()
		{
			// Fields are not zero-padded, so 9:05:03.007 shows as "9:5:3:7".
			DateTime now = DateTime.Now;

			return now.Year + "." + now.Month + "." + now.Day + " " 
					+ now.Hour + ":" + now.Minute + ":" + now.Second + ":" + now.Millisecond;
		}


		public static string GetTime()
		{
			DateTime now = DateTime.Now;

			return now.Hour + ":" + now.Minute + ":" + now.Second + ":" + now.Millisecond; 
		}


        /// <summary>
        /// dt must be a local DateTime.Now value. A UTC value would shift the span by the zone
        /// offset.
        /// </summary>
        public static void LogDuration(ILog log, string key, DateTime dt)
        {
            if ((log != null) && (EnableLogDuration == true))
            {
                //TimeSpan.TotalMilliseconds. 
                //
                //Remarks]
                //The TotalMilliseconds property represents the total number of milliseconds contained in this TimeSpan. 
                //This property simply returns the TimeSpan in terms of the TotalMilliseconds. 
                //Any fractional milliseconds are counted in the fractional part of the return value.                 
                //
                //This property is distinct from the Milliseconds property,  which represents the millisecond component of the date and time represented by this TimeSpan structure. 
                double span = (DateTime.Now - dt).TotalMilliseconds;
                
                string strData = string.Format("{0} - Timing Duration= {1}ms", key, span);
                
                log.Debug(strData);
            }
        }
    }
}
