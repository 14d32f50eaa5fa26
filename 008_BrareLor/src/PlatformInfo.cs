using System;

namespace BrareLor
{
	public class PlatformInfo
	{
		/// <summary>
		/// OS of target device, used to determine if this request sutable for device - skip feature that are not available (or a different path/soln)
		/// </summary>
		public string OSName;
		public string OSVersion;

		public string DeviceName;
		public string DeviceType;

		public string AppVersion;
		public string AppBuildVersion;

		public string Connection;
		public string Free_Storage;
		public string Total_Storage;
		public string Server_Url;

        public string ScreenResolution;
        public double TimeZone;
        public string LanguageForNonUnicodeProgram;
        public string BrowserName;
        public string ApplicationName;
        public string DotNetFrameworkVersion;

        public override string ToString()
        {
            return " OS=" + OSName + ", OSVersion=" + OSVersion + ", ScreenRes=" + ScreenResolution + ", TimeZone=" + TimeZone + ", BrowserName=" + BrowserName + ", ApplicationName=" + ApplicationName; 
        }
	}
}
