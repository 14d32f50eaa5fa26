/*
 * Reads and writes key/value pairs in the configuration/appSettings section of the current
 * AppDomain's configuration file. GetAppSetting streams the file with XmlReader and returns null
 * on any failure or missing key. Writes go through a shared in-memory XDocument held in _doc:
 * StartSetAppSetting loads it, creating a minimal file if none exists; SetAppSetting edits it;
 * EndSetAppSetting saves and releases it. SetAppSetting can run alone or between Start and End, so
 * several edits are saved at once.
 */
namespace NORRORIX
{
    using System.Linq;
    using System.Xml.Linq;

    public class AppConfigReader
    {
        /// <summary>
        /// Every method reads or writes this path, so reassigning it redirects all of them.
        /// </summary>
        public static string AppConfigFile = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        /// <summary>
        /// Element names from the root down to the settings section, in order; they are also
        /// written as the skeleton of a new file.
        /// </summary>
        static string[] AppConfigTree = new string[] { "configuration", "appSettings" };
        static string AppConfigElement = "add";
        /// <summary>
        /// Index 0 is the attribute compared with param, index 1 the attribute returned or
        /// overwritten.
        /// </summary>
        static string[] AppConfigAttr = new string[] { "key", "value" };

        public static string GetAppSetting(string param)
        {
            // trying to read configuration using XmlReader
            // hard to tell whether configuration file not exists or param not found
            // so use try-catch to handle exceptions
            try
            {
                using (var reader = System.Xml.XmlReader.Create(AppConfigFile))
                {
                    // search specified param in all "add" elements
                    foreach (var tree in AppConfigTree)
                    {
                        // if not in appSettings section, return null
                        if (!reader.ReadToDescendant(tree))
                            return null;
                    }
                    // in appSettings section
                    for (var go = reader.ReadToDescendant(AppConfigElement); go; go = reader.ReadToNextSibling(AppConfigElement))
                    {
                        // MoveToAttribute leaves the reader on the attribute, so Value is that
                        // attribute's text; the first add whose key equals param wins.
                        if (reader.MoveToAttribute(AppConfigAttr[0]) && reader.Value == param)
                        {
                            // A matching add without a value attribute yields null instead of
                            // continuing the search.
                            return reader.MoveToAttribute(AppConfigAttr[1]) ? reader.Value : null;
                        }
                    }
                }
            }
            catch
            {
            }
            // param in appSettings section not found
            return null;
        }

        /// <summary>
        /// Holds the document between StartSetAppSetting and EndSetAppSetting; null means no edit
        /// batch is open.
        /// </summary>
        private static XDocument _doc = null;

        public static void StartSetAppSetting()
        {
            // A second Start keeps the document already loaded, so pending edits are not
            // discarded.
            if (_doc != null)
                return;
            try
            {
                _doc = XDocument.Load(AppConfigFile);
            }
            catch (System.IO.FileNotFoundException)
            {
                // if file not exists, create it
                System.Xml.XmlWriterSettings wSettings = new System.Xml.XmlWriterSettings();
                wSettings.Indent = true;
                using (var writer = System.Xml.XmlWriter.Create(AppConfigFile, wSettings))
                {
                    writer.WriteStartDocument();
                    foreach (var e in AppConfigTree)
                        writer.WriteStartElement(e);
                    // WriteEndDocument closes every element still open, leaving an empty
                    // appSettings inside configuration.
                    writer.WriteEndDocument();
                    writer.Close();
                }
                // load the new created file
                _doc = XDocument.Load(AppConfigFile);
            }
        }

        public static void EndSetAppSetting()
        {
            if (_doc == null)
                return;
            // save settings
            _doc.Save(AppConfigFile);
            // Clearing the field makes the next Start reload from disk.
            _doc = null;
        }

        public static void SetAppSetting(string param, string value)
        {
            // True when no batch is open; this call then opens and saves its own, so a lone call
            // writes the file immediately.
            bool complete = _doc == null;
            if (complete)
                StartSetAppSetting();

            // go to "appSettings" section
            XElement appsettings = null;
            foreach (var config in AppConfigTree)
            {
                // The first name is looked up at the document root, later names under the element
                // found before.
                var next = appsettings == null ? _doc.Element(config) : appsettings.Element(config);
                // create a missing section below an existing one
                if (next == null && appsettings != null)
                {
                    next = new XElement(config);
                    appsettings.Add(next);
                }
                appsettings = next;
            }
            var add = appsettings.Elements(AppConfigElement).Where(e => e.Attribute(AppConfigAttr[0]).Value == param);
            // For example, SetAppSetting("a", "1") with no add keyed "a" appends <add key="a"
            // value="1"/> at the end of appSettings; otherwise only the first match is changed.
            if (add.Count() > 0)     // already exists
            {
                add.First().Attribute(AppConfigAttr[1]).Value = value;
            }
            else
            {
                appsettings.Add(new XElement(AppConfigElement, new XAttribute(AppConfigAttr[0], param), new XAttribute(AppConfigAttr[1], value)));
            }

            if (complete)
                EndSetAppSetting();
        }

    }
}
