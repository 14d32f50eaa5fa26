// Small types the program's forms use: log kinds, log entries, file-service operations,
// blackbox service numbers and the volume-at-price messages.
using System;
using System.Collections.Generic;
using BrareLor;

namespace velritix
{
    public enum LogMode { App, WSA, Web, BlackBox, AGChart, StaleSymbol, WatchSymbol }

    /// <summary>One blackbox request and the reply chunks that came back for it.</summary>
    public class BlackBoxLog
    {
        public string RequestID;
        public DateTime RequestTime;
        public DateTime ResponseTime;
        public BlackboxRequest BBRequest;
        public List<BlackboxResponse> BBResponse = new List<BlackboxResponse>();
    }

    public class AspenChartMessageLog
    {
        public bool IsRequest;
        public DateTime ReceiveTime;
        public string Msg;
    }

    public enum FileServiceOperation { DownloadFile, UploadFile, GetFileInfo, Rename, Delete, CreateDir, GetDataDir, GetDataDirEx }

    /// <summary>Blackbox type-of-service numbers (mellaRex INumTypeOfBlackboxMessage).</summary>
    public enum eTypeOfService { Notification = 24, VolumeAtPrice = 41 }

    public class VAPRequestMsg
    {
        public string RequestID;
        public string MsgType;
        public string UpdRealtime;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    public class VAPResponseMsg
    {
        public string RequestID;
        public string MsgType;
        public VAPResponseData Data;
    }

    public class VAPResponseData
    {
        public string Symbol;
        public double StartTradeDate;
        public double LastTradeDate;
        public double LastTime;
        public double Spread;
        public List<VAPItemData> VAPList;
    }

    public class VAPItemData
    {
        public double Price;
        public UInt64 SellVolume;
        public UInt64 BuyVolume;
        public UInt64 MPVolume;
    }
}
