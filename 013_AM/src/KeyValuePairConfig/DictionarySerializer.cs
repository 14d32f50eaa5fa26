using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace KeyValuePairConfig
{
    /// <summary>
    /// Stores a dictionary as a flat list of key/value items, because XmlSerializer cannot handle
    /// Dictionary directly.
    /// </summary>
    public class DictionarySerializer<TKey, TValue>
    {
        /// <summary>
        /// Deserialize an XML file into a dictionary
        /// </summary>
        /// <param name="filename">the name of the file that contains the xml that will be translated into a Dictionary</param>
        /// <returns></returns>
        public Dictionary<TKey, TValue> Deserialize(string filename)
        {
            Dictionary<TKey, TValue> result;
            // FileMode.Open throws if the file does not exist; the caller must handle that.
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                Item[] items = (Item[])_serializer.Deserialize(reader);
                // ToDictionary throws when two items have the same key, so a file with duplicate
                // keys cannot be loaded.
                result = items.ToDictionary(p => p.Key, p => p.Value);  
            }
            return result;
        }

        /// <summary>
        /// Serialize and save as xml file.
        /// </summary>
        /// <param name="filename">the name and path of the xml file that we are going to write</param>
        /// <param name="dictionary">the dictionary of items that we are going to save to xml</param>
        public void Serialize(string filename, Dictionary<TKey, TValue> dictionary)
        {
            using (StreamWriter streamwriter = new StreamWriter(filename))
            {
                // The items are projected to an array before writing so the serializer sees Item[]
                // as it was built for.
                _serializer.Serialize(streamwriter, (from r in dictionary select new Item { Key = r.Key, Value = r.Value }).ToArray());
            }
        }

        #region Helper Classes

        /// <summary>
        /// Both fields are XML attributes, so TKey and TValue must be simple types such as strings
        /// or numbers; complex types cannot be written this way.
        /// </summary>
        [XmlType(TypeName = "Item")]
        public class Item
        {
            [XmlAttribute("key")]
            public TKey Key;

            [XmlAttribute("value")]
            public TValue Value;
        }
        #endregion

        /// <summary>
        /// Allow the xml serializer to serialize "Item" objects such as key value pairs in Dictionaries
        /// </summary>
        XmlSerializer _serializer = new XmlSerializer(typeof(Item[]), new XmlRootAttribute("Dictionary"));
    }
}
