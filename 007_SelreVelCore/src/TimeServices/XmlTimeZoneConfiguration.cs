using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using SelreVel.Logging;
using SelreVel.IO;

using SelreVel.Core.API.TimeServices;

namespace SelreVel.Core.TimeServices
{
    /// <summary>
    /// This is an Xml Configuration Persistence and file I/O class that handles
	/// the Aspen Time Zone File serialization and persistence from an xml file.
	/// This class handles de-serializing xml files into an AspenTimeZoneList.
    /// </summary>
    public class XmlTimeZoneConfiguration
    {
        /// <summary>
        /// Holds the search path and file-name defaults and locates and loads the time zone
        /// settings file.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Searched in this order after any given directory. Entries end in a backslash because the
		/// file name is appended directly.
		/// </summary>
		public static string[] DEFAULT_SEARCHPATH = { ".\\",
		                                                       @"%SystemDrive%\Program Files\Apex\",
															   @"%SystemRoot%\",
															   @"%SystemDrive%\",
															   @"C:\" };

		public static string DEFAULT_FILENAME = "timezone";
		public static string DEFAULT_EXTENSION = "atz";

		/// <summary>
		/// This is an instance function called to load in an AspenTimeZoneList Object from the configuration
		/// file.
		/// </summary>
		/// <param name="fileSystem">IAspenFileSystem in which the file will be browsed</param>
		/// <param name="ConfigDirectory">Directory location of the config file (null if NOT)</param>
		/// <param name="FileName">File name of the config file (null if NOT)</param>
		/// <param name="FileType">Type (Extension) of the config file (null if NOT)</param>
		public static AspenTimeZoneList OpenConfig(IAspenFileSystem fileSystem, String ConfigDirectory,
		                                     String FileName, String FileType) 
		{

			// Empty or null parts fall back to the defaults, giving "timezone.atz".
			if (FileName == "" || FileName == null)
				FileName = DEFAULT_FILENAME;
			if (FileType == "" || FileType == null)
				FileType = DEFAULT_EXTENSION;
			
			String LocalFileName;

			// Inserts a dot only when neither part supplies one, e.g. "timezone" + "atz" becomes
			// "timezone.atz", while "timezone." + "atz" is joined as is.
			if (FileName[FileName.Length-1] != '.' && FileType[0] != '.')
				LocalFileName = FileName + @"." + FileType;
			else
				LocalFileName = FileName + FileType;

			// ok this is tricky here.  We need to find the timezone config location, and then load and return
			// it...
			// So, let's use the logic already written...
			LocalFileName = findConfig(ConfigDirectory, LocalFileName);

			string resultCode;
			IAspenFile file = fileSystem.CreateFile(LocalFileName, out resultCode);

			if (file == null) return null;

			// Returns null when the read result is not an AspenTimeZoneList.
			return file.ReadObject(typeof(AspenTimeZoneList), out resultCode) as AspenTimeZoneList;
		}

		/// <summary>
		/// This method is used to find the configuration file, based on the given directory
		/// of the configuration file and the Default SEARCH PATH
		/// </summary>
		/// <param name="Directory">Directory location of the config file (null if NOT)</param>
		/// <param name="FileName">File name of the config file (null if NOT)</param>
		/// <returns>full string with configured configuration file to use (or null if not found)</returns>
		protected static string findConfig(String Directory, String FileName) {
			string path;

			if (Directory != null && Directory != "") {
				// Adds a backslash only when neither the directory nor the file name provides one
				// at the join.
				if (FileName[0] != '\\' && Directory[Directory.Length-1] != '\\')
					path = Directory + @"\" + FileName;
				else
					path = Directory + FileName;

				if (System.IO.File.Exists(path))
					return path;
			}

			// Check to see if the file just sits in one of the
			// default search paths...
			foreach (string searchPath in DEFAULT_SEARCHPATH) {
				// Environment variables such as %SystemRoot% are expanded after the file name is
				// appended.
				path = Environment.ExpandEnvironmentVariables(searchPath + FileName);
				if (System.IO.File.Exists(path))
					return path;
			}

			// Reached only when neither the given directory nor any search-path entry holds the
			// file.
			return null;
		}

        /// <summary>
        /// Unknown XML content is logged as a warning and does not stop deserialization.
        /// </summary>
        protected static void serializer_UnknownNode(object sender, System.Xml.Serialization.XmlNodeEventArgs e)
        {
            log.Warn("Unknown Node:" + e.Name + "\t" + e.Text);
        }

        protected static void serializer_UnknownAttribute(object sender, System.Xml.Serialization.XmlAttributeEventArgs e)
        {
            System.Xml.XmlAttribute attr = e.Attr;
            log.Warn("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
        }
    }
}
