using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SQLiteEntity
{
    /// <summary>
    /// POST body for TimeSeries/ValidateLastEdit.
    /// </summary>
    public class ValidateLastEditRequestMessage : TSSRequestMessage
    {
        // Key : Symbol, Value : LastEdit
        public Dictionary<string, DateTime> LastEditOfSymbols;

        // For snapshot of Query
        public bool Snapshot;

        public ValidateLastEditRequestMessage() : base()
        {
            APIUrl = "TimeSeries/ValidateLastEdit";
            APIMethod = "POST";

            Snapshot = false;

            LastEditOfSymbols = new Dictionary<string, DateTime>();
        }

        /// <summary>
        /// Override TSSRequestMessage to support date data include milliseconds
        /// </summary>
        public override string GetData()
        {
            var jsonSetting = new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.IsoDateFormat };
            return JsonConvert.SerializeObject(this, jsonSetting);
        }
    }
}
