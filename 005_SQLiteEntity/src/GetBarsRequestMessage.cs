/*
 * Request body for the bar history endpoint. The constructor fills the routing fields and
 * defaults, and callers then set the symbol, bar type, width and bar counts. GetData serializes
 * every public field to JSON with ISO dates. The Actual fields and ResponseTSSErrCode travel on
 * the same object, so the request also records how it was served and with what outcome.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SQLiteEntity
{
    public class GetBarsRequestMessage : TSSRequestMessage
    {
        public RequestTypeEnum RequestType;
                
        public GetBarsUpdateType UpdateType;
        public string ChartId;
        public string Symbol;
        public string SubSymbol;
                
        public int BarType;
        public int BarWidth;
        public int NumBack;
        public int NumFwd;

        public bool DataFillGap;

        public bool IncludeOutsideMkt;
        public bool NeedDateWithGap;

        public bool Delay;
        public bool Snapshot;

        public List<string> Package;

        public DateTime StartDate;
        public DateTime EndDate;

        public DateTime RefDate;
        public DateTime LastEditTime;

        // actual number of back and forward for either cache or snapshot
        public int ActualNumBack;
        public int ActualNumFwd;
        public bool ActualDataFillGap;
        public DateTime ActualRefDate;

        // result code(it is request)
        public TSSErrCode ResponseTSSErrCode;

        public GetBarsRequestMessage() : base()
        {
            APIUrl =  "TimeSeries/GetBars";
            APIMethod = "POST";

            DataFillGap = false;
            IncludeOutsideMkt = false;
            NeedDateWithGap = true;
            Delay = false;
            Snapshot = false;

            Package = new List<string>();
            RequestType = RequestTypeEnum.BackFwd;
            SubSymbol = "TRADE";

            // Until they are set, StartDate and EndDate are the same instant, giving a zero-length
            // period.
            StartDate = EndDate = RefDate = ActualRefDate = DateTime.UtcNow;
            LastEditTime = DateTime.MinValue;

            // Stays UNDEFINED until a result code is written back onto the request.
            ResponseTSSErrCode = TSSErrCode.UNDEFINED;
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
