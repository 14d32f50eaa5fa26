/*
 * Returns the running assembly's version number as text, or an empty string if reading it throws.
 */
using System;
using System.Reflection;

namespace ELNODOR.ChartAdapter
{
    public class AGChartInfo
    {
        public static string GetVersion()
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch
            {

            }
            return string.Empty;
        }
    }
}
