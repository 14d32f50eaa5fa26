using SelreVel.Logging;
using System;
using System.Linq;
using System.Text;

namespace ELNODOR.ChartAdapter
{
    public class AGChartUtils
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public enum ChartType
        {
            NORMAL,
            CHART_TABLE,
            TIME_AND_SALES,
        }

        /// <summary>
        /// Builds the message only when debug logging is on, so the formatting costs nothing
        /// otherwise. A null item throws.
        /// </summary>
        public static void LogConsole(string component, params object[] textList)
        {
            // Call Logging
            if (log.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("[{0}][{1}][LogConsole] ", DateTime.Now.ToString("HH:mm:ss.fff"), component);
                foreach (var text in textList)
                {
                    sb.Append(text.ToString());
                }
                log.Debug(sb.ToString());
            }
        }

        /// <summary>
        /// Generate ChartID by format TYPE + "-" + GUID. 
        /// We're need to do that because we're concat more than 2 web server (for ex. ChartVision connect both AM Chart & TF Chart ) and all chart type is still using same ChartID so we must split them by 
        /// prefix. So if you have more than 1 chart type but connect to same ChartServer you must do like that.
        /// </summary>
        /// <returns></returns>
        public static string GenerateChartId(ChartType type = ChartType.NORMAL)
        {
            var newChartId = Guid.NewGuid().ToString();
            switch (type)
            {
                case ChartType.CHART_TABLE:
                    newChartId = "CHARTTABLE-" + newChartId;
                    break;
                case ChartType.TIME_AND_SALES:
                    newChartId = "TIMEANDSALES-" + newChartId;
                    break;
            }
            return newChartId;
        }
    }

}
