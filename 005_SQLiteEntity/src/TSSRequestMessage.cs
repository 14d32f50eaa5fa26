/*
 * Base for outgoing API messages. Each instance gets a fresh GUID as RequestId, and GetData
 * serializes all public fields, subclass fields included, to JSON with ISO dates.
 */
using System;
using Newtonsoft.Json;

namespace SQLiteEntity
{
    public class TSSRequestMessage
    {
        public string RequestId;

        public string APIUrl;
        public string APIMethod;

        public TSSRequestMessage()
        {
            RequestId = Guid.NewGuid().ToString();
        }

        public virtual string GetData()
        {
            var jsonSetting = new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.IsoDateFormat };
            return JsonConvert.SerializeObject(this, jsonSetting);
        }
    }
}
