/*
 * Static helpers that turn messages into JSON and back. ObjectToJSON and JSONToObject catch
 * exceptions, write the exception text to the ref error string and return null.
 * SerializeNotHandlingType also returns null on failure but reports no error. Reading goes through
 * MembaseJsonSerializer, whose binder limits which types may be created.
 */
using Newtonsoft.Json;
using System;

namespace FFLibrary
{
    public class JSONTools
    {
        static public string ObjectToJSON(BaseFFLibraryMessage msg, ref string strError)
        {
            try
            {
                var ser = new JsonSerializer();
                ser.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
                ser.NullValueHandling = NullValueHandling.Ignore;

                // TypeNameHandling.All writes a $type entry for the message and its nested
                // objects, which JSONToObject relies on to rebuild the concrete class.
                return JsonConvert.SerializeObject(msg, Formatting.Indented, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });
            }
            catch (Exception exp)
            {
                strError = exp.ToString();
            }
            return null;
        }

        public static BaseFFLibraryMessage JSONToObject(string json, ref string strError)
        {
            MembaseJsonSerializer<BaseFFLibraryMessage> guidSerializer = new MembaseJsonSerializer<BaseFFLibraryMessage>(new DynamicContractResolver());
            try
            {
                var ser = new JsonSerializer();
                ser.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
                ser.NullValueHandling = NullValueHandling.Ignore;




                // The request type is the base message, so any subclass named by $type comes back
                // typed as BaseFFLibraryMessage.
                return guidSerializer.FromJson<BaseFFLibraryMessage>(json);
            }
            catch (Exception exp)
            {
                strError = string.Format("JSONToObject: {0}", exp.ToString());
            }
            return null;

        }

        /// <summary>
        /// Writes JSON without $type entries, unlike ObjectToJSON; null input and any serialization
        /// failure both yield null.
        /// </summary>
        public static string SerializeNotHandlingType(object obj)
        {
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,

            };
            if (obj == null)
                return null;
            try
            {
                return JsonConvert.SerializeObject(obj, serializerSettings);
            }
            catch (Exception)
            {
                return null;
            }

        }

      
    }
}
